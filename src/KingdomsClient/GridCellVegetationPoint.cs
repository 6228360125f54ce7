using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// One plant or tree placed on a cell: which of the cell's vegetation models, where, and how
    /// it is turned, tilted, sized and tinted.
    /// </summary>
    public class GridCellVegetationPoint
    {
        public int ModelIndex;
        public Vector3 Position;
        public float Rotation;
        public Vector2 TerrainAngle;
        public float Scale;
        public Color Colour;
        public bool FlipX;
    }
}
