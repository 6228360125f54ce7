/*
 * Shows an enemy watchtower that blocks the next region. Setup picks the lord's name, text,
 * portrait and the region title from the tower index, and shows the renown option only when a
 * renown requirement exists. On each frame, while the tower cell is connected to the castle, the
 * tribute cost is shown and both buttons are enabled according to whether the player can afford it
 * and has enough renown; otherwise the panel hides. The two open options both issue a region-open
 * request, with true for tribute and false for renown, and then hide the panel and clear the
 * selection.
 */
using UnityEngine;
using KingdomsRealm;


namespace KingdomsClient {
	public class EnemyTowerPanel : GamePanel {
		public EnemyTowerPanel (GamePanelManager panelManager)
			: base(panelManager, GamePanelType.EnemyTowerPanel) {

			m_lordPortraitSprite		= GetSprite("Portrait");
			m_payTributeButton			= InitialiseButton("1 TributeButton",	OnPayTributeButtonClicked, OnPayTributeDisabledButtonClicked, LocalizedStringID.Watchtower_Action_PayTribute);
			m_useRenownButton			= InitialiseButton("2 RenownButton",	OnUseRenownButtonClicked, OnUseRenownClickedWhenDisabled, LocalizedStringID.Watchtower_Action_UseRenown);
			m_renownTextLabel			= GetLabel("RenownSectionTextLabel");
			m_renownSection				= TransformHelpers.FindIncludingInactive(Transform, "RenownSection").gameObject;
			// Both grids are found from GameObject.transform and repositioned in Setup after
			// buttons or sections are shown or hidden.
			m_buttonsGrid				= TransformHelpers.FindIncludingInactive(GameObject.transform, "CenterButtons").GetComponent<UIGridExtended>();
			m_openOptionsGrid			= TransformHelpers.FindIncludingInactive(GameObject.transform, "OpenOptions").GetComponent<UIGridExtended>();

			InitialiseButton("Exit", OnExitClicked);

			InitialiseLabel("TributeSectionTitleLabel", LocalizedStringID.Watchtower_Header_PayTribute);
			InitialiseLabel("RenownSectionTitleLabel", LocalizedStringID.Watchtower_Header_UseRenown);
			InitialiseLabel("OrLabel", LocalizedStringID.Watchtower_Header_Or);

			// Prepares the cost labels that ShowConstructionCost fills in on each frame.
			InitialiseConstructionCostLabels();
		}

		public override void PanelFrameStepUpdate(float deltaTime) {
			base.PanelFrameStepUpdate(deltaTime);
			// A null cell counts as not connected, so an update that runs before Setup hides the
			// panel.
			bool isCellConnectedToCastle = (this.m_towerCell != null) && (m_towerCell.IsPathOrEnemyTowerConnectedToCastle);
			if (isCellConnectedToCastle) {				
				// The cost is fetched again on each frame, so the button and cost display follow
				// changes in resources while the panel is open.
				ConstructionCost cost = this.ClientRealmState.GetEnemyTowerTributeCost();
				m_payTributeButton.isEnabled = this.ClientRealmState.CanAfford(cost);
				ShowConstructionCost(cost);

				m_useRenownButton.isEnabled = ClientRealmState.HasRequiredRenownToOpenNextRegion;
			} else {
				this.GamePanelManager.HideCurrentPanel();
			}
		}

		public void Setup (GridCell cell, int index) {
			m_towerCell = cell;
			LocalizedStringID nameID = LocalizedStringID.None;
			LocalizedStringID stringID = LocalizedStringID.None;
			LocalizedStringID title = LocalizedStringID.None;

			string portraitSpriteName = null;
			// Indexes 0 to 4 map to the titles Region2 to Region6. Any other index leaves every ID
			// as None and the portrait name null.
			switch (index) {
			case 0:
				nameID = LocalizedStringID.Watchtower_Grasswell_Name;
				stringID = LocalizedStringID.Realm_EnemyTower1;
				title = LocalizedStringID.Region2_Name;
				portraitSpriteName = "RE_npc_portrait_01";
				break;
			case 1:
				nameID = LocalizedStringID.Watchtower_Wedgeford_Name;
				stringID = LocalizedStringID.Realm_EnemyTower2;
				title = LocalizedStringID.Region3_Name;
				portraitSpriteName = "RE_npc_portrait_fem_01";
				break;
			case 2:
				nameID = LocalizedStringID.Watchtower_Brookshire_Name;
				stringID = LocalizedStringID.Realm_EnemyTower3;
				title = LocalizedStringID.Region4_Name;
				portraitSpriteName = "RE_npc_portrait_02";
				break;
			case 3:
				nameID = LocalizedStringID.Watchtower_Leythorpe_Name;
				stringID = LocalizedStringID.Realm_EnemyTower4;
				title = LocalizedStringID.Region5_Name;
				portraitSpriteName = "RE_npc_portrait_03";
				break;
			case 4:
				nameID = LocalizedStringID.Watchtower_Avamore_Name;
				stringID = LocalizedStringID.Realm_EnemyTower5;
				title = LocalizedStringID.Region6_Name;
				portraitSpriteName = "RE_npc_portrait_04";
				break;
			}

			SetTitle(title);

			InitialiseLabel("LordSectionTitleLabel", nameID);
			InitialiseLabel("LordSectionTextLabel", stringID);
			m_lordPortraitSprite.spriteName = portraitSpriteName;

			GatedContentType unlockGating = ClientRealmState.RequiredRenownToOpenNextRegion;
			// GatedContentType.Count means there is no renown requirement. In that case the renown
			// button and section are hidden and the button grid is repositioned to close the gap.
			bool isGated = unlockGating != GatedContentType.Count;
			NGUITools.SetActive(m_useRenownButton.gameObject, isGated);
			NGUITools.SetActive(m_renownSection, isGated);
			m_buttonsGrid.Reposition();

			if (isGated) {
				bool hasRequired = ClientRealmState.HasRequiredRenownToOpenNextRegion;
				// Set here as well so the state is right before the first frame update changes it.
				m_useRenownButton.isEnabled = hasRequired;
				m_renownTextLabel.text = "<BULLET> " + ClientRealmState.GatedContent.UnlockRequirementsText(unlockGating);
				// The requirement text is grey until the player has the renown it needs.
				m_renownTextLabel.color = hasRequired ? Color.white : Color.gray;
			}

			m_openOptionsGrid.Reposition();
		}

		public override bool HideOptionsPanel { get { return false; } }

		private void OnExitClicked (GameObject button) {
			GamePanelManager.HideCurrentPanel();
			this.ClientRealmState.ClearSelection();
		}

		private void OnPayTributeButtonClicked (GameObject button) {
			// true selects tribute as the way to open the region; the renown handler passes false.
			this.ClientRealmState.IssueTryOpenRegion(true);
			GamePanelManager.HideCurrentPanel();
			ClientRealmState.ClearSelection();
		}

		private void OnUseRenownButtonClicked (GameObject button) {
			this.ClientRealmState.IssueTryOpenRegion(false);
			GamePanelManager.HideCurrentPanel();
			ClientRealmState.ClearSelection();
		}

		private void OnPayTributeDisabledButtonClicked (GameObject button) {
			// Shown when the disabled tribute button is clicked because the player cannot afford
			// it.
			ClientRealmState.ShowMessage(m_uiManager.LanguageManager.GetLocalizedString(LocalizedStringID.Cost_Message_InsufficientFunds), false, 0, true);
		}

		private void OnUseRenownClickedWhenDisabled (GameObject button) {
			// Shows the same requirement text as the renown section, so the player learns what is
			// still missing.
			GatedContentType unlockGating = ClientRealmState.RequiredRenownToOpenNextRegion;
			ClientRealmState.ShowMessage(ClientRealmState.GatedContent.UnlockRequirementsText(unlockGating), false, 0, true);
		}

		private GridCell m_towerCell;

		private readonly UIButton m_payTributeButton;
		private readonly UIButton m_useRenownButton;
		private readonly UILabel m_renownTextLabel;
		private readonly GameObject m_renownSection;
		private readonly UISprite m_lordPortraitSprite;
		private readonly UIGridExtended m_buttonsGrid;
		private readonly UIGridExtended m_openOptionsGrid;
	}
}
