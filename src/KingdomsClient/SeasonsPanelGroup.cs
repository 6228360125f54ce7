/*
 * Hosts two tabbed sub-panels, the season information view and the set-season view, inside one
 * panel that switches between them. The constructor wires each tab icon's click to OnTabClicked
 * and records the tab's sprites. A click changes m_currentTab and re-runs Show, which shows the
 * chosen sub-panel and restyles the tab sprites. Sub-panels are fetched lazily from the
 * GamePanelManager through TabPanels, so deserialization callbacks reach only panels that already
 * exist. The panel left behind by a tab switch is not hidden straight away; PanelFrameStepUpdate
 * hides it once the new panel has been counted visible on two frame steps.
 */
using System.Collections.Generic;
using UnityEngine;

using System.Linq;

namespace KingdomsClient
{
    /// <summary>
    /// A tabbed panel group holding the season information and set season panels
    /// </summary>
    public class SeasonsPanelGroup : GamePanel
    {
        /// <summary>
        /// Per-tab record built once in the constructor from the tab's child objects;
        /// SetButtonImages restyles its sprites and UpdateTabs re-enables its button.
        /// </summary>
        private class TabButton
        {
            public SeasonsPanelGroupTabType Type { get; set; }

            public Transform Transform { get; set; }

            public UISprite BackgroundSprite { get; set; }

            public UISprite ButtonSprite { get; set; }

            /// <summary>
            /// Looked up with GetComponent on every access rather than stored, so it returns
            /// whatever UIButton the icon sprite's object carries at that moment.
            /// </summary>
            public UIButton Button { get { return ButtonSprite.GetComponent<UIButton>(); } }
        }

        /// <summary>
        /// Lazy cache of sub-panels indexed by the tab enum's integer value; a slot stays null
        /// until the indexer first asks the GamePanelManager for that panel.
        /// </summary>
        private class TabPanels
        {
            private readonly SeasonsPanelGroup m_panelGroup;

            /// <summary>
            /// Sized by the enum's Count member, so every tab value below Count has a slot.
            /// </summary>
            private readonly GamePanel[] m_panels = new GamePanel[(int)SeasonsPanelGroupTabType.Count];

            public TabPanels(SeasonsPanelGroup panelGroup)
            {
                m_panelGroup = panelGroup;
            }

            /// <summary>
            /// Reports only whether the panel was already fetched; unlike the indexer it never
            /// creates one, which lets callers forward events without forcing panels into
            /// existence.
            /// </summary>
            public bool Contains(SeasonsPanelGroupTabType panelType)
            {
                return m_panels[(int)panelType] != null;
            }

            /// <summary>
            /// Reading this fetches the panel on first use and caches it; a tab type with no case
            /// below leaves panelType at None, so its slot stays null and every read returns null.
            /// </summary>
            public GamePanel this[SeasonsPanelGroupTabType tabPanelType]
            {
                get
                {
                    if (m_panels[(int)tabPanelType] == null)
                    {
                        GamePanelType panelType = GamePanelType.None;
                        switch (tabPanelType)
                        {
                            case SeasonsPanelGroupTabType.SeasonInfo:
                                panelType = GamePanelType.SeasonInfoPanel;
                                break;
                            case SeasonsPanelGroupTabType.SetSeason:
                                panelType = GamePanelType.SetSeasonPanel;
                                break;
                        }

                        if (panelType != GamePanelType.None)
                        {
                            m_panels[(int)tabPanelType] = m_panelGroup.GamePanelManager.GetPanel(panelType);
                        }
                    }

                    return m_panels[(int)tabPanelType];
                }
            }
        }

        /// <summary>
        /// Tab whose panel Show displays; it starts at the enum's zero value and Hide resets it to
        /// SeasonInfo, so each reopening starts on the season information tab.
        /// </summary>
        private SeasonsPanelGroupTabType m_currentTab;

        private readonly UIGridExtended m_tabGrid;

        private readonly TabPanels m_tabPanels;

        /// <summary>
        /// Keyed by tab type and filled once in the constructor, where a repeated type would make
        /// Add throw.
        /// </summary>
        private readonly Dictionary<SeasonsPanelGroupTabType, TabButton> m_tabs = new Dictionary<SeasonsPanelGroupTabType, TabButton>();

        /// <summary>
        /// Maps tab GameObject names to tab types; both the constructor and OnTabClicked index it,
        /// so a tab object whose name has no entry makes the lookup throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<string, SeasonsPanelGroupTabType> ms_tabNameTypePairs = new Dictionary<string, SeasonsPanelGroupTabType>
        {
            { "Tab0", SeasonsPanelGroupTabType.SeasonInfo },
		    { "Tab1", SeasonsPanelGroupTabType.SetSeason },
        };
        

        /// <summary>
        /// Counts frame steps on which the current tab's panel was seen visible since the last
        /// Show; reaching exactly 2 triggers hiding of the other tab panels.
        /// </summary>
        private int m_updatePanelVisibility;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="panelManager">The manager of this game panel</param>
        public SeasonsPanelGroup(GamePanelManager panelManager)
            : base(panelManager, GamePanelType.SeasonsPanelGroupPanel)
        {
            m_tabPanels = new TabPanels(this);

            // Tab objects are found by the names Tab0, Tab1 and so on up to Count minus one, and
            // each of those names needs an entry in ms_tabNameTypePairs.
            m_tabGrid = (TransformHelpers.FindIncludingInactive(Transform, "TabPanel").GetComponent<UIGridExtended>());
            for (var i = 0; i < (int)SeasonsPanelGroupTabType.Count; ++i)
            {
                var tabTransform = TransformHelpers.FindIncludingInactive(Transform, "Tab" + i);
                Transform iconTransform = TransformHelpers.FindIncludingInactive(tabTransform, "Icon");
                SeasonsPanelGroupTabType tabType = ms_tabNameTypePairs[tabTransform.name];

                // Both handlers are set on the icon, so OnTabClicked later reads the tab type from
                // the name of the icon's parent.
                iconTransform.GetComponent<UIButtonClick>().OnClicked = OnTabClicked;
                iconTransform.GetComponent<UIButtonClick>().OnClickedDisabled = OnTabClickedDisabled;
                m_tabs.Add(tabType, new TabButton
                {
                    Type = tabType,
                    Transform = tabTransform,
                    BackgroundSprite = TransformHelpers.FindIncludingInactive(tabTransform, "Background").GetComponent<UISprite>(),
                    ButtonSprite = iconTransform.GetComponent<UISprite>(),
                });
            }

            // Applies the selected and deselected sprites for the starting tab before the first
            // Show.
            SetButtonImages();
        }

        /// <summary>
        /// Called after the server realm is deserialized
        /// </summary>
        public override void PostRealmDeserialization(int ackID)
        {
            // Forwards only to the current tab, and only if its panel already exists, so
            // deserialization never triggers the panel fetch.
            if (m_tabPanels.Contains(m_currentTab))
            {
                m_tabPanels[m_currentTab].PostRealmDeserialization(ackID);
            }
        }

        public override void FirstPostRealmDeserialization()
        {
            // Each sub-panel created so far gets the first-deserialization callback before the
            // group's own base handling runs.
            for (var i = 0; i < (int)SeasonsPanelGroupTabType.Count; ++i)
            {
                if (m_tabPanels.Contains((SeasonsPanelGroupTabType)i))
                {
                    m_tabPanels[(SeasonsPanelGroupTabType)i].FirstPostRealmDeserialization();
                }
            }

            base.FirstPostRealmDeserialization();
        }

        /// <param name="fade">True if the panel should fade in</param>
        public override void Show(bool fade = false)
        {
            SetButtonImages();

            // Reading the indexer creates the sub-panel on first Show; the previous tab's panel,
            // if still showing, is left for PanelFrameStepUpdate to hide.
            var panel = m_tabPanels[m_currentTab];
            panel.Show(fade);
            // Clears the pending change markers recorded for the sub-panel being shown.
            ClientRealmState.ClearPanelChanges(panel.PanelType);

            // Restarts the visibility count, so the other tabs are hidden only after the new panel
            // has been seen visible on two frame steps.
            m_updatePanelVisibility = 0;
            
            base.Show(fade);
        }

        public override void Hide(bool fade = false)
        {
            // Only the current tab's panel is hidden here, and the tab is then reset so the next
            // Show opens SeasonInfo.
            m_tabPanels[m_currentTab].Hide(fade);
            m_currentTab = SeasonsPanelGroupTabType.SeasonInfo;
            
            base.Hide(fade);
        }

        public override void PanelFrameStepUpdate(float deltaTime)
        {
            base.PanelFrameStepUpdate(deltaTime);
            
            // Fetches, creating it if needed, the current tab's panel, which is the only one the
            // loop below compares against.
            GamePanel panel = m_tabPanels[m_currentTab];
            for (var i = 0; i < (int)SeasonsPanelGroupTabType.Count; ++i)
            {
                if (m_tabPanels.Contains((SeasonsPanelGroupTabType)i))
                {
                    var inspected = m_tabPanels[(SeasonsPanelGroupTabType)i];
                    if (inspected != null && inspected.IsVisible && ReferenceEquals(inspected, panel))
                    {
                        // The count rises 1, 2, 3 across frame steps, and only the step that makes
                        // it exactly 2 hides the others; for example, after switching from
                        // SeasonInfo to SetSeason, SeasonInfo is hidden on the second step on
                        // which SetSeason is seen visible.
                        if (++m_updatePanelVisibility == 2)
                        {
                            for (var j = 0; j < (int)SeasonsPanelGroupTabType.Count; ++j)
                            {
                                if (j != i)
                                {
                                    if (m_tabPanels.Contains((SeasonsPanelGroupTabType)j))
                                    {
                                        var otherPanel = m_tabPanels[(SeasonsPanelGroupTabType)j];
                                        if (otherPanel != null && otherPanel.IsVisible)
                                        {
                                            otherPanel.Hide();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Makes all tab buttons visible and enabled and repositions the tab grid
        /// </summary>
        private void UpdateTabs()
        {
            // Runs on every PanelStateUpdate, so all tabs are forced active and enabled each time,
            // whatever changed them in between.
            foreach (KeyValuePair<SeasonsPanelGroupTabType, TabButton> tab in m_tabs)
            {
                UIButton button = tab.Value.Button;

                NGUITools.SetActive(button.transform.gameObject, true);

                button.isEnabled = true;
            }

            // Lays out the tab grid again after the buttons were activated.
            m_tabGrid.Reposition();
        }

        /// <summary>
        /// Gets the tab icon hightlighted sprite name for the specified tab
        /// </summary>
        /// <param name="tabType">The tab type being initialized</param>
        /// <returns>The sprite name to use</returns>
        private static string GetIconHighlightSpriteName(SeasonsPanelGroupTabType tabType)
        {
            // Tab types without a case get an empty sprite name, in both this method and
            // GetIconSpriteName.
            switch (tabType)
            {
                case SeasonsPanelGroupTabType.SeasonInfo:
                    return "RE_panel_tab_season";
                case SeasonsPanelGroupTabType.SetSeason:
                    return "RE_panel_tab_season_cards";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Gets the tab icon sprite name for the specified tab
        /// </summary>
        /// <param name="tabType">The tab type being initialized</param>
        /// <returns>The sprite name to use</returns>
        private static string GetIconSpriteName(SeasonsPanelGroupTabType tabType)
        {
            switch (tabType)
            {
                case SeasonsPanelGroupTabType.SeasonInfo:
                    return "RE_panel_tab_season_deselect";
                case SeasonsPanelGroupTabType.SetSeason:
                    return "RE_panel_tab_season_cards_deselect";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Initializes the textures to display on the tab buttons
        /// </summary>
        private void SetButtonImages()
        {
            foreach (KeyValuePair<SeasonsPanelGroupTabType, TabButton> tab in m_tabs)
            {
                // The current tab gets the selected background and highlighted icon, and every
                // other tab gets the deselected pair.
                if (tab.Value.Type == m_currentTab)
                {
                    tab.Value.BackgroundSprite.spriteName = "RE_panel_tab_select";
                    tab.Value.ButtonSprite.spriteName = GetIconHighlightSpriteName(tab.Value.Type);
                }
                else
                {
                    tab.Value.BackgroundSprite.spriteName = "RE_panel_tab_deselect";
                    tab.Value.ButtonSprite.spriteName = GetIconSpriteName(tab.Value.Type);
                }

                // Flags the icon sprite for a redraw after its sprite name changed.
                tab.Value.ButtonSprite.MarkAsChanged();
            }
        }

        private void UpdateTabHighlighting() { }

        /// <summary>
        /// Handles clicks on a disabled tab
        /// </summary>
        private void OnTabClickedDisabled(GameObject button) { }

        /// <summary>
        /// Handles tab clicks
        /// </summary>
        ///<param name="button">The tab button clicked</param>
        private void OnTabClicked(GameObject button)
        {
            // The clicked icon's parent is the tab object whose name keys ms_tabNameTypePairs;
            // clicking the tab already shown does nothing.
            var tabType = ms_tabNameTypePairs[button.transform.parent.name];
            if (m_currentTab != tabType)
            {
                m_currentTab = tabType;
                // Show displays the newly chosen sub-panel, while the old one stays visible until
                // PanelFrameStepUpdate hides it.
                Show();
                SetButtonImages();
            }
        }
        
        public override bool PanelStateUpdate(float deltaTime)
        {
            UpdateTabs();

            if (IsVisible && !ClientRealmState.TutorialActive)
            {
                UpdateTabHighlighting();
            }

            return base.PanelStateUpdate(deltaTime);
        }
    }
}
