/*
 * Shows the battle-quest page of the quests panel. The constructor finds the page object, wires
 * its button to the owning QuestsInfoPanel and finds the title label. Show hides the page unless a
 * battle quest is active, then rebuilds it. BuildDisplay writes the quest name and one line per
 * objective into slots Objective1 to Objective4 and hides the unused ones. StateValue packs the
 * quest's objective count, completions, targets and progress into one ulong, or returns 0 when no
 * battle quest is active.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class BattleQuestsPage : QuestsPage
    {
        private readonly GameObject m_title;

        public BattleQuestsPage(QuestsInfoPanel questInfoPanel)
            : base(questInfoPanel)
        {
            // Assigns the inherited m_gameObject to this page's root object, which is found by
            // name even while inactive.
            m_gameObject = Transform.FindIncludingInactive("BattleQuestPage").gameObject;

            GameObject button = Transform.FindIncludingInactive("BattleQuestButton").gameObject;
            button.transform.FindIncludingInactive("Label").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.Unlock_Header_BattleQuests);
            // The owning panel handles the click: it clears any highlight on the button and opens
            // the quest battle panel.
            button.GetComponent<UIButtonClick>().OnClicked = questInfoPanel.OnBattleQuestButtonClicked;

            m_title = Transform.FindIncludingInactive("Title").gameObject;
        }

        /// <summary>
        /// The page only becomes visible when a battle quest is active, and BuildDisplay runs only
        /// when show is true and a battle quest is active.
        /// </summary>
        public override void Show(bool show)
        {
            base.Show(show && ClientRealmState.ActiveBattleQuest != null);
            if (show && ClientRealmState.ActiveBattleQuest != null)
            {
                BuildDisplay();
            }
        }

        protected override void BuildDisplay()
        {
            m_title.GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(ClientRealmState.ActiveBattleQuest.Name);

            // Both indices advance together in the first loop. slotIndex carries on into the
            // second loop, so hiding starts at the first slot that was not filled.
            int objectiveIndex = 0;
            int slotIndex = 0;
            for (; slotIndex < ClientRealmState.ActiveBattleQuest.Objectives.Length; ++slotIndex)
            {
                ActiveQuestObjective activeObjective = ClientRealmState.ActiveBattleQuest.Objectives[slotIndex];
                // The counter is shown only for objectives that need more than one step. Counter 2
                // with TargetCount 5 gives " 2/5", while TargetCount 1 gives no suffix.
                string counter = (activeObjective.TargetCount > 1) ? (" " + activeObjective.Counter + "/" + activeObjective.TargetCount) : string.Empty;
                string instruction = LanguageManager.GetLocalizedString(activeObjective.Instruction);
                string text = instruction + counter;

                SetBasicObjectiveText(objectiveIndex++, text, activeObjective.Complete, true);

                // Slot names start at 1, so slotIndex 0 maps to Objective1.
                UIWidget widget = Transform.FindIncludingInactive("Objective" + (slotIndex + 1)).GetComponent<UIWidget>();
                NGUIHelpers.SetActive(widget.gameObject, true);
            }

            // Hides the slots left over up to four. With 2 objectives, Objective3 and Objective4
            // are deactivated.
            for (; slotIndex < 4; ++slotIndex)
            {
                UIWidget widget = Transform.FindIncludingInactive("Objective" + (slotIndex + 1)).GetComponent<UIWidget>();
                NGUIHelpers.SetActive(widget.gameObject, false);
            }
        }

        protected override ulong StateValue
        {
            get
            {
                if (ClientRealmState.ActiveBattleQuest == null)
                {
                    return 0;
                }

                // Objective count goes from bit 48, completed count from bit 32, summed targets
                // from bit 16 and summed progress in the low bits. For example, 3 objectives with
                // 1 complete, targets 5+1+1=7 and progress 2+1+0=3 give (3<<48)|(1<<32)|(7<<16)|3.
                ulong value = ((ulong)ClientRealmState.ActiveBattleQuest.Objectives.Length) << 48;
                ulong completeCount = 0;
                ulong total = 0;
                ulong progress = 0;
                foreach (ActiveQuestObjective objective in ClientRealmState.ActiveBattleQuest.Objectives)
                {
                    if (objective.Complete)
                    {
                        ++completeCount;
                    }
                    total += (ulong)objective.TargetCount;
                    progress += (ulong)objective.Counter;
                }
                value |= (completeCount << 32);
                value |= (total << 16);
                value |= progress;

                return value;
            }
        }
    }
}
