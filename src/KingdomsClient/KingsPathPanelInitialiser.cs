/*
 * Keeps the Kings Path stage given at construction and passes it to KingsPathPanel.Setup, always
 * returning true.
 */
namespace KingdomsClient
{
    public class KingsPathPanelInitialiser : GamePanelInitialiser
    {
        private readonly int m_stage;

        public KingsPathPanelInitialiser(int stage)
        {
            m_stage = stage;
        }

        public override bool Initialise(GamePanel panel)
        {
            (panel as KingsPathPanel).Setup(m_stage);
            return true;
        }
    }
}
