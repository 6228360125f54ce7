using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// The geometry of the whole hexagonal terrain, shared by every rendering section. Each cell
    /// has a flat top (a fan around its centre); between two neighbours a border strip falls from
    /// one top to the other in a number of subdivisions; where three cells meet, a fan fills the
    /// corner. Vertices are shared, so raising a cell bends the borders and corners around it.
    /// Directions and corners count anticlockwise from east; corner i lies at -30 + 60i degrees,
    /// so edge (i, i + 1) faces the neighbour in direction i.
    /// </summary>
    public class TerrainMasterGrid
    {
        // Neighbour offsets by direction, as the realm grid counts them (even rows are shifted
        // half a cell to the right).
        static readonly int[] EvenIncrementsX = { 1, 1, 0, -1, 0, 1 };
        static readonly int[] OddIncrementsX = { 1, 0, -1, -1, -1, 0 };
        static readonly int[] IncrementsY = { 0, 1, 1, 0, -1, -1 };

        /// <summary>
        /// A river bed sinks half a level below the flat top; a bed with one sloped bank half of
        /// that.
        /// </summary>
        const float RiverDepth = 0.5f;

        class Cell
        {
            public int Level;
            public TerrainTriangle.DisplacementType Displacement = TerrainTriangle.DisplacementType.Power;
            public int Centre;
            public readonly int[] Corners = new int[6];
            public readonly List<TerrainTriangle> Triangles = new List<TerrainTriangle>();
            public TextureType Texture = TextureType.Grass1;
            public TextureType SecondaryTexture = TextureType.Mud;
            public float SecondaryAmount;
            public int RiverIndex = -1;
            public bool RiverSloped;
        }

        /// <summary>
        /// Two columns of vertices from the owner's edge (row 0) to the neighbour's facing edge
        /// (last row). Left starts at the owner's corner d, Right at corner d + 1.
        /// </summary>
        class Border
        {
            public Cell From;
            public Cell To;
            public int[] Left;
            public int[] Right;
        }

        class Junction
        {
            public int Centre;
            public List<int> Ring;
        }

        readonly List<Vector3> m_vertices = new List<Vector3>();
        Cell[,] m_cells;
        Border[,,] m_borders;
        Junction[,,] m_junctions;
        int m_subdivisions;
        float m_levelHeight;

        public int CellCountX { get; private set; }

        public int CellCountY { get; private set; }

        public List<Vector3> Vertices
        {
            get { return m_vertices; }
        }

        /// <summary>
        /// Builds the grid for the given cell counts. totalWidth is the distance between two
        /// neighbouring centres; the flat top ends borderWidth short of half of it, and each
        /// border strip is cut into subdivisions rows.
        /// </summary>
        public void GenerateGrid(int cellCountX, int cellCountY, int subdivisions, float borderWidth, float totalWidth, float levelHeight)
        {
            CellCountX = cellCountX;
            CellCountY = cellCountY;
            m_subdivisions = Mathf.Max(1, subdivisions);
            m_levelHeight = levelHeight;
            m_vertices.Clear();
            m_cells = new Cell[cellCountX, cellCountY];
            m_borders = new Border[cellCountX, cellCountY, 3];
            m_junctions = new Junction[cellCountX, cellCountY, 2];

            // Radius of the flat top's corners: its apothem is half the width less the border.
            float innerRadius = (0.5f * totalWidth - borderWidth) / Mathf.Cos(Mathf.PI / 6);

            for (int y = 0; y < cellCountY; y++)
            {
                for (int x = 0; x < cellCountX; x++)
                {
                    Cell cell = new Cell();
                    // Same centres as the hex grid's cells: even rows sit half a cell right.
                    Vector3 centre = ClientHexGrid.Cell2DPosition(totalWidth, x, y);
                    if (y % 2 == 0)
                        centre.x += 0.5f * totalWidth;
                    cell.Centre = AddVertex(centre);
                    for (int i = 0; i < 6; i++)
                    {
                        float angle = (-30 + 60 * i) * Mathf.Deg2Rad;
                        cell.Corners[i] = AddVertex(centre + new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle)) * innerRadius);
                    }
                    for (int i = 0; i < 6; i++)
                    {
                        cell.Triangles.Add(new TerrainTriangle(cell.Centre, cell.Corners[(i + 1) % 6], cell.Corners[i], x, y));
                    }
                    m_cells[x, y] = cell;
                }
            }

            for (int y = 0; y < cellCountY; y++)
                for (int x = 0; x < cellCountX; x++)
                    for (int d = 0; d < 3; d++)
                        CreateBorder(x, y, d);

            for (int y = 0; y < cellCountY; y++)
                for (int x = 0; x < cellCountX; x++)
                    CreateJunctions(x, y);
        }

        /// <summary>
        /// The six corners of the cell's flat top, at their current heights.
        /// </summary>
        public List<Vector3> GetPolygonFromCell(GridCell cell)
        {
            List<Vector3> polygon = new List<Vector3>(6);
            foreach (int corner in m_cells[cell.X, cell.Y].Corners)
            {
                polygon.Add(m_vertices[corner]);
            }
            return polygon;
        }

        public List<TerrainTriangle> GetCellTriangles(int x, int y)
        {
            return m_cells[x, y].Triangles;
        }

        public TextureType GetTexture(int x, int y)
        {
            return m_cells[x, y].Texture;
        }

        public TextureType GetSecondaryTextureType(int x, int y)
        {
            return m_cells[x, y].SecondaryTexture;
        }

        public float GetSecondaryTexture(int x, int y)
        {
            return m_cells[x, y].SecondaryAmount;
        }

        public void SetTexture(int x, int y, TextureType texture, TextureType secondaryTexture)
        {
            m_cells[x, y].Texture = texture;
            m_cells[x, y].SecondaryTexture = secondaryTexture;
        }

        /// <summary>
        /// How much of the secondary texture shows through, from 0 to 1.
        /// </summary>
        public void SetSecondaryTexture(int x, int y, float amount)
        {
            m_cells[x, y].SecondaryAmount = Mathf.Clamp01(amount);
        }

        public void CleanSecondaryTexture(int x, int y)
        {
            m_cells[x, y].SecondaryAmount = 0f;
        }

        /// <summary>
        /// Moves the cell to the level and bends the borders and corners around it.
        /// </summary>
        public void Displace(int x, int y, TerrainTriangle.DisplacementType displacement, int level)
        {
            Cell cell = m_cells[x, y];
            cell.Displacement = displacement;
            cell.Level = level;
            UpdateBuffers(x, y);
        }

        /// <summary>
        /// Cuts a river bed through the cell, across the valley whose banks lie in directions
        /// riverIndex and riverIndex + 3: the centre and the two corners on that line sink. The
        /// heights change at the next UpdateBuffers. key is the cell's key; the bed follows the
        /// direction alone.
        /// </summary>
        public void MakeRiver(int x, int y, int key, int riverIndex, bool oneSideIsSloped)
        {
            m_cells[x, y].RiverIndex = riverIndex % 6;
            m_cells[x, y].RiverSloped = oneSideIsSloped;
        }

        public void UndoRiver(int x, int y)
        {
            m_cells[x, y].RiverIndex = -1;
            m_cells[x, y].RiverSloped = false;
        }

        /// <summary>
        /// Recomputes the heights of the cell's vertices and of the borders and corners it
        /// touches.
        /// </summary>
        public void UpdateBuffers(int x, int y)
        {
            Cell cell = m_cells[x, y];
            float height = cell.Level * m_levelHeight;
            SetHeight(cell.Centre, height - RiverSink(cell));
            for (int i = 0; i < 6; i++)
            {
                bool inBed = cell.RiverIndex >= 0 && (i == (cell.RiverIndex + 2) % 6 || i == (cell.RiverIndex + 5) % 6);
                SetHeight(cell.Corners[i], inBed ? height - RiverSink(cell) : height);
            }

            for (int d = 0; d < 6; d++)
            {
                if (d < 3)
                {
                    UpdateBorder(m_borders[x, y, d]);
                }
                int nx, ny;
                if (GetNeighbour(x, y, d, out nx, out ny))
                {
                    if (d >= 3)
                    {
                        UpdateBorder(m_borders[nx, ny, d - 3]);
                    }
                }
            }

            UpdateJunctions(x, y);
            for (int d = 0; d < 6; d++)
            {
                int nx, ny;
                if (GetNeighbour(x, y, d, out nx, out ny))
                {
                    UpdateJunctions(nx, ny);
                }
            }
        }

        #region Private methods

        float RiverSink(Cell cell)
        {
            if (cell.RiverIndex < 0)
                return 0f;
            return RiverDepth * m_levelHeight * (cell.RiverSloped ? 0.5f : 1f);
        }

        int AddVertex(Vector3 position)
        {
            m_vertices.Add(position);
            return m_vertices.Count - 1;
        }

        void SetHeight(int vertex, float height)
        {
            Vector3 position = m_vertices[vertex];
            position.y = height;
            m_vertices[vertex] = position;
        }

        bool GetNeighbour(int x, int y, int direction, out int nx, out int ny)
        {
            nx = x + ((y % 2 == 0) ? EvenIncrementsX[direction] : OddIncrementsX[direction]);
            ny = y + IncrementsY[direction];
            return nx >= 0 && ny >= 0 && nx < CellCountX && ny < CellCountY;
        }

        void CreateBorder(int x, int y, int d)
        {
            int nx, ny;
            if (!GetNeighbour(x, y, d, out nx, out ny))
                return;

            Border border = new Border { From = m_cells[x, y], To = m_cells[nx, ny] };
            border.Left = CreateColumn(border.From.Corners[d], border.To.Corners[(d + 4) % 6]);
            border.Right = CreateColumn(border.From.Corners[(d + 1) % 6], border.To.Corners[(d + 3) % 6]);
            for (int k = 0; k < m_subdivisions; k++)
            {
                // The half of the strip nearer a cell is drawn with that cell's textures.
                bool nearFrom = k * 2 < m_subdivisions;
                int ox = nearFrom ? x : nx;
                int oy = nearFrom ? y : ny;
                List<TerrainTriangle> owner = nearFrom ? border.From.Triangles : border.To.Triangles;
                owner.Add(new TerrainTriangle(border.Left[k], border.Right[k], border.Right[k + 1], ox, oy));
                owner.Add(new TerrainTriangle(border.Left[k], border.Right[k + 1], border.Left[k + 1], ox, oy));
            }
            m_borders[x, y, d] = border;
        }

        int[] CreateColumn(int start, int end)
        {
            int[] column = new int[m_subdivisions + 1];
            column[0] = start;
            column[m_subdivisions] = end;
            for (int k = 1; k < m_subdivisions; k++)
            {
                column[k] = AddVertex(Vector3.Lerp(m_vertices[start], m_vertices[end], (float)k / m_subdivisions));
            }
            return column;
        }

        /// <summary>
        /// A cell fills the corners where it meets its east and north-east neighbours (corner 1)
        /// and its north-east and north-west neighbours (corner 2); every meeting point of three
        /// cells is one cell's corner 1 or 2. Rings run anticlockwise along the three borders.
        /// </summary>
        void CreateJunctions(int x, int y)
        {
            int ex, ey, nex, ney, nwx, nwy;
            bool hasE = GetNeighbour(x, y, 0, out ex, out ey);
            bool hasNE = GetNeighbour(x, y, 1, out nex, out ney);
            bool hasNW = GetNeighbour(x, y, 2, out nwx, out nwy);
            int n = m_subdivisions;

            if (hasE && hasNE)
            {
                List<int> ring = new List<int>();
                for (int k = 0; k < n; k++) ring.Add(m_borders[x, y, 0].Right[k]);
                for (int k = 0; k < n; k++) ring.Add(m_borders[ex, ey, 2].Right[k]);
                for (int k = n; k > 0; k--) ring.Add(m_borders[x, y, 1].Left[k]);
                m_junctions[x, y, 0] = CreateJunction(ring, x, y);
            }
            if (hasNE && hasNW)
            {
                List<int> ring = new List<int>();
                for (int k = 0; k < n; k++) ring.Add(m_borders[x, y, 1].Right[k]);
                for (int k = n; k > 0; k--) ring.Add(m_borders[nwx, nwy, 0].Left[k]);
                for (int k = n; k > 0; k--) ring.Add(m_borders[x, y, 2].Left[k]);
                m_junctions[x, y, 1] = CreateJunction(ring, x, y);
            }
        }

        Junction CreateJunction(List<int> ring, int x, int y)
        {
            Vector3 centre = Vector3.zero;
            foreach (int vertex in ring)
                centre += m_vertices[vertex];
            Junction junction = new Junction { Centre = AddVertex(centre / ring.Count), Ring = ring };
            for (int j = 0; j < ring.Count; j++)
            {
                m_cells[x, y].Triangles.Add(new TerrainTriangle(junction.Centre, ring[(j + 1) % ring.Count], ring[j], x, y));
            }
            return junction;
        }

        /// <summary>
        /// The strip falls from one top to the other along the curve of the higher cell.
        /// </summary>
        void UpdateBorder(Border border)
        {
            if (border == null)
                return;
            TerrainTriangle.DisplacementType displacement = border.From.Level >= border.To.Level ? border.From.Displacement : border.To.Displacement;
            UpdateColumn(border.Left, displacement);
            UpdateColumn(border.Right, displacement);
        }

        void UpdateColumn(int[] column, TerrainTriangle.DisplacementType displacement)
        {
            float start = m_vertices[column[0]].y;
            float end = m_vertices[column[m_subdivisions]].y;
            for (int k = 1; k < m_subdivisions; k++)
            {
                float t = (float)k / m_subdivisions;
                // Power eases out of one top and into the other, keeping both edges flat.
                float f = displacement == TerrainTriangle.DisplacementType.Power ? t * t * (3 - 2 * t) : t;
                SetHeight(column[k], start + (end - start) * f);
            }
        }

        void UpdateJunctions(int x, int y)
        {
            for (int i = 0; i < 2; i++)
            {
                Junction junction = m_junctions[x, y, i];
                if (junction == null)
                    continue;
                float height = 0;
                foreach (int vertex in junction.Ring)
                    height += m_vertices[vertex].y;
                SetHeight(junction.Centre, height / junction.Ring.Count);
            }
        }

        #endregion
    }
}
