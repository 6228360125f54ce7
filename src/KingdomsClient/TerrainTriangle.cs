namespace KingdomsClient
{
    /// <summary>
    /// One triangle of the terrain master grid: three indices into the grid's shared vertices and
    /// the cell whose textures it is drawn with.
    /// </summary>
    public class TerrainTriangle
    {
        /// <summary>
        /// How the border between two cells of different heights falls from one to the other.
        /// </summary>
        public enum DisplacementType
        {
            Linear,
            Power
        }

        public readonly int A;
        public readonly int B;
        public readonly int C;
        public readonly int CellX;
        public readonly int CellY;

        public TerrainTriangle(int a, int b, int c, int cellX, int cellY)
        {
            A = a;
            B = b;
            C = c;
            CellX = cellX;
            CellY = cellY;
        }
    }
}
