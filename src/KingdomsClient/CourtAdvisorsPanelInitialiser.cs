/*
 * Carries no data; initialising a CourtAdvisorsPanel only calls its parameterless Setup and
 * returns true.
 */
namespace KingdomsClient
{
    public class CourtAdvisorsPanelInitialiser : GamePanelInitialiser
    {
        public CourtAdvisorsPanelInitialiser()
        {
        }

        public override bool Initialise(GamePanel panel)
        {
            (panel as CourtAdvisorsPanel).Setup();
            return true;
        }
    }
}
