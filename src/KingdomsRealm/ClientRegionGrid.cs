using System.Collections.Generic;
using System.IO;
using KingdomsClient;
using UnityEngine;

namespace KingdomsRealm
{
    /// <summary>
    /// The client's region grid: each region has a scene node that its rendering sections hang
    /// from, and the grid knows the world size of its cells and regions, the open area and its
    /// outline. The realm server lists the open regions in the order they were opened.
    /// </summary>
    public class ClientRegionGrid : RegionGrid
    {
        readonly GameObject m_groupNode;
        readonly List<ClientRegion> m_openOrder = new List<ClientRegion>();

        public ClientRegionGrid(float cellTotalWidth, int regionCellCountX, int regionCellCountY, int regionCountX, int regionCountY)
            : base(regionCellCountX, regionCellCountY, regionCountX, regionCountY)
        {
            WorldCellSizeX = cellTotalWidth;
            // Rows are one and a half hexagon sides apart.
            WorldCellSizeY = 1.5f * 0.5f * cellTotalWidth / Mathf.Cos(Mathf.PI / 6);
            WorldRegionSizeX = WorldCellSizeX * regionCellCountX;
            WorldRegionSizeY = WorldCellSizeY * regionCellCountY;

            m_groupNode = new GameObject("Regions");
            for (int y = 0; y < regionCountY; y++)
            {
                for (int x = 0; x < regionCountX; x++)
                {
                    Vector2 worldPosition = new Vector2(x * WorldRegionSizeX, y * WorldRegionSizeY);
                    Regions[x + y * regionCountX] = new ClientRegion(x, y, worldPosition, m_groupNode.transform, false);
                }
            }

            // Neighbours run east, north, west, south.
            for (int y = 0; y < regionCountY; y++)
            {
                for (int x = 0; x < regionCountX; x++)
                {
                    Regions[x + y * regionCountX].Neighbours = new[] { GetRegion(x + 1, y), GetRegion(x, y + 1), GetRegion(x - 1, y), GetRegion(x, y - 1) };
                }
            }
        }

        /// <summary>
        /// Set when a region opened; the realm clears it once the camera and clouds follow.
        /// </summary>
        public bool Dirty { get; set; }

        /// <summary>
        /// Set when a region opened after the first listing, so the camera may pan to it.
        /// </summary>
        public bool HasExpanded { get; set; }

        public int RegionCellCountX
        {
            get { return RegionSizeX; }
        }

        public int RegionCellCountY
        {
            get { return RegionSizeY; }
        }

        public float WorldCellSizeX { get; private set; }

        public float WorldCellSizeY { get; private set; }

        public float WorldRegionSizeX { get; private set; }

        public float WorldRegionSizeY { get; private set; }

        /// <summary>
        /// The rectangle (x and z) covering every open region; empty while none is.
        /// </summary>
        public Rect OpenWorldBounds
        {
            get
            {
                if (m_openOrder.Count == 0)
                    return new Rect(0, 0, 0, 0);
                int minX = int.MaxValue, minY = int.MaxValue, maxX = int.MinValue, maxY = int.MinValue;
                foreach (ClientRegion region in m_openOrder)
                {
                    minX = Mathf.Min(minX, region.X);
                    minY = Mathf.Min(minY, region.Y);
                    maxX = Mathf.Max(maxX, region.X + 1);
                    maxY = Mathf.Max(maxY, region.Y + 1);
                }
                return Rect.MinMaxRect(minX * WorldRegionSizeX, minY * WorldRegionSizeY, maxX * WorldRegionSizeX, maxY * WorldRegionSizeY);
            }
        }

        /// <summary>
        /// The outline of the open area, anticlockwise, at the cell positions of the region
        /// corners. The open regions are expected to form one piece without holes.
        /// </summary>
        public List<Vector3> OpenRegionPolygon
        {
            get
            {
                // Each open region adds its edges anticlockwise, except those shared with another
                // open region; what is left chains into the outline.
                Dictionary<Vector2, Vector2> edges = new Dictionary<Vector2, Vector2>();
                foreach (ClientRegion region in m_openOrder)
                {
                    Vector2 a = new Vector2(region.X, region.Y);
                    Vector2 b = a + Vector2.right;
                    Vector2 c = b + Vector2.up;
                    Vector2 d = a + Vector2.up;
                    AddOutlineEdge(edges, a, b, region.X, region.Y - 1);
                    AddOutlineEdge(edges, b, c, region.X + 1, region.Y);
                    AddOutlineEdge(edges, c, d, region.X, region.Y + 1);
                    AddOutlineEdge(edges, d, a, region.X - 1, region.Y);
                }

                List<Vector3> polygon = new List<Vector3>();
                if (edges.Count == 0)
                    return polygon;
                Vector2 start = new List<Vector2>(edges.Keys)[0];
                Vector2 corner = start;
                do
                {
                    polygon.Add(ClientHexGrid.Cell2DPosition(WorldCellSizeX, (int)corner.x * RegionSizeX, (int)corner.y * RegionSizeY));
                    corner = edges[corner];
                }
                while (corner != start && polygon.Count <= edges.Count);
                return polygon;
            }
        }

        public Vector2 GetRegionWorldSize()
        {
            return new Vector2(WorldRegionSizeX, WorldRegionSizeY);
        }

        /// <summary>
        /// The region being worked on: the one opened last.
        /// </summary>
        public Region GetCurrentRegion()
        {
            return GetLastOpenRegion();
        }

        public ClientRegion GetLastOpenRegion()
        {
            return m_openOrder.Count > 0 ? m_openOrder[m_openOrder.Count - 1] : null;
        }

        /// <summary>
        /// Reads the open regions: their count, then each region's index (x + y × RegionCountX)
        /// in the order they were opened. Regions listed for the first time open.
        /// </summary>
        public void Deserialize(TextReader reader)
        {
            bool hadOpenRegions = m_openOrder.Count > 0;
            int count = int.Parse(reader.ReadWord());
            for (int i = 0; i < count; i++)
            {
                ClientRegion region = (ClientRegion)Regions[int.Parse(reader.ReadWord())];
                if (!region.IsOpen)
                {
                    region.IsOpen = true;
                    m_openOrder.Add(region);
                    Dirty = true;
                    HasExpanded |= hadOpenRegions;
                }
            }
        }

        public void Destroy()
        {
            foreach (ClientRegion region in Regions)
            {
                region.Destroy();
            }
            Object.Destroy(m_groupNode);
        }

        Region GetRegion(int x, int y)
        {
            if (x < 0 || y < 0 || x >= RegionCountX || y >= RegionCountY)
                return null;
            return Regions[x + y * RegionCountX];
        }

        void AddOutlineEdge(Dictionary<Vector2, Vector2> edges, Vector2 from, Vector2 to, int acrossX, int acrossY)
        {
            Region across = GetRegion(acrossX, acrossY);
            if (across == null || !across.IsOpen)
                edges[from] = to;
        }
    }
}
