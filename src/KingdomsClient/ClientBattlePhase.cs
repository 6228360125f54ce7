/*
 * Base for the client battle phases, holding the battle, the panel manager and a countdown in
 * seconds of real time. Update subtracts real elapsed time and calls OnPhaseDurationEnded on every
 * frame the countdown is at or below zero. Subclasses end a phase early by zeroing m_timeLeft, and
 * they can override the handler to delay the end. Input and button hooks do nothing unless
 * overridden.
 */
using System.IO;
using KingdomsBattle;
using UnityEngine;

namespace KingdomsClient
{
	public abstract class ClientBattlePhase
	{
		protected ClientBattlePhase(ClientBattle clientBattle, BattlePanelManager panelManager, float duration)
        {
            m_clientBattle = clientBattle;
            m_panelManager = panelManager;
            m_timeLeft = duration;
	    }
        
        public virtual void Update(float deltaRealtime, float deltaGameTime)
        {
            m_timeLeft -= deltaRealtime;
            if (m_timeLeft <= 0.0f)
                OnPhaseDurationEnded();
        }

        public virtual void Destroy()
        {
        }

	    public virtual void OnFingerUp(Vector2 v)
	    {
	    }

	    public virtual void OnFingerDown()
	    {
	    }

	    public virtual void TrySurrender()
	    {
	    }

        protected virtual void OnPhaseDurationEnded()
        {
            m_clientBattle.OnPhaseDurationEnded();
        }

        public virtual void OnZoomButtonClicked()
        {
        }

        public abstract bool ProcessServerMessage(BattleServerMessageType messageType, StringReader reader);

        protected readonly ClientBattle m_clientBattle;
        protected readonly BattlePanelManager m_panelManager;
        protected float m_timeLeft;
    }
}
