/*
 * Passes a raider or invader event to the raiders-invaders panel's Setup when that panel is
 * initialised, and always reports success.
 */
namespace KingdomsClient
{
    public class RaidersInvadersPanelInitialiser : GamePanelInitialiser
    {
        private readonly RaiderInvaderEvent m_raiderInvaderEvent;

        public RaidersInvadersPanelInitialiser(RaiderInvaderEvent raiderInvaderEvent)
        {
            m_raiderInvaderEvent = raiderInvaderEvent;
        }

        public override bool Initialise(GamePanel panel)
        {
            (panel as RaidersInvadersPanel).Setup(m_raiderInvaderEvent);
            return true;
        }
    }
}
