/*
 * Hands the castle cell kept from construction to the panel's Setup; the panel given must be a
 * TrainWorkersPanel, and initialising always succeeds.
 */
using KingdomsRealm;

namespace KingdomsClient
{
    public class TrainWorkersPanelInitialiser : GamePanelInitialiser
    {
        private readonly GridCell m_castleCell;

        public TrainWorkersPanelInitialiser(GridCell castleCell)
        {
            m_castleCell = castleCell;
        }

        public override bool Initialise(GamePanel panel)
        {
            (panel as TrainWorkersPanel).Setup(m_castleCell);
            return true;
        }
    }
}
