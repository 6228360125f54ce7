/*
 * Carries no data; initialising a ConfirmResolutionPanel only calls its parameterless Setup and
 * reports success.
 */
namespace KingdomsClient
{
    public class ConfirmResolutionPanelInitialiser : GamePanelInitialiser
    {
        public ConfirmResolutionPanelInitialiser()
        {
        }

        public override bool Initialise(GamePanel panel)
        {
            (panel as ConfirmResolutionPanel).Setup();
            return true;
        }
    }
}
