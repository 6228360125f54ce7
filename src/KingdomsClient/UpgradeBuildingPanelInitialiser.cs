/*
 * Hands the cell kept from construction to the panel's Setup; the panel given must be an
 * UpgradeBuildingPanel, and Initialise always returns true.
 */
namespace KingdomsClient
{
    public class UpgradeBuildingPanelInitialiser : GamePanelInitialiser
    {
        private readonly ClientGridCell m_cell;

        public UpgradeBuildingPanelInitialiser(ClientGridCell cell)
        {
            m_cell = cell;
        }

        public override bool Initialise(GamePanel panel)
        {
            (panel as UpgradeBuildingPanel).Setup(m_cell);
            return true;
        }
    }
}
