/*
 * Shows the end-of-battle outcome and then the statistics. The constructor registers a statistics
 * panel, hides every panel except the outcome panel, hides the surrender button and applies the
 * initial result; a later StartVictory message from the server applies the result again. Update
 * keeps the view stepping (and the simulation too, after a surrender) and sends one BattleEnd
 * message when none is pending. Two seconds after experience is known, it swaps the outcome panel
 * for the stats. The phase ends once the outcome is sent and the stats are closed, or after the
 * 30-second timeout.
 */
using System.IO;
using KingdomsBattle;
using UnityEngine;

namespace KingdomsClient
{
    public class ClientBattleVictoryPhase : ClientBattlePhase
    {
        public ClientBattleVictoryPhase(ClientBattle clientBattle, BattlePanelManager panelManager, OutcomeBattlePanel outcomePanel, int pveVictoryTimeStep, int winningClientID, int surrenderClientID, bool sendPvEOutcomeMessage, ArmyExperience experience) : base(clientBattle, panelManager, 30f)
        {
            // When no PvE outcome message is wanted, the message counts as already sent, so Update
            // never sends it.
            m_sentOutcomeMessage = !sendPvEOutcomeMessage;
            m_closedStatsPanel = false;
            m_delayToShowStats = -1.0f;

            m_pveVictoryTimeStep = pveVictoryTimeStep;

            m_outcomePanel = outcomePanel;

            var parent = TransformHelpers.FindIncludingInactive(ClientComponent.UIRoot, "StatisticsPanel").gameObject;
            m_statsPanel = new StatisticsBattlePanel(this, parent);
            m_panelManager.AddPanel(m_statsPanel);
            m_panelManager.HideAllPanels(m_outcomePanel);

            clientBattle.ShowSurrenderButton(false);

            ApplyVictory(winningClientID, surrenderClientID, experience, false);
        }

        public override void Update(float deltaRealtime, float deltaGameTime)
        {
            // The simulation is only stepped here after a surrender.
            if (m_clientBattle.Simulation != null && m_someoneSurrendered)
            {
                m_clientBattle.Simulation.Update(null, false);
            }
            m_clientBattle.BattlefieldView.FramestepUpdate(false, 1.0f);

            if (!m_sentOutcomeMessage && !m_clientBattle.HasPendingMessage)
            {
                // recording is null, so the message always ends in NoRecording; a local win
                // without surrender at time step 500 sends "BattleEnd,Win False 500 NoRecording".
                string recording = null;
                m_clientBattle.SendClientMessageASAP(BattleClientMessageType.BattleEnd + "," + ((m_localClientWon) ? "Win" : "Lose") + " " + m_localClientSurrender + " " + m_pveVictoryTimeStep + (recording != null ? " Recording " + recording : " NoRecording"));
                m_sentOutcomeMessage = true;
            }

            // The delay is 2 seconds when experience is known and -1 otherwise, so the stats panel
            // only appears once experience is present.
            if (m_delayToShowStats > 0.0f)
            {
                m_delayToShowStats -= deltaRealtime;
                if (m_delayToShowStats <= 0.0f)
                {
                    m_outcomePanel.Hide();
                    var advisorEffect = m_clientBattle.Simulation.BattleSystemSettings.GetAdvisorEffectPercent(AdvisorEffectType.Military);
                    m_statsPanel.Show(m_localClientWon, m_experience, advisorEffect);
                }
            }

            // All three conditions must hold to end early; otherwise the phase waits for the
            // 30-second timeout.
            if (m_sentOutcomeMessage && m_closedStatsPanel && !m_clientBattle.HasPendingMessage)
                m_timeLeft = 0.0f;

            base.Update(deltaRealtime, deltaGameTime);
        }

        public override bool ProcessServerMessage(BattleServerMessageType messageType, StringReader reader)
        {
            switch (messageType)
            {
                case BattleServerMessageType.StartVictory:
                    // The three fields arrive on separate lines; prefixing string.Empty turns a
                    // missing line into "" before parsing.
                    int winningClientID = int.Parse(string.Empty + reader.ReadLine());
                    int surrenderClientID = int.Parse(string.Empty + reader.ReadLine());
                    ArmyExperience experience = ArmyExperience.Deserialize(reader.ReadLine());
                    ApplyVictory(winningClientID, surrenderClientID, experience, true);
                    break;
                default:
                    return false;
            }

            return true;
        }

        protected override void OnPhaseDurationEnded()
        {
            m_statsPanel.Hide();
            m_outcomePanel.Hide();
            base.OnPhaseDurationEnded();
        }

        private void ApplyVictory(int winningClientID, int surrenderClientID, ArmyExperience experience, bool fromServer)
        {
            if (!fromServer)
            {
                // The battle-end sound plays only for the constructor's call, not when the
                // server's StartVictory applies the result again.
                m_clientBattle.BattleSound.BattleEnded(winningClientID == m_clientBattle.LocalClientID);
            }

            m_experience = experience;

            m_localClientWon = (winningClientID == m_clientBattle.LocalClientID);
            m_localClientSurrender = (surrenderClientID == m_clientBattle.LocalClientID);
            // A negative surrender ID means nobody surrendered.
            m_someoneSurrendered = surrenderClientID >= 0;
            // Each call with experience restarts the two-second countdown to showing stats.
            m_delayToShowStats = (experience != null ? 2 : -1);

            if (surrenderClientID >= 0 && !m_localClientSurrender)
                m_clientBattle.ShowMessage(LocalizedStringID.Battle_Message_OpponentSurrendered, 5.0f);
        }
        
        /// <summary>
        /// Invoked from the statistics panel, which is constructed with this phase; setting
        /// m_closedStatsPanel lets Update end the phase.
        /// </summary>
        public void OnStatPanelCloseButtonClicked()
        {
            m_statsPanel.Hide();
            m_closedStatsPanel = true;
            m_clientBattle.HidePortraits();
        }

        private readonly StatisticsBattlePanel m_statsPanel;
        private readonly OutcomeBattlePanel m_outcomePanel;  // needs to be hidden after stat panel has appeared
        
        private bool m_sentOutcomeMessage;
        private bool m_closedStatsPanel;
        private float m_delayToShowStats;

        private ArmyExperience m_experience;

        private int m_pveVictoryTimeStep;

        private bool m_localClientSurrender;
        private bool m_localClientWon;
        private bool m_someoneSurrendered;
    }
}
