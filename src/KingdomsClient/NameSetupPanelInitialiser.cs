/*
 * Initialises the name setup panel by casting it and calling its parameterless Setup; always
 * returns true.
 */
namespace KingdomsClient
{
    public class NameSetupPanelInitialiser : GamePanelInitialiser
    {
        public NameSetupPanelInitialiser()
        {
        }

        public override bool Initialise(GamePanel panel)
        {
            (panel as NameSetupPanel).Setup();
            return true;
        }
    }
}
