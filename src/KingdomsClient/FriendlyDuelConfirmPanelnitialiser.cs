/*
 * Carries a friend's ID and a duration in seconds to a FriendlyDuelConfirmPanel. Initialise passes
 * both to its Setup and reports true.
 */
namespace KingdomsClient
{
    public class FriendlyDuelConfirmPanelnitialiser : GamePanelInitialiser
    {
        private readonly int m_friendID;
        private readonly int m_duration;

        public FriendlyDuelConfirmPanelnitialiser(int friendID, int duration)
        {
            m_friendID = friendID;
            m_duration = duration;
        }

        public override bool Initialise(GamePanel panel)
        {
            (panel as FriendlyDuelConfirmPanel).Setup(m_friendID, m_duration);
            return true;
        }
    }
}
