/*
 * Shows one military unit and lets the player spend its experience on rank, stat and skill
 * upgrades and buy or equip items for each equipment slot tab. The constructor finds widgets by
 * scene object name once; Setup binds a unit, chooses the back-button behaviour and resets the
 * selection; PanelFrameStepUpdate then re-reads the unit by ID and rebuilds the sections from it.
 * Click handlers either record a selection in fields that the per-frame update reads (tab, row,
 * upgradable type, stat type, skill index) or issue a command through ClientRealmState. Setup must
 * run before any frame update, because m_unit, m_unitSetup and m_selectedStatButtonTransform are
 * unset until then.
 */
using KingdomsRealm;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

namespace KingdomsClient
{
    /// <summary>
    /// Members such as ClientRealmState, LanguageManager, m_clientRealm, Transform, GetLabel,
    /// GetSprite, InitialiseLabel and InitialiseButton are not declared in this class, which is not
    /// partial, so they come from GamePanel.
    /// </summary>
    public class UnitCustomizationPanel : GamePanel
    {
        /// <summary>
        /// Looks up the panel's widgets by scene object name and wires click handlers. Many names
        /// carry an index prefix such as "0Equipment" or "2SkillButton", and the handlers later
        /// switch on those exact names, so renaming an object in the scene breaks the match without
        /// any compile error.
        /// </summary>
        public UnitCustomizationPanel(GamePanelManager panelManager)
            : base(panelManager, GamePanelType.UnitCustomizationPanel)
        {
            SetTitle(LocalizedStringID.UnitCustomise_Title);

            m_unitNameLabel = GetLabel("LeftSectionTitleLabel");
            m_unitExperience = GetLabel("MiddleTitleLabel");
            m_unitDetailsStatusLabel = GetLabel("StatusValue");
            m_unitDetailsCountLabel = GetLabel("RankValue");
            m_unitDetailsAttack = GetLabel("AttackValue");
            m_unitDetailsDefence = GetLabel("DefenceValue");
            m_unitDetailsCharge = GetLabel("ChargeValue");
            m_unitDetailsRangeValue = GetLabel("RangeAttackValue");
            m_unitDescriptionText = GetLabel("UnitDescriptionLabel");
            m_unitDetailsRangeIcon = GetSprite("5RangeAttackIcon");
            m_unitPortraitSprite = GetSprite("Thumbnail");

            InitialiseLabel("RightSectionTitleLabel", LocalizedStringID.UnitCustomise_Header_Equipment);
            InitialiseLabel("0StatusLabel", LocalizedStringID.UnitCustomise_SubHeader_Status);
            InitialiseLabel("1RankLabel", LocalizedStringID.UnitCustomise_SubHeader_Soldiers);
            InitialiseLabel("SkillsTitleLabel", LocalizedStringID.UnitCustomise_SubHeader_Skills);

            // Five slot tabs, named "0Equipment" to "4Equipment"; the array size, this loop bound
            // and the loop in UpdateCenterTabs must all stay at 5.
            for (int i = 0; i < 5; i++)
            {
                m_equipmentTabs[i] = new EquipmentTab()
                {
                    Background = TransformHelpers.FindIncludingInactive(Transform, i + "Equipment").GetComponent<UIWidget>(),
                    Icon = GetSprite(i + "EquipmentIcon"),
                    Pip = GetSprite(i + "EquipmentPip"),
                };
                // All five tabs share one handler, which tells them apart by button.name.
                m_equipmentTabs[i].Background.GetComponent<UIButtonClick>().OnClicked = OnEquipmentTabClicked;
            }

            // Four candidate rows per tab; Row records the row's index, which later picks the item
            // via GetEquipmentItemType(unitType, tab, row).
            for (int i = 0; i < 4; i++)
            {
                var equipmentRow = new EquipmentRow()
                {
                    Transform = TransformHelpers.FindIncludingInactive(Transform, i + "RowElement").transform,
                    Background = GetSprite(i + "RowBackground"),
                    UpgradeValue = GetLabel(i + "RowUpgradeValue"),
                    Title = GetLabel(i + "RowTitle"),
                    FlavorText = GetLabel(i + "RowFlavorText"),
                    Button = TransformHelpers.FindIncludingInactive(Transform, i + "RowButton").GetComponent<UIButton>(),
                    BuyLabel = InitialiseLabel(i + "RowBuyLabel", LocalizedStringID.UI_Action_Buy),
                    EquippedLabel = InitialiseLabel(i + "RowDoneLabel", LocalizedStringID.UnitCustomise_Header_Equipment),
                    Row = i
                };
                // A click on a row's background goes to OnSelectRow, which looks the clicked
                // object up in m_rowDictionary to recover the row index.
                equipmentRow.Background.GetComponent<UIButtonClick>().OnClicked = OnSelectRow;
                // EquipmentRow is a struct, so the dictionary keeps a copy taken here; later
                // writes to m_equipmentRows[i], such as EquipmentItemType, do not reach it.
                // OnSelectRow only reads Row, which is i in both copies.
                m_rowDictionary[equipmentRow.Background.gameObject] = equipmentRow;
                m_equipmentRows[i] = equipmentRow;
            }
            m_equipmentGrid = TransformHelpers.FindIncludingInactive(Transform, "RowGrid").GetComponent<UIGridExtended>();

            // Upgradables - Buttons
            m_rankButton = CreateUpgradeButton("RankButton", "RankButtonIcon", "RankButtonValue");
            // The object names given here must match the cases in OnUpgradeButtonClicked, because
            // CreateUpgradeButton wires every button to that one handler.
            m_attackButton = CreateUpgradeButton("0StatButton", "0StatButtonIcon", "0StatButtonValue");
            m_defenceButton = CreateUpgradeButton("1StatButton", "1StatButtonIcon", "1StatButtonValue");
            m_chargeButton = CreateUpgradeButton("2StatButton", "2StatButtonIcon", "2StatButtonValue");
            m_rangeAttackButton = CreateUpgradeButton("3StatButton", "3StatButtonIcon", "3StatButtonValue");

            // Only the three skill buttons get a padlock sprite; the rank and stat buttons keep a
            // null PadLock, and UpdateUpgradablesSection only touches the padlocks of skill
            // buttons.
            m_skillButton0 = CreateUpgradeButton("0SkillButton", "0SkillButtonIcon", "0SkillButtonValue", "0SkillButtonPadLock");
            m_skillButton1 = CreateUpgradeButton("1SkillButton", "1SkillButtonIcon", "1SkillButtonValue", "1SkillButtonPadLock");
            m_skillButton2 = CreateUpgradeButton("2SkillButton", "2SkillButtonIcon", "2SkillButtonValue", "2SkillButtonPadLock");

            // The eight buttons are gathered so UpdateCenterTabs can highlight the selected one in
            // a single loop over indices 0 to 7.
            m_statButtons[0] = m_rankButton;
            m_statButtons[1] = m_attackButton;
            m_statButtons[2] = m_defenceButton;
            m_statButtons[3] = m_chargeButton;
            m_statButtons[4] = m_rangeAttackButton;
            m_statButtons[5] = m_skillButton0;
            m_statButtons[6] = m_skillButton1;
            m_statButtons[7] = m_skillButton2;
            
            m_skillOrLabel[0] = GetLabel("SkillOrLabel0");
            m_skillOrLabel[1] = GetLabel("SkillOrLabel1");
            m_skillOrLabel[2] = GetLabel("SkillOrLabel2");

            // Three separator objects head the groups of rows labelled equipped, equippable and
            // purchasable just below; UpdateEquipmentSection shows each one only while its group
            // has at least one visible row.
            m_skillSeparator[0] = TransformHelpers.FindIncludingInactive(Transform, "0Row");
            m_skillSeparator[1] = TransformHelpers.FindIncludingInactive(Transform, "1Row");
            m_skillSeparator[2] = TransformHelpers.FindIncludingInactive(Transform, "2Row");

            InitialiseLabel("0RowLabel", LocalizedStringID.UnitCustomise_SubHeader_Equipped);
            InitialiseLabel("1RowLabel", LocalizedStringID.UnitCustomise_SubHeader_Equippable);
            InitialiseLabel("2RowLabel", LocalizedStringID.UnitCustomise_SubHeader_Purchasable);

            m_skillOrLabel[0].text = LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skills_Or);
            m_skillOrLabel[1].text = LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skills_Or);
            m_skillOrLabel[2].text = LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skills_Or);

            TransformHelpers.FindIncludingInactive(Transform, "StatsTitleLabel").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_SubHeader_Attributes);
            TransformHelpers.FindIncludingInactive(Transform, "RankTitleLabel").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_SubHeader_Rank);
            
            m_upgradeTitle = TransformHelpers.FindIncludingInactive(Transform, "UpgradeTitle").GetComponent<UILabel>();
            m_upgradeFlavorText = TransformHelpers.FindIncludingInactive(Transform, "UpgradeDescriptionLabel").GetComponent<UILabel>();
            m_upgradeExperienceValue = TransformHelpers.FindIncludingInactive(Transform, "UpgradeButtonExpValue").GetComponent<UILabel>();
            m_statsGrid = TransformHelpers.FindIncludingInactive(Transform, "StatsGrid").GetComponent<UIGridExtended>();
            m_skillsGrid = TransformHelpers.FindIncludingInactive(Transform, "SkillsGrid").GetComponent<UIGridExtended>();
            
            m_unitDetailsGrid = TransformHelpers.FindIncludingInactive(Transform, "Content").GetComponent<UIGridExtended>();
            m_buttonGrid = TransformHelpers.FindIncludingInactive(Transform, "Buttons").GetComponent<UIGridExtended>();
            m_backOrExitButton = TransformHelpers.FindIncludingInactive(Transform, "BackOrExit").GetComponent<UIButtonClick>();

            // InitialiseButton takes one handler for clicks while the button is enabled and
            // another for clicks while it is disabled; the second handler explains to the player
            // why the action is not possible.
            m_upgradeButton = InitialiseButton("2UpgradeButton", OnUpgradeConfirmButtonClicked, OnUpgradeSkillClickedWhenDisabled, LocalizedStringID.UI_Action_Upgrade);

	        m_buyButton = InitialiseButton("4BuyButton", OnBuyClicked, OnBuyClickedWhenDisabled);
            m_buyButtonValue = GetLabel("4BuyButtonValue");
            m_buyButtonStatus = GetLabel("4BuyButtonStatus");
            m_buyButtonLabel = InitialiseLabel("4BuyButtonLabel", LocalizedStringID.UI_Action_Buy);

	        // The three tier words are looked up once here and prefixed to base equipment names in
	        // GetEquipmentTitle (T1 uses the first, T2 the second, T3 the third).
	        m_superiorText = LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Equipment_Superior);
	        m_epicText = LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Equipment_Epic);
	        m_legendaryText = LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Equipment_Legendary);

            m_craftButton = InitialiseButton("CraftButton", OnCraftButtonClicked, OnCraftButtonClickedDisabled, LocalizedStringID.Crafting_Action_Craft);

        }

	    /// <summary>
	    /// Stores the index of the clicked row, or -1 when the object is not a known row
	    /// background. The value is replaced whenever a tab is clicked, because
	    /// OnEquipmentTabClicked resets it to GetSelectedDefaultRow.
	    /// </summary>
	    void OnSelectRow(GameObject button)
	    {
            if (m_rowDictionary.ContainsKey(button))
	            m_selectedEquipmentRow = m_rowDictionary[button].Row;
	        else
	            m_selectedEquipmentRow = -1;
	    }

        /// <summary>
        /// Builds the button, icon and value-label bundle for one upgradable and routes its clicks
        /// to OnUpgradeButtonClicked.
        /// </summary>
        StatButton CreateUpgradeButton(string button, string icon, string label, string padLock = null)
        {
	        StatButton statButton = new StatButton()
	        {
		        Button = TransformHelpers.FindIncludingInactive(Transform, button).GetComponent<UIButton>(),
		        Icon = TransformHelpers.FindIncludingInactive(Transform, icon).GetComponent<UISprite>(),
		        UpgradeLabel = TransformHelpers.FindIncludingInactive(Transform, label).GetComponent<UILabel>()	        
	        };
	        // PadLock stays null unless a padlock name is given; with the default null argument
	        // nothing is looked up.
	        if (padLock != null )
		        statButton.PadLock = TransformHelpers.FindIncludingInactive(Transform, padLock).GetComponent<UISprite>();

            statButton.Button.GetComponent<UIButtonClick>().OnClicked = OnUpgradeButtonClicked;
            return statButton;
        }

        /// <summary>
        /// Binds the panel to a unit and resets the selection and layout. It must be called before
        /// the first PanelFrameStepUpdate, which reads m_unit, m_unitSetup and the selected button
        /// fields set here.
        /// </summary>
        public void Setup(MilitaryConfig.Unit unit, bool returnToArmySetupScreen)
        {
            // Only the ID is kept for later frames; PanelFrameStepUpdate uses it to fetch the
            // current unit again so that upgrades or purchases issued from this panel appear once
            // the realm state changes.
            m_unitID = unit.ID;
            m_unit = ClientRealmState.MilitaryConfig.GetUnit(m_unitID);
            // m_unitSetup comes from the unit type with a fixed second argument of 0. It supplies
            // the skill list and the base weapon, armour, shield and range-weapon types used by
            // the skill buttons and the equipment titles.
            m_unitSetup = m_clientRealm.BattleSystemSettings.GetUnitSetup(unit.Type, 0);
            m_returnToArmySetupScreen = returnToArmySetupScreen;

            // With returnToArmySetupScreen true the button gets the back sprite and reopens the
            // army tab of the setups panel group; with false it gets the cancel sprite and only
            // hides this panel.
            m_backOrExitButton.GetComponent<UISprite>().spriteName = returnToArmySetupScreen ? "RE_menu_button_back" : "RE_panel_cancel_button";
            if (m_returnToArmySetupScreen)
            {
                m_backOrExitButton.OnClicked = OnBackToArmyClicked;
            }
            else
            {
                m_backOrExitButton.OnClicked = OnBackToRealmClicked;
            }

            m_unitPortraitSprite.spriteName = UnitTypeInfo.GetPortraitSpriteName(m_unit.Type);

            // GetRankIconSprite only maps rank indices 0 to 2; any other index gives a null sprite
            // name.
            m_rankButton.Icon.spriteName = GetRankIconSprite(m_unit.RankIndex);

            // Must follow the assignments of m_unit and m_unitSetup above, since the method reads
            // both skill ranks and the configured skill list.
            HideAndRepositionSkillButtons();

            m_unitDescriptionText.text = ClientRealmState.GetUnitDescriptionString(m_unit.Type);

            // turn all the buttons off
            m_upgradeButton.isEnabled = false;
            // The row buttons start disabled and Row is re-set to match the array index.
            for (int i = 0; i < 4; ++i)
            {
                m_equipmentRows[i].Row = i;
                m_equipmentRows[i].Button.isEnabled = false;
            }

            // The panel opens with the rank button selected, so the upgrade area first shows rank
            // information and cost.
            m_selectedStatButtonTransform = m_rankButton.Button.gameObject;
            m_selectedUpgradableType = UpgradableType.Rank;

            for (int i = 0; i < 5; i++)
            {
                // The overbright test here uses whichever tab was selected before this call, since
                // m_selectedEquipmentTab is only reset further down; UpdateCenterTabs recomputes
                // both icon and highlight during the frame update at the end of this method.
                m_equipmentTabs[i].Icon.spriteName = GetSpriteNameForEquipmentTab(i);
                m_equipmentTabs[i].Icon.overbright = (i == m_selectedEquipmentTab ? 1 : 0);
            }

            m_equipmentGrid.animateSmoothly = false;

			// The range-attack value, its icon and its upgrade button are visible only for ranged
			// unit types; the two grids are re-laid out after the visibility change.
			if (UnitTypeInfo.IsRangedUnit(m_unit.Type))
            {
                NGUITools.SetActive(m_unitDetailsRangeIcon.gameObject, true);
				NGUITools.SetActive(m_rangeAttackButton.Button.gameObject, true);
                NGUITools.SetActive(m_unitDetailsRangeValue.gameObject, true);
            }
            else
            {
                NGUITools.SetActive(m_unitDetailsRangeIcon.gameObject, false);
				NGUITools.SetActive(m_rangeAttackButton.Button.gameObject, false);
                NGUITools.SetActive(m_unitDetailsRangeValue.gameObject, false);
            }

            m_unitDetailsGrid.Reposition();
            m_statsGrid.Reposition();

            // Resets to the first tab, then OnEquipmentTabClicked(null) keeps that tab, loads the
            // four rows' item types for it and replaces row 0 with the row matching the unit's
            // equipped item.
            m_selectedEquipmentTab = 0;
            m_selectedEquipmentRow = 0;
            OnEquipmentTabClicked(null);

            // Super hack so that UI indicators on the tab are updated straight away
            PanelFrameStepUpdate(0);
        }

        /// <summary>
        /// The enabled state and the padlock are decided separately. Enabled needs a blacksmith
        /// cell that may open the craft menu; no cell is chosen while a different cell than the
        /// selected one is crafting. Locked depends only on whether crafting is unlocked.
        /// </summary>
        void UpdateCraftButton()
        {
            bool locked = !ClientRealmState.GatedContent.IsUnlocked(GatedContentType.Crafting);
            GridCell blacksmithCell = ClientRealmState.ActiveCraftingCell != null && ClientRealmState.ActiveCraftingCell != ClientRealmState.SelectedCell ? null : ClientRealmState.GetBestCraftingBlacksmith();
            bool enable = blacksmithCell != null && KingdomsRealm.PlayerActionEvaluator.EvaluateStructureAction(ClientRealmState, blacksmithCell, KingdomsRealm.StructureCapability.CraftMenu, false).CanPerform;

            m_craftButton.isEnabled = enable;

            var label = TransformHelpers.FindIncludingInactive(m_craftButton.transform, "Label").GetComponent<UILabel>();
            // While locked, the label shrinks from height 66 to 34 and moves down 16 units, and
            // the padlock sprite is shown; when unlocked it gets back full height at y 0.
            label.height = locked ? 34 : 66;
            var newPosition = label.transform.localPosition;
            newPosition.y = locked ? -16 : 0;
            label.transform.localPosition = newPosition;
            
            var padlock = TransformHelpers.FindIncludingInactive(m_craftButton.transform, "Padlock").GetComponent<UISprite>();
            padlock.gameObject.SetActive(locked);
        }

        /// <summary>
        /// Before any skill is bought, every skill the unit setup defines gets a visible button.
        /// Once any of the three skill ranks is above 0, only skills with a rank above 0 stay
        /// visible. Example: two configured skills with ranks {0, 1}: button 0 is hidden, button 1
        /// is shown, and button 2 is hidden because 2 is not below Skills.Length.
        /// </summary>
        void HideAndRepositionSkillButtons()
        {
            bool firstSkillBought = false;
            // GetSkillRank is asked for indices 0 to 2 whatever the number of configured skills.
            for (int i = 0; i < 3; ++i)
            {
                var rank = m_unit.GetSkillRank(i);
                if (rank > 0)
                {
                    firstSkillBought = true;
                    break;
                }
            }

            var skillButtons = new StatButton[3];
            skillButtons[0] = m_skillButton0;
            skillButtons[1] = m_skillButton1;
            skillButtons[2] = m_skillButton2;
            for (int i = 0; i < 3; ++i)
            {
                if (i >= m_unitSetup.Skills.Length)
                {
                    NGUITools.SetActive(skillButtons[i].Button.gameObject, false);
                }
                else if (m_unit.GetSkillRank(i) > 0 || !firstSkillBought)
                {
                    // The icon is set only for buttons that end up visible.
                    skillButtons[i].Icon.GetComponent<UISprite>().spriteName = SkillTypeInfo.RealmSpriteName(m_unitSetup.Skills[i].Type, false);
                    NGUITools.SetActive(skillButtons[i].Button.gameObject, true);
                }
                else
                {
                    NGUITools.SetActive(skillButtons[i].Button.gameObject, false);
                }
            }
            // UpdateUpgradablesSection sets the "or" labels from the skill count on every frame
            // and then calls this method, so once any skill is bought the labels end each frame
            // hidden.
            if (firstSkillBought)
            {
                NGUITools.SetActive(m_skillOrLabel[0].gameObject, false);
                NGUITools.SetActive(m_skillOrLabel[1].gameObject, false);
                NGUITools.SetActive(m_skillOrLabel[2].gameObject, false);
            }
            m_skillsGrid.Reposition();
        }

        /// <summary>
        /// Sends the upgrade for the current selection to the realm state; the panel changes no
        /// local data and picks up the result when PanelFrameStepUpdate next fetches the unit. With
        /// UpgradableType.None nothing is sent.
        /// </summary>
        void OnUpgradeConfirmButtonClicked(GameObject button)
        {
            switch (m_selectedUpgradableType)
            {
                case UpgradableType.Rank:
                    ClientRealmState.IssueUpgradeRank(m_unit.ID);
                    break;
                case UpgradableType.Stat:
                    ClientRealmState.IssueUpgradeStat(m_unit.ID, m_selectedStatType);
                    break;
                case UpgradableType.Skill:
                    // m_selectedSkillIndex must be below Skills.Length; a selection can only come
                    // from a visible skill button, and those exist only for configured skills.
                    ClientRealmState.IssueUpgradeSkill(m_unit.ID, m_selectedSkillIndex, m_unitSetup.Skills[m_selectedSkillIndex].Type);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Records which upgradable the player picked, matched by the clicked object's name. The
        /// rank case keeps m_selectedSkillIndex, the stat cases keep m_selectedSkillIndex and the
        /// skill cases keep m_selectedStatType, which is harmless because each type reads only its
        /// own field. A name that matches no case changes nothing.
        /// </summary>
        void OnUpgradeButtonClicked(GameObject button)
        {
            switch (button.name)
            {
                case "RankButton":
                    {
                        m_selectedStatButtonTransform = button;
                        m_selectedStatType = StatType.None;
                        m_selectedUpgradableType = UpgradableType.Rank;
                    }
                    break;
                case "0StatButton":
                    {
                        m_selectedStatButtonTransform = m_attackButton.Button.gameObject;
                        m_selectedStatType = StatType.Attack;
                        m_selectedUpgradableType = UpgradableType.Stat;
                    }
                    break;
                case "1StatButton":
                    {
                        m_selectedStatButtonTransform = m_defenceButton.Button.gameObject;
                        m_selectedStatType = StatType.Defence;
                        m_selectedUpgradableType = UpgradableType.Stat;
                    }
                    break;
                case "2StatButton":
                    {
                        m_selectedStatButtonTransform = m_chargeButton.Button.gameObject;
                        m_selectedStatType = StatType.Charge;
                        m_selectedUpgradableType = UpgradableType.Stat;
                    }
                    break;
                case "3StatButton":
                    {
                        m_selectedStatButtonTransform = m_rangeAttackButton.Button.gameObject;
                        m_selectedStatType = StatType.RangeAttack;
                        m_selectedUpgradableType = UpgradableType.Stat;
                    }
                    break;
                case "0SkillButton":
                    {
                        m_selectedStatButtonTransform = m_skillButton0.Button.gameObject;
                        m_selectedSkillIndex = 0;
                        m_selectedUpgradableType = UpgradableType.Skill;
                    }
                    break;
                case "1SkillButton":
                    {
                        m_selectedStatButtonTransform = m_skillButton1.Button.gameObject;
                        m_selectedSkillIndex = 1;
                        m_selectedUpgradableType = UpgradableType.Skill;
                    }
                    break;
                case "2SkillButton":
                    {
                        m_selectedStatButtonTransform = m_skillButton2.Button.gameObject;
                        m_selectedSkillIndex = 2;
                        m_selectedUpgradableType = UpgradableType.Skill;
                    }
                    break;
            }
        }

        /// <summary>
        /// A null button keeps the current tab, which is how Setup refreshes the rows without a
        /// real click. It then reloads the item types offered at the four row positions and moves
        /// the row selection to the row of the unit's equipped item.
        /// </summary>
        void OnEquipmentTabClicked(GameObject button)
        {
            if (button != null)
            {
                switch (button.name)
                {
                    case "0Equipment":
                        m_selectedEquipmentTab = 0;
                        break;
                    case "1Equipment":
                        m_selectedEquipmentTab = 1;
                        break;
                    case "2Equipment":
                        m_selectedEquipmentTab = 2;
                        break;
                    case "3Equipment":
                        m_selectedEquipmentTab = 3;
                        break;
                    case "4Equipment":
                        m_selectedEquipmentTab = 4;
                        break;
                }

            }

            for (int i = 0; i < 4; ++i)
            {
				// Rows whose item type is None are hidden by UpdateRow, so a tab may show fewer
				// than four rows.
				m_equipmentRows[i].EquipmentItemType = m_clientRealm.BattleSystemSettings.GetEquipmentItemType(m_unit.Type, m_selectedEquipmentTab, i);
                m_equipmentRows[i].Row = i;

            }
            m_selectedEquipmentRow = GetSelectedDefaultRow();
        }

        /// <summary>
        /// Maps the item already in the selected tab's slot to the row index selected by default.
        /// T2 items and StGeorgeMedal give 1, T3 items and StAndrewMedal give 2, StEustaceMedal
        /// gives 3, and None, T1 items and any other value give 0. Example: a unit wearing
        /// T3SuperiorShield in this tab opens with row 2 selected.
        /// </summary>
        int GetSelectedDefaultRow()
        {
            switch (m_unit.GetEquipmentItemTypeForSlot(m_selectedEquipmentTab))
            {
                case EquipmentItemType.T2SuperiorArmour:
                case EquipmentItemType.T2SuperiorShield:
                case EquipmentItemType.T2SuperiorWeapon:
                case EquipmentItemType.T2SuperiorRangeWeapon:
                case EquipmentItemType.StGeorgeMedal:
                    return 1;
                case EquipmentItemType.T3SuperiorArmour:
                case EquipmentItemType.T3SuperiorShield:
                case EquipmentItemType.T3SuperiorWeapon:
                case EquipmentItemType.T3SuperiorRangeWeapon:
                case EquipmentItemType.StAndrewMedal:
                    return 2;
                case EquipmentItemType.StEustaceMedal:
                    return 3;
                case EquipmentItemType.None:
                case EquipmentItemType.T1SuperiorArmour:
                case EquipmentItemType.T1SuperiorShield:
                case EquipmentItemType.T1SuperiorWeapon:
                case EquipmentItemType.T1SuperiorRangeWeapon:
                default:
                    return 0;
            }            
        }

        /// <summary>
        /// Acts only while no cell is crafting and a best blacksmith exists; otherwise the click
        /// does nothing.
        /// </summary>
        void OnCraftButtonClicked(GameObject button)
        {
            if (ClientRealmState.ActiveCraftingCell == null)
            {
                var cell = ClientRealmState.GetBestCraftingBlacksmith();
                if (cell != null)
                {
					// The crafting menu opens on the craft item type and section index derived
					// from the item at the selected tab and row.
					var itemType = m_clientRealm.BattleSystemSettings.GetEquipmentItemType(m_unit.Type, m_selectedEquipmentTab, m_selectedEquipmentRow);
                    var craftItemType = EquipmentItemTypeInfo.GetEquipmentCraftItemType(itemType);
                    var sectionIndex = EquipmentItemTypeInfo.GetEquipmentCraftSectionIndex(itemType);

                    // Hiding the current panel makes the next panel slide up from the top rather than in from the right
                    GamePanelManager.HideCurrentPanel();
                    GamePanelManager.TryShowCraftingItemMenuPanel(cell, craftItemType, sectionIndex, m_unit, null);
                }
            }
        }

        /// <summary>
        /// Chooses the explanation in a fixed order: another cell, not the selected one, is already
        /// crafting; then no blacksmith is available; otherwise the first error reported by the
        /// same structure-action check that UpdateCraftButton uses to disable the button.
        /// </summary>
        void OnCraftButtonClickedDisabled(GameObject button)
        {
            if (ClientRealmState.ActiveCraftingCell != null && ClientRealmState.ActiveCraftingCell != ClientRealmState.SelectedCell)
            {
                ClientRealmState.ShowMessage(LocalizedStringID.Crafting_Message_AlreadyCrafting, false, 0.0f);
            }
            else
            {
                var cell = ClientRealmState.GetBestCraftingBlacksmith();
                if (cell == null)
                {
                    ClientRealmState.ShowMessage(LocalizedStringID.Crafting_Message_NoActiveBlacksmith, false, 0.0f);
                }
                else
                {
                    var message = PlayerActionEvaluator.EvaluateStructureAction(ClientRealmState, cell, StructureCapability.CraftMenu, false).FirstError;
                    ClientRealmState.ShowMessage(message, false, 0.0f, true);
                }
            }
        }

        /// <summary>
        /// The same button both buys an item and equips a medal that is already paid for.
        /// UpdateBuyButton only changes its label and enabled state, and both cases send this buy
        /// command with the item at the selected tab and row.
        /// </summary>
        void OnBuyClicked(GameObject button)
        {
			var equipmentType = m_clientRealm.BattleSystemSettings.GetEquipmentItemType(m_unit.Type, m_selectedEquipmentTab, m_selectedEquipmentRow);
			ClientRealmState.IssueBuyEquipment(m_unitID, m_selectedEquipmentTab, equipmentType);
        }

	    /// <summary>
	    /// The message depends on whether the selected row's item is the one already in the slot;
	    /// see GetEquipmentDisabledMessage.
	    /// </summary>
	    void OnBuyClickedWhenDisabled(GameObject button)
	    {
		    ClientRealmState.ShowMessage(GetEquipmentDisabledMessage(m_selectedEquipmentRow), false, 0.0f, true);
	    }

        /// <summary>
        /// Hides this panel first, then opens the setups panel group on its army tab.
        /// </summary>
        void OnBackToArmyClicked(GameObject button)
        {
            GamePanelManager.HideCurrentPanel();
            GamePanelManager.TryShowSetupsPanelGroupPanel(SetupsPanelGroupTabType.Army);
        }

        void OnBackToRealmClicked(GameObject button)
        {
            GamePanelManager.HideCurrentPanel();
        }

	    /// <summary>
	    /// Runs on every frame: it fetches the unit again by ID and rebuilds the sections in a
	    /// fixed order. UpdateUpgradablesSection must run before any layout that depends on skill
	    /// visibility, because it ends by calling HideAndRepositionSkillButtons, which overrides
	    /// its own "or"-label settings.
	    /// </summary>
	    public override void PanelFrameStepUpdate(float deltaTime)
	    {
		    m_unit = ClientRealmState.MilitaryConfig.GetUnit(m_unitID);
		    base.PanelFrameStepUpdate(deltaTime);

		    UpdateCenterTabs();
		    UpdateUnitInfoSection();
		    UpdateUpgradablesSection();
		    UpdateEquipmentSection();
		    UpdateMainButtons();
            UpdateCraftButton();            
        }

        /// <summary>
        /// The three group counters start at 0 on every frame and UpdateRow increments them. Each
        /// visible row is renamed with a group prefix ("0RowElement", "1RowElement" or
        /// "2RowElement" plus the row index), so in ordinal name order each separator, such as
        /// "1Row", comes just before the rows of its own group, such as "1RowElement2".
        /// </summary>
        void UpdateEquipmentSection()
        {
	        m_equipmentsInUse = 0;
	        m_equipmentsAvailable = 0;
	        m_equipmentsPurchasable = 0;

	        // foreach yields copies of the structs; UpdateRow only changes Unity objects reached
	        // through the copy's references, so its changes still appear on screen.
	        foreach (var equipmentRow in m_equipmentRows)
	        {
		        UpdateRow(equipmentRow);
	        }

	        NGUITools.SetActive(m_skillSeparator[0].gameObject, m_equipmentsInUse > 0);
	        NGUITools.SetActive(m_skillSeparator[1].gameObject, m_equipmentsAvailable > 0);
	        NGUITools.SetActive(m_skillSeparator[2].gameObject, m_equipmentsPurchasable > 0);

	        m_equipmentGrid.animateSmoothly = false;
	        m_equipmentGrid.Reposition();
        }

	    /// <summary>
	    /// The buy and upgrade buttons may have been shown or hidden earlier in this frame, so
	    /// their grid is re-laid out.
	    /// </summary>
	    void UpdateMainButtons()
	    {
		    m_buttonGrid.Reposition();
	    }

        /// <summary>
        /// Highlights the selected upgradable by comparing each button with the UIButton on the
        /// stored GameObject, which Setup sets to the rank button. The equipment tab icons show the
        /// equipped medal's own sprite when the slot holds a medal, and the generic sprite for the
        /// tab's equipment type otherwise.
        /// </summary>
        void UpdateCenterTabs()
        {
            for (int i = 0; i < 8; ++i)
            {
                m_statButtons[i].Button.GetComponent<UISprite>().overbright = m_statButtons[i].Button == m_selectedStatButtonTransform.GetComponent<UIButton>() ? 1.0f : 0.0f;
            }
            // Skill buttons also brighten their icon sprite, on top of the button background
            // brightened in the loop above.
            m_skillButton0.Icon.GetComponent<UISprite>().overbright = m_skillButton0.Button == m_selectedStatButtonTransform.GetComponent<UIButton>() ? 1.0f : 0.0f;
            m_skillButton1.Icon.GetComponent<UISprite>().overbright = m_skillButton1.Button == m_selectedStatButtonTransform.GetComponent<UIButton>() ? 1.0f : 0.0f;
            m_skillButton2.Icon.GetComponent<UISprite>().overbright = m_skillButton2.Button == m_selectedStatButtonTransform.GetComponent<UIButton>() ? 1.0f : 0.0f;

            m_rankButton.Icon.spriteName = GetRankIconSprite(m_unit.RankIndex);

			for (int i = 0; i < 5; i++)
	        {
				// The icon follows the item currently in slot i, so buying or equipping a medal
				// changes the tab icon on the next frame.
				var item = m_unit.GetEquipmentItemTypeForSlot(i);
		        bool medal = BattleSystemSetup.GetEquipmentTypeFromItem(item) == EquipmentType.Medal;
				m_equipmentTabs[i].Icon.spriteName = medal ? GetMedalSpriteName(item) : GetSpriteNameForEquipmentTab(i);

		        if (m_selectedEquipmentTab == i)
		        {
			        m_equipmentTabs[i].Icon.overbright = 1.0f;
			        m_equipmentTabs[i].Background.overbright = 1.0f;
			        NGUITools.SetActive(m_equipmentTabs[i].Pip.gameObject, true);
		        }
		        else
		        {
			        m_equipmentTabs[i].Background.overbright = 0.0f;
			        m_equipmentTabs[i].Icon.overbright = 0.0f;
			        NGUITools.SetActive(m_equipmentTabs[i].Pip.gameObject, false);
		        }
	        }
        }

		/// <summary>
		/// Hides a row when it has no item, or when it is not a medal and the slot's current item
		/// is better than the row's item (equal items stay visible as the equipped one). Visible
		/// rows are then sorted into the in-use, paid-for or purchasable group, and the selected
		/// row's group decides the buy button's state.
		/// </summary>
		void UpdateRow(EquipmentRow equipmentRow)
		{			
            bool medal = BattleSystemSetup.GetEquipmentTypeFromItem(equipmentRow.EquipmentItemType) == EquipmentType.Medal;
			if (	equipmentRow.EquipmentItemType == EquipmentItemType.None
				|| !medal && BattleSystemSetup.IsEquipmentABetterThanB(m_unit.GetEquipmentItemTypeForSlot(m_selectedEquipmentTab), equipmentRow.EquipmentItemType))
			{
				NGUITools.SetActive(equipmentRow.Transform.gameObject, false);
				return;
			}

			// cost and enable are computed from the selected row, not the row being drawn, so
			// every row sees the same values and the buy price label always shows the selected
			// row's cost.
			int cost = GetEquipmentCost(m_selectedEquipmentTab, m_selectedEquipmentRow);
			var enable = ClientRealmState.GetResourceAmount(ResourceType.Gold) >= cost;
			var equipped = m_unit.GetEquipmentItemTypeForSlot(m_selectedEquipmentTab) == equipmentRow.EquipmentItemType;

            // A medal that is not in this unit's slot but for which IsMedalInUse returns true is
            // not offered at all.
            if (medal && !equipped)
            {
                bool inUse = BattleSystemSetup.IsMedalInUse(m_unit, equipmentRow.EquipmentItemType);
                if (inUse)
                {
                    NGUITools.SetActive(equipmentRow.Transform.gameObject, false);
                    return;
                }
            }

			// If this is better than the unit's equiped item, show it
			equipmentRow.Title.text = GetEquipmentTitle(m_selectedEquipmentTab, equipmentRow.Row);
            // Medal rows show a description text; other rows show an attribute tag and buff, such
            // as "<Defence> +4" when GetEquipmentValue returns 4 for a T2SuperiorArmour row.
            if (medal)
            {
                NGUITools.SetActive(equipmentRow.UpgradeValue.gameObject, false);
                NGUITools.SetActive(equipmentRow.FlavorText.gameObject, true);
                equipmentRow.FlavorText.text = GetEquipmentDescriptionText(m_selectedEquipmentTab, equipmentRow.Row);
            }
            else
            {
                NGUITools.SetActive(equipmentRow.FlavorText.gameObject, false);
                NGUITools.SetActive(equipmentRow.UpgradeValue.gameObject, true);
                equipmentRow.UpgradeValue.text = GetEquipmentSpriteName(m_selectedEquipmentTab, equipmentRow.Row) + " +" + GetEquipmentBuffValue(m_selectedEquipmentTab, equipmentRow.Row);
            }

			// Only the selected row is brightened; with a selected row of -1 none is.
			equipmentRow.Background.overbright = equipmentRow.Row == m_selectedEquipmentRow ? 1.0f : 0.0f;

			// Display the equipment row
			NGUITools.SetActive(equipmentRow.Transform.gameObject, true);
			m_buyButtonValue.text = cost.ToString() + " <Gold>";

            // A medal can be in use, paid for but not worn, or still to be bought; a non-medal
            // item is only in use or to be bought. The buy button is updated only while drawing
            // the selected row, so if that row is hidden the button keeps its state from an
            // earlier frame.
            if (medal)
            {
                if (equipped)
                {
                    equipmentRow.Transform.name = "0RowElement" + equipmentRow.Row;
                    m_equipmentsInUse++;

                    if (equipmentRow.Row == m_selectedEquipmentRow)
                        UpdateBuyButton(LocalizedStringID.UnitCustomise_Equipment_Equipped, enable);
                    
                    return;
                }
                if (BattleSystemSetup.IsMedalPaidFor(m_unit, equipmentRow.EquipmentItemType))
                {
                    equipmentRow.Transform.name = "1RowElement" + equipmentRow.Row;
                    m_equipmentsAvailable++;

                    if (equipmentRow.Row == m_selectedEquipmentRow)
                        UpdateBuyButton(LocalizedStringID.UnitCustomise_Equipment_Equip, enable);
                    
                    return;
                }
                // not equipped, not paid for, so can only be bought
                equipmentRow.Transform.name = "2RowElement" + equipmentRow.Row;
                m_equipmentsPurchasable++;

                if (equipmentRow.Row == m_selectedEquipmentRow)
                    UpdateBuyButton(LocalizedStringID.UI_Action_Buy, enable);
            }
            else
            {
                // The items aren't bought, they're just moved
                if (equipped)
                {
                    equipmentRow.Transform.name = "0RowElement" + equipmentRow.Row;
                    m_equipmentsInUse++;

                    if (equipmentRow.Row == m_selectedEquipmentRow)
                        UpdateBuyButton(LocalizedStringID.UnitCustomise_Equipment_Equipped, enable);
                }
                else 
                {
                    equipmentRow.Transform.name = "2RowElement" + equipmentRow.Row;
                    m_equipmentsPurchasable++;

                    if (equipmentRow.Row == m_selectedEquipmentRow)
                        UpdateBuyButton(LocalizedStringID.UI_Action_Buy, enable);
                }

            }

		}

        /// <summary>
        /// Sets one of three states from the id. Equipped hides the button. Equip shows only the
        /// status text and enables the button whatever the gold amount. Buy shows the label and
        /// price and enables the button only when gold covers the cost. Any other id leaves the
        /// button untouched.
        /// </summary>
        void UpdateBuyButton(LocalizedStringID id, bool enable)
        {
            switch (id)
            {
                case LocalizedStringID.UnitCustomise_Equipment_Equipped:
                    // This is a medal already equipped, so disable the button and labels
                    NGUITools.SetActive(m_buyButton.gameObject, false);
                    break;
                case LocalizedStringID.UnitCustomise_Equipment_Equip:
                    // This is a medal already paid for, so only need the <Equip> label
                    m_buyButtonStatus.text = LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Equipment_Equip);
                    m_buyButton.isEnabled = true;

                    NGUITools.SetActive(m_buyButtonStatus.gameObject, true);
                    NGUITools.SetActive(m_buyButtonLabel.gameObject, false);
                    NGUITools.SetActive(m_buyButtonValue.gameObject, false);
                    NGUITools.SetActive(m_buyButton.gameObject, true);
                    break;
                case LocalizedStringID.UI_Action_Buy:
                    // This is a medal that can be bought
                    m_buyButton.isEnabled = enable;

                    NGUITools.SetActive(m_buyButtonStatus.gameObject, false);
                    NGUITools.SetActive(m_buyButtonLabel.gameObject, true);
                    NGUITools.SetActive(m_buyButtonValue.gameObject, true);
                    NGUITools.SetActive(m_buyButton.gameObject, true);
                    break;
            }
        }

        /// <summary>
        /// Refreshes the name with rank, the status and the final stat values on every frame. The
        /// range value shows "-" when it is 0 or less. The soldier count is soldiers per figurine
        /// times figurine count; for example, 5 per figurine and 4 figurines show 20.
        /// </summary>
        void UpdateUnitInfoSection()
        {
            m_unitNameLabel.text = ClientRealmState.GetUnitNameString(m_unit.Type) + " " + UIArmyLayout.GetRankString(m_unit.RankIndex, "<RANK0>");
            m_unitDetailsStatusLabel.text = ClientRealmState.GetUnitStatusString(m_unit, true);
            m_unitDetailsAttack.text = m_clientRealm.BattleSystemSettings.GetFinalAttackValue(m_unit).ToString();
            m_unitDetailsDefence.text = m_clientRealm.BattleSystemSettings.GetFinalDefenceValue(m_unit).ToString();
            m_unitDetailsCharge.text = m_clientRealm.BattleSystemSettings.GetFinalChargeValue(m_unit).ToString();
            int rangeAttack = m_clientRealm.BattleSystemSettings.GetFinalRangeAttackValue(m_unit);
            m_unitDetailsRangeValue.text = rangeAttack > 0 ? rangeAttack.ToString() : "-";

            int soldiersPerFigurine, figurineCount;
            m_clientRealm.BattleSystemSettings.GetUnitSoldierCount(m_unit.Type, m_unit.RankIndex, out soldiersPerFigurine, out figurineCount);
            m_unitDetailsCountLabel.text = (soldiersPerFigurine * figurineCount).ToString();
        }

        /// <summary>
        /// The stat limits depend on unit type, tier and rank, so they are read again on every
        /// frame. A limit of 0 shows "-"; otherwise the label reads current/limit, such as "2/5".
        /// </summary>
        void UpdateUpgradablesSection()
        {
            m_maxAttackUpgradeLevel = m_clientRealm.BattleSystemSettings.GetStatLimit(m_unit.Type, m_unit.TierIndex, m_unit.RankIndex, StatType.Attack);
            m_maxDefenceUpgradeLevel = m_clientRealm.BattleSystemSettings.GetStatLimit(m_unit.Type, m_unit.TierIndex, m_unit.RankIndex, StatType.Defence);
            m_maxChargeUpgradeLevel = m_clientRealm.BattleSystemSettings.GetStatLimit(m_unit.Type, m_unit.TierIndex, m_unit.RankIndex, StatType.Charge);
		m_maxRangeAttackUpgradeLevel = m_clientRealm.BattleSystemSettings.GetStatLimit(m_unit.Type, m_unit.TierIndex, m_unit.RankIndex, StatType.RangeAttack);
            
            // RankIndex is 0-based against a fixed maximum of 3, so index 1 shows "2/3".
            m_rankButton.UpgradeLabel.text = ((m_unit.RankIndex + 1) + "/" + 3);
            m_attackButton.UpgradeLabel.text = (m_maxAttackUpgradeLevel == 0 ? "-" : m_unit.AttackBuffUpgrade + "/" + m_maxAttackUpgradeLevel);
            m_defenceButton.UpgradeLabel.text = (m_maxDefenceUpgradeLevel == 0 ? "-" : m_unit.DefenceBuffUpgrade + "/" + m_maxDefenceUpgradeLevel);
            m_chargeButton.UpgradeLabel.text = (m_maxChargeUpgradeLevel == 0 ? "-" : m_unit.ChargeBuffUpgrade + "/" + m_maxChargeUpgradeLevel);
            m_rangeAttackButton.UpgradeLabel.text = (m_maxRangeAttackUpgradeLevel == 0 ? "-" : m_unit.RangeAttackBuffUpgrade + "/" + m_maxRangeAttackUpgradeLevel);

            // skill rank compared to the unit's current rank
            m_skillButton0.UpgradeLabel.text = (m_unit.GetSkillRank(0) + "/" + (m_unit.RankIndex + 1));
            m_skillButton1.UpgradeLabel.text = (m_unit.GetSkillRank(1) + "/" + (m_unit.RankIndex + 1));
            m_skillButton2.UpgradeLabel.text = (m_unit.GetSkillRank(2) + "/" + (m_unit.RankIndex + 1));

            // With two skills only label 0 is shown, with three skills labels 1 and 2, and with
            // any other count none; HideAndRepositionSkillButtons at the end of this method hides
            // all three once a skill is bought.
            NGUITools.SetActive(m_skillOrLabel[0].gameObject, m_unitSetup.Skills.Length == 2);
            NGUITools.SetActive(m_skillOrLabel[1].gameObject, m_unitSetup.Skills.Length == 3);
            NGUITools.SetActive(m_skillOrLabel[2].gameObject, m_unitSetup.Skills.Length == 3);

            var skill0Upgradeable = this.m_clientRealm.BattleSystemSettings.CanUnitUpgradeSkill(m_unit, 0);
            var skill1Upgradeable = this.m_clientRealm.BattleSystemSettings.CanUnitUpgradeSkill(m_unit, 1);
            var skill2Upgradeable = this.m_clientRealm.BattleSystemSettings.CanUnitUpgradeSkill(m_unit, 2);

            // A skill counts as locked only when CanUnitUpgradeSkill returns
            // AlreadySpentPointsOnAnotherSkill; a locked skill gets its padlock shown and its icon
            // and label greyed.
            bool skill0Locked = skill0Upgradeable == BattleSystemSetup.CanUpgradeMessageType.AlreadySpentPointsOnAnotherSkill && skill0Upgradeable != BattleSystemSetup.CanUpgradeMessageType.MaxedOut;
            bool skill1Locked = skill1Upgradeable == BattleSystemSetup.CanUpgradeMessageType.AlreadySpentPointsOnAnotherSkill && skill1Upgradeable != BattleSystemSetup.CanUpgradeMessageType.MaxedOut;
            bool skill2Locked = skill2Upgradeable == BattleSystemSetup.CanUpgradeMessageType.AlreadySpentPointsOnAnotherSkill && skill2Upgradeable != BattleSystemSetup.CanUpgradeMessageType.MaxedOut;

            NGUITools.SetActive(m_skillButton0.PadLock.gameObject, skill0Locked);
            NGUITools.SetActive(m_skillButton1.PadLock.gameObject, skill1Locked);
            NGUITools.SetActive(m_skillButton2.PadLock.gameObject, skill2Locked);

            m_skillButton0.Icon.color = skill0Locked ? Color.gray : Color.white;
            m_skillButton1.Icon.color = skill1Locked ? Color.gray : Color.white;
            m_skillButton2.Icon.color = skill2Locked ? Color.gray : Color.white;

            m_skillButton0.UpgradeLabel.color = skill0Locked ? Color.gray : Color.white;
            m_skillButton1.UpgradeLabel.color = skill1Locked ? Color.gray : Color.white;
            m_skillButton2.UpgradeLabel.color = skill2Locked ? Color.gray : Color.white;

            m_unitExperience.text = m_unit.Experience.ToString() + " XP";

            // -1 stands for no cost; any value of 0 or less is shown as "-" further down.
            var experienceCost = -1;

            // Setup always stores the rank button here, so the else branch only runs if this field
            // is cleared elsewhere.
            if (m_selectedStatButtonTransform != null)
            {
                var canUpgradeType = BattleSystemSetup.CanUpgradeMessageType.Possible;
                switch (m_selectedUpgradableType)
                {
                    // The effect text gives the soldier gain from the next rank. Example: 5 per
                    // figurine × 4 figurines now and 5 × 6 next makes soldierDifference 30 − 20 =
                    // 10. Levies and Hunters get the militia text without a number.
                    case UpgradableType.Rank:
                        // extra soldiers information
                        int soldierPerFig, figCountBefore;
                        m_clientRealm.BattleSystemSettings.GetUnitSoldierCount(m_unit.Type, m_unit.RankIndex, out soldierPerFig, out figCountBefore);
                        int soldierPerFigAfter, figCountAfter;
                        m_clientRealm.BattleSystemSettings.GetUnitSoldierCount(m_unit.Type, m_unit.RankIndex + 1, out soldierPerFigAfter, out figCountAfter);
                        int soldierDifference = soldierPerFigAfter * figCountAfter - soldierPerFig * figCountBefore;

                        m_upgradeTitle.text = LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Rank);
                        if (m_unit.Type != UnitType.Levies && m_unit.Type != UnitType.Hunters)
                            m_upgradeFlavorText.text = string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Rank_Effect), soldierDifference);
                        else
                            m_upgradeFlavorText.text = string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Rank_MilitiaEffect));
                        // The cost of the next rank is read from RankExperienceCost[RankIndex + 1]
                        // when that index is inside the array, otherwise it is -1. Example: with a
                        // 3-entry array and RankIndex 2, index 3 is out of range, so the cost
                        // shows "-".
                        experienceCost = m_unit.RankIndex + 1 >= m_clientRealm.BattleSystemSettings.RankExperienceCost.Length ? -1 : m_clientRealm.BattleSystemSettings.RankExperienceCost[m_unit.RankIndex + 1];
                        canUpgradeType = this.ClientRealmState.CanUnitUpgradeRank(m_unit);
                        m_upgradeButton.isEnabled = canUpgradeType == BattleSystemSetup.CanUpgradeMessageType.Possible;
                        break;
                    case UpgradableType.Stat:
                        m_upgradeTitle.text = GetStatTitleText(m_selectedStatType);
                        m_upgradeFlavorText.text = GetStatFlavorText(m_selectedStatType);
                        experienceCost = m_clientRealm.BattleSystemSettings.GetUpgradeStatExperienceCost(m_unit, m_selectedStatType);
                        canUpgradeType = this.m_clientRealm.BattleSystemSettings.CanUnitUpgradeStat(m_unit, m_selectedStatType);
                        m_upgradeButton.isEnabled = canUpgradeType == BattleSystemSetup.CanUpgradeMessageType.Possible;
                        break;
                    case UpgradableType.Skill:
                        BattleSystemSetup.UnitSetup.SkillSetup skillSetup = m_unitSetup.Skills[m_selectedSkillIndex];
                        // The flavor text index is the skill rank minus one, kept between 0 and 3:
                        // ranks 0 and 1 give 0, rank 2 gives 1, and rank 6 gives 3.
                        // GetSkillFlavorText then clamps it again to the table width.
                        int skillRank = Math.Min(Math.Max(m_unit.GetSkillRank(m_selectedSkillIndex) - 1, 0), 3);

                        m_upgradeTitle.text = GetSkillTitleText(skillSetup.Type);
                        m_upgradeFlavorText.text = GetSkillFlavorText(skillSetup.Type, skillRank);
                        experienceCost = m_clientRealm.BattleSystemSettings.GetUpgradeSkillExperienceCost(m_unit);
                        canUpgradeType = this.m_clientRealm.BattleSystemSettings.CanUnitUpgradeSkill(m_unit, m_selectedSkillIndex);
                        m_upgradeButton.isEnabled = canUpgradeType == BattleSystemSetup.CanUpgradeMessageType.Possible;
                        break;
                }
                // MaxedOut and CantUpgrade hide the upgrade button. Any other failure leaves it
                // visible but disabled, so a click reaches OnUpgradeSkillClickedWhenDisabled,
                // which tells the player what is missing.
                if (canUpgradeType == BattleSystemSetup.CanUpgradeMessageType.MaxedOut || canUpgradeType == BattleSystemSetup.CanUpgradeMessageType.CantUpgrade)
                {
                    m_upgradeExperienceValue.text = "-";
                    m_upgradeButton.gameObject.SetActive(false);
                }
                else
                {
                    m_upgradeButton.gameObject.SetActive(true);
                    m_upgradeExperienceValue.text = experienceCost > 0 ? (experienceCost.ToString() + " XP") : "-";
                }
            }
            else
            {
                m_upgradeFlavorText.text = string.Empty;
                m_upgradeExperienceValue.text = "-";
                m_upgradeButton.gameObject.SetActive(false);
            }

            // The rank icon and label turn grey only when the rank check returns
            // NeedToLevelUpBuilding, Detached or MaxedOut; other failures, such as too little
            // experience, leave them white.
            var rankable = ClientRealmState.CanUnitUpgradeRank(m_unit);
            var isRankable = rankable != BattleSystemSetup.CanUpgradeMessageType.NeedToLevelUpBuilding && rankable != BattleSystemSetup.CanUpgradeMessageType.Detached && rankable != BattleSystemSetup.CanUpgradeMessageType.MaxedOut;

            m_rankButton.Icon.color = isRankable ? Color.white : Color.grey;
            m_rankButton.UpgradeLabel.color = isRankable ? Color.white : Color.grey;

            // The stat buttons are reset to white here so that SetStatButtonColor, which can only
            // grey, can show a maxed-out stat; skill buttons were already set to white or grey by
            // the lock check above.
            foreach (var statButton in new[] { m_attackButton, m_defenceButton, m_chargeButton, m_rangeAttackButton })
            {
                statButton.Icon.color = Color.white;
                statButton.UpgradeLabel.color = Color.white;
            }

            // Casts 0 to 3 to StatType and greys the matching button when that stat is maxed out;
            // a value that hits none of the four cases is skipped.
            for (var i = 0; i < 4; ++i)
            {
                var statType = (StatType)i;
                var canUpgradeStat = this.m_clientRealm.BattleSystemSettings.CanUnitUpgradeStat(m_unit, statType);
                var isMaxedOut = canUpgradeStat == BattleSystemSetup.CanUpgradeMessageType.MaxedOut;

                switch (statType)
                {
                    case StatType.Attack:
                        SetStatButtonColor(m_attackButton, isMaxedOut);
                        break;
                    case StatType.Defence:
                        SetStatButtonColor(m_defenceButton, isMaxedOut);
                        break;
                    case StatType.RangeAttack:
                        SetStatButtonColor(m_rangeAttackButton, isMaxedOut);
                        break;
                    case StatType.Charge:
                        SetStatButtonColor(m_chargeButton, isMaxedOut);
                        break;
                }
            }

            // Only configured skills are checked, so skill buttons past Skills.Length keep the
            // colour set by the lock check.
            for (var i = 0; i < m_unitSetup.Skills.Length; ++i)
            {
                var canUpgradeSkill = this.m_clientRealm.BattleSystemSettings.CanUnitUpgradeSkill(m_unit, i);
                var isMaxedOut = canUpgradeSkill == BattleSystemSetup.CanUpgradeMessageType.MaxedOut;

                switch (i)
                {
                    case 0:
                        SetStatButtonColor(m_skillButton0, isMaxedOut);
                        break;
                    case 1:
                        SetStatButtonColor(m_skillButton1, isMaxedOut);
                        break;
                    case 2:
                        SetStatButtonColor(m_skillButton2, isMaxedOut);
                        break;
                }
            }
            // Runs on every frame so that buying a first skill hides the alternative skill buttons
            // and the "or" labels without reopening the panel.
            HideAndRepositionSkillButtons();
        }

        /// <summary>
        /// This only ever greys a button and never sets it back to white. The stat and skill icons
        /// and labels are reset each frame above, before this is called.
        /// </summary>
        void SetStatButtonColor(StatButton button, bool value)
        {
            if (value)
            {
                button.Icon.color = Color.grey;
                button.UpgradeLabel.color = Color.grey;
            }
        }

	    /// <summary>
	    /// For the item at row i of the selected tab: if it is already in the slot, the Equipped
	    /// string is formatted with the 1-based rank (RankIndex + 1); otherwise the reason given is
	    /// insufficient funds.
	    /// </summary>
	    string GetEquipmentDisabledMessage(int i)
	    {
			var equipmentType = m_clientRealm.BattleSystemSettings.GetEquipmentItemType(m_unit.Type, m_selectedEquipmentTab, i);
		    bool equipped = m_unit.GetEquipmentItemTypeForSlot(m_selectedEquipmentTab) == equipmentType;

		    string message;
		    if (equipped)
			    message = string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Equipment_Equipped), m_unit.RankIndex + 1);
		    else
			    message = LanguageManager.GetLocalizedString(LocalizedStringID.Cost_Message_InsufficientFunds);

		    return message;
	    }

        /// <summary>
        /// Asks the same check that disabled the button and turns its result into a message.
        /// InsufficientExperience is the start value, so with UpgradableType.None the player gets
        /// that message. Results not listed below leave an empty string, which is still passed to
        /// ShowMessage.
        /// </summary>
        void OnUpgradeSkillClickedWhenDisabled(GameObject button)
        {
            var canUpgradeValue = BattleSystemSetup.CanUpgradeMessageType.InsufficientExperience;
            switch (m_selectedUpgradableType)
            {
                case UpgradableType.Rank:
                    canUpgradeValue = this.ClientRealmState.CanUnitUpgradeRank(m_unit);
                    break;
                case UpgradableType.Stat:
                    canUpgradeValue = m_clientRealm.BattleSystemSettings.CanUnitUpgradeStat(m_unit, m_selectedStatType);
                    break;
                case UpgradableType.Skill:
                    canUpgradeValue = m_clientRealm.BattleSystemSettings.CanUnitUpgradeSkill(m_unit, m_selectedSkillIndex);
                    break;
            }

            var upgradeMessage = string.Empty;

            switch (canUpgradeValue)
            {
                case BattleSystemSetup.CanUpgradeMessageType.InsufficientExperience:
                    upgradeMessage = this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Message_InsufficientEXP);
                    break;

                case BattleSystemSetup.CanUpgradeMessageType.NeedToUpgradeRank:
                    // RankIndex + 2 is the next rank in 1-based numbering; for example, RankIndex
                    // 0 asks for rank 2.
                    upgradeMessage = string.Format(this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Message_IncreaseRank), m_unit.RankIndex + 2);
                    break;

                case BattleSystemSetup.CanUpgradeMessageType.NeedToCompleteUpgradesBeforeUpgradingDifferentSKill:
                    upgradeMessage = this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Message_Upgrade);
                    break;

                case BattleSystemSetup.CanUpgradeMessageType.NeedToReachMinimumStatUpgrades:
                    upgradeMessage = string.Format(this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Message_UpgradeStats), BattleSystemSetup.MinimumStatBeforeUpgradingRank(m_unit));
                    break;

                case BattleSystemSetup.CanUpgradeMessageType.AlreadySpentPointsOnAnotherSkill:
                    upgradeMessage = this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Message_SkillAlreadyChosen);
                    break;

                // Militia units are told about the castle; other units are told about the building
                // their type comes from. Base and any other cell type leave the id as
                // LocalizedStringID.None, which is still looked up and formatted.
                case BattleSystemSetup.CanUpgradeMessageType.Detached:
                case BattleSystemSetup.CanUpgradeMessageType.NeedToLevelUpBuilding:
                    if (m_unit.IsMilitia)
                    {
                        upgradeMessage = string.Format(this.LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_UpgradeCondition_Castle), m_unit.RankIndex + 2);
                    }
                    else
                    {
                        var building = UnitTypeInfo.GetCellTypeFromUnitType(m_unit.Type);
                        var str = LocalizedStringID.None;
                        switch (building)
                        {
                            case GridCellType.Barracks:
                                str = LocalizedStringID.UnitCustomise_UpgradeCondition_Barracks;
                                break;
                            case GridCellType.ArcheryRange:
                                str = LocalizedStringID.UnitCustomise_UpgradeCondition_ArcheryRange;
                                break;
                            case GridCellType.Stables:
                                str = LocalizedStringID.UnitCustomise_UpgradeCondition_Stables;
                                break;
                            case GridCellType.KnightsQuarters:
                                str = LocalizedStringID.UnitCustomise_UpgradeCondition_KnightsManor;
                                break;
                            case GridCellType.Base:
                            default:
                                //Do nothing
                                break;
                        }
                        upgradeMessage = string.Format(this.LanguageManager.GetLocalizedString(str), m_unit.RankIndex + 2);
                    }
                    break;
                default:
                    //Do nothing
                    break;
            }

            ClientRealmState.ShowMessage(upgradeMessage, false, 0.0f, true);
        }
        
        /// <summary>
        /// Picks the generic sprite for the equipment type at index tab of the unit type's tab
        /// list, which must have at least tab + 1 entries; a type not listed gives an empty sprite
        /// name.
        /// </summary>
        string GetSpriteNameForEquipmentTab(int tab)
        {
            switch (m_clientRealm.BattleSystemSettings.GetEquipmentTabs(m_unit.Type)[tab])
            {
                case EquipmentType.Weapon:
                    return "RE_crafting_sword_small";
                case EquipmentType.Armour:
                    return "RE_crafting_breastplate_small";
                case EquipmentType.Shield:
                    return "RE_crafting_kiteshield_small";
                case EquipmentType.RangeWeapon:
                    return "RE_crafting_arrows_small";
                case EquipmentType.Medal:
                    return "RE_crafting_medal_generic_small";
                default:
                    return String.Empty;
            }
        }

		/// <summary>
		/// Returns null for any item that is not one of the four medals; UpdateCenterTabs calls it
		/// only for items whose equipment type is Medal.
		/// </summary>
		static string GetMedalSpriteName(EquipmentItemType type)
		{
			switch (type)
			{
				case EquipmentItemType.StDavidMedal:
                    return "RE_crafting_medal_david_small";
				case EquipmentItemType.StGeorgeMedal:
                    return "RE_crafting_medal_george_small";
				case EquipmentItemType.StAndrewMedal:
                    return "RE_crafting_medal_andrew_small";
				case EquipmentItemType.StEustaceMedal:
                    return "RE_crafting_medal_eustace_small";
			}
			return null;
		}

        static string GetRankIconSprite(int rank)
        {
            switch (rank)
            {
                case 0: return "RE_panel_rank1_icon";
                case 1: return "RE_panel_rank2_icon";
                case 2: return "RE_panel_rank3_icon";
            }
            return null;
        }

        /// <summary>
        /// Joins a tier word with the unit setup's base item name; for example, T2SuperiorWeapon on
        /// a unit whose ContactWeapon is LongSword gives the second tier word, a space, then the
        /// long sword name. Medals give only their own name; T0 items, None and other values give
        /// an empty string.
        /// </summary>
        string GetEquipmentTitle(int tab, int row)
        {
			var equipment = m_clientRealm.BattleSystemSettings.GetEquipmentItemType(m_unit.Type, tab, row);
			switch (equipment)
            {
                case EquipmentItemType.T1SuperiorWeapon:
                    return m_superiorText + " " + GetContactWeaponName(m_unitSetup.ContactWeapon);
                case EquipmentItemType.T2SuperiorWeapon:
                    return m_epicText + " " + GetContactWeaponName(m_unitSetup.ContactWeapon);
                case EquipmentItemType.T3SuperiorWeapon:
                    return m_legendaryText + " " + GetContactWeaponName(m_unitSetup.ContactWeapon);

                case EquipmentItemType.T1SuperiorArmour:
                    return m_superiorText + " " + GetArmourName(m_unitSetup.Armour);
                case EquipmentItemType.T2SuperiorArmour:
                    return m_epicText + " " + GetArmourName(m_unitSetup.Armour);
                case EquipmentItemType.T3SuperiorArmour:
                    return m_legendaryText + " " + GetArmourName(m_unitSetup.Armour);

                case EquipmentItemType.T1SuperiorShield:
                    return m_superiorText + " " + GetShieldName(m_unitSetup.Shield);
                case EquipmentItemType.T2SuperiorShield:
                    return m_epicText + " " + GetShieldName(m_unitSetup.Shield);
                case EquipmentItemType.T3SuperiorShield:
                    return m_legendaryText + " " + GetShieldName(m_unitSetup.Shield);

                case EquipmentItemType.T1SuperiorRangeWeapon:
                    return m_superiorText + " " + GetRangeWeaponName(m_unitSetup.RangeWeapon);
                case EquipmentItemType.T2SuperiorRangeWeapon:
                    return m_epicText + " " + GetRangeWeaponName(m_unitSetup.RangeWeapon);
                case EquipmentItemType.T3SuperiorRangeWeapon:
                    return m_legendaryText + " " + GetRangeWeaponName(m_unitSetup.RangeWeapon);

                case EquipmentItemType.StAndrewMedal:
                    return LanguageManager.GetLocalizedString(EquipmentItemTypeInfo.GetMedalNameID(EquipmentItemType.StAndrewMedal));
                case EquipmentItemType.StDavidMedal:
                    return LanguageManager.GetLocalizedString(EquipmentItemTypeInfo.GetMedalNameID(EquipmentItemType.StDavidMedal));
                case EquipmentItemType.StEustaceMedal:
                    return LanguageManager.GetLocalizedString(EquipmentItemTypeInfo.GetMedalNameID(EquipmentItemType.StEustaceMedal));
                case EquipmentItemType.StGeorgeMedal:
                    return LanguageManager.GetLocalizedString(EquipmentItemTypeInfo.GetMedalNameID(EquipmentItemType.StGeorgeMedal));

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Looks up the buff granted by the item at this tab and row, shown in the upgrade value
        /// text and passed to the effect strings.
        /// </summary>
        int GetEquipmentBuffValue(int tab, int row)
        {
			EquipmentItemType equipmentItemType = m_clientRealm.BattleSystemSettings.GetEquipmentItemType(m_unit.Type, tab, row);
			return m_clientRealm.BattleSystemSettings.GetEquipmentValue(equipmentItemType);
        }

        /// <summary>
        /// Returns the inline tag for the stat an item raises: armour and shields give the defence
        /// tag, weapons the attack tag, range weapons the ranged tag. Any other item gives null,
        /// and concatenating null in UpdateRow produces " +N" with no tag.
        /// </summary>
        string GetEquipmentSpriteName(int tab, int row)
        {
			var equipment = m_clientRealm.BattleSystemSettings.GetEquipmentItemType(m_unit.Type, tab, row);
			switch (equipment)
            {
                case EquipmentItemType.T0SuperiorArmour:
                case EquipmentItemType.T1SuperiorArmour:
                case EquipmentItemType.T2SuperiorArmour:
                case EquipmentItemType.T3SuperiorArmour:
					return "<Defence>";

                case EquipmentItemType.T0SuperiorShield:
                case EquipmentItemType.T1SuperiorShield:
                case EquipmentItemType.T2SuperiorShield:
                case EquipmentItemType.T3SuperiorShield:
					return "<Defence>";

                case EquipmentItemType.T0SuperiorWeapon:
                case EquipmentItemType.T1SuperiorWeapon:
                case EquipmentItemType.T2SuperiorWeapon:
                case EquipmentItemType.T3SuperiorWeapon:
					return "<Attack>";

                case EquipmentItemType.T0SuperiorRangeWeapon:
                case EquipmentItemType.T1SuperiorRangeWeapon:
                case EquipmentItemType.T2SuperiorRangeWeapon:
                case EquipmentItemType.T3SuperiorRangeWeapon:
					return "<Ranged>";

                default:
                    return null;
            }
        }

        /// <summary>
        /// Gold price of the item at this tab and row, compared against the player's gold in
        /// UpdateRow.
        /// </summary>
        int GetEquipmentCost(int tab, int row)
        {
			var equipment = m_clientRealm.BattleSystemSettings.GetEquipmentItemType(m_unit.Type, tab, row);
			return m_clientRealm.BattleSystemSettings.GetEquipmentCost(equipment);
		}

        /// <summary>
        /// This and the three helpers below it share one shape: map the type to a string id,
        /// leaving LocalizedStringID.None for unlisted values, then look the id up.
        /// </summary>
        string GetContactWeaponName(ContactWeaponType type)
        {
            LocalizedStringID resID = LocalizedStringID.None;
            switch (type)
            {
                case ContactWeaponType.Dagger:
                    resID = LocalizedStringID.UnitCustomise_Equipment_Dagger;
                    break;
                case ContactWeaponType.ShortSword:
                    resID = LocalizedStringID.UnitCustomise_Equipment_ShortSword;
                    break;
                case ContactWeaponType.LongSword:
                    resID = LocalizedStringID.UnitCustomise_Equipment_LongSword;
                    break;
                case ContactWeaponType.Axe:
                    resID = LocalizedStringID.UnitCustomise_Equipment_Axe;
                    break;
                case ContactWeaponType.Mace:
                    resID = LocalizedStringID.UnitCustomise_Equipment_Mace;
                    break;
                case ContactWeaponType.Spear:
                    resID = LocalizedStringID.UnitCustomise_Equipment_Spear;
                    break;
                case ContactWeaponType.GreatAxe:
                    resID = LocalizedStringID.UnitCustomise_Equipment_GreatAxe;
                    break;
                case ContactWeaponType.GreatSword:
                    resID = LocalizedStringID.UnitCustomise_Equipment_GreatSword;
                    break;
                default:
                    //do nothing
                    break;
            }
            return LanguageManager.GetLocalizedString(resID);
        }

        string GetArmourName(ArmourType type)
        {
            LocalizedStringID resID = LocalizedStringID.None;
            switch (type)
            {
                case ArmourType.Cloth:
                    resID = LocalizedStringID.UnitCustomise_Equipment_Cloth;
                    break;
                case ArmourType.SoftLeather:
                    resID = LocalizedStringID.UnitCustomise_Equipment_SoftLeather;
                    break;
                case ArmourType.HardLeather:
                    resID = LocalizedStringID.UnitCustomise_Equipment_HardLeather;
                    break;
                case ArmourType.ChainMail:
                    resID = LocalizedStringID.UnitCustomise_Equipment_ChainMail;
                    break;
                case ArmourType.SemiPlate:
                    resID = LocalizedStringID.UnitCustomise_Equipment_SemiPlate;
                    break;
                default:
                    //do nothing
                    break;
            }
            return LanguageManager.GetLocalizedString(resID);
        }

        string GetShieldName(ShieldType type)
        {
            LocalizedStringID resID = LocalizedStringID.None;
            switch (type)
            {
                case ShieldType.Small:
                    resID = LocalizedStringID.UnitCustomise_Equipment_SmallShield;
                    break;
                case ShieldType.Medium:
                    resID = LocalizedStringID.UnitCustomise_Equipment_MediumShield;
                    break;
                case ShieldType.Large:
                    resID = LocalizedStringID.UnitCustomise_Equipment_LargeShield;
                    break;
                default:
                    //do nothing
                    break;
            }
            return LanguageManager.GetLocalizedString(resID);
        }

        private string GetRangeWeaponName(RangeWeaponType type)
        {
            LocalizedStringID resID = LocalizedStringID.None;
            switch (type)
            {
                case RangeWeaponType.CompositeBow:
                    resID = LocalizedStringID.UnitCustomise_Equipment_CompositeBow;
                    break;
                case RangeWeaponType.Crossbow:
                    resID = LocalizedStringID.UnitCustomise_Equipment_Crossbow;
                    break;
                case RangeWeaponType.Javelin:
                    resID = LocalizedStringID.UnitCustomise_Equipment_Javelin;
                    break;
                case RangeWeaponType.LongBow:
                    resID = LocalizedStringID.UnitCustomise_Equipment_LongBow;
                    break;
                default:
                    //do nothing
                    break;
            }
            return LanguageManager.GetLocalizedString(resID);
        }
        
        /// <summary>
        /// The rank is first clamped to the last column of SkillValues; the same index is used on
        /// SkillDurations, so both tables must have at least that many columns. Example: with 3
        /// columns a skill rank of 3 becomes 2. Each skill type then formats value, duration or
        /// both, and the three-tier skills pick texts for ranks 0, 1 and any higher rank.
        /// </summary>
        private string GetSkillFlavorText(SkillType skillType, int skillRank)
        {
	        if (m_clientRealm.BattleSystemSettings.SkillValues.GetLength(1) <= skillRank)
		        skillRank = m_clientRealm.BattleSystemSettings.SkillValues.GetLength(1) - 1;

            int value = m_clientRealm.BattleSystemSettings.SkillValues[(int)skillType, skillRank];
            int duration = m_clientRealm.BattleSystemSettings.SkillDurations[(int)skillType, skillRank];


            switch (skillType)
            {
                case SkillType.BattleCry:
                    return string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_BattleCry_Rank), value);
                case SkillType.CriticalStrike:
                    return string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_CriticalStrike_Rank), duration);
                case SkillType.Enrage:
                    return string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_Enrage_Rank), value, duration);
                case SkillType.FeatherBrotherhood:
                    if(skillRank == 0)
                        return LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_FeatherBrotherhood_Rank1);
                    if(skillRank == 1)
                        return LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_FeatherBrotherhood_Rank2);
                    return LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_FeatherBrotherhood_Rank3);
                case SkillType.Flurry:
                    if(skillRank == 0)
                        return LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_Flurry_Rank1);
                    if(skillRank == 1)
                        return LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_Flurry_Rank2);
                    return LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_Flurry_Rank3);
                case SkillType.Invictus:
                    return string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_Invictus_Rank), duration);
                case SkillType.Precision:
                    return string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_Precision_Rank), duration);
                case SkillType.Rally:
                    return string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_Rally_Rank), value);
                case SkillType.RiderBrotherhood:
                    if(skillRank == 0)
                        return LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_RiderBrotherhood_Rank1);
                    if(skillRank == 1)
                        return LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_RiderBrotherhood_Rank2);
                    return LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_RiderBrotherhood_Rank3);
                case SkillType.Saviors:
                    return string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_Saviors_Rank), value, duration);
                case SkillType.SpearWall:
                    return string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_SpearWall_Rank), duration);
                case SkillType.WildShot:
                    return string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_WildShot_Rank), duration);
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Title of the skill shown above its flavor text; unlisted types give an empty string.
        /// </summary>
        private string GetSkillTitleText(SkillType skillType)
        {
            switch (skillType)
            {
                case SkillType.BattleCry:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_BattleCry);
                case SkillType.CriticalStrike:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_CriticalStrike);
                case SkillType.Enrage:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_Enrage);
                case SkillType.FeatherBrotherhood:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_FeatherBrotherhood);
                case SkillType.Flurry:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_Flurry);
                case SkillType.Invictus:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_Invictus);
                case SkillType.Precision:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_Precision);
                case SkillType.Rally:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_Rally);
                case SkillType.RiderBrotherhood:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_RiderBrotherhood);
                case SkillType.Saviors:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_Saviors);
                case SkillType.SpearWall:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_SpearWall);
                case SkillType.WildShot:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Skill_WildShot);
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Effect text of the selected stat shown in the upgrade area; unlisted types give an empty
        /// string.
        /// </summary>
        private string GetStatFlavorText(StatType statType)
        {
            switch (statType)
            {
                case StatType.Attack:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Stats_Attack_Effect);
                case StatType.Defence:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Stats_Defence_Effect);
                case StatType.Charge:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Stats_Charge_Effect);
                case StatType.RangeAttack:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Stats_Ranged_Effect);
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Title of the selected stat shown in the upgrade area; unlisted types give an empty
        /// string.
        /// </summary>
        private string GetStatTitleText(StatType statType)
        {
            switch (statType)
            {
                case StatType.Attack:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Stats_Attack);
                case StatType.Defence:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Stats_Defence);
                case StatType.Charge:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Stats_Charge);
                case StatType.RangeAttack:
                    return LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Stats_Ranged);
                default:
                    return string.Empty;
            }
        }
        
        /// <summary>
        /// Formats the item's buff value into the effect string for its kind. UpdateRow calls it
        /// only for medal rows, but weapon, shield, armour and range-weapon items are mapped too;
        /// other items give an empty string.
        /// </summary>
        string GetEquipmentDescriptionText(int tab, int row)
        {
            int value = GetEquipmentBuffValue(tab, row);
			EquipmentItemType equipmentType = m_clientRealm.BattleSystemSettings.GetEquipmentItemType(m_unit.Type, tab, row);
            switch (equipmentType)
            {
                case EquipmentItemType.T1SuperiorWeapon:
                case EquipmentItemType.T2SuperiorWeapon:
                case EquipmentItemType.T3SuperiorWeapon:
                    return string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Stats_Attack_Effect), value);
                case EquipmentItemType.T1SuperiorShield:
                case EquipmentItemType.T2SuperiorShield:
                case EquipmentItemType.T3SuperiorShield:
                    return string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Stats_Defence_Effect), value);
                case EquipmentItemType.T1SuperiorArmour:
                case EquipmentItemType.T2SuperiorArmour:
                case EquipmentItemType.T3SuperiorArmour:
                    return string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Stats_Defence_Effect), value);
                case EquipmentItemType.T1SuperiorRangeWeapon:
                case EquipmentItemType.T2SuperiorRangeWeapon:
                case EquipmentItemType.T3SuperiorRangeWeapon:
                    return string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Stats_Ranged_Effect), value);
                case EquipmentItemType.StAndrewMedal:
                    return string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Equipment_StAndrewMedal_Effect), value);
                case EquipmentItemType.StDavidMedal:
                    return string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Equipment_StDavidMedal_Effect), value);
                case EquipmentItemType.StEustaceMedal:
                    return string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Equipment_StEustaceMedal_Effect), value);
                case EquipmentItemType.StGeorgeMedal:
                    return string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.UnitCustomise_Equipment_StGeorgeMedal_Effect), value);
                default:
                    return string.Empty;
            }
        }


        /// <summary>
        /// Value type: assignment, foreach and dictionary storage all copy it. Writes to its fields
        /// only stick when made through the m_equipmentRows element, while changes made through its
        /// Unity object references show everywhere.
        /// </summary>
        struct EquipmentRow
        {
            /// <summary>
            /// Item offered at this row position in the selected tab, reloaded by
            /// OnEquipmentTabClicked whenever a tab is chosen.
            /// </summary>
            public EquipmentItemType EquipmentItemType;

            public Transform Transform;
            public UILabel Title;
            public UILabel UpgradeValue;
            public UILabel FlavorText;
            public UISprite Background;
            public UIButton Button;
            public UILabel BuyLabel;
            public UILabel EquippedLabel;
            
            public int Row;
        }
        
        /// <summary>
        /// A reference type, so the per-frame updates to a tab's icon, background and pip go
        /// through the shared instance in m_equipmentTabs.
        /// </summary>
        class EquipmentTab
        {
            public UIWidget Background;
            public UISprite Icon;
            public UISprite Pip;
        }

        /// <summary>
        /// None is the default value; Setup and OnUpgradeButtonClicked only ever set Rank, Stat or
        /// Skill.
        /// </summary>
        enum UpgradableType { None, Rank, Stat, Skill }

        EquipmentTab[] m_equipmentTabs = new EquipmentTab[5];
        EquipmentRow[] m_equipmentRows = new EquipmentRow[4];
        /// <summary>
        /// Keyed by each row's background object, which is what OnSelectRow receives when that
        /// background is clicked.
        /// </summary>
        Dictionary<GameObject, EquipmentRow> m_rowDictionary = new Dictionary<GameObject, EquipmentRow>();
        /// <summary>
        /// Order: rank, attack, defence, charge, range attack, then skills 0 to 2.
        /// </summary>
        StatButton[] m_statButtons = new StatButton[8];
        Transform[] m_skillSeparator = new Transform[3];
        UILabel[] m_skillOrLabel = new UILabel[3];

        /// <summary>
        /// Reference type bundling the widgets of one upgradable; PadLock is set only for skill
        /// buttons.
        /// </summary>
        class StatButton
        {
            public UIButton Button;
            public UISprite Icon;
            public UISprite PadLock;
            public UILabel UpgradeLabel;
        }
        UIButton m_upgradeButton;
        
        /// <summary>
        /// Static per-type data for the bound unit, read for skill types and base equipment; set
        /// once in Setup, unlike m_unit, which is fetched again on every frame.
        /// </summary>
        BattleSystemSetup.UnitSetup m_unitSetup;

        StatButton m_rankButton;
        StatButton m_attackButton;
        StatButton m_defenceButton;
        StatButton m_chargeButton;
		StatButton m_rangeAttackButton;
        StatButton m_skillButton0;
        StatButton m_skillButton1;
        StatButton m_skillButton2;

        UILabel m_unitNameLabel;
        UILabel m_unitDetailsStatusLabel;
        UILabel m_unitDetailsCountLabel;
        UILabel m_unitDetailsAttack;
        UILabel m_unitDetailsDefence;
        UILabel m_unitDetailsCharge;
        UILabel m_unitDetailsRangeValue;
        UISprite m_unitDetailsRangeIcon;
        UILabel m_unitExperience;
        UILabel m_upgradeExperienceValue;
        UILabel m_upgradeTitle;
        UILabel m_upgradeFlavorText;
        UISprite m_unitPortraitSprite;
        UIGridExtended m_equipmentGrid;
        UILabel m_unitDescriptionText;
        string m_superiorText;
        string m_epicText;
        string m_legendaryText;

        UIButton m_buyButton;
        UIButton m_craftButton;
        UILabel m_buyButtonValue;
        UILabel m_buyButtonStatus;
        UILabel m_buyButtonLabel;

        UIButtonClick m_backOrExitButton;

        UIGridExtended m_buttonGrid;
        UIGridExtended m_statsGrid;
        UIGridExtended m_skillsGrid;
        UIGridExtended m_unitDetailsGrid;

        /// <summary>
        /// The ID survives between frames; m_unit is replaced from MilitaryConfig by it in Setup
        /// and in every PanelFrameStepUpdate.
        /// </summary>
        int m_unitID;
        MilitaryConfig.Unit m_unit;

        // Display and store button selection
        UpgradableType m_selectedUpgradableType;
        /// <summary>
        /// Used only while m_selectedUpgradableType is Stat.
        /// </summary>
        StatType m_selectedStatType;
        /// <summary>
        /// Used only while m_selectedUpgradableType is Skill; it stays between 0 and 2 and must be
        /// below Skills.Length.
        /// </summary>
        int m_selectedSkillIndex;
        /// <summary>
        /// Row index 0 to 3 within the selected tab, or -1 after a click that OnSelectRow could not
        /// match.
        /// </summary>
        int m_selectedEquipmentRow;
        /// <summary>
        /// Holds the GameObject of the selected upgradable's button; UpdateCenterTabs compares each
        /// button with its UIButton to choose the highlight.
        /// </summary>
        GameObject m_selectedStatButtonTransform;
        /// <summary>
        /// Slot tab index 0 to 4; it stays from one Setup call to the next until Setup resets it to
        /// 0.
        /// </summary>
        int m_selectedEquipmentTab;
        int m_maxAttackUpgradeLevel;
        int m_maxDefenceUpgradeLevel;
        int m_maxChargeUpgradeLevel;
        int m_maxRangeAttackUpgradeLevel;
        bool m_returnToArmySetupScreen;

        /// <summary>
        /// Counts of visible rows in each group, recounted from 0 on every frame by
        /// UpdateEquipmentSection and read to show or hide the three separators.
        /// </summary>
        int m_equipmentsInUse;
        int m_equipmentsAvailable;
        int m_equipmentsPurchasable;
    }
}
