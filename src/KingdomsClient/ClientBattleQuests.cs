using KingdomsRealm;
using System.IO;


namespace KingdomsClient
{
    public class ClientBattleQuests : SharedBattleQuests
    {
        #region Data

        private ActiveQuestObjectivesSet m_questOffering;

        #endregion // Data

        #region Initialisation

        public ClientBattleQuests(RealmState realmState)
            : base(realmState) {
        }

        #endregion // Initialisation

        #region Properties

        /// <summary>
        /// Packs quest state into one value: turn in the top 32 bits, objective progress in bits 16
        /// and up, and the chosen target in the low bits. For example, turn 2, progress 3 and
        /// target 5 give 0x0000000200030005. A value from any part too large for its slot spills
        /// into the next one.
        /// </summary>
        public ulong StateValue {
            get {
                if (ActiveBattleQuest == null)
                    return 0L;
                ulong stateValue = 0;
                ActiveBattleQuest.GetStateValues(out ulong turnValue, out ulong chosenTargetValue, out ulong currentObjectiveProgressValue);
                stateValue |= turnValue << 32;
                stateValue |= currentObjectiveProgressValue << 16;
                stateValue |= chosenTargetValue;
                return stateValue;
            }
        }

        #endregion // Properties

        #region Methods

        /// <summary>
        /// Rewards are collected only after the celebration panel is closed, and only once, because
        /// the offering is cleared afterwards.
        /// </summary>
        public void OnCelebrationPanelDismissed() {
            // if a quest is actively celebrating allow the client to collect the rewards etc.
            if (m_questOffering != null) {
                ClientRealmState.IssueQuestRewardsCollectedOrder(m_questOffering.Name);
                m_questOffering = null;
            }
        }

        public override void Initialise(TextReader reader) {
            base.Initialise(reader);

            // If the rewards panel is already showing this quest, turn off offering it again.
            if (ActiveBattleQuest != null && ClientRealmState.ActiveRewardsQuestNameLabel == ActiveBattleQuest.Name && ActiveBattleQuest.RewardsPending) {
                ActiveBattleQuest.RewardsPending = false;
            }
            else {
                // do not petition to declare the quests won as it can cause issues (e.g. it can mean one quest is won, but not collected
                // because it is currently playing that reward celebration) when replays are played the server doesnt tell it which celebrations
                // to play which results in odd UI discrepancies - simpler to let the server tell us
            }
        }

        public void FrameStepUpdate() {
        }

        public bool TryShowQuestReports() {
            if (ActiveBattleQuest == null || !ClientRealmState.CameraControllable)
                return false;

            GamePanelManager panelManager = ClientRealmState.UIManager.GamePanelManager;

            // Rewards are offered only once the quest is complete, nothing has been claimed, no
            // battle results are showing, and the advisor panel actually opens.
            if (ActiveBattleQuest.Complete && ActiveBattleQuest.RewardsPending && ClientRealmState.BattleResults == null &&
                panelManager.TryShowTutorialAdvisor(AdvisorPanelMode.Quest, ActiveBattleQuest.Name, false, ActiveBattleQuest.Rewards)) {
                m_questOffering = ActiveBattleQuest;
                // The quest is remembered so closing the panel can collect its rewards, and the
                // pending flag is cleared so it is not offered again.
                ActiveBattleQuest.RewardsPending = false;
                return true;
            }
            return false;
        }

        private ClientRealmState ClientRealmState { get { return (ClientRealmState)m_realmState; } }

        #endregion // Methods
    }
}
