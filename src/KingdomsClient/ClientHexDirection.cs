/*
 * Turns the shared integer hex directions 0 to 5 into client-side forms: the terrain renderer's
 * edge enum and a unit vector on the horizontal XZ plane.
 */
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public static class ClientHexDirection
    {
        /// <summary>
        /// 0 is east, 1 north-east, 2 north-west, 3 west, 4 south-west and 5 south-east; any other
        /// value falls back to East.
        /// </summary>
        public static TerrainHexagonEdgeType ToTerrainRendererDirection(int direction)
        {
            switch (direction)
            {
                case 0: return TerrainHexagonEdgeType.East;
                case 3: return TerrainHexagonEdgeType.West;
                case 1: return TerrainHexagonEdgeType.NorthEast;
                case 2: return TerrainHexagonEdgeType.NorthWest;
                case 5: return TerrainHexagonEdgeType.SouthEast;
                case 4: return TerrainHexagonEdgeType.SouthWest;
            }
            return TerrainHexagonEdgeType.East;
        }


        /// <summary>
        /// The vectors are 60 degrees apart with z as north, and 0.866 approximates sin 60.
        /// Out-of-range directions give a zero vector.
        /// </summary>
        public static Vector3 HexDirectionVector(int direction)
        {
            switch (direction)
            {
                case 0: return Vector3.right;
                case 1: return new Vector3(0.5f, 0, 0.866f);
                case 2: return new Vector3(-0.5f, 0, 0.866f);
                case 3: return Vector3.left;
                case 4: return new Vector3(-0.5f, 0, -0.866f);
                case 5: return new Vector3(0.5f, 0, -0.866f);
            }
            return Vector3.zero;
        }
    }
}
