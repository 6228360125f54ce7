/*
 * Carries a friend's ID and a duration in seconds to a FriendlyDuelRequestPanel. Initialise passes
 * both to its Setup and reports true.
 */
namespace KingdomsClient
{
    public class FriendlyDuelRequestPanelnitialiser : GamePanelInitialiser
    {
        private readonly int m_friendID;
        private readonly int m_duration;

        public FriendlyDuelRequestPanelnitialiser(int friendID, int duration)
        {
            m_friendID = friendID;
            m_duration = duration;
        }

        public override bool Initialise(GamePanel panel)
        {
            (panel as FriendlyDuelRequestPanel).Setup(m_friendID, m_duration);
            return true;
        }
    }
}
