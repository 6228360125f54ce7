/*
 * Shows an invader or raider camp on a grid cell. Setup reads the camp's mission to fill in
 * titles, the tribute cost, a 3x3 grid of enemy unit cards and the difficulty and rewards, then
 * runs one frame update at once. On each frame the panel closes itself if the cell has neither a
 * looting nor a raiding timer; otherwise it refreshes the time left and enables the pay and battle
 * buttons from current silver and army state. Clicking a card highlights it and names its unit.
 * Pay and battle issue their orders, hide the panel and clear the selection.
 */
using KingdomsRealm;
using System.Collections.Generic;
using UnityEngine;


namespace KingdomsClient {
	public class EnemyInvaderPanel : GamePanel {
		public EnemyInvaderPanel (PanelManager panelManager)
			: base(panelManager, GamePanelType.EnemyInvaderPanel) {

			m_portraitSprite    = GetSprite("Portrait");
			m_payButton			= InitialiseButton("Tribute",			OnPayButtonClicked, OnPayDisabledButtonClicked);
			m_battleButton		= InitialiseButton("Battle",			OnBattleButtonClicked, OnBattleClickedWhenDisabled, LocalizedStringID.UI_Action_Battle);
			m_unitSelectionLabel = GetLabel("UnitTitle");
			m_timeLabel = GetLabel("TimeValue");

			InitialiseButton("EnemyTowerExit", OnExitClicked);
			InitialiseLabel("RightTitle", LocalizedStringID.Missions_OpposingArmy);
		}

		public override void PanelFrameStepUpdate(float deltaTime) {
			base.PanelFrameStepUpdate(deltaTime);

			// The looting timer is used first, and the raiding timer only when there is no looting
			// timer. With neither, the camp action is over, so the panel closes and skips the rest
			// of the update.
			var timer = this.ClientRealmState.GetCellActionTimer(m_cell, CellActionType.Looting) ?? this.ClientRealmState.GetCellActionTimer(m_cell, CellActionType.Raiding);
			if(timer == null) {
				this.GamePanelManager.HideCurrentPanel();
				return;
			}

			m_timeLabel.text = UIManager.FormatTimePartial(timer.Seconds, UIManager.TimeFormat.Dynamic);

			// Pay needs at least the tribute amount in silver. While it is disabled, a click shows
			// the insufficient funds message instead.
			m_payButton.isEnabled = this.ClientRealmState.HasResourceQuantity(ResourceType.Silver, m_tributeAmount);

			// Battle stays disabled whenever the UI manager has disabled the button, even if the
			// army could go to battle.
			m_battleButton.isEnabled = !m_uiManager.IsButtonDisabled(m_battleButton.gameObject) && (ClientRealmState.ArmyCanGoToBattle);
		}

		public void Setup (GridCell cell) {
			UIArmyLayout.SetReinforcementIconCallbacks(Transform, () => {
				ClientRealmState.ShowMessage(LocalizedStringID.EnemyArmy_Message_Reinforcements);
			});

			m_cell = cell;
			// The structure is cast to an invader or raider camp according to IsInvaderCamp, so
			// the cell must hold one of the two.
			BattleSystemSetup.MissionSetup mission = m_clientRealm.BattleSystemSettings.GetMission(m_cell.IsInvaderCamp ? ((ClientInvaderCampStructure)m_cell.Structure).Mission : ((ClientRaiderCampStructure)m_cell.Structure).Mission);

			m_unitSelectionLabel.text = string.Empty;

			m_tributeAmount = m_cell.IsInvaderCamp ? ((ClientInvaderCampStructure)m_cell.Structure).TributeCost : ((ClientRaiderCampStructure)m_cell.Structure).TributeCost;
			m_payButton.GetLabel("Label").text = LanguageManager.GetLocalizedString(LocalizedStringID.Structure_Action_Tribute);
			// The amount is written with at least two digits (5 becomes "05"), followed by the
			// silver resource tag.
			m_payButton.GetLabel("Amount").text = m_tributeAmount.ToString("00") + " <" + ResourceType.Silver + ">";

			InitialiseLabel("LeftTitle", LanguageManager.GetLocalizedString(mission.NameStringID));
			if (m_cell.IsInvaderCamp) {
				InitialiseLabel("Title", LocalizedStringID.Invaders_Title);
				GetLabel("Text").text = string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Invaders_Description), ((ClientInvaderCampStructure)m_cell.Structure).Percentage);
			}
			else {
				InitialiseLabel("Title", LocalizedStringID.Raiders_Title);
				GetLabel("Text").text = string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Raiders_Description), ((ClientRaiderCampStructure)m_cell.Structure).Percentage);
			}
			InitialiseLabel("TimeLabel", LocalizedStringID.Battle_Consumable_TimeLeft);
			m_portraitSprite.spriteName = GetPortraitSpriteName();

			UnitType[,] unitTypes = mission.UnitTypes;
			// Holds the slot index of the first card with a unit, or -1 if there is none; with -1,
			// SetSelectedUnit selects nothing.
			int firstRowWithTroops = -1;
			int unitSlot = 0;
			// Three rows, each with an optional reinforcement marker and three cards. Card numbers
			// run 0 to 8 in the order they are visited.
			for (int i = 0; i < 3; i++) {
				Transform reinforcements = TransformHelpers.FindIncludingInactive(Transform, "Reinforcements" + i);
				if (reinforcements != null) {
					NGUITools.SetActive(reinforcements.gameObject, UIArmyLayout.RowHasReinforcements(mission, i));
				}

				for (int j = 0; j < 3; j++) {
					int rowIndex;
					int columnIndex;
					UIArmyLayout.GetCoordinateFromIndex(unitSlot, out rowIndex, out columnIndex);
					// The row from GetCoordinateFromIndex is mirrored (0 and 2 swap, 1 stays)
					// before indexing mission.UnitTypes. SetSelectedUnitName uses the same
					// mirroring, so the two must stay in step.
					rowIndex = 2 - rowIndex;
					Transform card = TransformHelpers.FindIncludingInactive(Transform, "card" + unitSlot);
					UIArmyLayout.UnitSlot currentSlot = new UIArmyLayout.UnitSlot() {
						Background = GetSprite("background" + unitSlot, card),
						UnitIcon = GetSprite("icon" + unitSlot, card),
						Highlight = GetSprite("highlight" + unitSlot, card),
						Button = card.GetComponent<UIButton>(),
						Collider = card.GetComponent<Collider>()
					};
					// List position matches the card number, and SetSelectedUnit relies on that
					// when it indexes by slot.
					m_unitSlots.Add(currentSlot);
					NGUITools.SetActive(currentSlot.Highlight.gameObject, false);

					// Empty slots lose their collider, so they cannot be clicked or selected.
					currentSlot.Collider.enabled = (unitTypes[rowIndex, columnIndex] != UnitType.None);

					currentSlot.Button.GetComponent<UIButtonClick>().OnClicked = OnUnitClicked;

					bool isUsed = (unitTypes[rowIndex, columnIndex] != UnitType.None);
					if(isUsed && firstRowWithTroops < 0) {
						firstRowWithTroops = unitSlot;
					}
					NGUITools.SetActive(currentSlot.UnitIcon.gameObject, isUsed);
					if (isUsed) {
						// Only occupied slots reach this point, so the None branch never applies
						// here.
						currentSlot.UnitIcon.spriteName = (unitTypes[rowIndex, columnIndex] == UnitType.None ? string.Empty : UnitTypeInfo.GetPortraitSpriteName(unitTypes[rowIndex, columnIndex]));
					}

					unitSlot++;
				}
			}
			SetSelectedUnit(firstRowWithTroops);
			SetupRewards(mission);

			// Runs one update straight away, so the time label and button states are correct
			// before the first frame.
			PanelFrameStepUpdate(0);
		}

		public override bool HideOptionsPanel { get { return false; } }

		private void OnUnitClicked (GameObject button) {
			int selectedIndex = 0;
			// The card index comes from the last character of the clicked object's name; for
			// example, "card4" gives 4. If parsing fails, the index stays 0.
			int.TryParse(button.name.Substring(button.name.Length - 1, 1), out selectedIndex);
			SetSelectedUnit(selectedIndex);
		}

		private void SetSelectedUnit (int unitIndex) {
			// Clears the old highlight before moving to the new slot; -1 means nothing is selected
			// on either side.
			if (m_selectedUnit >= 0) {
				NGUITools.SetActive(m_unitSlots[m_selectedUnit].Highlight.gameObject, false);
			}
			m_selectedUnit = unitIndex;
			if (m_selectedUnit >= 0) {
				NGUITools.SetActive(m_unitSlots[m_selectedUnit].Highlight.gameObject, true);
			}
			SetSelectedUnitName();
		}

		private void SetSelectedUnitName () {
			if (m_selectedUnit >= 0) {
				int rowIndex;
				int columnIndex;
				UIArmyLayout.GetCoordinateFromIndex(m_selectedUnit, out rowIndex, out columnIndex);
				rowIndex = 2 - rowIndex;

				// Looks the mission up again from the cell instead of caching it from Setup.
				BattleSystemSetup.MissionSetup mission = m_clientRealm.BattleSystemSettings.GetMission(m_cell.IsInvaderCamp ? ((ClientInvaderCampStructure)m_cell.Structure).Mission : ((ClientRaiderCampStructure)m_cell.Structure).Mission);
				UnitType unit = mission.UnitTypes[rowIndex, columnIndex];
				int unitRank = mission.UnitTiers[rowIndex, columnIndex];
				if (unit != UnitType.None) {
					// The name is followed by the unit's rank; for an empty slot the label keeps
					// its previous text.
					m_unitSelectionLabel.text = this.ClientRealmState.GetUnitNameString(unit) + " " + UIArmyLayout.GetRankString(unitRank, "<RANK0>");
				}
			} else {
				m_unitSelectionLabel.text = string.Empty;
			}
		}

		private void SetupRewards (BattleSystemSetup.MissionSetup mission) {
			int selectedArmyRank = this.ClientRealmState.ArmyRank;
			// Difficulty comes from comparing the player's army rank with the mission's army rank.
			// It drives the difficulty label, its colour, the reward and the XP multiplier.
			DifficultyType difficulty = m_clientRealm.BattleSystemSettings.GetMissionDifficulty(selectedArmyRank, mission.ArmyRank);
			InitialiseLabel("RewardLabel", LocalizedStringID.Missions_Reward);

			InitialiseLabel("DifficultyLabel", LocalizedStringID.Missions_Difficulty);
			UILabel difficultyValueLabel = GetLabel("DifficultyValue");
			difficultyValueLabel.text = UIArmyLayout.GetLabelForDifficulty(LanguageManager, difficulty);
			difficultyValueLabel.color = UIArmyLayout.GetColorForDifficulty(difficulty);
			var battleReward = this.ClientRealmState.GetBattleReward(difficulty, false, mission.Name, false, m_clientRealm.BattleSystemSettings);
			GetLabel("RewardValue").text = GetBatleRewardString(battleReward);

			// The multiplier is always asked for with BattleType.Invaders, for raider camps as
			// well.
			int xpMultiplier = this.ClientRealmState.GetBattleXPMultiplier(BattleType.Invaders, difficulty, false);
			GetLabel("RewardExpValue").text = UIArmyLayout.GetExpRewardForDifficulty(LanguageManager, difficulty, xpMultiplier);
		}

		private void OnExitClicked (GameObject button) {
			GamePanelManager.HideCurrentPanel();
			this.ClientRealmState.ClearSelection();
		}

		private string GetPortraitSpriteName () {
			return m_cell.IsInvaderCamp ? "RE_enemy_invaders" : "RE_enemy_raiders";
		}

		private void OnPayButtonClicked (GameObject button) {
			this.ClientRealmState.IssueTryTributeInvader((ClientGridCell)m_cell);
			GamePanelManager.HideCurrentPanel();
			ClientRealmState.ClearSelection();
		}

		private void OnBattleButtonClicked (GameObject button) {
			this.ClientRealmState.IssueBattleOrder();
			GamePanelManager.HideCurrentPanel();
			this.ClientRealmState.ClearSelection();
		}

		private void OnPayDisabledButtonClicked (GameObject button) {
			ClientRealmState.ShowMessage(LocalizedStringID.Cost_Message_InsufficientFunds);
		}

		private void OnBattleClickedWhenDisabled (GameObject button) {
			ClientRealmState.ShowCannotGoToBattleMessage();
		}

		private GridCell m_cell;
		private const ResourceType TributeResource = ResourceType.Silver;
		private int m_tributeAmount;

		private readonly UILabel m_timeLabel;
		private readonly UISprite m_portraitSprite;
		private readonly UIButton m_payButton;
		private readonly UIButton m_battleButton;
		/// <summary>
		/// -1 means no card is selected, which SetSelectedUnit and SetSelectedUnitName both check.
		/// </summary>
		private int m_selectedUnit = -1;
		private readonly UILabel m_unitSelectionLabel;
		private readonly List<UIArmyLayout.UnitSlot> m_unitSlots = new List<UIArmyLayout.UnitSlot>();
	}
}
