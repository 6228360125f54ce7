/*
 * Waits for the server's battle setup while keeping the battlefield view animating. A SetupBattle
 * message applies the setup and marks the phase connected. A StartConsumables message then records
 * the consumables duration, reports the opponent's connection flag and zeroes the remaining time,
 * so the next base Update ends the phase.
 */
using System.IO;
using KingdomsBattle;
namespace KingdomsClient
{
	public class ClientBattleConnectingPhase : ClientBattlePhase
	{
	    public ClientBattleConnectingPhase(ClientBattle clientBattle, BattlePanelManager panelManager, float duration) : base(clientBattle, panelManager, duration)
	    {
	        ConsumablesDuration = -1;
	        Connected = false;
	    }

	    public int ConsumablesDuration { get; private set; }
	    public bool Connected { get; private set; }

	    public override void Update(float deltaRealtime, float deltaGameTime)
	    {
	        if (m_clientBattle.BattlefieldView != null)
	        {
	            m_clientBattle.BattlefieldView.FramestepUpdate(false, 1.0f);
	        }

	        base.Update(deltaRealtime, deltaGameTime);
	    }

	    public override bool ProcessServerMessage(BattleServerMessageType messageType, StringReader reader)
	    {
	        switch (messageType)
	        {
	            case BattleServerMessageType.SetupBattle:
	                m_clientBattle.ProcessServerBattleSetup(reader);
	                Connected = true;
	                // Pushes the countdown far out so the phase effectively stops timing out once
	                // connected and waits for StartConsumables to end it.
	                m_timeLeft = 100000000;
	                break;
	            case BattleServerMessageType.StartConsumables:
	                ConsumablesDuration = int.Parse(ParsingHelpers.ReadWord(reader));
	                m_clientBattle.OpponentConnected(bool.Parse(ParsingHelpers.ReadWord(reader)));
	                m_timeLeft = 0.0f;
	                break;
	            default:
	                return false;
	        }

	        return true;
	    }
	}
}
