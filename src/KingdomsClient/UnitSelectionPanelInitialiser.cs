/*
 * Hands the units cell kept from construction to the panel's Setup; the panel given must be a
 * UnitSelectionPanel, and Initialise always returns true.
 */
namespace KingdomsClient
{
    public class UnitSelectionPanelInitialiser : GamePanelInitialiser
    {
        private readonly ClientGridCell m_unitsCell;

        public UnitSelectionPanelInitialiser(ClientGridCell unitsCell)
        {
            m_unitsCell = unitsCell;
        }

        public override bool Initialise(GamePanel panel)
        {
            (panel as UnitSelectionPanel).Setup(m_unitsCell);
            return true;
        }
    }
}
