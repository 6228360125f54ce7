/*
 * Shows the battle quest under way and lets the player start its next battle or leave. Setup fills
 * in the quest name and decides where Exit leads. The Battle button's enabled state is refreshed
 * every frame step from the realm state, and a click on it while disabled shows why the army
 * cannot go.
 */
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// The battle quest under way: its name, and a button that starts its next battle.
    /// </summary>
    public class QuestBattlePanel : GamePanel
    {
        private readonly UIButton m_battleButton;
        private readonly UILabel m_questNameLabel;
        /// <summary>
        /// Set by Setup and read only when Exit is clicked.
        /// </summary>
        private bool m_returnToBattlegrounds;

        public QuestBattlePanel(GamePanelManager panelManager)
            : base(panelManager, GamePanelType.QuestBattlePanel)
        {
            SetTitle(LocalizedStringID.Unlock_Header_BattleQuests);
            m_questNameLabel = GetLabel("QuestName");
            m_battleButton = InitialiseButton("Battle", OnBattleClicked, OnBattleClickedDisabled, LocalizedStringID.UI_Action_Battle);
            InitialiseButton("Exit", OnExitClicked);
        }

        /// <summary>
        /// Opened from the battles menu, Exit goes back to it.
        /// </summary>
        public void Setup(bool returnToBattlegrounds)
        {
            m_returnToBattlegrounds = returnToBattlegrounds;
            ActiveQuestObjectivesSet quest = ClientRealmState.ActiveBattleQuest;
            // With no active battle quest the label is emptied, so a previous quest's name does
            // not stay on screen.
            m_questNameLabel.text = quest != null ? LanguageManager.GetLocalizedString(quest.Name) : string.Empty;
        }

        public override void PanelFrameStepUpdate(float deltaTime)
        {
            base.PanelFrameStepUpdate(deltaTime);

            // Needs both an active quest to continue and an army able to fight.
            m_battleButton.isEnabled = ClientRealmState.ActiveBattleQuest != null && ClientRealmState.ArmyCanGoToBattle;
        }

        private void OnBattleClicked(GameObject button)
        {
            ClientRealmState.IssueStartNextBattleQuestMission();
            GamePanelManager.HideCurrentPanel();
            ClientRealmState.ClearSelection();
        }

        private void OnBattleClickedDisabled(GameObject button)
        {
            ClientRealmState.ShowCannotGoToBattleMessage();
        }

        private void OnExitClicked(GameObject button)
        {
            GamePanelManager.HideCurrentPanel();
            if (m_returnToBattlegrounds)
            {
                GamePanelManager.TryShowBattleTypePanel();
            }
        }
    }
}
