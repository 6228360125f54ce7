
/*
 * Hosts the army, power, portrait, crest and masters setup panels as tabs of one group panel. Each
 * sub-panel is fetched from the panel manager the first time the TabPanels indexer asks for it,
 * then cached. The constructor binds each "TabN" transform to a tab type and its click handlers. A
 * click changes m_currentTab, runs that tab's Setup method, then Show, which shows the current
 * sub-panel and redraws the tab sprites. PanelStateUpdate recomputes which tabs are shown or
 * locked on every call, and PanelFrameStepUpdate hides the previously shown sub-panel once the new
 * one has been visible for two frame steps.
 */
namespace KingdomsClient
{
	public class SetupsPanelGroup : GamePanel
	{
		private bool m_hideTabs;
		private SetupsPanelGroupTabType m_currentTab;
		/// <summary>
		/// Frame-step counter that Show resets to 0 and that grows while the current tab's
		/// sub-panel is visible. Other sub-panels are hidden only on the step where it reaches
		/// exactly 2, so this happens once per Show.
		/// </summary>
		private int m_updatePanelVisibility;
		private readonly System.Collections.Generic.Dictionary<SetupsPanelGroupTabType, TabButton> m_tabs = new System.Collections.Generic.Dictionary<SetupsPanelGroupTabType, TabButton>();
		private readonly UIGridExtended m_tabGrid;
		private readonly TabPanels m_tabPanels;

		/// <summary>
		/// Button is looked up from ButtonSprite on each access. Active reflects the tab object's
		/// own active flag, which UpdateTabVisibility sets, not whether the tab is locked.
		/// </summary>
		private class TabButton
		{
			public SetupsPanelGroupTabType Type { get; set; }
			public UnityEngine.Transform Transform { get; set; }
			public UISprite BackgroundSprite { get; set; }
			public UISprite ButtonSprite { get; set; }
			public UIButton Button { get { return ButtonSprite.GetComponent<UIButton>(); } }
			public bool Active { get { return Transform.gameObject.activeSelf; } }
		}

		private class TabPanels
		{
			private readonly SetupsPanelGroup m_panelGroup;
			/// <summary>
			/// One slot per tab type, indexed by the enum's integer value; a slot stays null until
			/// the indexer first asks for that type.
			/// </summary>
			private readonly GamePanel[] m_panels = new GamePanel[(int)SetupsPanelGroupTabType.Count];

			public TabPanels(SetupsPanelGroup panelGroup)
			{
				m_panelGroup = panelGroup;
			}

			/// <summary>
			/// Reports only panels already fetched, so callers can test visibility without forcing
			/// a panel to be created.
			/// </summary>
			public bool Contains(SetupsPanelGroupTabType panelType)
			{
				return m_panels[(int)panelType] != null;
			}

			public GamePanel this[SetupsPanelGroupTabType tabPanelType]
			{
				get
				{
					// The first access maps the tab type to its panel type and caches the
					// manager's panel; a type with no case here leaves the slot null, and null is
					// returned on every access.
					if (m_panels[(int)tabPanelType] == null)
					{
						var panelType = GamePanelType.None;
						switch (tabPanelType)
						{
							case SetupsPanelGroupTabType.Army:
								panelType = GamePanelType.ArmySetupPanel;
								break;

							case SetupsPanelGroupTabType.Portrait:
								panelType = GamePanelType.PortraitSetupPanel;
								break;

							case SetupsPanelGroupTabType.Crest:
								panelType = GamePanelType.CrestSetupPanel;
								break;

							case SetupsPanelGroupTabType.Power:
								panelType = GamePanelType.PowerSetupPanel;
								break;

							case SetupsPanelGroupTabType.Masters:
								panelType = GamePanelType.MastersSetupPanel;
								break;
						}

						if (panelType != GamePanelType.None) {
							m_panels[(int)tabPanelType] = m_panelGroup.GamePanelManager.GetPanel(panelType);
						}
					}

					return m_panels[(int)tabPanelType];
				}
			}
		}

		/// <summary>
		/// Tab transforms are named by position, so their order differs from enum order (Tab1 is
		/// Power). The click handlers look up the icon's parent name here, so each Icon must sit
		/// directly under its TabN transform.
		/// </summary>
		private static readonly System.Collections.Generic.Dictionary<string, SetupsPanelGroupTabType> TabNameTypePairs = new System.Collections.Generic.Dictionary<string, SetupsPanelGroupTabType> {
			{ "Tab0", SetupsPanelGroupTabType.Army },
			{ "Tab1", SetupsPanelGroupTabType.Power },
			{ "Tab2", SetupsPanelGroupTabType.Portrait },
			{ "Tab3", SetupsPanelGroupTabType.Crest },
			{ "Tab4", SetupsPanelGroupTabType.Masters }
		};

		/// <summary>
		/// While the crest tab is current and the initial crest selection flag is set, the user has
		/// to close this panel themselves.
		/// </summary>
		public override bool UserMustClose { get { return m_currentTab == SetupsPanelGroupTabType.Crest && ClientRealmState.AvatarSettings.InitialCrestSelection; } }

		public static string TabName(SetupsPanelGroupTabType tabType)
		{
			// Linear reverse lookup over the table; a type without an entry, such as Count, yields
			// an empty string.
			foreach (var tabTypePair in TabNameTypePairs) {
				if (tabTypePair.Value == tabType) {
					return tabTypePair.Key;
				}
			}

			return string.Empty;
		}
		
		public SetupsPanelGroup(GamePanelManager panelManager)
			: base(panelManager, GamePanelType.SetupsPanelGroupPanel)
		{
			m_tabPanels = new TabPanels(this);

			m_tabGrid = TransformHelpers.FindIncludingInactive(Transform, "TabPanel").GetComponent<UIGridExtended>();
			// Expects transforms Tab0 up to Tab(Count-1), each with Icon and Background children.
			// A name missing from TabNameTypePairs throws KeyNotFoundException, and a repeated tab
			// type makes Add throw.
			for (int tabIndex = 0; tabIndex < (int)SetupsPanelGroupTabType.Count; tabIndex++) {
				var tabBase = TransformHelpers.FindIncludingInactive(Transform, "Tab" + tabIndex);
				var tabIcon = TransformHelpers.FindIncludingInactive(tabBase, "Icon");
				var tabType = TabNameTypePairs[tabBase.name];

				tabIcon.GetComponent<UIButtonClick>().OnClicked = OnTabClicked;
				tabIcon.GetComponent<UIButtonClick>().OnClickedDisabled = OnTabClickedDisabled;

				m_tabs.Add(
					tabType,
					new TabButton {
						Type = tabType,
						Transform = tabBase,
						BackgroundSprite = TransformHelpers.FindIncludingInactive(tabBase, "Background").GetComponent<UISprite>(),
						ButtonSprite = tabIcon.GetComponent<UISprite>()
					});
			}
			
			// m_currentTab still holds the enum's default value here, so that tab is drawn
			// selected until Setup or a click picks another.
			SetButtonImages();
		}

		public SetupsPanelGroupTabType CurrentTab
		{
			get { return m_currentTab; }
		}

		public bool HasVisiblePanel
		{
			get
			{
				// Only already-fetched panels are checked, so reading this property never creates
				// a sub-panel.
				for (var tabType = SetupsPanelGroupTabType.Army; tabType < SetupsPanelGroupTabType.Count; ++tabType) {
					if (m_tabPanels.Contains(tabType) && m_tabPanels[tabType].IsVisible) {
						return true;
					}
				}

				return false;
			}
		}

		public override void PostRealmDeserialization(int ackID)
		{
			// Only the current tab's sub-panel receives the update, and only if it has already
			// been fetched.
			if (m_tabPanels.Contains(m_currentTab)) {
				m_tabPanels[m_currentTab].PostRealmDeserialization(ackID);
			}
		}

		public override void FirstPostRealmDeserialization()
		{
			// Every fetched sub-panel is initialised before the group's own base handling runs.
			for (var tabType = SetupsPanelGroupTabType.Army; tabType < SetupsPanelGroupTabType.Count; ++tabType) {
				if (m_tabPanels.Contains(tabType)) {
					m_tabPanels[tabType].FirstPostRealmDeserialization();
				}
			}

			base.FirstPostRealmDeserialization();
		}

		public override void Show(bool fade = false)
		{
			SetButtonImages();

			// The indexer creates the sub-panel here if this tab has never been fetched.
			var highlightPanel = m_tabPanels[m_currentTab];

			highlightPanel.Show(fade);
			// Showing a tab counts as seeing its changes, so its change flag is cleared and
			// UpdateTabHighlighting will not highlight it.
			ClientRealmState.ClearPanelChanges(highlightPanel.PanelType);

			// Restarting the counter lets PanelFrameStepUpdate hide the previously shown sub-panel
			// two visible frame steps after this Show.
			m_updatePanelVisibility = 0;

			base.Show(fade);
		}

		public override void Hide(bool fade = false)
		{
			// Only the current tab's sub-panel is hidden directly.
			m_tabPanels[m_currentTab].Hide(fade);

			base.Hide(fade);
		}

		public void ShowTabs(bool show)
		{
			// UpdateTabVisibility, which PanelStateUpdate runs, sets the same objects' active
			// state again, so this choice holds only until the next state update.
			foreach (var tab in m_tabs) {
				NGUITools.SetActive(tab.Value.Transform.gameObject, show);
			}
		}

		public GamePanelType Setup(SetupsPanelGroupTabType tabType, bool hideTabs)
		{
			m_hideTabs = hideTabs;

			// Passing None keeps the previously selected tab while still applying hideTabs.
			if (tabType != SetupsPanelGroupTabType.None) {
				m_currentTab = tabType;
			}

			// Reading the panel fetches it from the manager if needed, so the returned panel type
			// is that of the current tab.
			var panel = m_tabPanels[m_currentTab];
			UpdateTabVisibility();

			return panel.PanelType;
		}

		private void UpdateTabVisibility()
		{
			foreach (var tab in m_tabs) {
				var lockTab = false;
				var showTab = true;

				// Army and Power keep the defaults of shown and unlocked. A locked tab stays
				// visible, but its button is disabled, so clicks go to OnTabClickedDisabled.
				switch (tab.Value.Type) {
					case SetupsPanelGroupTabType.Portrait: {
							// The portrait tab is hidden only when content is not unlocked, a
							// tutorial is active and the initial portrait selection is still
							// pending. For example, UnlockContent false, TutorialActive true and
							// InitialPortraitSelection true give showTab false; flipping any one
							// of them shows the tab.
							showTab = ClientRealmState.UnlockContent || !ClientRealmState.TutorialActive || !ClientRealmState.AvatarSettings.InitialPortraitSelection;
							break;
						}

					case SetupsPanelGroupTabType.Crest: {
							lockTab = !ClientRealmState.GatedContent.IsUnlocked(GatedContentType.CrestSetup);
							break;
						}

					case SetupsPanelGroupTabType.Masters: {
							bool hasUnlockedMaster = false;

							// Relies on master types being contiguous from Priest to Shepherd;
							// any one unlocked opens the tab.
							for (var masterType = MasterType.Priest; masterType <= MasterType.Shepherd; ++masterType) {
								if (ClientRealmState.GatedContent.IsUnlocked(masterType)) {
									hasUnlockedMaster = true;
									break;
								}
							}

							lockTab = !hasUnlockedMaster;
							break;
						}
				}

				// m_hideTabs hides every tab regardless of its own rule. Each tab needs a Lock
				// child, which is shown exactly when the tab is locked.
				NGUITools.SetActive(tab.Value.Transform.gameObject, !m_hideTabs && showTab);
				NGUITools.SetActive(TransformHelpers.FindIncludingInactive(tab.Value.Transform, "Lock").gameObject, lockTab);

				tab.Value.Button.isEnabled = !lockTab;
			}

			// Lays the grid out again after tabs change their active state.
			m_tabGrid.Reposition();
		}

		public override void PanelFrameStepUpdate(float deltaTime)
		{
			base.PanelFrameStepUpdate(deltaTime);

			// Only the current tab's sub-panel can advance the counter; the reference comparison
			// below rules out other visible sub-panels.
			var updatePanel = m_tabPanels[m_currentTab];

			for (var tabType = SetupsPanelGroupTabType.Army; tabType < SetupsPanelGroupTabType.Count; ++tabType) {
				if (m_tabPanels.Contains(tabType) && m_tabPanels[tabType].IsVisible && m_tabPanels[tabType] == updatePanel)
				{
					// Trace after Show: step 1 sees the current panel visible and sets 1; step 2
					// sets 2 and hides every other visible fetched sub-panel; step 3 sets 3 and
					// does nothing more. A step where the current panel is not visible does not
					// count.
					if (++m_updatePanelVisibility == 2) {
						for (var hideTabType = SetupsPanelGroupTabType.Army; hideTabType < SetupsPanelGroupTabType.Count; ++hideTabType) {
							if (hideTabType != tabType && m_tabPanels.Contains(hideTabType) && m_tabPanels[hideTabType].IsVisible) {
								m_tabPanels[hideTabType].Hide();
							}
						}
					}
				}
			}
		}
		
		public void SetupArmySetupPanel()
		{
			ArmySetupPanel.Setup();
		}

		public void SetupPortraitSetupPanel()
		{
			PortraitSetupPanel.Setup(ClientRealm.AvatarPortraitConfig);

			// When the group is already on screen, it switches to the portrait tab and shows again
			// so that tab's sub-panel and sprites appear.
			if (IsVisible) {
				m_currentTab = SetupsPanelGroupTabType.Portrait;
				Show();
			}
		}

		public void SetupCrestSetupPanel()
		{
			CrestSetupPanel.Setup(ClientRealm.AvatarCrestConfig);
		}

		public void SetupPowerSetupPanel(KingdomsRealm.GridCell gridCell = null)
		{
			var power = PowerType.None;
			// Power stays None unless the cell is a church whose structure has a town building;
			// OnTabClicked calls this without a cell, so a tab click passes None.
			if (gridCell != null && gridCell.IsChurch) {
				var structure = gridCell.Structure;
				if (structure.TownBuilding != null) {
					power = structure.GetPower();
				}
			}

			PowerSetupPanel.Setup(power);
		}

		public string ArmySetupPanelSwordsmenItemName
		{
			// Reading ArmySetupPanel fetches the army sub-panel if needed; an inactive panel
			// yields an empty string.
			get { return ArmySetupPanel.Active ? ArmySetupPanel.SwordsmenItemName : string.Empty; }
		}

		private ArmySetupPanel ArmySetupPanel
		{
			get { return (ArmySetupPanel)m_tabPanels[SetupsPanelGroupTabType.Army]; }
		}

		private PortraitSetupPanel PortraitSetupPanel
		{
			get { return (PortraitSetupPanel)m_tabPanels[SetupsPanelGroupTabType.Portrait]; }
		}

		private PowerSetupPanel PowerSetupPanel
		{
			get { return (PowerSetupPanel)m_tabPanels[SetupsPanelGroupTabType.Power]; }
		}

		private CrestSetupPanel CrestSetupPanel
		{
			get { return (CrestSetupPanel)m_tabPanels[SetupsPanelGroupTabType.Crest]; }
		}

		private KingdomsRealm.MastersSetupPanel MastersSetupPanel
		{
			// The cast goes through object, so the type is checked only at run time.
			get { return (KingdomsRealm.MastersSetupPanel)(object)m_tabPanels[SetupsPanelGroupTabType.Masters]; }
		}

		private static string GetIconHighlightSpriteName(SetupsPanelGroupTabType tabType)
		{
			switch (tabType) {
				case SetupsPanelGroupTabType.Army:
					return "RE_panel_tab_army_setup_select";
				case SetupsPanelGroupTabType.Portrait:
					// Any gender other than Male picks the female portrait icon; GetIconSpriteName
					// applies the same rule to the unselected icon.
					return ClientRealm.AvatarPortraitConfig.Gender == GenderType.Male ? "RE_panel_tab_portrait_select" : "RE_panel_tab_portrait_select_female";
				case SetupsPanelGroupTabType.Crest:
					return "RE_panel_tab_coat_of_arms_select";
				case SetupsPanelGroupTabType.Power:
					return "RE_panel_tab_battle_orders_select";
				case SetupsPanelGroupTabType.Masters:
					return "RE_panel_tab_master_setup";
				// Tab types without an icon, such as None or Count, get an empty sprite name.
				default:
					return System.String.Empty;
			}
		}

		private static string GetIconSpriteName(SetupsPanelGroupTabType tabType)
		{
			switch (tabType) {
				case SetupsPanelGroupTabType.Army:
					return "RE_panel_tab_army_setup_deselect";
				case SetupsPanelGroupTabType.Portrait:
					return ClientRealm.AvatarPortraitConfig.Gender == GenderType.Male ? "RE_panel_tab_portrait_deselect" : "RE_panel_tab_portrait_deselect_female";
				case SetupsPanelGroupTabType.Crest:
					return "RE_panel_tab_coat_of_arms_deselect";
				case SetupsPanelGroupTabType.Power:
					return "RE_panel_tab_battle_orders_deselect";
				case SetupsPanelGroupTabType.Masters:
					return "RE_panel_tab_master_setup_deselect";
				default:
					return System.String.Empty;
			}
		}

		private void SetButtonImages()
		{
			foreach (var tab in m_tabs) {
				// The current tab gets the selected background and highlighted icon; every other
				// tab gets the unselected pair.
				if (tab.Value.Type == m_currentTab) {
					tab.Value.BackgroundSprite.spriteName = "RE_panel_tab_select";
					tab.Value.ButtonSprite.spriteName = GetIconHighlightSpriteName(tab.Value.Type);
				}
				else {
					tab.Value.BackgroundSprite.spriteName = "RE_panel_tab_deselect";
					tab.Value.ButtonSprite.spriteName = GetIconSpriteName(tab.Value.Type);
				}

				// Flags the NGUI widget so the new sprite name is redrawn.
				tab.Value.ButtonSprite.MarkAsChanged();
			}
		}

		private void UpdateTabHighlighting()
		{
			// Power, Masters, Crest and Portrait all follow one rule. A pending change on a hidden
			// tab is cleared so it cannot light up later; otherwise the icon is highlighted while
			// the change is pending. The army tab is never highlighted here, and a locked tab
			// still counts as Active.
			var highlight = ClientRealmState.HasPanelChanged(GamePanelType.PowerSetupPanel);
			if (highlight && !m_tabs[SetupsPanelGroupTabType.Power].Active) {
				ClientRealmState.ClearPanelChanges(GamePanelType.PowerSetupPanel);
				highlight = false;
			}

			m_uiManager.HighlightWidget(m_tabs[SetupsPanelGroupTabType.Power].ButtonSprite.gameObject, highlight);

			highlight = ClientRealmState.HasPanelChanged(GamePanelType.MastersSetupPanel);
			if (highlight && !m_tabs[SetupsPanelGroupTabType.Masters].Active) {
				ClientRealmState.ClearPanelChanges(GamePanelType.MastersSetupPanel);
				highlight = false;
			}

			m_uiManager.HighlightWidget(m_tabs[SetupsPanelGroupTabType.Masters].ButtonSprite.gameObject, highlight);

			highlight = ClientRealmState.HasPanelChanged(GamePanelType.CrestSetupPanel);
			if (highlight && !m_tabs[SetupsPanelGroupTabType.Crest].Active) {
				ClientRealmState.ClearPanelChanges(GamePanelType.CrestSetupPanel);
				highlight = false;
			}

			m_uiManager.HighlightWidget(m_tabs[SetupsPanelGroupTabType.Crest].ButtonSprite.gameObject, highlight);

			highlight = ClientRealmState.HasPanelChanged(GamePanelType.PortraitSetupPanel);
			if (highlight && !m_tabs[SetupsPanelGroupTabType.Portrait].Active) {
				ClientRealmState.ClearPanelChanges(GamePanelType.PortraitSetupPanel);
				highlight = false;
			}

			m_uiManager.HighlightWidget(m_tabs[SetupsPanelGroupTabType.Portrait].ButtonSprite.gameObject, highlight);
		}

		private void SetupMastersSetupPanel()
		{
			MastersSetupPanel.Setup();
		}

		private void OnTabClickedDisabled(UnityEngine.GameObject button)
		{
			var tabType = TabNameTypePairs[button.transform.parent.name];

			// Disabled clicks come from locked tabs; only Crest and Masters show their unlock
			// requirements, and any other type does nothing.
			switch (tabType) {
				case SetupsPanelGroupTabType.Crest:
					ClientRealmState.ShowMessage(ClientRealmState.ClientGatedContent.UnlockRequirementsText(GatedContentType.CrestSetup), false, 0f, true);
					break;

				case SetupsPanelGroupTabType.Masters:
					ClientRealmState.ShowMessage(ClientRealmState.ClientGatedContent.UnlockRequirementsText(GatedContentType.Masters), false, 0f, true);
					break;
			}
		}

		private void OnTabClicked(UnityEngine.GameObject button)
		{
			var tabType = TabNameTypePairs[button.transform.parent.name];
			// Clicking the current tab does nothing. The previous tab's sub-panel is not hidden
			// here but by PanelFrameStepUpdate after Show.
			if (m_currentTab != tabType) {
				// m_currentTab is set before Setup and Show, since Show displays whichever tab is
				// current.
				m_currentTab = tabType;
				switch (tabType) {
					case SetupsPanelGroupTabType.Army: {
						SetupArmySetupPanel();
						break;
					}

					case SetupsPanelGroupTabType.Portrait: {
						SetupPortraitSetupPanel();
						break;
					}

					case SetupsPanelGroupTabType.Crest: {
						SetupCrestSetupPanel();
						break;
					}

					case SetupsPanelGroupTabType.Power: {
						SetupPowerSetupPanel();
						break;
					}

					case SetupsPanelGroupTabType.Masters: {
						SetupMastersSetupPanel();
						break;
					}
				}

				Show();
				SetButtonImages();
			}
		}

		public override bool PanelStateUpdate(float deltaTime)
		{
			// Tab visibility and locks are recomputed on every state update, even while the group
			// is hidden.
			UpdateTabVisibility();

			// Change highlights are refreshed only while the panel is visible and no tutorial is
			// active.
			if (IsVisible && !ClientRealmState.TutorialActive) {
				UpdateTabHighlighting();
			}

			return base.PanelStateUpdate(deltaTime);
		}
	}
}
