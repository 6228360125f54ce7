namespace KingdomsRealm
{
    /// <summary>
    /// The realm divided into RegionCountX × RegionCountY regions of RegionSizeX × RegionSizeY
    /// cells, stored row by row (index x + y × RegionCountX). The subclass that reads the realm
    /// fills Regions.
    /// </summary>
    public abstract class RegionGrid
    {
        protected RegionGrid(int regionSizeX, int regionSizeY, int regionCountX, int regionCountY)
        {
            RegionSizeX = regionSizeX;
            RegionSizeY = regionSizeY;
            RegionCountX = regionCountX;
            RegionCountY = regionCountY;
            Regions = new Region[regionCountX * regionCountY];
        }

        public int RegionSizeX  { get; private set; }
        public int RegionSizeY  { get; private set; }
        public int RegionCountX { get; private set; }
        public int RegionCountY { get; private set; }
        public Region[] Regions { get; protected set; }

        /// <summary>
        /// Set when a region has opened since the realm last looked; the realm clears it once it
        /// has moved the view there.
        /// </summary>
        public bool HasExpanded { get; set; }

        public int OpenCount
        {
            get
            {
                int count = 0;
                foreach (Region region in Regions)
                {
                    if (region.IsOpen)
                        ++count;
                }
                return count;
            }
        }

        /// <summary>
        /// How many regions have been opened beyond the first: 0 while only the starting region is
        /// open. Regions open in order, so this also indexes the next region's gate and costs.
        /// </summary>
        public int ProgressIndex
        {
            get { return OpenCount - 1; }
        }

        public Region GetRegionFromCellCoordinates(int cellX, int cellY)
        {
            return Regions[cellX / RegionSizeX + (cellY / RegionSizeY) * RegionCountX];
        }
    }
}
