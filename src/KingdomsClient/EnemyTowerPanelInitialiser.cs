/*
 * Carries a tower's grid cell and index to an EnemyTowerPanel, whose Setup receives both when
 * Initialise runs; Initialise reports true.
 */
using KingdomsRealm;

namespace KingdomsClient
{
    public class EnemyTowerPanelInitialiser : GamePanelInitialiser
    {
        private readonly GridCell m_towerCell;
        private readonly int m_towerIndex;

        public EnemyTowerPanelInitialiser(GridCell towerCell, int towerIndex)
        {
            m_towerCell = towerCell;
            m_towerIndex = towerIndex;
        }

        public override bool Initialise(GamePanel panel)
        {
            (panel as EnemyTowerPanel).Setup(m_towerCell, m_towerIndex);
            return true;
        }
    }
}
