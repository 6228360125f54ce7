/*
 * Renders wheat crop cells as stacked shell layers. WheatRendering sends cells by position to a
 * grid of WheatSections, and each section keeps its cell set. On Update a section discards its
 * meshes and groups its cells by Level into one WheatMesh per level. A WheatMesh builds one hex
 * mesh over its cells, with bridges to linked crop neighbours and a base band to other neighbours.
 * It then draws that mesh ten times with per-layer material copies. Adding or removing cells shows
 * on screen only after UpdateSection runs for that section.
 */
using UnityEngine;
using System.Collections.Generic;

namespace KingdomsClient
{
    // regular grass geometry
    ///////////////////////////////////////////////////////////////////////////
    /// <summary>
    /// Complete mesh per height.
    /// </summary>
    public class WheatMesh
    {
        /// <summary>
        /// Number of layers drawn from the one mesh; each layer has its own GameObject and material
        /// copy.
        /// </summary>
        private const int GrassSlides = 10;

        readonly TerrainMasterGrid m_terrainMasterGrid;

        readonly int m_x;
        readonly int m_y;
        /// <summary>
        /// Level times CellLevelHeight; vertices are placed 0.5 above this.
        /// </summary>
        readonly float m_height;
        readonly int m_level;

        readonly Mesh m_mesh;

        readonly GameObject[] m_goGrass = new GameObject[GrassSlides];

        /// <summary>
        /// Cells this mesh is built for; neighbours pulled in while building get vertices but are
        /// not stored here.
        /// </summary>
        readonly HashSet<ClientGridCell> m_cells = new HashSet<ClientGridCell>();

        /////////////////////////////
        public WheatMesh(int x, int y, TerrainMasterGrid terrainMasterGrid, int level)
        {
            m_terrainMasterGrid = terrainMasterGrid;

            m_x = x;
            m_y = y;
            m_level = level;
            m_height = level * ClientRealm.TerrainSettings.CellLevelHeight;

            m_mesh = new Mesh();
        }

        /// <summary>
        /// Frees the layer objects, their materials and the mesh.
        /// </summary>
        public void Destroy()
        {
            DestroyObject();
        }

        public void AddCell(ClientGridCell cell)
        {
            m_cells.Add(cell);
        }

        /// <summary>
        /// Builds the mesh and its layers under parent; WheatSection makes a new WheatMesh for each
        /// rebuild.
        /// </summary>
        public void Update(Transform parent)
        {
            CreateMesh(parent);
        }

        /// <summary>
        /// A neighbour is linked when it is a crop at this mesh's level. Linked neighbours get
        /// opaque hexes and bridges; others get a base band.
        /// </summary>
        bool HasLink(KingdomsRealm.GridCell cell)
        {
            return cell.CellType == GridCellType.Crop && cell.Level == m_level;
        }

        /// <summary>
        /// Appends one vertex per polygon corner, all at m_height + 0.5 and all one colour. Fully
        /// grown cells use the full colour and others blend small to tall by growth. The result
        /// then blends toward the dead colour by decay and takes the given alpha. Example: growth
        /// 0.5 and decay 0.25 give the small/tall midpoint moved a quarter of the way to dead. The
        /// index math later assumes six corners.
        /// </summary>
        void CreateMeshAddVertexHex(List<Vector3> vertices, List<Vector2> data0, List<Color> colors, ClientGridCell cell, Color alpha)
        {
            float growth = cell.ProductionProgress;
            Color colorFur;
            if (growth >= 1)
                colorFur = ClientRealm.VegetationSettingsQuality.WheatFurColorFull;
            else
                colorFur = Color.Lerp(ClientRealm.VegetationSettingsQuality.WheatFurColorGrowSmall, ClientRealm.VegetationSettingsQuality.WheatFurColorGrowTall, growth);
            float decay = cell.DecayNormal;
            colorFur = Color.Lerp(colorFur, ClientRealm.VegetationSettingsQuality.WheatFurColorDead, decay);
            colorFur.a = alpha.a;

            foreach (Vector3 point in m_terrainMasterGrid.GetPolygonFromCell(cell))
            {
                vertices.Add(new Vector3(point.x, m_height + 0.5f, point.z));
                // Growth and 1 - decay travel in the UV channel for the material.
                data0.Add(new Vector2(growth, 1 - decay));
                colors.Add(colorFur);
            }
        }

        void CreateMesh(Transform parent)
        {
            List<Vector3> vertices = new List<Vector3>();
            // data.x = productionGrowth, data.y = 1-decay
            List<Vector2> data0 = new List<Vector2>();
            List<int> indices = new List<int>();
            List<Color> colors = new List<Color>();

            // First vertex index of each hex, keyed by cell, so a hex is emitted once even when
            // several cells reach it as a neighbour.
            Dictionary<ClientGridCell, int> cellsVertexIndex = new Dictionary<ClientGridCell, int>();
            foreach (ClientGridCell cell in m_cells)
            {
                // 0. create hex
                int startFromVerticesIndex = vertices.Count;
                cellsVertexIndex[cell] = startFromVerticesIndex;

                // Own cells take WetColor with alpha forced to 1.
                Color alpha = ClientRealm.WaterSettingsQuality.WetColor;
                alpha.a = 1;
                CreateMeshAddVertexHex(vertices, data0, colors, cell, alpha);

                // hex faces
                for (int i = 0; i < 4; i++)
                {
                    // Four triangles fan around corner 4: i = 0 to 3 give (0, 5, 4), (1, 0, 4),
                    // (2, 1, 4) and (3, 2, 4).
                    indices.Add(startFromVerticesIndex + (i + 2 + 4) % 6);
                    indices.Add(startFromVerticesIndex + (i + 1 + 4) % 6);
                    indices.Add(startFromVerticesIndex + 4);
                }
            }

            // with bridges
            foreach (ClientGridCell cell in m_cells)
            {
                // Bridges cover only directions 0 to 2. connectFromIndex holds the previous
                // direction's linked neighbour hex so the corner between two consecutive linked
                // neighbours can be filled.
                int connectFromIndex = -1;
                for (int i = 0; i < 3; ++i)
                {
                    ClientGridCell neighbour = (ClientGridCell)cell.NeighboursIncludingHardLocked[i];
                    if (neighbour != null && HasLink(neighbour))
                    {
                        // 0. create neighbour hex if doesn't exist as cell
                        if (!cellsVertexIndex.ContainsKey(neighbour))
                        {
                            cellsVertexIndex[neighbour] = vertices.Count;

                            Color alpha = ClientRealm.WaterSettingsQuality.WetColor;
                            alpha.a = 1;
                            CreateMeshAddVertexHex(vertices, data0, colors, neighbour, alpha);
                        }

                        int connectToIndex = cellsVertexIndex[neighbour];
                        int connectToIndex2 = cellsVertexIndex[cell];

                        // Two triangles join the cell's corners i and i + 1 to the neighbour's
                        // corners (4 + i) % 6 and (3 + i) % 6; example: i = 1 uses cell corners 1
                        // and 2 and neighbour corners 5 and 4.
                        indices.Add(connectToIndex2 + (0 + i));
                        indices.Add(connectToIndex2 + (1 + i));
                        indices.Add(connectToIndex + (4 + i) % 6);
                        indices.Add(connectToIndex + (3 + i) % 6);
                        indices.Add(connectToIndex + (4 + i) % 6);
                        indices.Add(connectToIndex2 + (1 + i));

                        // 6.3 adding bridge if simple
                        if (connectFromIndex != -1)
                        {
                            // Fills the triangle between cell corner i, this neighbour's corner (4
                            // + i) % 6 and the previous neighbour's corner (2 + i) % 6.
                            indices.Add(connectToIndex2 + i);
                            indices.Add(connectToIndex + (4 + i) % 6);
                            indices.Add(connectFromIndex + (2 + i) % 6);
                        }

                        connectFromIndex = connectToIndex;
                    }
                    else
                    {
                        // A missing or unlinked neighbour breaks the chain, so no corner triangle
                        // spans the gap.
                        connectFromIndex = -1;
                    }
                }
            }

            // adding base
            foreach (ClientGridCell cell in m_cells)
            {
                // The first loop makes a hex for each existing neighbour: unlinked ones keep
                // WetColor's own alpha and linked ones get alpha 1. When neighbour 5 exists, its
                // hex also seeds connectFromIndex so direction 0 can fill the corner it shares
                // with it.
                int connectFromIndex = -1;
                for (int i = 0; i < 6; ++i)
                {
                    ClientGridCell neighbour = (ClientGridCell)cell.NeighboursIncludingHardLocked[i];
                    if (neighbour != null)
                    {
                        // 0. create neighbour hex if doesn't exist as cell
                        if (!HasLink(neighbour))
                        {
                            if (!cellsVertexIndex.ContainsKey(neighbour))
                            {
                                cellsVertexIndex[neighbour] = vertices.Count;
                                CreateMeshAddVertexHex(vertices, data0, colors, neighbour, ClientRealm.WaterSettingsQuality.WetColor);
                            }
                        }
                        else
                        {
                            if (!cellsVertexIndex.ContainsKey(neighbour))
                            {
                                cellsVertexIndex[neighbour] = vertices.Count;
                                Color alpha = ClientRealm.WaterSettingsQuality.WetColor;
                                alpha.a = 1;
                                CreateMeshAddVertexHex(vertices, data0, colors, neighbour, alpha);
                            }
                        }

                        if (i == 5)
                        {
                            connectFromIndex = cellsVertexIndex[neighbour];
                        }
                    }
                }

                // connect to neighbours
                for (int i = 0; i < 6; ++i)
                {
                    // Walks all six directions; a null neighbour breaks the chain.
                    ClientGridCell neighbour = (ClientGridCell)cell.NeighboursIncludingHardLocked[i];
                    if (neighbour == null || !cellsVertexIndex.ContainsKey(neighbour))
                    {
                        connectFromIndex = -1;
                        continue;
                    }
                    // Unlinked neighbours get the same two-triangle band and corner fill as the
                    // bridges, but over all six directions with wrapped indices. Linked neighbours
                    // add no triangles here and only become the previous hex.
                    int connectToIndex = cellsVertexIndex[neighbour];

                    // 6.2 adding two triangles (base)
                    if (!HasLink(neighbour))
                    {
                        int connectToIndex2 = cellsVertexIndex[cell];

                        indices.Add(connectToIndex2 + i);
                        indices.Add(connectToIndex2 + (1 + i) % 6);
                        indices.Add(connectToIndex + (i + 4) % 6);
                        indices.Add(connectToIndex + (i + 3) % 6);
                        indices.Add(connectToIndex + (i + 4) % 6);
                        indices.Add(connectToIndex2 + (1 + i) % 6);

                        // 6.3 adding bridge if simple
                        if (connectFromIndex != -1)
                        {
                            indices.Add(connectToIndex2 + i);
                            indices.Add(connectToIndex + (4 + i) % 6);
                            indices.Add(connectFromIndex + (2 + i) % 6);
                        }

                        connectFromIndex = connectToIndex;
                    }
                    else
                    {
                        connectFromIndex = cellsVertexIndex[neighbour];
                    }
                }
            }

            // All layers share this mesh, so its arrays are set once, before the layers are made;
            // DestroyGrass runs first to free layers from an earlier build.
            m_mesh.vertices = vertices.ToArray();
            m_mesh.uv = data0.ToArray();
            m_mesh.colors = colors.ToArray();
            m_mesh.triangles = indices.ToArray();

            DestroyGrass();
            // Layers are made top first, i from 9 down to 0. Each copies the fur material and gets
            // _Offset i × 0.2, a speed from the easing curve times 0.02, a colour blended from
            // down toward up by i × 0.1, and render queue 4000 + i so upper layers draw later.
            // Example: i = 9 gets _Offset 1.8, blend 0.9 and queue 4009.
            for (int i = GrassSlides - 1; i >= 0; --i)
            {
                Material grassMaterial = (Material)UnityEngine.Object.Instantiate(ClientRealm.VegetationSettingsQuality.WheatFurMaterial);
                grassMaterial.SetFloat("_Speed", Easing.Function(Easing.Equation.QuadraticIn, i * 0.2f, 0, 1, 1) * 0.02f);
                Color colorGrass = Color.Lerp(ClientRealm.VegetationSettingsQuality.WheatFurColorDown, ClientRealm.VegetationSettingsQuality.WheatFurColorUp, i * 0.1f);
                float alpha = colorGrass.a;
                // Each channel is squared and scaled by 4.5 while the saved alpha is restored;
                // example: 0.4 becomes 0.16 × 4.5 = 0.72.
                colorGrass = colorGrass * colorGrass * 4.5f;
                colorGrass.a = alpha;

                grassMaterial.SetColor("_Colour", colorGrass);
                grassMaterial.SetFloat("_Offset", i * 0.2f);
                grassMaterial.renderQueue = 4000 + i;

                GameObject goGrass = new GameObject("Grass " + m_x + ", " + m_y + ", " + m_level);
                goGrass.AddComponent<MeshFilter>().mesh = m_mesh;
                goGrass.transform.parent = parent;
                MeshRenderer mr = goGrass.AddComponent<MeshRenderer>();
                mr.material = grassMaterial;
                mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                m_goGrass[i] = goGrass;
            }
        }

        /// <summary>
        /// Frees each existing layer's material and GameObject and clears its slot; the shared mesh
        /// is left for DestroyObject.
        /// </summary>
        void DestroyGrass()
        {
            for (int i = 0; i < GrassSlides; ++i)
            {
                if (m_goGrass[i])
                {
                    Material mat = m_goGrass[i].GetComponent<MeshRenderer>().material;
                    UnityEngine.Object.Destroy(mat);
                    UnityEngine.Object.Destroy(m_goGrass[i]);
                    m_goGrass[i] = null;
                }
            }
        }

        void DestroyObject()
        {
            DestroyGrass();

            if (m_mesh)
                UnityEngine.Object.Destroy(m_mesh);
        }

    }

    /// <summary>
    /// Reads cells and render wheat.
    /// Holds sections of rendering.
    /// </summary>
    public class WheatRendering
    {
        // Implementation
        readonly int m_sectionSize;
        readonly WheatSection[,] m_wheatSections;

        /// <summary>
        /// Same section layout as the water: integer counts of CellCountX and CellCountY over
        /// sectionSize, each section parented to the matching rendering group node.
        /// </summary>
        public WheatRendering(KingdomsRealm.HexGrid hexgrid, TerrainMasterGrid terrainMasterGrid, int sectionSize, RealmWorldRendering realmRendering)
        {
            m_sectionSize = sectionSize;
            int sectionSizeX = hexgrid.CellCountX / m_sectionSize;
            int sectionSizeY = hexgrid.CellCountY / m_sectionSize;
            m_wheatSections = new WheatSection[sectionSizeX, sectionSizeY];
            for (int x = 0; x < sectionSizeX; ++x)
                for (int y = 0; y < sectionSizeY; ++y)
                    m_wheatSections[x, y] = new WheatSection(x, y, terrainMasterGrid, realmRendering.GetSection(x, y).GroupNode);
        }

        public void Destroy()
        {
            foreach (WheatSection section in m_wheatSections)
                section.Destroy();
        }

        /// <summary>
        /// Picks the section from the cell's X and Y divided by the section size; only that
        /// section's cell set changes until UpdateSection.
        /// </summary>
        public void AddCell(ClientGridCell cell)
        {
            m_wheatSections[cell.X / m_sectionSize, cell.Y / m_sectionSize].AddCell(cell);
        }

        public void RemoveCell(ClientGridCell cell)
        {
            m_wheatSections[cell.X / m_sectionSize, cell.Y / m_sectionSize].RemoveCell(cell);
        }

        public void UpdateSection(int x, int y)
        {
            m_wheatSections[x, y].Update();
        }
    }

    /// <summary>
    /// Represents an exact portion of rendered wheat.
    /// </summary>
    public class WheatSection
    {
        readonly TerrainMasterGrid m_terrainMasterGrid;

        readonly int m_x;
        readonly int m_y;
        readonly Transform m_parent;

        /// <summary>
        /// One WheatMesh per cell Level, rebuilt from scratch by Update.
        /// </summary>
        readonly Dictionary<int, WheatMesh> m_mapHeighWheatMeshes = new Dictionary<int, WheatMesh>();
        /// <summary>
        /// Cells assigned to this section; as a HashSet, a cell added twice is kept once.
        /// </summary>
        readonly HashSet<ClientGridCell> m_wheatCells = new HashSet<ClientGridCell>();

        public WheatSection(int x, int y, TerrainMasterGrid terrainMasterGrid, Transform parent)
        {
            m_x = x;
            m_y = y;
            m_terrainMasterGrid = terrainMasterGrid;
            m_parent = parent;
        }

        void DestroyMesh()
        {
            foreach (var item in m_mapHeighWheatMeshes)
            {
                item.Value.Destroy();
            }
            m_mapHeighWheatMeshes.Clear();
        }

        public void Destroy()
        {
            DestroyMesh();
        }

        public void AddCell(ClientGridCell cell)
        {
            m_wheatCells.Add(cell);
        }

        public void RemoveCell(ClientGridCell cell)
        {
            m_wheatCells.Remove(cell);
        }

        /// <summary>
        /// Destroys every level mesh, regroups all cells by Level into new WheatMesh objects and
        /// builds each under m_parent; example: cells at levels 1, 1 and 3 yield two meshes.
        /// </summary>
        public void Update()
        {
            DestroyMesh();

            foreach (ClientGridCell cell in m_wheatCells)
            {
                if (!m_mapHeighWheatMeshes.ContainsKey(cell.Level))
                    m_mapHeighWheatMeshes[cell.Level] = new WheatMesh(m_x, m_y, m_terrainMasterGrid, cell.Level);
                WheatMesh wm = (WheatMesh)m_mapHeighWheatMeshes[cell.Level];
                wm.AddCell(cell);
            }

            foreach(KeyValuePair<int, WheatMesh> meshKv in m_mapHeighWheatMeshes)
            {
                meshKv.Value.Update(m_parent);
            }
        }
    }
}
