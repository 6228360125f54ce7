/*
 * Tells the rate-us panel's Setup whether it was opened from the game options, and always reports
 * success.
 */
namespace KingdomsClient
{
    public class RateUsPanelInitialiser : GamePanelInitialiser
    {
        private readonly bool m_fromGameOptions;

        public RateUsPanelInitialiser(bool fromGameOptions)
        {
            m_fromGameOptions = fromGameOptions;
        }

        public override bool Initialise(GamePanel panel)
        {
            (panel as RateUsPanel).Setup(m_fromGameOptions);
            return true;
        }
    }
}
