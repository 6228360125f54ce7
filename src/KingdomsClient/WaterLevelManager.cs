using System.Collections.Generic;

namespace KingdomsClient
{
    /// <summary>
    /// Keeps the water cells in pools of connected cells whose levels lie within the tolerance,
    /// so that each pool is drawn as one flat surface. A pool's index is its place in Pools.
    /// </summary>
    public class WaterLevelManager
    {
        readonly List<WaterPool> m_pools = new List<WaterPool>();

        public List<WaterPool> Pools
        {
            get { return m_pools; }
        }

        /// <summary>
        /// The cell joins every pool it can; pools it joins are merged into the first one.
        /// Without any, it starts a pool of its own.
        /// </summary>
        public void AddWater(ClientGridCell cell)
        {
            if (GetIndexOfWaterpool(cell) >= 0)
                return;

            WaterPool joined = null;
            for (int i = 0; i < m_pools.Count; i++)
            {
                WaterPool pool = m_pools[i];
                if (joined == null)
                {
                    if (pool.AddCell(cell))
                        joined = pool;
                }
                else if (Touches(pool, cell))
                {
                    joined.AddPool(pool);
                    m_pools.RemoveAt(i--);
                }
            }

            if (joined == null)
                m_pools.Add(new WaterPool(cell));
        }

        /// <summary>
        /// Removing a cell can cut its pool in two, so the pool's other cells are pooled again.
        /// </summary>
        public void SubWater(ClientGridCell cell)
        {
            int index = GetIndexOfWaterpool(cell);
            if (index < 0)
                return;

            WaterPool pool = m_pools[index];
            pool.SubCell(cell);
            m_pools.RemoveAt(index);
            foreach (ClientGridCell other in new List<ClientGridCell>(pool.Cells))
            {
                AddWater(other);
            }
        }

        /// <summary>
        /// Merges into the pool every other pool that touches it within the level tolerance, after
        /// its level changed.
        /// </summary>
        public void JoinPool(WaterPool pool)
        {
            for (int i = 0; i < m_pools.Count; i++)
            {
                WaterPool other = m_pools[i];
                if (other == pool)
                    continue;
                foreach (ClientGridCell cell in pool.Cells)
                {
                    if (Touches(other, cell))
                    {
                        pool.AddPool(other);
                        m_pools.RemoveAt(i--);
                        break;
                    }
                }
            }
        }

        public void AlignWaterLevel()
        {
            m_pools.RemoveAll(pool => pool.Cells.Count == 0);
            foreach (WaterPool pool in m_pools)
            {
                pool.AlignWaterLevel();
            }
        }

        public WaterPool GetPoolByIndex(int index)
        {
            return m_pools[index];
        }

        public int GetIndexOfWaterpool(ClientGridCell cell)
        {
            for (int i = 0; i < m_pools.Count; i++)
            {
                if (m_pools[i].Contains(cell))
                    return i;
            }
            return -1;
        }

        public float GetHeightByPoolIndex(int index)
        {
            return m_pools[index].Height;
        }

        public int GetLevelByPoolIndex(int index)
        {
            return m_pools[index].Level;
        }

        public bool GetIsSeaByPoolIndex(int index)
        {
            return m_pools[index].IsSea;
        }

        /// <summary>
        /// True when the cell borders the pool within the tolerance, by the same rule a single
        /// cell joins a pool.
        /// </summary>
        static bool Touches(WaterPool pool, ClientGridCell cell)
        {
            foreach (ClientGridCell neighbour in cell.NeighboursIncludingHardLocked)
            {
                if (neighbour != null && pool.Contains(neighbour) &&
                    (cell.IsSea || !KingdomsRealm.GridCell.AreCellsSeperatedByTownWall(neighbour, cell)) &&
                    System.Math.Abs(neighbour.GlobalWaterLevel - cell.GlobalWaterLevel) <= ClientRealm.WaterSettings.WaterToleranceBetweenPlanes)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
