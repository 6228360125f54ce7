/*
 * Runs the pre-battle consumables choice. The constructor registers a panel offering three fixed
 * consumables plus the one matching the army's mercenaries type, and Update feeds the panel the
 * remaining time. Once the panel is no longer visible, Update sends the chosen consumable a single
 * time, and the zoom button sends ConsumablesEnd a single time. Timeouts only hide the panel;
 * control passes back to the battle only after a StartBattle message sets m_allowEndState.
 */
using System.IO;
using KingdomsBattle;

namespace KingdomsClient
{
	public class ClientBattleConsumablesPhase : ClientBattlePhase
	{
	    public ClientBattleConsumablesPhase(ClientBattle clientBattle, BattlePanelManager panelManager, BattleButton zoomButton, float duration, int goldAmount, int braceletAmount, bool showConsumablesPanel) : base(clientBattle, panelManager, duration)
	    {
	        m_zoomButton = zoomButton;
	        m_allowEndState = false;

	        ConsumableType mercenariesConsumableType = UnitTypeInfo.MercenariesConsumableType(m_clientBattle.ClientArmyModel.MercenariesType);

            var parent = TransformHelpers.FindIncludingInactive(ClientComponent.UIRoot, "ConsumablesPanel").gameObject;
            m_consumablesPanel = new ConsumablesBattlePanel(m_clientBattle, parent);
            m_panelManager.AddPanel(m_consumablesPanel);

            var consumables = new[]
            {
                    ConsumableType.TacticalAdvisor, ConsumableType.FlamingArrows,
                    ConsumableType.FieldBlacksmith, mercenariesConsumableType
            };
	        // If the panel is not shown, Update sends whatever ChosenConsumable holds as soon as
	        // the panel reports it is not visible.
	        if (showConsumablesPanel)
	        {
	            m_consumablesPanel.Show(consumables, goldAmount, braceletAmount, clientBattle.Simulation);
	        }

	        m_sentConsumableChosenMessage = false;
	        m_sentConsumablesEndMessage = false;

	        m_clientBattle.CameraManager.AllowPathTransitions = true;
	    }
        public override void Update(float deltaRealtime, float deltaGameTime)
	    {
	        if (m_consumablesPanel.IsVisible)
	        {
	            // Clamped because m_timeLeft keeps falling below zero: before StartBattle, the
	            // base Update calls OnPhaseDurationEnded but does not end the phase.
	            m_consumablesPanel.Time = UnityEngine.Mathf.Max(0f, m_timeLeft);
	        }
	        else if (!m_sentConsumableChosenMessage && !m_clientBattle.HasPendingMessage)
	        {
	            // Waits until no other message is pending, and the flag makes this a one-shot
	            // send.
	            m_clientBattle.SendClientMessageASAP(BattleClientMessageType.ConsumableChosen + "," + m_consumablesPanel.ChosenConsumable);
	            m_zoomButton.SetActive(!m_clientBattle.IsTutorial);
	            m_sentConsumableChosenMessage = true;
	        }

	        if (m_clientBattle.BattlefieldView != null)
	        {
	            m_clientBattle.BattlefieldView.FramestepUpdate(false, 1.0f);
	        }

	        base.Update(deltaRealtime, deltaGameTime);
	    }

	    public override void OnZoomButtonClicked()
	    {
            if (!m_sentConsumablesEndMessage)
            {
                m_clientBattle.SendClientMessageASAP(BattleClientMessageType.ConsumablesEnd.ToString());
                m_sentConsumablesEndMessage = true;
            }

            m_zoomButton.SetActive(false);
            // Zeroing the timer makes the next base Update call OnPhaseDurationEnded. That hides
            // the panel but only ends the phase after StartBattle has arrived.
            m_timeLeft = 0.0f;
	    }

        public override bool ProcessServerMessage(BattleServerMessageType messageType, StringReader reader)
	    {
	        switch (messageType)
	        {
	            case BattleServerMessageType.StartBattle:
	                m_clientBattle.ProcessStartBattleServerMessage(reader);

	                // Set before calling OnPhaseDurationEnded so the base handler runs and the
	                // battle moves on immediately, without waiting for the next Update.
	                m_allowEndState = true;
	                m_timeLeft = 0.0f;
	                OnPhaseDurationEnded();
	                break;
	            default:
	                return false;
	        }

	        return true;
	    }

        protected override void OnPhaseDurationEnded()
        {
            m_consumablesPanel.Hide();
            if (m_allowEndState)
                base.OnPhaseDurationEnded();
        }

	    private readonly ConsumablesBattlePanel m_consumablesPanel;
        private readonly BattleButton m_zoomButton;

        private bool m_sentConsumableChosenMessage;
        private bool m_sentConsumablesEndMessage;

        /// <summary>
        /// Set only by StartBattle; until then OnPhaseDurationEnded stops after hiding the panel.
        /// </summary>
        private bool m_allowEndState;
    }
}
