/*
 * Shows the active realm quests as a scrolling list of items cloned from a template, with King's
 * Path quests first and the rest after them. BuildDisplay runs when the page is shown and whenever
 * the base class sees the packed StateValue change. It reuses, hides or adds grid children to
 * match the quest count, names and fills each item, and maps each item's game object to its quest
 * for click handling. When items are added to a list that was not empty, some of the last items
 * pulse for a few seconds and the list may centre on the last item. The centred item's index is
 * saved to ClientProfile and read back on Show.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    public class RealmQuestsPage : QuestsPage
    {
        /// <summary>
        /// Measured in seconds. Each frame, UpdateHighlightedItems subtracts Time.deltaTime from
        /// the remaining time.
        /// </summary>
        private const float HighlightTime = 5.0f;

        /// <summary>
        /// Maps an item's game object name to the highlight time it has left.
        /// </summary>
        private readonly Dictionary<string, float> m_highlightedItems = new Dictionary<string, float>();
        private readonly UIScrollView m_scrollView;
        private readonly GameObject m_realmQuestGrid;
        private readonly GameObject m_realmQuestTemplate;
        private readonly Dictionary<GameObject, ActiveQuestObjectivesSet> m_realmQuestItemButtons = new Dictionary<GameObject, ActiveQuestObjectivesSet>();//< each item has an embedded objectives calculator, so maintaining a reference between the item and calculator to avoid updating item names on each frame.

        /// <summary>
        /// Index of the item that is, or should be, centred. It is written back to ClientProfile
        /// whenever the centred item changes.
        /// </summary>
        private int m_focusIndex;

        public RealmQuestsPage(QuestsInfoPanel questInfoPanel)
            : base(questInfoPanel)
        {
            // This search still runs under the panel's object. After the assignment, the base
            // Transform property, Show and Active all refer to the page's own child object.
            m_gameObject = TransformHelpers.FindIncludingInactive(Transform, "RealmQuestsPage").gameObject;
            m_realmQuestGrid = TransformHelpers.FindIncludingInactive(Transform, "RealmQuestGrid").gameObject;

            Transform containerTransform = TransformHelpers.FindIncludingInactive(Transform, "Container");
            m_scrollView = containerTransform.GetComponent<UIScrollView>();

            // On construction the readonly field is still null, so the grid's first child becomes
            // the template. It is then moved out to the grid's parent so that it is no longer
            // counted as a list item.
            if (m_realmQuestTemplate == null)
            {
                m_realmQuestTemplate = m_realmQuestGrid.transform.GetChild(0).gameObject;
                m_realmQuestTemplate.transform.parent = m_realmQuestGrid.transform.parent;
            }

            UICenterOnChild listCentreOnChild = m_realmQuestGrid.GetComponent<UICenterOnChild>();
            if (listCentreOnChild != null)
            {
                listCentreOnChild.onCenterItemChanged = OnListCenterItemChanged;
            }

            // The template stays hidden. The clones made from it are activated explicitly in
            // CreateOrUpdateListItems.
            NGUITools.SetActive(m_realmQuestTemplate, false);
        }

        public override void FrameStepUpdate()
        {
            base.FrameStepUpdate();

            Transform containerTransform = TransformHelpers.FindIncludingInactive(Transform, "Container");
            // Clamps the list inside its bounds every frame, which keeps it in place after items
            // are hidden or added.
            m_scrollView.RestrictWithinBounds(true, true, true);

            UIPanel panel = containerTransform.GetComponent<UIPanel>();
            panel.clipping = UIDrawCall.Clipping.None;
            panel.clipping = UIDrawCall.Clipping.AlphaClip;

            UpdateHighlightedItems();
        }

        public override void Show(bool show)
        {
            base.Show(show);

            if (show)
            {
                BuildDisplay();
            }

            // This runs after BuildDisplay, so any focus index that the build set is replaced by
            // the saved profile value.
            m_focusIndex = ClientProfile.RealmQuestFocusIndex;
        }

        protected override void BuildDisplay()
        {
            // Both counts are taken before new children are added, so the differences worked out
            // after the loops give the number of new items.
            int oldItemCount = m_realmQuestGrid.transform.childCount;
            int oldKingsPathItemCount = KingsPathItemCount;

            List<Transform> listItems = CreateOrUpdateListItems();

            // Build the list as follows: Show the King's Paths quests first (sorted in the order they are to be completed), followed by the remaining quests.
            List<int> kingsPathQuestIndices = new List<int>();
            List<int> normalQuestIndices = new List<int>();
            for (int i = 0; i < ClientRealmState.ActiveRealmQuests.Count; ++i)
            {
                // Quests are split by whether their name contains "Kings_Path". The items are then
                // renamed with a "KingsPath_" prefix, and KingsPathItemCount counts those items by
                // their "Kings" prefix.
                if (ClientRealmState.ActiveRealmQuests[i].Name.Contains("Kings_Path"))
                {
                    kingsPathQuestIndices.Add(i);
                }
                else
                {
                    normalQuestIndices.Add(i);
                }
            }

            int itemListIndex = 0;
            // The item-to-quest map is rebuilt from scratch, because each reused item may now
            // represent a different quest.
            m_realmQuestItemButtons.Clear();
            for (int questIter = 0; questIter < kingsPathQuestIndices.Count; ++questIter)
            {
                int questIndex = kingsPathQuestIndices[questIter];
                InitialiseListItem("KingsPath_", itemListIndex, listItems[itemListIndex], ClientRealmState.ActiveRealmQuests[questIndex]);
                m_realmQuestItemButtons.Add(listItems[itemListIndex].gameObject, ClientRealmState.ActiveRealmQuests[questIndex]);
                itemListIndex++;
            }

            for (int questIter = 0; questIter < normalQuestIndices.Count; ++questIter)
            {
                int questIndex = normalQuestIndices[questIter];
                InitialiseListItem("Quest_", itemListIndex, listItems[itemListIndex], ClientRealmState.ActiveRealmQuests[questIndex]);
                m_realmQuestItemButtons.Add(listItems[itemListIndex].gameObject, ClientRealmState.ActiveRealmQuests[questIndex]);
                itemListIndex++;
            }

            // Example: before the build there were 3 children, 1 of them King's Path; there are
            // now 5 quests, 2 of them King's Path. Then new King's Path = 2 - 1 = 1, and new
            // normal = 5 - 3 - 1 = 1. Hidden children still count toward childCount.
            int newKingsPathQuestCount = KingsPathItemCount - oldKingsPathItemCount;
            int newRealmQuestCount = m_realmQuestGrid.transform.childCount - oldItemCount - newKingsPathQuestCount;
            // New items are highlighted only if the list had children before, so the first build
            // does not pulse anything.
            OnItemListUpdated(newRealmQuestCount, newKingsPathQuestCount, oldItemCount > 0 ? true : false);

            // With fewer than 4 items, the scroll position is reset to the start.
            if (listItems.Count < 4)
            {
                m_scrollView.ResetPosition();
            }

            m_scrollView.UpdateScrollbars(true);
        }

        protected override ulong StateValue
        {
            get
            {
                // A null quest list yields 0, the same as the initial stored value, so it causes
                // no rebuild.
                if (ClientRealmState.ActiveRealmQuests == null)
                {
                    return 0;                   
                }

                // Packs four 16-bit fields for change detection: the quest count in bits 48 and
                // up, the objective total from bit 32, the complete count from bit 16, and the
                // required count in the low bits. Example: 3 quests, total 5, complete 2, required
                // 4 gives 0x0003000500020004.
                ulong value = (ulong)ClientRealmState.ActiveRealmQuests.Count << 48;
                ulong total = 0;
                ulong required = 0;
                ulong completeCount = 0;
                foreach (var questObjectiveSet in ClientRealmState.ActiveRealmQuests)
                {
                    ulong objectiveTotal;
                    ulong objectiveRequired;
                    ulong objectiveCompleteCount;
                    questObjectiveSet.GetStateValues(out objectiveTotal, out objectiveRequired, out objectiveCompleteCount);
                    total = total + objectiveTotal;
                    required = required + objectiveRequired;
                    completeCount = completeCount + objectiveCompleteCount;
                }

                value |= total << 32;
                value |= completeCount << 16;
                value |= required;

                return value;
            }
        }

        private void OnItemListUpdated(int numNormalQuestsAdded, int numKingsPathQuestsAdded, bool highlightNewItems)
        {
            bool needFocusing = false;

            // The grid is repositioned before highlighting, so OrderedItems reflects the order
            // after the rebuild.
            m_realmQuestGrid.GetComponent<UIGridExtended>().Reposition();

            if (highlightNewItems && (numNormalQuestsAdded + numKingsPathQuestsAdded) > 0)
            {
                // Only the count of new normal quests is passed, and the items are taken from the
                // end of OrderedItems.
                AddHighlightItems(numNormalQuestsAdded);
                // Focuses the last grid child, and childCount includes hidden children. Max keeps
                // the index at 0 when the grid has no children.
                m_focusIndex = Mathf.Max(0, m_realmQuestGrid.transform.childCount - 1);
                needFocusing = true;
            }

            if (needFocusing)
            {
                TryCenterOnItem(m_focusIndex, false);
            }
        }

        private int KingsPathItemCount
        {
            get
            {
                int kingsPathItemCount = 0;
                for (int itemIter = 0; itemIter < m_realmQuestGrid.transform.childCount; itemIter++)
                {
                    Transform itemTransform = m_realmQuestGrid.transform.GetChild(itemIter);
                    // Counts every child whose name starts with "Kings", including hidden children
                    // that keep the name they had in an earlier build.
                    if (itemTransform.name.StartsWith("Kings"))
                    {
                        ++kingsPathItemCount;
                    }
                }
                return kingsPathItemCount;
            }
        }

        private void UpdateHighlightedItems()
        {
            // Every item is first reset to a brightness offset of 0, and then only the items that
            // are still highlighted get a pulse value.
            List<Transform> orderedItems = m_realmQuestGrid.GetComponent<UIGridExtended>().OrderedItems;

            // Initialise all items to be full brightness.
            foreach (Transform item in orderedItems)
            {
                ClientRealmState.UIManager.BrightenSpritesRecursive(item.gameObject, 0.0f);
            }

            // The loop enumerates a copy, because it changes and removes entries in the original
            // dictionary.
            Dictionary<string, float> highlightedItemsCopy = new Dictionary<string, float>(m_highlightedItems);
            foreach (var highlightPair in highlightedItemsCopy)
            {
                m_highlightedItems[highlightPair.Key] -= Time.deltaTime;
                float timeRemain = m_highlightedItems[highlightPair.Key];

                if (timeRemain <= 0)
                {
                    GameObject item = GetItemByQuestName(highlightPair.Key);
                    // If no item matches the name, the entry is kept with its negative time and is
                    // looked up again on later frames.
                    if (item != null)
                    {
                        m_highlightedItems.Remove(highlightPair.Key);
                        ClientRealmState.UIManager.BrightenSpritesRecursive(item, 0.0f);
                    }
                }
                else
                {
                    GameObject item = GetItemByQuestName(highlightPair.Key);
                    if (item != null)
                    {
                        // The brightness pulses once per second and peaks at each half second. For
                        // example, 4.25 seconds left gives fraction 0.25, and sin(0.25π) ≈ 0.71.
                        ClientRealmState.UIManager.BrightenSpritesRecursive(item, Mathf.Sin(Mathf.PI * (timeRemain % 1.0f)));
                    }
                }
            }
        }

        private GameObject GetItemByQuestName(string questName)
        {
            List<Transform> orderedItems = m_realmQuestGrid.GetComponent<UIGridExtended>().OrderedItems;
            foreach (Transform item in orderedItems)
            {
                // Compares only the text after the first ':', which is the quest name in the
                // "Prefix000:Name" format set in InitialiseListItem. An item therefore still
                // matches after its index or prefix changes.
                if (item.name.Split(':')[1] == questName.Split(':')[1])
                {
                    return item.gameObject;
                }
            }
            return null;
        }

        private void AddHighlightItems(int newItemCount = 0)
        {
            List<Transform> orderedItems = m_realmQuestGrid.GetComponent<UIGridExtended>().OrderedItems;
            for (int index = 0; index < newItemCount; ++index)
            {
                // Walks backwards from the last item: with newItemCount 2, it takes the last item
                // and the one before it.
                GameObject lastItem = orderedItems[orderedItems.Count - 1 - index].gameObject;
                // An item that is already highlighted keeps its current timer rather than
                // restarting it.
                if (!m_highlightedItems.ContainsKey(lastItem.name))
                {
                    m_highlightedItems.Add(lastItem.name, HighlightTime);
                }
            }
        }

        /// <summary>
        /// Walks the grid's children in transform order and returns true only when it actually
        /// centres the list.
        /// </summary>
        private bool TryCenterOnItem(int itemIndex, bool immediate)
        {
            UICenterOnChild centreOnChild = m_realmQuestGrid.GetComponent<UICenterOnChild>();
            if (centreOnChild != null)
            {
                int childCounter = 0;
                foreach (Transform child in m_realmQuestGrid.transform)
                {
                    if (childCounter == itemIndex)
                    {
                        if (childCounter >= 4)//< When building a list, a spring centre-on is disabled, because the reference to the grid transform is pulled before anything is set
                        {                     //  up, so attempting to center will push the drag amount past the bounds and into an unwanted path.
                            centreOnChild.CenterOn(child, immediate);
                            return true;
                        }
                        break;
                    }
                    childCounter++;
                }
            }
            return false;
        }

        private void OnListCenterItemChanged()
        {
            GameObject centreObject = m_realmQuestGrid.GetComponent<UICenterOnChild>().centeredObject;
            if (centreObject != null)
            {
                // Falls back to index 0 if the centred object is not among the ordered items.
                m_focusIndex = 0;
                List<Transform> orderedItems = m_realmQuestGrid.GetComponent<UIGridExtended>().OrderedItems;
                for (int itemIndex = 0; itemIndex < orderedItems.Count; ++itemIndex)
                {
                    if (centreObject == orderedItems[itemIndex].gameObject)
                    {
                        m_focusIndex = itemIndex;
                        break;
                    }
                }
                
                ClientProfile.RealmQuestFocusIndex = m_focusIndex;
            }
        }

        private void InitialiseListItem(string namePrefix, int listIndex, Transform listItem, ActiveQuestObjectivesSet questObjectiveSet)
        {
            // In the custom numeric format, ':' is copied literally. For example, prefix "Quest_",
            // index 7 and quest name "Q" give "Quest_007:Q", and that colon is what
            // GetItemByQuestName splits on.
            listItem.name = namePrefix + listIndex.ToString("000:") + questObjectiveSet.Name;
            // The quest name itself is used as the localization key for the instruction text.
            string instruction = LanguageManager.GetLocalizedString(questObjectiveSet.Name);
            TransformHelpers.FindIncludingInactive(listItem, "Instruction").GetComponent<UILabel>().text = instruction;

            string spriteName = IconTypeInfo.GetIconSpriteName(questObjectiveSet.IconType);
            TransformHelpers.FindIncludingInactive(listItem, "Icon").GetComponent<UISprite>().spriteName = spriteName;
            TransformHelpers.FindIncludingInactive(listItem, "GoldBackground").gameObject.SetActive(questObjectiveSet.IsKingsPathQuest);

            UILabel label = TransformHelpers.FindIncludingInactive(listItem, "Count").GetComponent<UILabel>();
            // Only the first objective's progress is shown on the item.
            label.text = questObjectiveSet.Objectives[0].Counter + "/" + questObjectiveSet.Objectives[0].TargetCount;
            // The count is shown when the target is at least 2. For connected-towns quests with a
            // target of 2 or less, the threshold rises to 3. So a connected-towns target of 2
            // hides the count, while a target of 3 keeps the threshold at 2 and shows it.
            int counterHideThreshold = 2;
            if (questObjectiveSet.HasObjective(QuestObjectiveType.HaveConnectedTowns) && questObjectiveSet.Objectives[0].TargetCount <= 2)
            {
                ++counterHideThreshold;
            }
            NGUITools.SetActive(label.gameObject, (questObjectiveSet.Objectives[0].TargetCount >= counterHideThreshold));
        }

        private List<Transform> CreateOrUpdateListItems()
        {
            List<Transform> listItems = new List<Transform>();
            int totalQuestCount = ClientRealmState.ActiveRealmQuests.Count;

            // Make sure that we have list items, either by enabling or creating them.
            for (int childIndex = 0; childIndex < m_realmQuestGrid.transform.childCount; ++childIndex)
            {
                Transform child = m_realmQuestGrid.transform.GetChild(childIndex);
                // Children beyond the quest count are hidden but kept, so they can be reused when
                // the number of quests grows again.
                NGUITools.SetActive(child.gameObject, childIndex < totalQuestCount);
                if (childIndex < totalQuestCount)
                {
                    listItems.Add(child);
                }
            }

            // New clones are added only when there are more quests than existing children. Each
            // clone gets the click handler that reads the item-to-quest map.
            for (int childIndex = m_realmQuestGrid.transform.childCount; childIndex < totalQuestCount; ++childIndex)
            {
                GameObject child = NGUITools.AddChild(m_realmQuestGrid, m_realmQuestTemplate);
                UIButtonClick buttonClick = child.GetComponent<UIButtonClick>();

                buttonClick.OnClicked = OnListItemClicked;
                NGUITools.SetActive(child.gameObject, true);
                listItems.Add(child.transform);
            }

            return listItems;
        }

        private void OnListItemClicked(GameObject button)
        {
            GamePanelManager gamePanelManager = ClientRealmState.UIManager.GamePanelManager;
            // An open details panel is closed first, so the details panel that opens next shows
            // the clicked quest.
            if (gamePanelManager.ActivePanelType == GamePanelType.QuestDetailsPanel)
            {
                gamePanelManager.HideCurrentPanel();
            }
            // The clicked game object is the key into the map that BuildDisplay filled.
            ClientRealmState.UIManager.GamePanelManager.TryShowQuestDetailsPanel(m_realmQuestItemButtons[button]);
        }
    }
}
