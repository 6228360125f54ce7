/*
 * Groups connected water cells into a pool that shares one level, height and sea flag. AddCell
 * admits a cell only beside an existing member within the level tolerance, AddPool merges another
 * pool into this one and empties it, and SubCell removes a cell; each of these marks the pool
 * dirty. AlignWaterLevel then recomputes the values from the members, writes the level into every
 * cell's GlobalWaterLevelAlign and asks each cell's rendering section to redraw it.
 */
#region Using directives

using System.Collections.Generic;

using UnityEngine;

#endregion

namespace KingdomsClient
{
    public class WaterPool
    {
        /// <summary>
        /// Set by any change to membership or values. AlignWaterLevel pushes the level to the cells
        /// only while it is set.
        /// </summary>
        bool m_dirty;
        private readonly HashSet<ClientGridCell> m_cells = new HashSet<ClientGridCell>();

        public WaterPool(ClientGridCell cell)
        {
            Level = cell.GlobalWaterLevel;
            Height = cell.WaterHeight;
            IsSea = cell.IsSea;
            m_cells.Add(cell);

            m_dirty = true;
        }

        public int Level { get; private set; }

        public float Height { get; private set; }

        public bool IsSea { get; private set; }

        public HashSet<ClientGridCell> Cells
        {
            get
            {
                return m_cells;
            }
        }

        /// <summary>
        /// Joins the cell only if a neighbour is already a member, the two are not split by a town
        /// wall (sea cells ignore walls), and their levels differ by at most
        /// WaterToleranceBetweenPlanes. With a tolerance of 1, a cell at level 6 next to a member
        /// at 5 joins and raises Level to 6; the method returns false when no neighbour qualifies.
        /// </summary>
        public bool AddCell(ClientGridCell cell)
        {
            foreach (ClientGridCell neighbour in cell.NeighboursIncludingHardLocked)
            {
                if (m_cells.Contains(neighbour))
                {
                    if (cell.IsSea || !KingdomsRealm.GridCell.AreCellsSeperatedByTownWall(neighbour, cell))
                    {
                        int dif = Mathf.Abs(neighbour.GlobalWaterLevel - cell.GlobalWaterLevel);
                        if (dif <= ClientRealm.WaterSettings.WaterToleranceBetweenPlanes)
                        {
                            if (cell.IsSea)
                            {
                                IsSea = true;
                            }
                            Level = Mathf.Max(Level, cell.GlobalWaterLevel);
                            Height = Mathf.Max(Height, cell.WaterHeight);
                            m_cells.Add(cell);
                            m_dirty = true;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Moves every cell of the given pool into this one, keeps the higher Level, and leaves the
        /// other pool empty.
        /// </summary>
        public void AddPool(WaterPool pool)
        {
            Level = Mathf.Max(Level, pool.Level);
            foreach (ClientGridCell cell in pool.m_cells)
            {
                if (cell.IsSea)
                {
                    IsSea = true;
                }
                m_cells.Add(cell);
            }
            pool.m_cells.Clear();
            m_dirty = true;
        }

        public void SubCell(ClientGridCell cell)
        {
            m_cells.Remove(cell);
            m_dirty = true;
        }

        public bool Contains(ClientGridCell cell)
        {
            return m_cells.Contains(cell);
        }

        /// <summary>
        /// The flag is cleared after recomputing, so a change found by ReAlignWaterLevel does not
        /// trigger a second push. A snapshot list is walked while each cell's section is notified.
        /// </summary>
        public void AlignWaterLevel()
        {
            if (m_dirty)
            {
                ReAlignWaterLevel();
                m_dirty = false;
                List<ClientGridCell> cells = new List<ClientGridCell>();
                foreach (ClientGridCell cell in m_cells)
                {
                    cells.Add(cell);
                }
                foreach (ClientGridCell cell in cells)
                {
                    cell.GlobalWaterLevelAlign = Level;
                    cell.RenderingSection.SetWaterDirty(cell);
                }
            }
        }

        /// <summary>
        /// Recomputes Level and Height as maxima over the cells, and IsSea as true if any cell is
        /// sea; an empty pool ends at 0, 0 and false. A height change under 0.1, such as 4.0 to
        /// 4.05, does not mark the pool dirty.
        /// </summary>
        public void ReAlignWaterLevel()
        {
            int oldlLevel = Level;
            float oldHeight = Height;
            bool oldIsSea = IsSea;
            Level = 0;
            Height = 0;
            IsSea = false;
            foreach (ClientGridCell cell in m_cells)
            {
                Level = Mathf.Max(Level, cell.GlobalWaterLevel);
                Height = Mathf.Max(Height, cell.WaterHeight);
                if (cell.IsSea)
                {
                    IsSea = true;
                }
            }
            if (Level != oldlLevel || IsSea != oldIsSea || Mathf.Abs(oldHeight - Height) >= 0.1f)
            {
                m_dirty = true;
            }
        }
    }
}
