/*
 * Hosts a two-tab records container (Heroes and Friends) that switches between child panels
 * fetched lazily from GamePanelManager. Tab nodes named Tab0 and Tab1 are mapped to tab types by
 * name. TabPanels caches the child panels in an array indexed by the tab enum's integer value, so
 * those values must fall in 0..TabCount-1. Setup picks the tab, Show shows that tab's child panel
 * and clears its change flag, and a tab click switches the tab and calls Show again. Each frame
 * PanelFrameStepUpdate counts frames after Show and, at the count of 2, hides any other child
 * panel still visible; PanelStateUpdate re-enables tabs and highlights Friends when its panel has
 * changes.
 */
using System;
using System.Collections.Generic;
using KingdomsRealm;

namespace KingdomsClient
{
    public class RecordsPanelGroup : GamePanel
    {
        /// <summary>
        /// Number of tabs; it sizes TabPanels' array and bounds every loop that casts 0..TabCount-1
        /// to the tab enum.
        /// </summary>
        private const int TabCount = 2;

        private RecordsPanelGroupTabType m_currentTab;
        /// <summary>
        /// Frame counter reset by Show; PanelFrameStepUpdate hides the other visible tab panels
        /// when it reaches exactly 2.
        /// </summary>
        private int m_updatePanelVisibility;

        private readonly UIGridExtended m_tabGrid;
        private readonly Dictionary<RecordsPanelGroupTabType, TabButton> m_tabs = new Dictionary<RecordsPanelGroupTabType, TabButton>();
        private readonly TabPanels m_tabPanels;

        /// <summary>
        /// OnTabClicked resolves the clicked icon's parent name through this map, so a tab node
        /// with any other name throws KeyNotFoundException.
        /// </summary>
        static readonly Dictionary<string, RecordsPanelGroupTabType> TabNameTypePairs = new Dictionary<string, RecordsPanelGroupTabType>
        {
            {"Tab0", RecordsPanelGroupTabType.Heroes},
            {"Tab1", RecordsPanelGroupTabType.Friends},
        };

        public RecordsPanelGroupTabType CurrentTab { get { return m_currentTab; } }

        public bool HasVisiblePanel
        {
            get
            {
                // Contains does not trigger the lazy fetch, so panels never requested count as not
                // visible.
                for (int i = 0; i < TabCount; ++i)
                {
                    var tabType = (RecordsPanelGroupTabType)i;
                    if (m_tabPanels.Contains(tabType) && m_tabPanels[tabType].IsVisible)
                        return true;
                }
                return false;
            }
        }

        public RecordsPanelGroup(GamePanelManager panelManager)
            : base(panelManager, GamePanelType.RecordsPanelGroupPanel)
        {
            m_tabPanels = new TabPanels(this);

            m_tabGrid = TransformHelpers.FindIncludingInactive(Transform, "TabPanel").GetComponent<UIGridExtended>();           
            // The loop bound 2 matches the two entries in TabNameTypePairs; a node name missing
            // from the map throws.
            for (int i = 0; i < 2; ++i)
            {
                var tab = TransformHelpers.FindIncludingInactive(Transform, "Tab" + i);
                var background = TransformHelpers.FindIncludingInactive(tab, "Icon");
                var tabType = TabNameTypePairs[tab.name];
                // The clickable part is each tab's Icon child, whose parent is the Tab node that
                // OnTabClicked looks up by name.
                background.GetComponent<UIButtonClick>().OnClicked = OnTabClicked;
                background.GetComponent<UIButtonClick>().OnClickedDisabled = OnTabClickedDisabled;

                m_tabs.Add(tabType, new TabButton
                {
                    Type = tabType,
                    Transform = tab,
                    BackgroundSprite = TransformHelpers.FindIncludingInactive(tab, "Background").GetComponent<UISprite>(),
                    ButtonSprite = background.GetComponent<UISprite>()
                });
            }

            SetButtonImages();
        }

        /// <summary>
        /// Only the current tab's panel gets the realm update, and only if it has already been
        /// fetched.
        /// </summary>
        public override void PostRealmDeserialization(int ackID)
        {
            if (m_tabPanels.Contains(m_currentTab))
                m_tabPanels[m_currentTab].PostRealmDeserialization(ackID);
        }

        public override void FirstPostRealmDeserialization()
        {
            // Only panels already created get first-deserialization; unfetched ones are skipped
            // rather than created here.
            for (int i = 0; i < TabCount; ++i)
            {
                var tabPanelType = (RecordsPanelGroupTabType)i;
                if (!m_tabPanels.Contains(tabPanelType))
                    continue;
                m_tabPanels[tabPanelType].FirstPostRealmDeserialization();
            }

            base.FirstPostRealmDeserialization();
        }

        public override void Show(bool fade = false)
        {
            SetButtonImages();
            // The indexer creates the panel on first use. If Setup never set a tab, m_currentTab
            // holds the enum's zero value.
            GamePanel panel = m_tabPanels[m_currentTab];
            panel.Show(fade);
            ClientRealmState.ClearPanelChanges(panel.PanelType);
            // Restarts the counter, so a previously shown tab panel is hidden on the second frame
            // update in which this panel is visible.
            m_updatePanelVisibility = 0;

            base.Show(fade);
        }

        public override void Hide(bool fade = false)
        {
            // Only the current tab's panel is hidden together with the group.
            m_tabPanels[m_currentTab].Hide(fade);
            base.Hide(fade);
        }

        public void ShowTabs(bool show)
        {
            // The parent-level TabNode is always activated, whatever show is; only the individual
            // tabs follow the flag.
            TransformHelpers.FindIncludingInactive(Transform.parent, "TabNode").gameObject.SetActive(true);
            foreach (var tab in m_tabs)
            {
                tab.Value.Transform.gameObject.SetActive(show);
            }
        }

        public GamePanelType Setup(RecordsPanelGroupTabType tabType, bool hideTabs)
        {
            // None keeps the previously selected tab, so reopening returns to the last tab used.
            if (tabType != RecordsPanelGroupTabType.None)
            {
                m_currentTab = tabType;
            }

            // Fetching here guarantees the panel exists before its type is returned to the caller.
            GamePanel panel = m_tabPanels[m_currentTab];

            ShowTabs(true);
            UpdateTabVisibility();

            return panel.PanelType;
        }

        /// <summary>
        /// Every tab is re-activated and enabled; the grid is then repositioned because its active
        /// children may have changed. This runs on every PanelStateUpdate.
        /// </summary>
        void UpdateTabVisibility()
        {
            foreach (var tab in m_tabs)
            {
                NGUITools.SetActive(tab.Value.Transform.gameObject, true);
                tab.Value.Button.isEnabled = true;
            }
            m_tabGrid.Reposition();
        }

        public override void PanelFrameStepUpdate(float deltaTime)
        {
            base.PanelFrameStepUpdate(deltaTime);

            // Only the current tab's panel advances the counter, and only while visible, so it
            // rises by one per such frame. When it reaches 2, every other visible tab panel is
            // hidden. Later frames push it past 2 and do nothing until Show resets it.
            var currentPanelControlling = m_tabPanels[m_currentTab];
            for (int i = 0; i < TabCount; ++i)
            {
                var tabPanelType = (RecordsPanelGroupTabType)i;
                if (!m_tabPanels.Contains(tabPanelType) || !m_tabPanels[tabPanelType].IsVisible)
                    continue;
                if (m_tabPanels[tabPanelType] != currentPanelControlling)
                    continue;
                if (++m_updatePanelVisibility != 2)
                    continue;

                for (int j = 0; j < TabCount; ++j)
                {
                    var hideTabPanelType = (RecordsPanelGroupTabType)j;
                    if (hideTabPanelType == tabPanelType || !m_tabPanels.Contains(hideTabPanelType) || !m_tabPanels[hideTabPanelType].IsVisible)
                        continue;
                    m_tabPanels[hideTabPanelType].Hide();
                }
            }
        }

        /// <summary>
        /// Icon for the selected state; unknown tab types get an empty sprite name.
        /// </summary>
        private static string GetIconHighlightSpriteName(RecordsPanelGroupTabType tabType)
        {
            switch (tabType)
            {
                case RecordsPanelGroupTabType.Heroes:
                    return "RE_panel_tab_chronicle";
                case RecordsPanelGroupTabType.Friends:
                    return "RE_panel_tab_friends";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Icon for the deselected state; unknown tab types get an empty sprite name.
        /// </summary>
        private static string GetIconSpriteName(RecordsPanelGroupTabType tabType)
        {
            switch (tabType)
            {
                case RecordsPanelGroupTabType.Heroes:
                    return "RE_panel_tab_chronicle_deselect";
                case RecordsPanelGroupTabType.Friends:
                    return "RE_panel_tab_friends_deselect";
                default:
                    return string.Empty;
            }
        }


        /// <summary>
        /// The selected tab gets the select background and highlight icon, while the others get the
        /// deselected pair. MarkAsChanged makes the icon sprite redraw after the name change.
        /// </summary>
        private void SetButtonImages()
        {
            foreach (var tab in m_tabs)
            {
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
                tab.Value.ButtonSprite.MarkAsChanged();
            }
        }

        private void UpdateTabHighlighting()
        {
            // A Friends change flag is cleared while the Friends tab is inactive, so it cannot
            // linger; otherwise the Friends icon stays highlighted while the change is pending.
            var friendsPanelChanged = ClientRealmState.HasPanelChanged(GamePanelType.FriendsSetupPanel);
            if (friendsPanelChanged && !m_tabs[RecordsPanelGroupTabType.Friends].Active)
            {
                ClientRealmState.ClearPanelChanges(GamePanelType.FriendsSetupPanel);
                friendsPanelChanged = false;
            }
            m_uiManager.HighlightWidget(m_tabs[RecordsPanelGroupTabType.Friends].ButtonSprite.gameObject, friendsPanelChanged);
        }

        /// <summary>
        /// Clicks on a disabled tab are deliberately ignored.
        /// </summary>
        private void OnTabClickedDisabled(UnityEngine.GameObject button)
        {
        }

        private void OnTabClicked(UnityEngine.GameObject button)
        {
            // Clicking the already selected tab does nothing.
            var tabType = TabNameTypePairs[button.transform.parent.name];
            if (m_currentTab != tabType)
            {
                m_currentTab = tabType; // Must be done first so when we hide the panels below we know that we need to  override the visibility. 
                // Show displays the newly current panel but does not hide the old one; the old one
                // is hidden later by PanelFrameStepUpdate's counter.
                Show();
                SetButtonImages();
            }
        }

        public override bool PanelStateUpdate(float deltaTime)
        {
            // Tabs are re-enabled on every state update, before the highlight is refreshed.
            UpdateTabVisibility();

            // Highlighting
            if (IsVisible && !ClientRealmState.TutorialActive)
            {
                UpdateTabHighlighting();
            }

            return base.PanelStateUpdate(deltaTime);
        }

        #region Nested Classes

        private class TabButton
        {
            public RecordsPanelGroupTabType Type { get; set; }
            public UnityEngine.Transform Transform { get; set; }
            public UISprite BackgroundSprite { get; set; }
            public UISprite ButtonSprite { get; set; }
            /// <summary>
            /// Looked up with GetComponent on each access rather than cached.
            /// </summary>
            public UIButton Button { get { return ButtonSprite.GetComponent<UIButton>(); } }
            /// <summary>
            /// Reads activeSelf, so it reflects the tab's own flag and ignores inactive parents.
            /// </summary>
            public bool Active { get { return Transform.gameObject.activeSelf; } }
        }

        /// <summary>
        /// Lazy cache of child panels, indexed by the tab enum's integer value.
        /// </summary>
        private class TabPanels
        {
            private readonly RecordsPanelGroup m_panelGroup;
            private readonly GamePanel[] m_panels = new GamePanel[TabCount];

            public TabPanels(RecordsPanelGroup panelGroup)
            {
                m_panelGroup = panelGroup;
            }

            public bool Contains(RecordsPanelGroupTabType panelType)
            {
                // True only after the indexer has fetched a panel; a cast value outside
                // 0..TabCount-1 throws IndexOutOfRangeException.
                return m_panels[(int)panelType] != null;
            }

            public GamePanel this[RecordsPanelGroupTabType tabPanelType]
            {
                get
                {
                    // On first access the tab type is mapped to a panel type and requested from
                    // GamePanelManager; unmapped types stay null and are retried on every access.
                    if (m_panels[(int)tabPanelType] == null)
                    {
                        var panelType = GamePanelType.None;
                        switch (tabPanelType)
                        {
                            case RecordsPanelGroupTabType.Friends:
                                panelType = GamePanelType.FriendsSetupPanel;
                                break;
                            case RecordsPanelGroupTabType.Heroes:
                                panelType = GamePanelType.HeroesPanel;
                                break;
                        }
                        
                        if (panelType != GamePanelType.None)
                            m_panels[(int)tabPanelType] =  m_panelGroup.GamePanelManager.GetPanel(panelType);
                    }

                    return m_panels[(int)tabPanelType];
                }
            }
        }
        #endregion
    }
}
