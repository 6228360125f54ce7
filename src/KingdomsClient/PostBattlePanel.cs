/*
 * Builds and refreshes the panel shown after a battle. The constructor finds every widget once by
 * child name and wires the button callbacks. Setup takes a CompletedBattleInfo and fills in the
 * header, the reward text, either a reward column alone or a reward plus PvP rank result, and the
 * battle name. It then rebuilds the wounded-unit rows by cloning a hidden template row under the
 * grid. PanelFrameStepUpdate then refreshes the heal cost, the heal button state and each row's
 * healing time, dropping rows whose unit has no healing timer. Setup must run first, because
 * PlayerWon and OnConfirmClicked read the stored battle info.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
	//
	//Displayed at the end of a battle.
	//
    public class PostBattlePanel : GamePanel
    {
        /// <summary>
        /// Every widget is looked up by child name with a search that includes inactive objects, so
        /// parts hidden in the layout are still found; the results go into readonly fields that are
        /// used for the panel's lifetime.
        /// </summary>
        public PostBattlePanel(GamePanelManager panelManager)
            : base(panelManager, GamePanelType.PostBattlePanel)
        {
			m_titleLabel = GetTitleLabel();

			Transform headerTransform = TransformHelpers.FindIncludingInactive(Transform, "Header");
			m_headerBackgroundSprite = headerTransform.GetComponent<UISprite>();
			m_headerHighlightSprite = TransformHelpers.FindIncludingInactive(headerTransform, "Highlight").GetComponent<UISprite>();

			m_battleNameLabel = TransformHelpers.FindIncludingInactive(Transform, "BattleName").GetComponent<UILabel>();

			m_leftDetailsTransform = TransformHelpers.FindIncludingInactive(Transform, "LeftDetails");
			m_centerDetailsTransform = TransformHelpers.FindIncludingInactive(Transform, "CenterDetails");
			m_rightDetailsTransform = TransformHelpers.FindIncludingInactive(Transform, "RightDetails");

			m_leftDetailsTitle = TransformHelpers.FindIncludingInactive(Transform, "LeftRewardTitle").GetComponent<UILabel>();
			m_centerDetailsTitle = TransformHelpers.FindIncludingInactive(Transform, "CenterRewardTitle").GetComponent<UILabel>();
			m_rightDetailsTitle = TransformHelpers.FindIncludingInactive(Transform, "RightRewardTitle").GetComponent<UILabel>();

			m_leftValue = TransformHelpers.FindIncludingInactive(Transform, "LeftValue").GetComponent<UILabel>();
			m_centerValue = TransformHelpers.FindIncludingInactive(Transform, "CenterValue").GetComponent<UILabel>();
			m_rightValue = TransformHelpers.FindIncludingInactive(Transform, "RightValue").GetComponent<UILabel>();

            Transform healButtonTransform = TransformHelpers.FindIncludingInactive(Transform, "HealSquareButton");
            m_healButton = healButtonTransform.GetComponent<UIButton>();
            // Clicks on the enabled button issue the heal; clicks while it is disabled go to
            // OnHealClickedWhenDisabled, which only tells the player why healing is not possible.
            healButtonTransform.GetComponent<UIButtonClick>().OnClicked = OnHealClicked;
            healButtonTransform.GetComponent<UIButtonClick>().OnClickedDisabled = OnHealClickedWhenDisabled;
            m_healButtonLabel = TransformHelpers.FindIncludingInactive(Transform, "HealAllLabel").GetComponent<UILabel>();
            m_healValue = TransformHelpers.FindIncludingInactive(Transform, "HealValue").GetComponent<UILabel>();

            m_listHeaderLabel = TransformHelpers.FindIncludingInactive(Transform, "WoundedHeader").GetComponent<UILabel>();

            m_unitsGridTransform = TransformHelpers.FindIncludingInactive(Transform, "Grid");
            // The same "Grid" child is looked up again for its grid component, which
            // PanelFrameStepUpdate repositions after rows change.
            m_unitsGrid = TransformHelpers.FindIncludingInactive(Transform, "Grid").GetComponent<UIGridExtended>();

			TransformHelpers.FindIncludingInactive(Transform, "ConfirmCornerButton").GetComponent<UIButtonClick>().OnClicked = OnConfirmClicked;

            // The "Item" child of the grid is the template row; Setup hides it and clones one copy
            // for each wounded unit.
            m_defaultItemTransform = TransformHelpers.FindIncludingInactive(m_unitsGridTransform, "Item");

            // This label is shown only for friendly battles (see the end of Setup).
            m_woundedMessageLabel = InitialiseLabel("WoundedMessage",
                LocalizedStringID.PostBattle_FriendlyDuel_NoWounded);
        }

        // Must close this panel
        public override bool UserMustClose
        {
            get
            {
                return true;
            }
        }

		/// <summary>
		/// Can be called again for a new battle, because the rows from the previous call are
		/// destroyed before new ones are built. The info is stored first because PlayerWon reads it
		/// for the rest of the method.
		/// </summary>
		public void Setup(CompletedBattleInfo completedBattleInfo)
		{
            m_completedBattleInfo = completedBattleInfo;

			//Work out experience
			string rewardDescription = string.Empty;

			if(completedBattleInfo.Experience > 0)
			{
				// Example: Experience 120 gives "+ 120 " followed by the localized EXP header;
				// zero or negative experience adds nothing, so the string can stay empty.
				rewardDescription += "+ " + completedBattleInfo.Experience + " " + LanguageManager.GetLocalizedString(LocalizedStringID.ArmySetup_Header_EXP);
			}

			// The surrender note is added only on a loss; with no experience the text then starts
			// with a space.
			if (!PlayerWon && completedBattleInfo.Surrendered)
			{
				rewardDescription += " " + "(" + LanguageManager.GetLocalizedString(LocalizedStringID.PostBattle_Surrendered) + ")";
			}

			//Work out if victory.
			if (PlayerWon)
			{
				m_titleLabel.text = LanguageManager.GetLocalizedString(LocalizedStringID.PostBattle_Title_Victory);
			}
			else
			{
				m_titleLabel.text = LanguageManager.GetLocalizedString(LocalizedStringID.PostBattle_Title_Defeat);
			}

			// Header colors
			m_headerBackgroundSprite.color = PlayerWon ? ClientRealm.SharedUISettings.WinningPanelColorBackground : ClientRealm.SharedUISettings.LosingPanelColorBackground;
			m_headerHighlightSprite.color = PlayerWon ? ClientRealm.SharedUISettings.WinningPanelColorForeground : ClientRealm.SharedUISettings.LosingPanelColorForeground;

			//Work out reward
			if(PlayerWon)
			{
                // The reward is computed from the difficulty, bonus, battle ID, friendly flag and
                // battle settings, and only on a win; a null reward or an empty reward string adds
                // no line.
                KingdomsRealm.BattleReward battleReward = ClientRealmState.GetBattleReward(completedBattleInfo.Difficulty, completedBattleInfo.RewardBonus, completedBattleInfo.BattleID, completedBattleInfo.Friendly, m_clientRealm.BattleSystemSettings);

                if (battleReward != null)
                {
                    string rewardString = GetBatleRewardString(battleReward);

                    if (!string.IsNullOrEmpty(rewardString))
                    {
                        // The reward goes on its own line, for example "+ 120 EXP" then "+ " and
                        // the reward string below it.
                        rewardDescription += "\n+ " + rewardString;
                    }
                }
			}

            // PVP battle details
            if (m_completedBattleInfo.WasDuelBattle && !m_completedBattleInfo.Friendly)
            {
                // Non-friendly duels use the left and right columns (reward on the left, rank
                // result on the right); every other battle uses only the center column.
                NGUITools.SetActive(m_centerDetailsTransform.gameObject, false);
                NGUITools.SetActive(m_leftDetailsTransform.gameObject, true);
                NGUITools.SetActive(m_rightDetailsTransform.gameObject, true);

                m_leftDetailsTitle.text = LanguageManager.GetLocalizedString(LocalizedStringID.PostBattle_Reward);
                m_rightDetailsTitle.text = LanguageManager.GetLocalizedString(LocalizedStringID.PostBattle_RaidResult);

                m_leftValue.text = rewardDescription;

                // A new PVPRank is built from the current one and the outcome is applied with
                // Modify, so comparing it with ClientRealmState.PVPRank shows what this battle
                // changes before the result is confirmed.
                PVPRank newRank = new PVPRank(ClientRealmState.PVPRank);
                newRank.Modify(PlayerWon, false);

                if (newRank.Rank != ClientRealmState.PVPRank.Rank)
                {
                    // A lower rank number counts as a rank up: going from rank 5 to rank 4 picks
                    // RankUp, formatted with 4.
                    LocalizedStringID locString = newRank.Rank < ClientRealmState.PVPRank.Rank ?
                        LocalizedStringID.PostBattle_RankUp : LocalizedStringID.PostBattle_RankDown;

                    m_rightValue.text = string.Format(LanguageManager.GetLocalizedString(locString), newRank.Rank);
                }
                else if (newRank.MedalIndex > ClientRealmState.PVPRank.MedalIndex)
                {
                    LocalizedStringID locString = LocalizedStringID.None;

                    // Medals are checked only when the rank number is unchanged; a medal index
                    // rising to 1 shows silver, and rising to 2 shows gold.
                    switch (newRank.MedalIndex)
                    {
                        case 1:
                            locString = LocalizedStringID.PostBattle_SilverMedal;
                            break;
                        case 2:
                            locString = LocalizedStringID.PostBattle_GoldMedal;
                            break;
                    }

                    m_rightValue.text = LanguageManager.GetLocalizedString(locString);
                }
                else if (newRank.MedalIndex < ClientRealmState.PVPRank.MedalIndex)
                {
                    LocalizedStringID locString = LocalizedStringID.None;

                    // A medal index falling to 0 means the silver medal was lost; falling to 1
                    // means the gold medal was lost.
                    switch (newRank.MedalIndex)
                    {
                        case 0:
                            locString = LocalizedStringID.PostBattle_SilverMedalLost;
                            break;
                        case 1:
                            locString = LocalizedStringID.PostBattle_GoldMedalLost;
                            break;
                    }

                    m_rightValue.text = LanguageManager.GetLocalizedString(locString);
                }
                else
                {
                    // Neither the rank nor the medal changed, so the held rank is shown.
                    m_rightValue.text = string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.PostBattle_HeldRank), newRank.Rank);
                }
            }
            else
            {
                NGUITools.SetActive(m_centerDetailsTransform.gameObject, true);
                NGUITools.SetActive(m_leftDetailsTransform.gameObject, false);
                NGUITools.SetActive(m_rightDetailsTransform.gameObject, false);

                m_centerDetailsTitle.text = LanguageManager.GetLocalizedString(LocalizedStringID.PostBattle_Reward);
                m_centerValue.text = rewardDescription;
            }

            // The mission code is computed for every battle but is used only in the non-PvP branch
            // below.
            string missionCode = ClientRealmState.GetMissionIDFromName(completedBattleInfo.BattleID);

			//We want to to find the display name of the battle from the id.
            if (completedBattleInfo.BattleID.Trim() != "PVP")
            {
                // Enum.Parse throws ArgumentException unless the mission code exactly names a
                // LocalizedStringID member. Because of the Trim in the check above, an ID such as
                // " PVP " takes the PvP branch instead.
                LocalizedStringID battleNameStringID = (LocalizedStringID)Enum.Parse(typeof(LocalizedStringID), missionCode);
                m_battleNameLabel.text = LanguageManager.GetLocalizedString(battleNameStringID);
            }
            else
            {
                // PVP
                string opponentName = String.IsNullOrEmpty(m_completedBattleInfo.OpponentName) ?
                    "*Anonymous*" : m_completedBattleInfo.OpponentName;

                // The PvP heading is one of four strings, chosen by win or loss and by the
                // surrender flag; on a win, Surrendered means the rival surrendered. The opponent
                // name fills the placeholder.
                if (PlayerWon)
                {
                    LocalizedStringID locString = m_completedBattleInfo.Surrendered ? 
                        LocalizedStringID.PostBattle_RivalSurrendered : LocalizedStringID.PostBattle_Defeated;

                    m_battleNameLabel.text = String.Format(LanguageManager.GetLocalizedString(locString), opponentName);
                }
                else
                {
                    LocalizedStringID locString = m_completedBattleInfo.Surrendered ? 
                        LocalizedStringID.PostBattle_SurrenderedTo : LocalizedStringID.PostBattle_DefeatedBy;

                    m_battleNameLabel.text = String.Format(LanguageManager.GetLocalizedString(locString), opponentName);
                }
            }

			//Setup the rest of the localized strings.
			m_healButtonLabel.text = LanguageManager.GetLocalizedString(LocalizedStringID.UI_Action_ReinforceAll);
			m_listHeaderLabel.text = LanguageManager.GetLocalizedString(LocalizedStringID.PostBattle_WoundedUnits);

            //init the list.
            foreach (KeyValuePair<int, ListItem> pair in m_woundedUnits)
            {
                // Rows from an earlier Setup are destroyed so that calling Setup again does not
                // duplicate them.
                NGUITools.Destroy(pair.Value.Transform.gameObject);
            }

            m_woundedUnits.Clear();

            // The template is hidden so it never shows as a row itself; each clone is activated
            // explicitly below.
            NGUITools.SetActive(m_defaultItemTransform.gameObject, false);

            // Only assigned units are considered, and only wounded ones get a row keyed by unit
            // ID; Dictionary.Add throws if the same ID appears twice.
            foreach (MilitaryConfig.ArmyUnitConfig armyUnit in ClientRealmState.MilitaryConfig.GetAssignedUnits())
            {
                MilitaryConfig.Unit unit = ClientRealmState.MilitaryConfig.GetUnit(armyUnit.ID);

                if (ClientRealmState.IsUnitWounded(armyUnit.ID))
                {
                    Transform newGo = NGUITools.AddChild(m_unitsGridTransform.gameObject, m_defaultItemTransform.gameObject).transform;

                    // Example: RankIndex 0 selects the "Stars1" group and RankIndex 2 selects
                    // "Stars3".
                    Transform rankStar = TransformHelpers.FindIncludingInactive(newGo, "Stars" + (unit.RankIndex + 1));

                    ListItem item = new ListItem
                    {
                        Transform = newGo,
                        Name = TransformHelpers.FindIncludingInactive(newGo, "Name").GetComponent<UILabel>(),
                        IconSprite = TransformHelpers.FindIncludingInactive(newGo, "Icon").GetComponent<UISprite>(),
                        StatusLabel = TransformHelpers.FindIncludingInactive(newGo, "Status").GetComponent<UILabel>()
                    };

                    m_woundedUnits.Add(unit.ID, item);

                    item.RankStars[0] = TransformHelpers.FindIncludingInactive(rankStar, "Star0");
                    item.RankStars[1] = TransformHelpers.FindIncludingInactive(rankStar, "Star1");
                    item.RankStars[2] = TransformHelpers.FindIncludingInactive(rankStar, "Star2");

                    NGUITools.SetActive(item.Transform.gameObject, true);

                    item.Name.text = ClientRealmState.GetUnitNameString(unit.Type);
                    item.IconSprite.spriteName = UnitTypeInfo.GetSmallPortraitSpriteName(unit.Type);

                    // Only the star group matching the unit's rank stays active; the other groups
                    // among Stars1 to Stars3 are hidden.
                    for (int k = 0; k < 3; k++)
                    {
                        Transform star = TransformHelpers.FindIncludingInactive(newGo, "Stars" + (k + 1));
                        NGUITools.SetActive(star.gameObject, star == rankStar);
                    }
                }
            }

            NGUITools.SetActive(m_woundedMessageLabel.gameObject, completedBattleInfo.Friendly);

			// Initialize the time values.
			PanelFrameStepUpdate(0);
		}

		/// <summary>
		/// Issues the heal for all assigned units; whether the button is enabled is recomputed
		/// every frame in PanelFrameStepUpdate.
		/// </summary>
		private void OnHealClicked(UnityEngine.GameObject button)
		{
            ClientRealmState.IssueHealAssignedUnits();
		}

        /// <summary>
        /// The checks run in order: with no wounded units only the "no heal units" message appears,
        /// otherwise a lack of resources shows the insufficient-funds message; if neither check
        /// fails, nothing is shown.
        /// </summary>
        private void OnHealClickedWhenDisabled(UnityEngine.GameObject button)
        {
            if (!ClientRealmState.HasWoundedAssignedUnits())
            {
                ClientRealmState.ShowMessage(LocalizedStringID.ArmySetup_Message_NoHealUnits);
            }
            else if (!ClientRealmState.HasResourcesToHealAssignedUnits(ClientRealmState.ClientRealm.BattleSystemSettings.HealSettings))
            {
                ClientRealmState.ShowMessage(LocalizedStringID.Cost_Message_InsufficientFunds);
            }
        }

		/// <summary>
		/// Runs every frame, and once from Setup with zero time so the labels are filled before the
		/// first frame.
		/// </summary>
		public override void PanelFrameStepUpdate(float deltaTime)
		{
			base.PanelFrameStepUpdate(deltaTime);

            // The gold cost is followed by the literal text " <Gold>".
            m_healValue.text = ClientRealmState.GetHealAssignedUnitsGoldCost(ClientRealmState.ClientRealm.BattleSystemSettings.HealSettings).ToString() + " <Gold>";

            m_healButton.isEnabled = ClientRealmState.CanHealAssignedUnits(ClientRealmState.ClientRealm.BattleSystemSettings.HealSettings);

            bool massUpdateRequired = false;

            // The available units are compared with the cache first by count and then position by
            // position; a null entry, a different ID, a different wounded state or a different
            // disconnect state all count as a difference.
            if(ClientRealmState.MilitaryConfig.GetAvailableUnits().Count != m_unitsCache.Count)
            {
                massUpdateRequired = true;
            }
            else
            {
                List<MilitaryConfig.Unit> units = ClientRealmState.MilitaryConfig.GetAvailableUnits();

                for (int i = 0; i < units.Count; ++i)
                {
                    MilitaryConfig.Unit unitA = units[i];
                    MilitaryConfig.Unit unitB = m_unitsCache[i];

                    //We have a null unit reference, they are not the same.
                    if (unitA == null || unitB == null || unitA.ID != unitB.ID ||
                        ClientRealmState.IsUnitWounded(unitA.ID) != ClientRealmState.IsUnitWounded(unitB.ID) ||
                        unitA.IsDisconnected != unitB.IsDisconnected)
                    {
                        massUpdateRequired = true;
                        break;
                    }
                }
            }

            // The rows are copied into a new dictionary first, because UpdateWoundedUnit removes
            // entries from m_woundedUnits, and removing from a Dictionary while enumerating it
            // throws InvalidOperationException.
            Dictionary<int, ListItem> keyValues = new Dictionary<int, ListItem>();

            foreach ( KeyValuePair <int, ListItem> pair in m_woundedUnits)
            {
                keyValues.Add( pair.Key, pair.Value);
            }

            foreach ( KeyValuePair <int,ListItem> pair in keyValues )
            {
                MilitaryConfig.Unit unit = ClientRealmState.MilitaryConfig.GetUnit(pair.Key);
                UpdateWoundedUnit(pair.Value, unit);
            }

            // The cache is refilled only when a difference was found, so it mirrors the
            // available-unit list seen on this frame.
            if(massUpdateRequired == true)
            {
                m_unitsCache.Clear();
                m_unitsCache.AddRange(ClientRealmState.MilitaryConfig.GetAvailableUnits());
            }
           

            // The grid is repositioned every frame, after rows may have been hidden by
            // UpdateWoundedUnit.
            m_unitsGrid.Reposition();
		}


        /// <summary>
        /// A unit with a healing timer keeps its row visible and shows the remaining time.
        /// Otherwise the row is hidden and removed from m_woundedUnits, so later frames no longer
        /// update it.
        /// </summary>
        private void UpdateWoundedUnit(ListItem item, MilitaryConfig.Unit unit)
        {
            //Works out whether the unit is healing, and updates the time.
            if (ClientRealmState.UnitsHealingTimers.ContainsKey(unit.ID))
            {
                KingdomsRealm.EventTimer timer = ClientRealmState.UnitsHealingTimers[unit.ID];

                NGUITools.SetActive(m_woundedUnits[unit.ID].Transform.gameObject, true);
                    
                // The timer's remaining seconds are formatted with the dynamic time format.
                item.StatusLabel.text =  UIManager.FormatTimePartial(timer.Seconds, UIManager.TimeFormat.Dynamic) ;
            }
            else
            {
                NGUITools.SetActive(m_woundedUnits[unit.ID].Transform.gameObject, false);
                m_woundedUnits.Remove(unit.ID);
            }
        }
		
		/// <summary>
		/// The order matters: the panel hides, then the realm state is told that the results were
		/// confirmed, and only then is PVPRank.Changed checked, so the check sees whatever that
		/// call leaves.
		/// </summary>
		private void OnConfirmClicked(UnityEngine.GameObject button)
		{
			//Hides the panel.
			GamePanelManager.HideCurrentPanel();

            // PVP update
            ClientRealmState.OnUserConfirmedBattleResults();

            // The celebration is shown only for won duels whose PvP rank changed.
            if (PlayerWon && m_completedBattleInfo.WasDuelBattle && ClientRealmState.PVPRank.Changed)
            {
                GamePanelManager.TryShowCelebrationPanel(CelebrationType.PVP);
            }
		}

        /// <summary>
        /// Reads the stored battle info, so using it before Setup has run throws
        /// NullReferenceException.
        /// </summary>
        private bool PlayerWon
        {
            get
            {
                return m_completedBattleInfo.PlayerWon;
            }
        }

        /// <summary>
        /// Holds the widgets of one cloned wounded-unit row.
        /// </summary>
        class ListItem
        {
            public Transform Transform;
            public UILabel Name;
            public UISprite IconSprite;
            public UILabel StatusLabel;
            /// <summary>
            /// The three stars found under the row's selected rank group.
            /// </summary>
            public readonly Transform[] RankStars = new Transform[3];
        }

        /// <summary>
        /// Set by Setup and read by PlayerWon and OnConfirmClicked.
        /// </summary>
        CompletedBattleInfo m_completedBattleInfo = null;

        // Cache of units
        private readonly List<MilitaryConfig.Unit> m_unitsCache = new List<MilitaryConfig.Unit>();

        //This is the list of wounded units, and some meta data.
        readonly Dictionary <int, ListItem> m_woundedUnits = new Dictionary<int, ListItem>();

        //References to our labels etc. The local varibles are the UI widgets that are going to be modified
		//while the panel is still shown.
        readonly UISprite m_headerBackgroundSprite;
		readonly UISprite m_headerHighlightSprite;
        readonly UILabel m_battleNameLabel = null;

        /// <summary>
        /// The parent of the template row and of every cloned row.
        /// </summary>
        readonly Transform m_unitsGridTransform;
        readonly UIGridExtended m_unitsGrid = null;

        readonly UILabel m_healButtonLabel;
        readonly UILabel m_healValue;

        //Since we are potentially going to change it, we want to cache the heal button.
        readonly UIButton m_healButton;
        readonly UILabel m_listHeaderLabel;

        /// <summary>
        /// The hidden template that each wounded-unit row is cloned from.
        /// </summary>
        readonly Transform m_defaultItemTransform;

		/// <summary>
		/// Setup activates either the center container alone or the left and right containers
		/// together.
		/// </summary>
		readonly Transform m_leftDetailsTransform;
		readonly Transform m_centerDetailsTransform;
		readonly Transform m_rightDetailsTransform;

		readonly UILabel m_leftDetailsTitle;
		readonly UILabel m_centerDetailsTitle;
		readonly UILabel m_rightDetailsTitle;

		/// <summary>
		/// The left and right labels hold the duel reward and rank result; the center label holds
		/// the reward for all other battles.
		/// </summary>
		readonly UILabel m_leftValue;
		readonly UILabel m_centerValue;
		readonly UILabel m_rightValue;
		
		/// <summary>
		/// Shows victory or defeat and is set in Setup.
		/// </summary>
		readonly UILabel m_titleLabel;

        /// <summary>
        /// Made visible only when the battle was friendly.
        /// </summary>
        readonly UILabel m_woundedMessageLabel;
	}
}
