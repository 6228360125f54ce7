/*
 * Builds the mission selection panel: one button per mission type, each carrying its type as the
 * button ID, plus an Exit button. Setup fills each mission's row with its name, coloured
 * difficulty and battle reward, and records where Exit should lead. Every frame the mission
 * buttons are enabled only while the army can go to battle; a click on a disabled one shows the
 * reason instead. Starting a mission issues it to the realm state, hides the panel and clears the
 * selection.
 */
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// The missions of the three difficulties ("Mission0".."Mission2"): each shows its name,
    /// difficulty and reward, and its button starts that mission.
    /// </summary>
    public class MissionsBattlePanel : GamePanel
    {
        /// <summary>
        /// Indexed by MissionType, so the loops from Normal up to Count fill and read every slot.
        /// </summary>
        private readonly UIButton[] m_missionButtons = new UIButton[(int)MissionType.Count];
        private bool m_returnToBattlegrounds;

        public MissionsBattlePanel(GamePanelManager panelManager)
            : base(panelManager, GamePanelType.MissionsBattlePanel)
        {
            SetTitle(LocalizedStringID.Missions_Title);
            InitialiseLabel("Message", LocalizedStringID.Missions_SelectMission);
            for (var missionType = MissionType.Normal; missionType < MissionType.Count; ++missionType)
            {
                // The mission type becomes the button's ID, which OnMissionClicked casts back to a
                // MissionType.
                m_missionButtons[(int)missionType] = InitialiseButton("Mission" + (int)missionType, OnMissionClicked, OnMissionClickedDisabled, LanguageManager.GetLocalizedString(LocalizedStringID.UI_Action_Battle), (int)missionType);
            }
            InitialiseButton("Exit", OnExitClicked);
        }

        /// <summary>
        /// Opened from the battles menu, Exit goes back to it.
        /// </summary>
        public void Setup(bool returnToBattlegrounds)
        {
            m_returnToBattlegrounds = returnToBattlegrounds;

            for (var missionType = MissionType.Normal; missionType < MissionType.Count; ++missionType)
            {
                // A mission's labels sit beside its button under the same parent, so each lookup
                // below is scoped to that row.
                Transform item = m_missionButtons[(int)missionType].transform.parent;
                BattleSystemSetup.MissionSetup mission = ClientRealmState.Missions.GetMission(missionType);
                DifficultyType difficulty = MissionTypeInfo.GetDifficulty(missionType);
                InitialiseLabel("Name", LanguageManager.GetLocalizedString(mission.NameStringID), item);
                UILabel difficultyLabel = InitialiseLabel("Difficulty", UIArmyLayout.GetLabelForDifficulty(LanguageManager, difficulty), item);
                difficultyLabel.color = UIArmyLayout.GetColorForDifficulty(difficulty);
                var reward = ClientRealmState.GetBattleReward(difficulty, false, mission.Name, false, m_clientRealm.BattleSystemSettings);
                // GetBattleReward can return null, and then the reward label is left empty.
                InitialiseLabel("Reward", reward != null ? GetBatleRewardString(reward) : string.Empty, item);
            }
        }

        public override void PanelFrameStepUpdate(float deltaTime)
        {
            base.PanelFrameStepUpdate(deltaTime);

            foreach (UIButton button in m_missionButtons)
            {
                // Checked every frame, so the buttons follow the army's readiness while the panel
                // stays open.
                button.isEnabled = ClientRealmState.ArmyCanGoToBattle;
            }
        }

        private void OnMissionClicked(GameObject button)
        {
            ClientRealmState.IssueStartMission((MissionType)button.GetComponent<UIButtonClick>().ID);
            GamePanelManager.HideCurrentPanel();
            ClientRealmState.ClearSelection();
        }

        private void OnMissionClickedDisabled(GameObject button)
        {
            ClientRealmState.ShowCannotGoToBattleMessage();
        }

        private void OnExitClicked(GameObject button)
        {
            GamePanelManager.HideCurrentPanel();
            // Only set when Setup was called with returnToBattlegrounds true, so Exit returns to
            // the battle type panel instead of just closing.
            if (m_returnToBattlegrounds)
            {
                GamePanelManager.TryShowBattleTypePanel();
            }
        }
    }
}
