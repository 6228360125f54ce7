/*
 * Drives the realm's main menu bar, which has four section buttons, an options button and two
 * battle-XP multiplier badges. PanelFrameStepUpdate runs each frame. It refreshes badge visibility
 * from ClientRealmState.BattleXPMultiplier and shows Battles once missions or dueling are
 * unlocked. Outside the tutorial it also highlights Setups, Records and Battles while their panel
 * group has unseen changes and is not already open. Each section click handler clears its button's
 * highlight outside the tutorial, then asks GamePanelManager to show the matching panel at a fixed
 * starting tab, except Setups during the tutorial.
 */
using KingdomsRealm;

namespace KingdomsClient
{
    public class RealmMenuPanel : GamePanel
    {
        private readonly UIButton m_battlesButton;
        private readonly UIButton m_setupsButton;
        private readonly UIButton m_recordsButton;
        private readonly UIButton m_financesButton;
        /// <summary>
        /// At most one badge shows at a time: x3 when the multiplier equals 3, x2 when it equals 2,
        /// and neither for any other value such as 1.
        /// </summary>
        private readonly UISprite m_battleXPx3Icon;
        private readonly UISprite m_battleXPx2Icon;

        public RealmMenuPanel(PanelManager panelManager)
            : base(panelManager, GamePanelType.RealmMenuPanel)
        {
            m_battlesButton = InitialiseButton("BattlesButton", OnBattlesButtonClicked);
            m_setupsButton = InitialiseButton("SetupsButton", OnSetupsButtonClicked);
            m_recordsButton = InitialiseButton("RecordsButton", OnRecordsButtonClicked);
            m_financesButton = InitialiseButton("FinancesButton", OnFinancesButtonClicked);
            m_battleXPx3Icon = GetSprite("BattleXPx3Icon");
            m_battleXPx2Icon = GetSprite("BattleXPx2Icon");
            InitialiseButton("OptionsButton", OnOptionsButtonClicked);
            // The panel's root is made active at construction, so the bar is present without a
            // separate Show call.
            NGUIHelpers.SetActive(Transform.gameObject, true);
        }

        public override void PanelFrameStepUpdate(float deltaTime)
        {
            base.PanelFrameStepUpdate(deltaTime);

            var multiplier = ClientRealmState.BattleXPMultiplier;
            NGUITools.SetActive(m_battleXPx3Icon.gameObject, multiplier == 3);
            NGUITools.SetActive(m_battleXPx2Icon.gameObject, multiplier == 2);

            // Setups is re-activated every frame, with no unlock condition.
            NGUITools.SetActive(m_setupsButton.gameObject, true);

            // Battles is visible if either missions or dueling is unlocked; with neither unlocked
            // it stays hidden.
            var battlesButtonUnlocked = ClientRealmState.GatedContent.IsUnlocked(GatedContentType.Missions) || ClientRealmState.GatedContent.IsUnlocked(GatedContentType.Dueling);
            NGUITools.SetActive(m_battlesButton.gameObject, battlesButtonUnlocked);

            // Highlighting
            if (!ClientRealmState.TutorialActive)
            {
                // A highlight signals unseen changes, so it is suppressed while the matching group
                // is open. For example, changed records while the records group is visible give no
                // highlight.
                var highlight = ClientRealmState.HaveSetupsGroupPanelsChanged && !GamePanelManager.IsSetupsPanelGroupVisible;
                m_uiManager.HighlightWidget(m_setupsButton.gameObject, highlight);

                highlight = ClientRealmState.HaveRecordsGroupPanelsChanged && !GamePanelManager.IsRecordsPanelGroupVisible;
                m_uiManager.HighlightWidget(m_recordsButton.gameObject, highlight);

                highlight = ClientRealmState.HaveBattlePanelsChanged && !GamePanelManager.IsBattlePanelVisible;
                m_uiManager.HighlightWidget(m_battlesButton.gameObject, highlight);
            }
        }

        private void OnRecordsButtonClicked(UnityEngine.GameObject button)
        {
            // Clearing here gives immediate feedback on click; for Records, Setups and Battles the
            // next frame recomputes the highlight from realm state anyway.
            if (!ClientRealmState.TutorialActive && m_uiManager.IsWidgetHighlighted(m_recordsButton.gameObject))
            {
                m_uiManager.HighlightWidget(m_recordsButton.gameObject, false);
            }

            GamePanelManager.TryShowRecordsPanelGroupPanel(RecordsPanelGroupTabType.Heroes);
        }

        private void OnBattlesButtonClicked(UnityEngine.GameObject button)
        {
            if (!ClientRealmState.TutorialActive && m_uiManager.IsWidgetHighlighted(m_battlesButton.gameObject))
            {
                m_uiManager.HighlightWidget(m_battlesButton.gameObject, false);
            }

            GamePanelManager.TryShowBattleTypePanel();
        }

        private void OnFinancesButtonClicked(UnityEngine.GameObject button)
        {
            if (!ClientRealmState.TutorialActive && m_uiManager.IsWidgetHighlighted(m_financesButton.gameObject))
            {
                m_uiManager.HighlightWidget(m_financesButton.gameObject, false);
            }

            GamePanelManager.TryShowFinancesPanelGroupPanel(FinancesPanelGroupTabType.Shop);
        }

        private void OnOptionsButtonClicked(UnityEngine.GameObject button)
        {
            GamePanelManager.ShowGameMenuPanel();
        }

        private void OnSetupsButtonClicked(UnityEngine.GameObject button)
        {
            if (!ClientRealmState.TutorialActive && m_uiManager.IsWidgetHighlighted(m_setupsButton.gameObject))
            {
                m_uiManager.HighlightWidget(m_setupsButton.gameObject, false);
            }

            // During the tutorial, the tutorial decides which Setups tab opens first; otherwise
            // the Army tab is used.
            var panelType = ClientRealmState.TutorialActive
                ? ClientRealmState.ClientRealmTutorial.SetupsPanelGroupStartPanel
                : SetupsPanelGroupTabType.Army;

            GamePanelManager.TryShowSetupsPanelGroupPanel(panelType);
        }
    }
}
