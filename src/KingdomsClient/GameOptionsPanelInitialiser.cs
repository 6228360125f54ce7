/*
 * Hands a GameOptionsPanel its Setup call when initialised and always returns true, so it never
 * refuses the show.
 */
namespace KingdomsClient
{
    public class GameOptionsPanelInitialiser : GamePanelInitialiser
    {
        public GameOptionsPanelInitialiser()
        {
        }

        public override bool Initialise(GamePanel panel)
        {
            (panel as GameOptionsPanel).Setup();
            return true;
        }
    }
}
