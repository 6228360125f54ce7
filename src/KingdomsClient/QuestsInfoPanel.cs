/*
 * Runs the tabbed quests panel with Realm, Battle and Master pages, each paired with a tab button
 * by QuestPageType index. The constructor builds the pages, wires each tab's click and starts with
 * nothing selected. Show picks the first tab with quest data if no page is active. On each frame
 * step while the panel is active, ShowVisibleTabs shows only tabs with quest data, reselects when
 * a tab disappears and highlights tabs whose page changed while unselected; then the active page
 * updates. SetActiveTabPage is where tab art, page visibility and ActivePage change together.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class QuestsInfoPanel : GamePanel
    {
        private readonly UIGridExtended m_tabGrid;
        /// <summary>
        /// Both arrays are indexed by (int)QuestPageType, and the pagesToShow list in
        /// ShowVisibleTabs must follow the same order.
        /// </summary>
        private readonly GameObject[] m_tabs = new GameObject[(int)QuestPageType.Count];
        private readonly QuestsPage[] m_tabPages = new QuestsPage[(int)QuestPageType.Count];

        public QuestsInfoPanel(GamePanelManager panelManager)
            : base(panelManager, GamePanelType.QuestsInfoPanel)
        {
            m_tabGrid = Transform.FindIncludingInactive("Tabs").GetComponent<UIGridExtended>();

            m_tabPages[(int)QuestPageType.Realm] = new RealmQuestsPage(this);
            m_tabPages[(int)QuestPageType.Battle] = new BattleQuestsPage(this);
            m_tabPages[(int)QuestPageType.Master] = new MasterQuestsPage(this);

            m_tabs[(int)QuestPageType.Realm] = Transform.FindIncludingInactive("RealmQuestsTab").gameObject;
            m_tabs[(int)QuestPageType.Realm].GetComponent<UIButtonClick>().OnClicked = OnRealmTabClicked;
            UISprite sprite = m_tabs[(int)QuestPageType.Realm].transform.FindIncludingInactive("Foreground").GetComponent<UISprite>();
            sprite.spriteName = TabIconSpriteName(QuestPageType.Realm, false);

            m_tabs[(int)QuestPageType.Battle] = Transform.FindIncludingInactive("BattleQuestsTab").gameObject;
            m_tabs[(int)QuestPageType.Battle].GetComponent<UIButtonClick>().OnClicked = OnBattleTabClicked;
            sprite = m_tabs[(int)QuestPageType.Battle].transform.FindIncludingInactive("Foreground").GetComponent<UISprite>();
            sprite.spriteName = TabIconSpriteName(QuestPageType.Battle, false);

            m_tabs[(int)QuestPageType.Master] = Transform.FindIncludingInactive("MasterQuestsTab").gameObject;
            m_tabs[(int)QuestPageType.Master].GetComponent<UIButtonClick>().OnClicked = OnMasterTabClicked;
            sprite = m_tabs[(int)QuestPageType.Master].transform.FindIncludingInactive("Foreground").GetComponent<UISprite>();
            sprite.spriteName = TabIconSpriteName(QuestPageType.Master, false);

            // Passing None resets every tab to its unselected art and hides every page, leaving
            // ActivePage null until Show.
            SetActiveTabPage(QuestPageType.None);
        }

        #region Public Methods

        public override void Show(bool fade = false)
        {
            base.Show(fade);

            // Keeps the last selected tab when the panel reopens; only an empty selection is
            // replaced. If no quest data exists, None is selected again.
            if (ActivePage == null)
            {
                SetActiveTabPage(GetFirstValidTab());
            }
        }

        public override void PanelFrameStepUpdate(float deltaTime)
        {
            // Nothing runs while the panel is hidden, so change flags stay set until the panel is
            // visible.
            if (!NGUITools.GetActive(GameObject))
                return;

            base.PanelFrameStepUpdate(deltaTime);

            ShowVisibleTabs();

            if (ActivePage != null)
            {
                ActivePage.FrameStepUpdate();
            }
        }

        /// <summary>
        /// Removes any highlight on the button before opening the masters setup panel.
        /// </summary>
        public void OnMasterQuestButtonClicked(GameObject button)
        {
            if (ClientRealmState.UIManager.IsWidgetHighlighted(button))
            {
                ClientRealmState.UIManager.HighlightWidget(button, false);
            }

            ClientRealmState.UIManager.GamePanelManager.ShowMastersSetupPanel();
        }


        public void OnBattleQuestButtonClicked(GameObject button)
        {
            if (ClientRealmState.UIManager.IsWidgetHighlighted(button))
            {
                ClientRealmState.UIManager.HighlightWidget(button, false);
            }
            
            ClientRealmState.UIManager.GamePanelManager.ShowQuestBattlePanel(false);
        }

        #endregion Public Methods

        #region Private Methods

        private void ShowVisibleTabs()
        {
            // Order must match QuestPageType: Realm, Battle, Master.
            bool[] pagesToShow = new bool[] { ClientRealmState.ActiveRealmQuests.Count > 0, ClientRealmState.ActiveBattleQuest != null, ClientRealmState.ActiveMasterObjective != null };

            for (int tab = 0; tab < (int)QuestPageType.Count; ++tab)
            {
                bool show = pagesToShow[tab];

                bool isActive = NGUITools.GetActive(m_tabs[tab]);
                // Acts only when visibility flips, so a tab that is already hidden does not
                // reselect every frame. Any tab disappearing selects the first valid tab; for
                // example, losing the Master tab while Battle is shown switches to Realm if realm
                // quests exist.
                if (show != isActive)
                {
                    NGUITools.SetActive(m_tabs[tab], show);
                    if (!show)
                    {
                        SetActiveTabPage(GetFirstValidTab());
                    }
                }
            }

            for (int tab = 0; tab < (int)QuestPageType.Count; ++tab)
            {
                // A tab is highlighted only if its page changed while another page was shown.
                // Flags are cleared for every tab each pass, so changes on the shown page produce
                // no highlight.
                bool pageChanged = ActivePage != m_tabPages[tab] && ClientRealmState.HasQuestPageChanged((QuestPageType)tab);
                if (pageChanged)
                {
                    ClientRealmState.UIManager.HighlightWidget(m_tabs[tab], true);
                }
                ClientRealmState.ClearQuestPageChanges((QuestPageType)tab);
            }

            m_tabGrid.Reposition();
        }

        /// <summary>
        /// Checks Realm first, then Battle, then Master, and returns None when none of them has
        /// data.
        /// </summary>
        private QuestPageType GetFirstValidTab()
        {
            if (ClientRealmState.ActiveRealmQuests != null && ClientRealmState.ActiveRealmQuests.Count > 0)
            {
                return QuestPageType.Realm;
            }
            else if (ClientRealmState.ActiveBattleQuest != null)
            {
                return QuestPageType.Battle;
            }
            else if(ClientRealmState.ActiveMasterObjective != null)
            {
                return QuestPageType.Master;
            }
            return QuestPageType.None;
        }

        private void OnRealmTabClicked(GameObject button)
        {
            OnTabClicked(button, QuestPageType.Realm);
        }

        private void OnBattleTabClicked(GameObject button)
        {
            OnTabClicked(button, QuestPageType.Battle);
        }

        private void OnMasterTabClicked(GameObject button)
        {
            OnTabClicked(button, QuestPageType.Master);
        }

        private void OnTabClicked(GameObject button, QuestPageType tab)
        {
            if (ClientRealmState.UIManager.IsWidgetHighlighted(button))
            {
                ClientRealmState.UIManager.HighlightWidget(button, false);
            }

            SetActiveTabPage(tab);
        }

        private void SetActiveTabPage(QuestPageType page)
        {
            // Re-selecting the page already shown does nothing, while None always runs so every
            // tab is reset. The short-circuit also keeps None from being used as an array index.
            if (page == QuestPageType.None || ActivePage != m_tabPages[(int)page])
            {
                for (int tab = 0; tab < (int)QuestPageType.Count; ++tab)
                {
                    bool active = tab == (int)page;

                    UISprite tabSprite = m_tabs[tab].GetComponent<UISprite>();
                    UIWidget tabWidget = tabSprite.GetComponent<UIWidget>();
                    // The selected tab is drawn at depth 3, above the others at 2, and uses the
                    // pressed art.
                    tabWidget.depth = active ? 3 : 2;
                    tabSprite.spriteName = active ? "RE_quest_button_pressed" : "RE_quest_button_click";

                    UISprite iconSprite = tabSprite.transform.FindIncludingInactive("Foreground").GetComponent<UISprite>();
                    iconSprite.spriteName = TabIconSpriteName((QuestPageType)tab, active);

                    // Each page's Show can still keep itself hidden when its data is missing, e.g.
                    // the battle page with no active battle quest.
                    m_tabPages[tab].Show(active);
                }

                // Update the active tab
                ActivePage = page == QuestPageType.None ? null : m_tabPages[(int)page];
            }
        }

        /// <summary>
        /// Returns null for None or any other value not listed.
        /// </summary>
        private string TabIconSpriteName(QuestPageType tab, bool active)
        {
            switch (tab)
            {
                case QuestPageType.Realm:
                    return active ? "RE_quest_icon_diplomacy_pressed" : "RE_quest_icon_diplomacy_click";

                case QuestPageType.Battle:
                    return active ? "RE_quest_icon_battle_pressed" : "RE_quest_icon_battle_click";

                case QuestPageType.Master:
                    return active ? "RE_quest_icon_realm_pressed" : "RE_quest_icon_realm_click";
            }
            return null;
        }

        #endregion

        #region Private Properties

        private QuestsPage ActivePage { get; set; }

        #endregion
    }
}
