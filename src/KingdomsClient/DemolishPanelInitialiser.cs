/*
 * Carries a grid cell and the accept and cancel handlers to a DemolishPanel. Initialise hands all
 * three to the panel's Setup and reports true.
 */
using KingdomsRealm;

namespace KingdomsClient
{
    public class DemolishPanelInitialiser : GamePanelInitialiser
    {
        private readonly GridCell m_cell;
        private readonly UIButtonClick.Clicked m_onAccept;
        private readonly UIButtonClick.Clicked m_onCancel;

        public DemolishPanelInitialiser(GridCell cell, UIButtonClick.Clicked onAccept, UIButtonClick.Clicked onCancel)
        {
            m_cell = cell;
            m_onAccept = onAccept;
            m_onCancel = onCancel;
        }

        public override bool Initialise(GamePanel panel)
        {
            (panel as DemolishPanel).Setup(m_cell, m_onAccept, m_onCancel);
            return true;
        }
    }
}
