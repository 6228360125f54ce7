/*
 * Runs a panel that lists the military units a recruitment building can produce, lets the player
 * pick one, and sends that choice on to recruiting, buying or crafting. The constructor finds the
 * panel's widgets once by child name and wires their click callbacks. Setup must run with the
 * building's cell before the panel is used: it resets the selection, clones one item per unit slot
 * and runs a zero-length frame update. Each PanelFrameStepUpdate then recomputes button visibility
 * and enabled states from realm state and the current selection, while clicking a unit only stores
 * it and refreshes the info area. The disabled-button handlers explain why an action is
 * unavailable through ClientRealmState.ShowMessage.
 */
using System;
using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public class UnitSelectionPanel : GamePanel
    {
        /// <summary>
        /// Every widget is looked up by child name, including inactive children, so the prefab
        /// hierarchy must keep these names. The "Unit" child is a template that is hidden here and
        /// later cloned by AddUnitItem.
        /// </summary>
        public UnitSelectionPanel(GamePanelManager panelManager)
            : base(panelManager, GamePanelType.UnitSelectionPanel)
        {
            m_headerLabel = TransformHelpers.FindIncludingInactive(Transform, "HeaderTitle").gameObject.GetComponent<UILabel>();
            m_cancelGameObject = TransformHelpers.FindIncludingInactive(Transform, "Cancel").gameObject;

            m_unitsGrid = TransformHelpers.FindIncludingInactive(Transform, "Units").GetComponent<UIGridExtended>();
            m_defaultUnitTransform = TransformHelpers.FindIncludingInactive(Transform, "Unit");
            // The template is deactivated so it never shows as a selectable unit itself; only its
            // clones are activated.
            NGUITools.SetActive(m_defaultUnitTransform.gameObject, false);

            m_nameTransform = TransformHelpers.FindIncludingInactive(Transform, "UnitNameLabel");
            m_infoTransform = TransformHelpers.FindIncludingInactive(Transform, "UnitInfoLabel");
            m_statsTransform = TransformHelpers.FindIncludingInactive(Transform, "Stats");
            m_nameLabel = m_nameTransform.GetComponent<UILabel>();
            m_infoLabel = m_infoTransform.GetComponent<UILabel>();
            // Each stat row is a numbered container whose text lives in a nested child named
            // "Label".
            m_attackLabel = TransformHelpers.FindIncludingInactive(TransformHelpers.FindIncludingInactive(Transform, "0Attack"), "Label").gameObject.GetComponent<UILabel>();
            m_defenceLabel = TransformHelpers.FindIncludingInactive(TransformHelpers.FindIncludingInactive(Transform, "1Defence"), "Label").gameObject.GetComponent<UILabel>();
            m_chargeLabel = TransformHelpers.FindIncludingInactive(TransformHelpers.FindIncludingInactive(Transform, "2Charge"), "Label").gameObject.GetComponent<UILabel>();
            m_rangeAttackLabel = TransformHelpers.FindIncludingInactive(TransformHelpers.FindIncludingInactive(Transform, "3RangeAttack"), "Label").gameObject.GetComponent<UILabel>();
            // The buy button gets no caption here, because its text comes from the separate
            // BuyLabel and BuyValueLabel set up below.
            m_buyButton = InitialiseButton("Buy", OnBuyButtonClicked, OnBuyButtonClickedWhenDisabled);
            m_craftButton = InitialiseButton("CraftButton", OnCraftButtonClicked, OnCraftButtonClickedWhenDisabled, LocalizedStringID.Crafting_Action_Craft);
            InitialiseLabel("BuyLabel", LocalizedStringID.UI_Action_Buy);
            m_buyValueLabel = GetLabel("BuyValueLabel");
            m_buyUnlockLabel = GetLabel("BuyUnlockLabel");
            // The unlock-requirements label stays hidden until UpdateUnitInfo selects a locked
            // unit.
            NGUITools.SetActive(m_buyUnlockLabel.gameObject, false);
            // Cancel is wired straight through UIButtonClick, so it has no disabled-click handler.
            m_cancelGameObject.GetComponent<UIButtonClick>().OnClicked = OnCancelClicked;
            m_confirmButton = InitialiseButton("Confirm", OnConfirmClicked, OnConfirmClickedWhenDisabled);
        }

        /// <summary>
        /// Prepares the panel for the given building cell. The cell is stored for later OnPickedUp
        /// and crafting calls and decides which units are listed.
        /// </summary>
        public void Setup(ClientGridCell cell)
        {
            m_selectedUnitType = UnitType.None;
            m_cell = cell;
            LocalizedStringID headerStringID = LocalizedStringID.None;
            // Cell types not listed here keep LocalizedStringID.None as the header ID.
            switch (cell.CellType)
            {
                case GridCellType.Barracks:
                    headerStringID = LocalizedStringID.Barracks_Name;
                    break;
                case GridCellType.ArcheryRange:
                    headerStringID = LocalizedStringID.Archery_Range_Name;
                    break;
                case GridCellType.KnightsQuarters:
                    headerStringID = LocalizedStringID.Knights_Quarters_Name;
                    break;
                case GridCellType.Stables:
                    headerStringID = LocalizedStringID.Stables_Name;
                    break;
                case GridCellType.Workshop:
                    headerStringID = LocalizedStringID.Workshop_Name;
                    break;
            }
            m_headerLabel.text = LanguageManager.GetLocalizedString(headerStringID);
            // Until a unit is picked, the name label shows the recruitment prompt instead of a
            // unit name.
            m_nameLabel.text = LanguageManager.GetLocalizedString(LocalizedStringID.UnitSelection_UnitRecruitment);
            ClearValues();

            // This rebuilds the item list from scratch, so calling Setup again for another
            // building replaces the previous items.
            InitializeUnitItems();

            // This performs initial tint calculations:
            PanelFrameStepUpdate(0f);
        }

        /// <summary>
        /// Called every frame. It recomputes all button states from scratch, so a change in gold,
        /// unlocks or unit limits shows up without reopening the panel.
        /// </summary>
        public override void PanelFrameStepUpdate(float deltaTime)
        {
            base.PanelFrameStepUpdate(deltaTime);

            // Highlights and padlocks are refreshed before the enabled states below.
            UpdateUnits();

            for (int unitItemIndex = 0; unitItemIndex < m_unitItems.Count; unitItemIndex++)
            {
                var unitItem = m_unitItems[unitItemIndex];
                // While the tutorial is active only the first slot stays clickable. For example,
                // in a Barracks only Swordsmen (index 0) is enabled and the other three items
                // route clicks to OnUnitClickedWhenDisabled.
                bool unitDisabledByTutorial = ClientRealmState.TutorialActive && unitItemIndex > 0;
                unitItem.Button.isEnabled = !unitDisabledByTutorial && unitItem.UnitType != UnitType.None;
            }

            // This stays false when nothing is selected, so the confirm check below also relies on
            // its own selection test.
            bool unitLimitReached = false;
            if (m_selectedUnitType != UnitType.None)
            {
                int unitCost = ClientRealmState.MilitaryUnitGoldCost(m_selectedUnitType);
                // The cost text is rebuilt every frame so it follows any change in the unit's gold
                // cost.
                m_buyValueLabel.text = unitCost + " <Gold>";

                unitLimitReached = ClientRealmState.MilitaryUnitLimitReached(m_selectedUnitType);
                // Buy needs enough gold and a free unit slot. For example, a cost of 300 with 250
                // gold disables it, and a click then goes to OnBuyButtonClickedWhenDisabled.
                m_buyButton.isEnabled = unitCost <= ClientRealmState.GetResourceAmount(ResourceType.Gold) && unitLimitReached == false;
                // Buy is visible only for premium units that are unlocked. This per-frame call
                // overrides the visibility that UpdateUnitInfo sets.
                NGUITools.SetActive(m_buyButton.gameObject, ClientRealmState.IsPremiumMilitaryUnit(m_selectedUnitType) && ClientRealmState.GatedContent.IsUnlocked(m_selectedUnitType));
            }
            // Confirm is the path for regular units and Buy/Craft the path for premium ones, so a
            // selected unit shows only one of the two. With no selection, Confirm is visible but
            // disabled.
            NGUITools.SetActive(m_confirmButton.gameObject, m_selectedUnitType == UnitType.None || !ClientRealmState.IsPremiumMilitaryUnit(m_selectedUnitType));
            // Confirm does not check gold here. A disabled click still reports missing gold
            // through OnConfirmClickedWhenDisabled.
            m_confirmButton.isEnabled =
                m_selectedUnitType != UnitType.None &&
                unitLimitReached == false &&
                ClientRealmState.IsPremiumMilitaryUnit(m_selectedUnitType) == false &&
                ClientRealmState.GatedContent.IsUnlocked(m_selectedUnitType);

            // The craft button is refreshed last, after the buy and confirm states are settled.
            UpdateCraftButton();
        }

        /// <summary>
        /// Shows the craft button only for a selected premium unit. It then enables the button only
        /// if a blacksmith is available, the item can be crafted and the blacksmith's craft menu
        /// action passes evaluation.
        /// </summary>
        private void UpdateCraftButton()
        {
            bool showCraftButton = m_selectedUnitType != UnitType.None && ClientRealmState.IsPremiumMilitaryUnit(m_selectedUnitType);
            m_craftButton.gameObject.SetActive(showCraftButton);
            if (showCraftButton)
            {
                bool craftUnlocked = ClientRealmState.GatedContent.IsUnlocked(GatedContentType.Crafting);
                // If a different cell is already crafting, the blacksmith is forced to null, which
                // keeps the button disabled.
                GridCell bestBlacksmith = (ClientRealmState.ActiveCraftingCell != null && ClientRealmState.ActiveCraftingCell != ClientRealmState.SelectedCell) ? null : ClientRealmState.GetBestCraftingBlacksmith();
                bool craftButtonEnabled = m_selectedUnitType != UnitType.None && bestBlacksmith != null &&
                    ClientRealmState.CanCraftItem(CraftingItemType.MilitaryUnit, m_selectedUnitType) &&
                    PlayerActionEvaluator.EvaluateStructureAction(ClientRealmState, bestBlacksmith, StructureCapability.CraftMenu, false).CanPerform;
                m_craftButton.isEnabled = craftButtonEnabled;
                UILabel craftLabel = TransformHelpers.FindIncludingInactive(m_craftButton.transform, "Label").GetComponent<UILabel>();
                // When crafting is still locked, the label shrinks from 66 to 34 and moves down 16
                // to leave room for the padlock. When unlocked, it fills the full height at y 0.
                craftLabel.height = craftUnlocked ? 66 : 34;
                Vector3 labelPosition = craftLabel.transform.localPosition;
                labelPosition.y = craftUnlocked ? 0 : -16;
                craftLabel.transform.localPosition = labelPosition;
                UISprite lockSprite = TransformHelpers.FindIncludingInactive(m_craftButton.transform, "Padlock").GetComponent<UISprite>();
                lockSprite.gameObject.SetActive(!craftUnlocked);
                // Showing or hiding the craft button changes its parent grid's contents, so the
                // grid is laid out again.
                m_craftButton.transform.parent.GetComponent<UIGridExtended>().Reposition();
            }
        }

        /// <summary>
        /// Chooses the message for a reached unit limit. Units present in the military config get
        /// the "unique" description; any other unit gets the insufficient limited-resource error.
        /// </summary>
        private LocalizedStringID UnitLimitReachedErrorStringID(UnitType unitType)
        {
            if (ClientRealmState.MilitaryConfig.HasUnit(unitType))
            {
                return LocalizedStringID.UnitSelection_Description_Unique;
            }
            return LocalizedStringID.Crafting_Error_Insufficient_Limited_Resource;
        }

        /// <summary>
        /// Shows the highlight only on the item matching the current selection and a padlock on
        /// every item whose unit is still gated.
        /// </summary>
        private void UpdateUnits()
        {
            // Update item highlights:
            foreach (var unitItem in m_unitItems)
            {
                NGUITools.SetActive(unitItem.HighlightSprite.gameObject, unitItem.UnitType == m_selectedUnitType);
                NGUITools.SetActive(unitItem.PadlockSprite.gameObject, !ClientRealmState.GatedContent.IsUnlocked(unitItem.UnitType));
            }
        }

        /// <summary>
        /// Resets the selection and puts "-" in every stat, info and cost label. It also hides the
        /// info, stats and buy widgets, so a reopened panel starts with no unit details.
        /// </summary>
        private void ClearValues()
        {
            m_selectedUnitType = UnitType.None;
            m_attackLabel.text = "-";
            m_defenceLabel.text = "-";
            m_chargeLabel.text = "-";
            m_rangeAttackLabel.text = "-";
            m_infoLabel.text = "-";
            m_buyValueLabel.text = "-";
            NGUITools.SetActive(m_infoTransform.gameObject, false);
            NGUITools.SetActive(m_statsTransform.gameObject, false);
            NGUITools.SetActive(m_buyButton.gameObject, false);
        }

        /// <summary>
        /// Closes this panel before opening the crafting menu for the best blacksmith. The selected
        /// unit is passed as an int item ID and this building's cell is passed along. If no
        /// blacksmith is found, nothing happens.
        /// </summary>
        void OnCraftButtonClicked(GameObject button)
        {
            GridCell blacksmithCell = ClientRealmState.GetBestCraftingBlacksmith();
            if (blacksmithCell != null)
            {
                GamePanelManager.HideCurrentPanel();
                GamePanelManager.TryShowCraftingItemMenuPanel(blacksmithCell, CraftingItemType.MilitaryUnit, (int)m_selectedUnitType, null, m_cell);
            }
        }

        /// <summary>
        /// Tests the reasons in a fixed order and reports only the first that applies: crafting
        /// locked, unit limit reached, another cell already crafting, no blacksmith, then the
        /// structure action's first error.
        /// </summary>
        private void OnCraftButtonClickedWhenDisabled(GameObject button)
        {
            string errorText = string.Empty;
            if (!ClientRealmState.GatedContent.IsUnlocked(GatedContentType.Crafting))
            {
                int reqLevel;
                LocalizedStringID reqText = ClientRealmState.GatedContent.UnlockRequirementsInfo(GatedContentType.Crafting, out reqLevel);
                // The unlock text is a format string that receives the required level.
                errorText = string.Format(LanguageManager.GetLocalizedString(reqText), reqLevel);
            }
            else if (ClientRealmState.MilitaryUnitLimitReached(m_selectedUnitType))
            {
                errorText = LanguageManager.GetLocalizedString(LocalizedStringID.UnitSelection_Description_Unique);
            }
            else if (ClientRealmState.ActiveCraftingCell != null && ClientRealmState.ActiveCraftingCell != ClientRealmState.SelectedCell)
            {
                errorText = LanguageManager.GetLocalizedString(LocalizedStringID.Crafting_Message_AlreadyCrafting);
            }
            else
            {
                GridCell blacksmithCell = ClientRealmState.GetBestCraftingBlacksmith();
                if (blacksmithCell == null)
                {
                    errorText = LanguageManager.GetLocalizedString(LocalizedStringID.Crafting_Message_NoActiveBlacksmith);
                }
                else
                {
                    // Once the earlier checks pass, the reason comes from the same
                    // structure-action evaluation that UpdateCraftButton uses to enable the
                    // button.
                    errorText = PlayerActionEvaluator.EvaluateStructureAction(ClientRealmState, blacksmithCell, StructureCapability.CraftMenu, false).FirstError;
                }
            }
            // If no reason was found, no message is shown.
            if (!String.IsNullOrEmpty(errorText))
            {
                ClientRealmState.ShowMessage(errorText, false, 0, true);
            }
        }

        /// <summary>
        /// Buying ends the same way as confirming: the panel closes first, then the realm receives
        /// the cell and the chosen unit type.
        /// </summary>
        private void OnBuyButtonClicked(GameObject button)
        {
            GamePanelManager.HideCurrentPanel();
            ClientRealmState.OnPickedUp(m_cell, m_selectedUnitType);
        }

        /// <summary>
        /// The limit check comes first. The gold comparison uses the PurchaseCost of the unit's
        /// level-0 setup, and the shortfall is shown as a formatted cost string.
        /// </summary>
        private void OnBuyButtonClickedWhenDisabled(GameObject button)
        {
            string errorText = string.Empty;
            if (ClientRealmState.MilitaryUnitLimitReached(m_selectedUnitType))
            {
                errorText = LanguageManager.GetLocalizedString(UnitLimitReachedErrorStringID(m_selectedUnitType));
            }
            else
            {
                BattleSystemSetup.UnitSetup setup = m_clientRealm.BattleSystemSettings.GetUnitSetup(m_selectedUnitType, 0);
                if (setup.PurchaseCost > ClientRealmState.GetResourceAmount(ResourceType.Gold))
                {
                    errorText = string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Cost_Message_InsufficientFunds_extended),
                        ClientRealmState.CreateCostString(new ConstructionCost(ResourceType.Gold, setup.PurchaseCost)));
                }
            }
            ClientRealmState.ShowMessage(errorText, false, 0, true);
        }

        /// <summary>
        /// Hides the panel before handing the cell and selected unit to OnPickedUp.
        /// </summary>
        private void OnConfirmClicked(GameObject button)
        {
            GamePanelManager.HideCurrentPanel();

            ClientRealmState.OnPickedUp(m_cell, m_selectedUnitType);
        }

        /// <summary>
        /// Reports why Confirm is disabled. It checks in order: no selection, unit still gated,
        /// unit limit reached, then not enough gold for the level-0 purchase cost.
        /// </summary>
        private void OnConfirmClickedWhenDisabled(GameObject button)
        {
            string errorText = string.Empty;
            if (m_selectedUnitType != UnitType.None)
            {
                if (!ClientRealmState.GatedContent.IsUnlocked(m_selectedUnitType))
                {
                    GatedContentType contentType = ClientRealmState.GatedContent.UnitToContentType(m_selectedUnitType);
                    errorText = ClientRealmState.ClientGatedContent.UnlockRequirementsText(contentType);
                }
                else
                {
                    if (ClientRealmState.MilitaryUnitLimitReached(m_selectedUnitType))
                    {
                        errorText = LanguageManager.GetLocalizedString(UnitLimitReachedErrorStringID(m_selectedUnitType));
                    }
                    else
                    {
                        BattleSystemSetup.UnitSetup setup = m_clientRealm.BattleSystemSettings.GetUnitSetup(m_selectedUnitType, 0);
                        if (setup.PurchaseCost > ClientRealmState.GetResourceAmount(ResourceType.Gold))
                        {
                            errorText = string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Cost_Message_InsufficientFunds_extended),
                                ClientRealmState.CreateCostString(new ConstructionCost(ResourceType.Gold, setup.PurchaseCost)));
                        }
                    }
                }
            }
            else
            {
                // With no selection, the message repeats the recruitment prompt that the name
                // label shows.
                errorText = LanguageManager.GetLocalizedString(LocalizedStringID.UnitSelection_UnitRecruitment);
            }
            ClientRealmState.ShowMessage(errorText, false, 0, true);
        }

        private void OnCancelClicked(GameObject button)
        {
            GamePanelManager.HideCurrentPanel();
        }

        /// <summary>
        /// Only stores the selection and refreshes the info area. Highlights and button states
        /// catch up on the next PanelFrameStepUpdate.
        /// </summary>
        private void OnUnitClicked(GameObject button)
        {
            m_selectedUnitType = GetUnitType(button);
            UpdateUnitInfo();
        }

        /// <summary>
        /// Finds the item by comparing the clicked GameObject with each item's button object. It
        /// returns UnitType.None for a button that is not in the list.
        /// </summary>
        private UnitType GetUnitType(GameObject button)
        {
            foreach (var unitItem in m_unitItems)
            {
                if (unitItem.Button.gameObject == button)
                {
                    return unitItem.UnitType;
                }
            }
            return UnitType.None;
        }

        private void OnUnitClickedWhenDisabled(GameObject button)
        {
            UnitType unitType = GetUnitType(button);
            if (unitType != UnitType.None)
            {
                // This uses the ShowMessage overload that takes a string ID rather than a
                // formatted string.
                ClientRealmState.ShowMessage(UnitLimitReachedErrorStringID(unitType), false, 0f);
            }
        }

        /// <summary>
        /// Maps a slot index to the unit shown in that slot for the current building. Past the last
        /// slot, or for any other cell type, it returns UnitType.None. For example, a Barracks has
        /// slots 0 to 3, and index 4 returns None.
        /// </summary>
        private UnitType GetUnitTypeInSlotIndex(int unitIndex)
        {
            switch (m_cell.CellType)
            {
                case GridCellType.Barracks:
                    switch (unitIndex)
                    {
                        case 0:
                            return UnitType.Swordsmen;
                        case 1:
                            return UnitType.Spearmen;
                        case 2:
                            return UnitType.Macemen;
                        case 3:
                            return UnitType.Axemen;
                    }
                    break;

                case GridCellType.KnightsQuarters:
                    switch (unitIndex)
                    {
                        case 0:
                            return UnitType.LongswordKnights;
                        case 1:
                            return UnitType.GreatswordKnights;
                        case 2:
                            return UnitType.GreataxeKnights;
                    }
                    break;

                case GridCellType.Stables:
                    switch (unitIndex)
                    {
                        case 0:
                            return UnitType.LightCavalry;
                        case 1:
                            return UnitType.MediumCavalry;
                        case 2:
                            return UnitType.KnightsCavalry;
                    }
                    break;

                case GridCellType.ArcheryRange:
                    switch (unitIndex)
                    {
                        case 0:
                            return UnitType.LongbowArchers;
                        case 1:
                            return UnitType.JavelinThrowers;
                        case 2:
                            return UnitType.CompositeBowArchers;
                        case 3:
                            return UnitType.Crossbowmen;
                    }
                    break;

                case GridCellType.Workshop:
                    switch (unitIndex)
                    {
                        case 0:
                            return UnitType.Ballista;
                        case 1:
                            return UnitType.Mangonel;
                        case 2:
                            return UnitType.Trebuchet;
                    }
                    break;
            }
            return UnitType.None;
        }

        /// <summary>
        /// Fills the name, description and stats for the current selection and shows the unlock
        /// requirements when the unit is gated.
        /// </summary>
        private void UpdateUnitInfo()
        {
            bool unitSelected = (m_selectedUnitType != UnitType.None);
            NGUITools.SetActive(m_nameTransform.gameObject, unitSelected);
            NGUITools.SetActive(m_infoTransform.gameObject, unitSelected);
            if (unitSelected == true)
            {
                m_nameLabel.text = ClientRealmState.GetUnitNameString(m_selectedUnitType);
                m_infoLabel.text = ClientRealmState.GetUnitDescriptionString(m_selectedUnitType);

                bool unitLocked = !ClientRealmState.GatedContent.IsUnlocked(m_selectedUnitType);
                NGUITools.SetActive(m_buyUnlockLabel.gameObject, unitLocked);
                if (unitLocked)
                {
                    GatedContentType contentType = ClientRealmState.GatedContent.UnitToContentType(m_selectedUnitType);
                    m_buyUnlockLabel.text = ClientRealmState.ClientGatedContent.UnlockRequirementsText(contentType);
                }

                // Artillery units show no stats block and no buy button; both are hidden below.
                bool isArtillery = UnitTypeInfo.IsArtillery(m_selectedUnitType);
                if (isArtillery == false)
                {
                    // Stats are read from the unit's level-0 setup.
                    BattleSystemSetup.UnitSetup unitSetup = m_clientRealm.BattleSystemSettings.GetUnitSetup(m_selectedUnitType, 0);

                    m_attackLabel.text = unitSetup.Attack.ToString();
                    m_defenceLabel.text = unitSetup.Defence.ToString();
                    m_chargeLabel.text = unitSetup.Charge.ToString();
                    // The range row is visible only for ranged units. Its label is written only
                    // when RangeAttack is above 0; otherwise it keeps its earlier text.
                    NGUITools.SetActive(TransformHelpers.FindIncludingInactive(Transform, "3RangeAttack").gameObject, UnitTypeInfo.IsRangedUnit(m_selectedUnitType));
                    if (unitSetup.RangeAttack > 0)
                    {
                        m_rangeAttackLabel.text = unitSetup.RangeAttack.ToString();
                    }
                }
                NGUITools.SetActive(m_statsTransform.gameObject, isArtillery == false);
                NGUITools.SetActive(m_buyButton.gameObject, isArtillery == false);
            }
            // The stats grid is laid out again after any row has been shown or hidden, even when
            // nothing is selected.
            m_statsTransform.GetComponent<UIGridExtended>().Reposition();
        }

        /// <summary>
        /// Rebuilds the item list by asking GetUnitTypeInSlotIndex for slots 0, 1, 2 and so on
        /// until it gets the first None. For example, a Workshop adds Ballista, Mangonel and
        /// Trebuchet, then stops at index 3. A cell type without slots adds nothing.
        /// </summary>
        private void InitializeUnitItems()
        {
            ClearAllUnitItems();

            UnitType unitType;
            int unitIndex = 0;
            do
            {
                unitType = GetUnitTypeInSlotIndex(unitIndex);
                if (unitType != UnitType.None)
                {
                    AddUnitItem(unitType);
                }
                unitIndex++;
            } while (unitType != UnitType.None);

            // Applies the first highlights and padlocks before the grid lays out the new items.
            UpdateUnits();

            m_unitsGrid.Reposition();
        }

        /// <summary>
        /// Destroys the clones from any earlier Setup so that items do not pile up across openings.
        /// </summary>
        private void ClearAllUnitItems()
        {
            foreach (var unitItem in m_unitItems)
            {
                NGUITools.Destroy(unitItem.Transform.gameObject);
            }
            m_unitItems.Clear();
        }

        /// <summary>
        /// Clones the hidden template under the grid and names it by position, for example "Unit0"
        /// for the first item. List order therefore matches slot order, which the tutorial rule
        /// relies on.
        /// </summary>
        private void AddUnitItem(UnitType unitType)
        {
            Transform unitTransform = NGUITools.AddChild(m_unitsGrid.gameObject, m_defaultUnitTransform.gameObject).transform;
            unitTransform.name = "Unit" + m_unitItems.Count;
            // The clone copies the template's inactive state, so it has to be switched on here.
            NGUITools.SetActive(unitTransform.gameObject, true);

            UnitItem unitItem = new UnitItem()
            {
                UnitType = unitType,
                Transform = unitTransform,
                Button = unitTransform.GetComponent<UIButton>(),
                PortraitSprite = TransformHelpers.FindIncludingInactive(unitTransform, "Portrait").GetComponent<UISprite>(),
                HighlightSprite = TransformHelpers.FindIncludingInactive(unitTransform, "Highlight").GetComponent<UISprite>(),
                PadlockSprite = TransformHelpers.FindIncludingInactive(unitTransform, "Padlock").GetComponent<UISprite>(),
            };
            unitItem.PortraitSprite.spriteName = UnitTypeInfo.GetPortraitSpriteName(unitType);
            unitItem.Transform.GetComponent<UIButtonClick>().OnClicked = OnUnitClicked;
            unitItem.Transform.GetComponent<UIButtonClick>().OnClickedDisabled = OnUnitClickedWhenDisabled;
            // Clearing the tween target stops NGUI from colour-tweening this button on hover and
            // press.
            unitItem.Button.tweenTarget = null;

            m_unitItems.Add(unitItem);
        }

        /// <summary>
        /// Holds the widgets of one cloned unit item together with the unit type it represents.
        /// </summary>
        private class UnitItem
        {
            public UnitType UnitType;
            public Transform Transform;
            public UIButton Button;
            public UISprite PortraitSprite;
            public UISprite HighlightSprite;
            public UISprite PadlockSprite;
        }

        private UIButton m_confirmButton;
        private GameObject m_cancelGameObject;
        private UILabel m_headerLabel;
        private UILabel m_nameLabel;
        private UILabel m_infoLabel;
        private UILabel m_attackLabel;
        private UILabel m_defenceLabel;
        private UILabel m_chargeLabel;
        private UILabel m_rangeAttackLabel;
        /// <summary>
        /// UnitType.None means no unit is selected. Set by Setup, ClearValues and OnUnitClicked.
        /// </summary>
        private UnitType m_selectedUnitType;
        /// <summary>
        /// The building cell given to Setup; it decides the slot list and is passed on when
        /// recruiting or crafting.
        /// </summary>
        private ClientGridCell m_cell;
        private UIButton m_buyButton;
        private UIButton m_craftButton;
        private UILabel m_buyValueLabel;
        private UILabel m_buyUnlockLabel;

        /// <summary>
        /// Owned clones in slot order. ClearAllUnitItems destroys their GameObjects before a
        /// rebuild.
        /// </summary>
        private readonly List<UnitItem> m_unitItems = new List<UnitItem>();

        private Transform m_statsTransform;
        private Transform m_infoTransform;
        private Transform m_nameTransform;

        private UIGridExtended m_unitsGrid;
        /// <summary>
        /// Inactive template that AddUnitItem clones for each unit slot.
        /// </summary>
        private Transform m_defaultUnitTransform;
    }
}
