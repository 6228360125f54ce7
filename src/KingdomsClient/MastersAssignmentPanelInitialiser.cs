/*
 * Initialise casts the panel to MastersAssignmentPanel and hands it the grid cell captured at
 * construction, then always reports success.
 */
using KingdomsRealm;

namespace KingdomsClient
{
    public class MastersAssignmentPanelInitialiser : GamePanelInitialiser
    {
        private readonly GridCell m_assignmentCell;

        public MastersAssignmentPanelInitialiser(GridCell assignmentCell)
        {
            m_assignmentCell = assignmentCell;
        }

        public override bool Initialise(GamePanel panel)
        {
            (panel as MastersAssignmentPanel).Setup(m_assignmentCell);
            return true;
        }
    }
}
