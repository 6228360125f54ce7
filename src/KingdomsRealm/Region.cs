using System.Collections.Generic;

namespace KingdomsRealm
{
    /// <summary>
    /// A block of the realm's cells that opens as a whole. X and Y are its place in the region
    /// grid; Neighbours are the regions beside it (null where the grid ends), set by the grid that
    /// builds the regions.
    /// </summary>
    public class Region
    {
        private readonly List<GridCell> m_cells = new List<GridCell>();

        public Region(int x, int y, bool isOpen)
        {
            X = x;
            Y = y;
            IsOpen = isOpen;
        }

        public int X { get; private set; }
        public int Y { get; private set; }
        public bool IsOpen { get; set; }
        public Region[] Neighbours { get; set; }

        public List<GridCell> Cells
        {
            get { return m_cells; }
        }

        public void AddGridCell(GridCell cell)
        {
            m_cells.Add(cell);
        }
    }
}
