/*
 * Builds the shoreline wave strips for water pools. WaterRendering sends each water cell to a grid
 * of sections and to a shared pool manager, and marks itself dirty on adds, removes and section
 * updates. Its next Update destroys every SeaWavesRenderer and builds one new renderer per
 * qualifying pool. Each SeaWavesRenderer owns a GameObject and a mesh. Its Update walks the six
 * edges of each pool cell that has a dry neighbour and emits four-vertex quads where that cell
 * meets higher dry land, plus quads joining consecutive strips. Vertex colours are transparent on
 * the pool cell's side and opaque on the dry neighbour's side.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// Represents sea flow.
    /// </summary>
    public class SeaWavesRenderer
    {
        readonly TerrainMasterGrid m_terrainMasterGrid;
        /// <summary>
        /// Created in the constructor and destroyed, together with m_mesh, by Destroy.
        /// </summary>
        readonly GameObject m_gameObject;
        readonly Mesh m_mesh;

        public SeaWavesRenderer(TerrainMasterGrid terrainMasterGrid, Transform parentGroup, bool waterSea = true)
        {
            m_terrainMasterGrid = terrainMasterGrid;
            m_gameObject = new GameObject("Sea Waves");
            m_gameObject.transform.parent = parentGroup;
            // Reading MeshFilter.mesh gives this filter its own mesh instance, which Destroy frees
            // explicitly.
            m_mesh = m_gameObject.AddComponent<MeshFilter>().mesh;

            MeshRenderer renderer = m_gameObject.AddComponent<MeshRenderer>();

            // Sea pools use the sea material at the parent's origin; other pools sit half a unit
            // lower and use the inland wave material.
            if (waterSea)
                renderer.material = ClientRealm.WaterSettingsQuality.SeaWavesMaterial;
            else
            {
                m_gameObject.transform.localPosition = Vector3.up * -0.5f;
                renderer.material = ClientRealm.WaterSettingsQuality.WaterWavesMaterial;
            }
            renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        }

        /// <summary>
        /// Frees the mesh and GameObject made in the constructor; WaterRendering calls this before
        /// dropping a renderer on each rebuild.
        /// </summary>
        public void Destroy()
        {
            if (m_mesh)
                UnityEngine.Object.Destroy(m_mesh);
            if (m_gameObject)
                UnityEngine.Object.Destroy(m_gameObject);
        }

        /// <summary>
        /// Returns the cell's grid polygon flattened to y = 0 and scaled about the cell position in
        /// x and z, to 75% for water cells and 125% for dry ones. Example: a corner 2 units east of
        /// the centre ends 1.5 units east for a water cell and 2.5 for a dry one.
        /// </summary>
        List<Vector3> GetPolygon(ClientGridCell cell)
        {
            var polygon = m_terrainMasterGrid.GetPolygonFromCell(cell);
            List<Vector3> vecs = new List<Vector3>();

            float shrinkScale = cell.HasWater ? 0.75f : 1.25f;
            foreach (var vec in polygon)
                vecs.Add(new Vector3((vec.x - cell.Position.x) * shrinkScale + cell.Position.x, 0, (vec.z - cell.Position.z) * shrinkScale + cell.Position.z));
            return vecs;
        }

        /// <summary>
        /// Rebuilds the whole mesh from the given cells; seaWater chooses the fixed sea height and
        /// camera-based offset over the level-based inland height, and changes some UVs. Only cells
        /// with a dry neighbour contribute. Every piece adds exactly four vertices, four colours,
        /// four UVs and six indices, and the normal pass at the end relies on that.
        /// </summary>
        public void Update(ClientGridCell[] cells, bool seaWater)
        {
            // Generate water geometry from cells
            List<Vector3> vertices = new List<Vector3>();
            List<Vector2> uvs = new List<Vector2>();
            List<Color> colors = new List<Color>();
            List<int> trises = new List<int>();

            foreach (ClientGridCell cell in cells)
            {
                if (cell.HasDryNeighbour)
                {
                    //form a cell lower border (value, as it's the shortest path)
                    int skipped = -1;
                    // skipped stays -1, matching no direction, when the cell holds no harbour. A
                    // harbour marks the direction opposite its Direction, whose edge and two
                    // adjacent edges use the plain vertical offset below. Example: Direction 4
                    // gives (4 + 3) % 6 = 1.
                    ClientHarbourStructure harbour = cell.Structure as ClientHarbourStructure;
                    if (harbour != null)
                    {
                        skipped = (harbour.Common.Direction + 3) % 6; //3 are opposite directions (not +2 because there is a 180 point in flow)
                    }

                    float flowHeight;
                    Vector3 flowAddZero;
                    // Sea strips sit at height 4 with their far ends pushed 6 units along the main
                    // camera's up vector. Inland strips sit a fifth of a cell level per step of
                    // GlobalWaterLevelAlign and push the far ends straight up by that same height.
                    // Example: CellLevelHeight 10 and align 3 give 6.
                    if (seaWater)
                    {
                        flowHeight = 4;
                        flowAddZero = Camera.main.transform.up * 6;
                    }
                    else
                    {
                        flowHeight = (ClientRealm.TerrainSettings.CellLevelHeight / 5) * cell.GlobalWaterLevelAlign;
                        flowAddZero = new Vector3(0, flowHeight, 0);

                    }
                    // Mirrors the offset in x and z while keeping y; for the purely vertical
                    // inland offset this changes nothing.
                    flowAddZero.x = -flowAddZero.x;
                    flowAddZero.z = -flowAddZero.z;
                    // Saved so each edge can return to this offset after a harbour edge has
                    // swapped in the vertical one.
                    var flowAddZeroHigher = flowAddZero;

                    List<Vector3> polygon = GetPolygon(cell);

                    // Carry-over between consecutive edges: while lastFinalSet is true,
                    // lastFinalVertex2 and lastFinalVertex3 are the cell-side and far-side right
                    // ends of the previous strip, and lastPolygon is that strip's neighbour
                    // polygon.
                    bool lastFinalSet = false;
                    List<Vector3> lastPolygon = null;
                    Vector3 lastFinalVertex2 = new Vector3(), lastFinalVertex3 = new Vector3();
                    // find lastFinal to be =>

                    const int i = 5;

                    // long way
                    if (i == skipped)
                    {
                        // Edge 5 takes the vertical offset only when it is the skipped edge
                        // itself.
                        flowAddZero = new Vector3(0, flowHeight, 0);
                    }
                    else
                    {
                        flowAddZero = flowAddZeroHigher;
                    }
                    // Pre-pass over edge 5, which comes before edge 0 around the hex. It emits
                    // nothing; it only seeds the carry-over so the loop's first edge can join a
                    // strip ending on edge 5.
                    ClientGridCell startNeighbour = (ClientGridCell)cell.NeighboursIncludingHardLocked[i];
                    if (startNeighbour != null)
                    {
                        List<Vector3> startPolygonNeighbour = GetPolygon(startNeighbour);

                        if (!startNeighbour.HasWater)
                        {
                            // For edge 5 these give cell corner 0 and neighbour corners 3 and 2.
                            // Each quarter vector is a quarter of a polygon edge, used to inset a
                            // strip end along that edge.
                            int startRightPolygon = (i + 1) % 6;
                            int startLeftPolygonNeigh = (i + 4) % 6;
                            int startRightPolygonNeigh = (startRightPolygon + 2) % 6;

                            Vector3 startQuad = (polygon[i] - polygon[startRightPolygon]) * 0.25f;
                            Vector3 startQuadNeigh = (startPolygonNeighbour[startLeftPolygonNeigh] - startPolygonNeighbour[startRightPolygonNeigh]) * 0.25f;

                            ClientGridCell startRightCell = (ClientGridCell)cell.NeighboursIncludingHardLocked[(i + 1) % 6];
                            // If edge 0's neighbour is water, the cell end sits on corner 0 and
                            // the far end is inset a quarter edge, and carry-over turns on only
                            // when edge 5's neighbour stands above the strip height. Otherwise the
                            // cell end is inset instead and carry-over stays off.
                            if (startRightCell != null && startRightCell.HasWater)
                            {
                                lastFinalVertex2 = new Vector3(polygon[startRightPolygon].x, flowHeight, polygon[startRightPolygon].z);
                                lastFinalVertex3 = new Vector3(startPolygonNeighbour[startRightPolygonNeigh].x + startQuadNeigh.x, 0, startPolygonNeighbour[startRightPolygonNeigh].z + startQuadNeigh.z) + flowAddZero;
                                if (startNeighbour.Height > flowHeight)
                                {
                                    lastFinalSet = true;
                                }
                            }
                            else
                            {
                                lastFinalVertex2 = new Vector3(polygon[startRightPolygon].x + startQuad.x, flowHeight, polygon[startRightPolygon].z + startQuad.z);
                                lastFinalVertex3 = new Vector3(startPolygonNeighbour[startRightPolygonNeigh].x, 0, startPolygonNeighbour[startRightPolygonNeigh].z) + flowAddZero;
                            }
                            // Kept so a closing quad on a later edge can read this neighbour's
                            // corners.
                            lastPolygon = startPolygonNeighbour;
                        }
                    }

                    //iterate the hex and build the lower border
                    for (int j = 0; j < 6; j++)
                    {
                        // long way
                        if (j == skipped || (j + 5) % 6 == skipped || (j + 1) % 6 == skipped)
                        {
                            // The skipped edge and both edges beside it take the vertical offset;
                            // example: skipped 1 affects edges 0, 1 and 2.
                            flowAddZero = new Vector3(0, flowHeight, 0);
                        }
                        else
                        {
                            flowAddZero = flowAddZeroHigher;
                        }
                        ClientGridCell neighbour = (ClientGridCell)cell.NeighboursIncludingHardLocked[j];
                        if (neighbour != null)
                        {
                            List<Vector3> polygonNeighbour = GetPolygon(neighbour);

                            // A strip is built only against a dry neighbour standing above the
                            // strip height. Water neighbours, and dry ones at or below that
                            // height, fall to the closing branch.
                            if (!neighbour.HasWater && neighbour.Height > flowHeight)
                            {
                                // Cell corners j and j + 1 face the neighbour's corners j + 4 and
                                // j + 3; example: j = 2 pairs cell corners 2 and 3 with neighbour
                                // corners 0 and 5.
                                int farLeftPolygon = j;
                                int farRightPolygon = (j + 1) % 6;
                                int farLeftPolygonNeigh = (farLeftPolygon + 4) % 6;
                                int farRightPolygonNeigh = (farRightPolygon + 2) % 6;

                                // Joining quad from the previous strip's right end to this strip's
                                // start, so consecutive dry edges form one unbroken band. Its
                                // cell-side start is corner j inset a quarter edge toward j + 1,
                                // which equals the strip's own start when the previous neighbour
                                // is dry.
                                if (lastFinalSet)
                                {
                                    int firstIndex2 = vertices.Count;
                                    Vector3 quad = (polygon[farLeftPolygon] - polygon[farRightPolygon]) * 0.25f;

                                    vertices.Add(lastFinalVertex2);
                                    vertices.Add(new Vector3(polygon[farLeftPolygon].x - quad.x, flowHeight, polygon[farLeftPolygon].z - quad.z));
                                    vertices.Add(lastFinalVertex3);
                                    vertices.Add(new Vector3(polygonNeighbour[farLeftPolygonNeigh].x, 0, polygonNeighbour[farLeftPolygonNeigh].z) + flowAddZero);
                                    // Vertices 0 and 1 lie on the cell side with zero colour, and
                                    // vertices 2 and 3 on the far side with full colour; the
                                    // normal pass relies on this order.
                                    colors.Add(new Color(0, 0, 0, 0));
                                    colors.Add(new Color(0, 0, 0, 0));
                                    colors.Add(new Color(1, 1, 1, 1));
                                    colors.Add(new Color(1, 1, 1, 1));

                                    // Inland joining quads use the left half of U and inland main
                                    // strips the right half; sea pieces span the full range.
                                    if (seaWater)
                                    {
                                        uvs.Add(new Vector2(1, 1));
                                        uvs.Add(new Vector2(0, 1));
                                        uvs.Add(new Vector2(1, 0));
                                        uvs.Add(new Vector2(0, 0));
                                    }
                                    else
                                    {
                                        uvs.Add(new Vector2(0.5f, 1));
                                        uvs.Add(new Vector2(0, 1));
                                        uvs.Add(new Vector2(0.5f, 0));
                                        uvs.Add(new Vector2(0, 0));
                                    }

                                    // Triangles (0, 1, 2) and (1, 3, 2) cover the quad.
                                    trises.Add(firstIndex2 + 0);
                                    trises.Add(firstIndex2 + 1);
                                    trises.Add(firstIndex2 + 2);
                                    trises.Add(firstIndex2 + 1);
                                    trises.Add(firstIndex2 + 3);
                                    trises.Add(firstIndex2 + 2);
                                }

                                // FARContinuous
                                int firstIndex = vertices.Count;
                                // Quarter edges of the cell and of the neighbour, used to inset
                                // whichever end of the strip does not border water.
                                Vector3 quad2 = (polygon[farLeftPolygon] - polygon[farRightPolygon]) * 0.25f;
                                Vector3 quadNeigh2 = (polygonNeighbour[farLeftPolygonNeigh] - polygonNeighbour[farRightPolygonNeigh]) * 0.25f;

                                // Four slots are reserved so the two side checks below can fill
                                // them out of order.
                                vertices.Add(new Vector3());
                                vertices.Add(new Vector3());
                                vertices.Add(new Vector3());
                                vertices.Add(new Vector3());

                                // Left end: if neighbour (j + 5) % 6 is water, the cell end stays
                                // on corner j and the far end is inset a quarter edge. Otherwise
                                // the cell end is inset and the far end stays on the neighbour's
                                // corner.
                                ClientGridCell possibleWaterCell = (ClientGridCell)cell.NeighboursIncludingHardLocked[(j + 5) % 6];
                                if (possibleWaterCell != null && possibleWaterCell.HasWater)
                                {
                                    vertices[firstIndex] = new Vector3(polygon[farLeftPolygon].x, flowHeight, polygon[farLeftPolygon].z);
                                    vertices[firstIndex + 2] = new Vector3(polygonNeighbour[farLeftPolygonNeigh].x - quadNeigh2.x, 0, polygonNeighbour[farLeftPolygonNeigh].z - quadNeigh2.z) + flowAddZero;
                                }
                                else
                                {
                                    vertices[firstIndex] = new Vector3(polygon[farLeftPolygon].x - quad2.x, flowHeight, polygon[farLeftPolygon].z - quad2.z);
                                    vertices[firstIndex + 2] = new Vector3(polygonNeighbour[farLeftPolygonNeigh].x, 0, polygonNeighbour[farLeftPolygonNeigh].z) + flowAddZero;
                                }

                                // Right end, the mirror case, checked against neighbour (j + 1) %
                                // 6 using cell corner j + 1 and neighbour corner j + 3.
                                ClientGridCell farRightDryCell = (ClientGridCell)cell.NeighboursIncludingHardLocked[(j + 1) % 6];
                                if (farRightDryCell != null && farRightDryCell.HasWater)
                                {
                                    vertices[firstIndex + 1] = new Vector3(polygon[farRightPolygon].x, flowHeight, polygon[farRightPolygon].z);
                                    vertices[firstIndex + 3] = new Vector3(polygonNeighbour[farRightPolygonNeigh].x + quadNeigh2.x, 0, polygonNeighbour[farRightPolygonNeigh].z + quadNeigh2.z) + flowAddZero;
                                }
                                else
                                {
                                    vertices[firstIndex + 1] = new Vector3(polygon[farRightPolygon].x + quad2.x, flowHeight, polygon[farRightPolygon].z + quad2.z);
                                    vertices[firstIndex + 3] = new Vector3(polygonNeighbour[farRightPolygonNeigh].x, 0, polygonNeighbour[farRightPolygonNeigh].z) + flowAddZero;
                                }

                                colors.Add(new Color(0, 0, 0, 0));
                                colors.Add(new Color(0, 0, 0, 0));
                                colors.Add(new Color(1, 1, 1, 1));
                                colors.Add(new Color(1, 1, 1, 1));

                                if (seaWater)
                                {
                                    uvs.Add(new Vector2(1, 1));
                                    uvs.Add(new Vector2(0, 1));
                                    uvs.Add(new Vector2(1, 0));
                                    uvs.Add(new Vector2(0, 0));
                                }
                                else
                                {
                                    uvs.Add(new Vector2(1, 1));
                                    uvs.Add(new Vector2(0.5f, 1));
                                    uvs.Add(new Vector2(1, 0));
                                    uvs.Add(new Vector2(0.5f, 0));
                                }

                                trises.Add(firstIndex + 0);
                                trises.Add(firstIndex + 1);
                                trises.Add(firstIndex + 2);
                                trises.Add(firstIndex + 1);
                                trises.Add(firstIndex + 3);
                                trises.Add(firstIndex + 2);

                                // setting last variables
                                lastPolygon = polygonNeighbour;
                                // The right end becomes the start of the next edge's joining quad.
                                // These positions are unshifted, since the normal offset is later
                                // applied to a copy.
                                lastFinalVertex2 = vertices[firstIndex + 1];
                                lastFinalVertex3 = vertices[firstIndex + 3];

                                // Carry-over into edge j + 1 stops only when that neighbour is
                                // water whose GlobalWaterLevelAlign differs from this cell's.
                                ClientGridCell lastDryCell = (ClientGridCell)cell.NeighboursIncludingHardLocked[(j + 1) % 6];
                                if (lastDryCell != null && lastDryCell.HasWater && lastDryCell.GlobalWaterLevelAlign != cell.GlobalWaterLevelAlign)
                                {
                                    lastFinalSet = false;
                                }
                                else
                                {
                                    lastFinalSet = true;
                                }
                            }
                            else
                            {
                                // draw reset to last
                                if (lastFinalSet)
                                {
                                    // long way
                                    int farRightPolygon = (j + 4) % 6;
                                    // Closing quad that ends the band. Its cell-side end is the
                                    // current neighbour's corner j + 4, and its other end uses the
                                    // previous neighbour's corners j + 2 and j + 1. Example: j = 3
                                    // uses corner 1 here and corners 5 and 4 of lastPolygon.
                                    int farLeftPolygon = farRightPolygon;
                                    int farRightPolygonNeigh = (farRightPolygon + 1) % 6;
                                    int farLeftPolygonNeigh = (farLeftPolygon + 4) % 6;
                                    int farRightPolygonNeigh2 = (farRightPolygonNeigh + 2) % 6;

                                    int firstIndex2 = vertices.Count;
                                    // lastFinalSet only becomes true after lastPolygon has been
                                    // assigned, so lastPolygon is set here.
                                    Vector3 quad = (lastPolygon[farLeftPolygonNeigh] - lastPolygon[farRightPolygonNeigh2]) * 0.25f;

                                    vertices.Add(lastFinalVertex2);
                                    vertices.Add(new Vector3(polygonNeighbour[farLeftPolygon].x, flowHeight, polygonNeighbour[farLeftPolygon].z));
                                    vertices.Add(lastFinalVertex3);
                                    vertices.Add(new Vector3(lastPolygon[farLeftPolygonNeigh].x - quad.x, 0, lastPolygon[farLeftPolygonNeigh].z - quad.z) + flowAddZero);
                                    colors.Add(new Color(0, 0, 0, 0));
                                    colors.Add(new Color(0, 0, 0, 0));
                                    colors.Add(new Color(1, 1, 1, 1));
                                    colors.Add(new Color(1, 1, 1, 1));

                                    // These UVs are the same for sea and inland pools.
                                    uvs.Add(new Vector2(1, 1));
                                    uvs.Add(new Vector2(0, 1));
                                    uvs.Add(new Vector2(1, 0));
                                    uvs.Add(new Vector2(0, 0));

                                    trises.Add(firstIndex2 + 0);
                                    trises.Add(firstIndex2 + 1);
                                    trises.Add(firstIndex2 + 2);
                                    trises.Add(firstIndex2 + 1);
                                    trises.Add(firstIndex2 + 3);
                                    trises.Add(firstIndex2 + 2);
                                }

                                // reset because no future
                                lastFinalSet = false;
                            }
                            // if neighbour has water or is higher => smooth border up
                        }
                        else
                        {
                            // reset because no border anyway
                            lastFinalSet = false;
                            // if neigbour doesnt exist => smooth border down
                        }
                    }
                }
            }
            // Clearing first keeps stale triangles from indexing into a shorter new vertex array;
            // with fewer than four vertices the mesh stays empty.
            m_mesh.Clear();
            if (vertices.Count >= 4)
            {
                Vector3[] vsU = vertices.ToArray();
                List<Vector3> normalsList = new List<Vector3>(vertices.Count);
                // Steps one quad at a time, which works because every piece added exactly four
                // vertices.
                for (int i = 0; i < vertices.Count; i += 4)
                {
                    // Each side's normal points from its far vertex to its cell-side vertex. The
                    // cell-side vertex is then pushed one unit along it while the far one stays
                    // put. Example: vertex 0 at (0, 4, 0) over vertex 2 at (0, 4, 3) gives normal
                    // (0, 0, -1) and moves vertex 0 to (0, 4, -1).
                    Vector3 normalA = (vertices[i + 0] - vertices[i + 2]).normalized;
                    Vector3 normalB = (vertices[i + 1] - vertices[i + 3]).normalized;
                    normalsList.Add(normalA);
                    normalsList.Add(normalB);
                    normalsList.Add(normalA);
                    normalsList.Add(normalB);
                    vsU[i + 0] += normalA * 1;
                    vsU[i + 1] += normalB * 1;
                    vsU[i + 2] += normalA * 0;
                    vsU[i + 3] += normalB * 0;
                }
                // Vertices are assigned before triangles so the indices are in range when set.
                m_mesh.vertices = vsU;
                m_mesh.normals = normalsList.ToArray();

                m_mesh.uv = uvs.ToArray();
                m_mesh.colors = colors.ToArray();
                m_mesh.triangles = trises.ToArray();
            }
        }
    }

    /// <summary>
    /// Reads cells and render flowing water.
    /// Holds sections of rendering.
    /// </summary>
    public class WaterRendering
    {
        /// <summary>
        /// Parent of every wave renderer's GameObject.
        /// </summary>
        readonly Transform m_parentGroup;

        // Implementation
        readonly int m_sectionSize;
        /// <summary>
        /// Indexed by a cell's X and Y divided by m_sectionSize.
        /// </summary>
        readonly WaterSection[,] m_waterSections;

        readonly RealmWorldRendering m_realmWorldRendering;

        public RealmWorldRendering RealmWorldRendering { get { return m_realmWorldRendering; } }

        /// <summary>
        /// Section counts use integer division; example: 64 by 48 cells with size 16 gives a 4 by 3
        /// grid. Each section is parented under the matching rendering section's group node.
        /// </summary>
        public WaterRendering(KingdomsRealm.HexGrid hexgrid, TerrainMasterGrid terrainMasterGrid, int sectionSize, RealmWorldRendering realmRendering, Transform parentGroup)
        {
            m_parentGroup = parentGroup;
            m_realmWorldRendering = realmRendering;

            m_sectionSize = sectionSize;
            int sectionSizeX = hexgrid.CellCountX / m_sectionSize;
            int sectionSizeY = hexgrid.CellCountY / m_sectionSize;
            m_waterSections = new WaterSection[sectionSizeX, sectionSizeY];
            for (int x = 0; x < sectionSizeX; ++x)
                for (int y = 0; y < sectionSizeY; ++y)
                    m_waterSections[x, y] = new WaterSection(this, x, y, terrainMasterGrid, realmRendering.GetSection(x, y).GroupNode);

            // Starts dirty so the first Update builds the waves.
            m_dirty = true;
        }

        /// <summary>
        /// Tears down the waves and sections and leaves the instance dirty, so a later Update
        /// builds waves again from the level manager's pools.
        /// </summary>
        public void Destroy()
        {
            foreach (SeaWavesRenderer waveController in m_waves)
                waveController.Destroy();
            m_waves.Clear();

            foreach (WaterSection section in m_waterSections)
                section.Destroy();
            m_dirty = true;
        }

        /// <summary>
        /// Pool bookkeeping shared by all sections; its Pools decide which wave renderers exist.
        /// </summary>
        readonly WaterLevelManager m_waterLevelManager = new WaterLevelManager();

        /// <summary>
        /// Rebuilt as a whole on each dirty Update.
        /// </summary>
        readonly List<SeaWavesRenderer> m_waves = new List<SeaWavesRenderer>();
        bool m_dirty;

        /// <summary>
        /// Write-only, so outside code can force the next Update to rebuild.
        /// </summary>
        public bool Dirty { set { m_dirty = value; } }

        /// <summary>
        /// Registers the cell with the level manager and with its section, then flags a rebuild;
        /// example: X 37 with section size 16 falls in column 2.
        /// </summary>
        public void AddWaterToPools(ClientGridCell cell)
        {
            m_waterLevelManager.AddWater(cell);
            m_waterSections[cell.X / m_sectionSize, cell.Y / m_sectionSize].AddWaterToPools(cell);
            m_dirty = true;
        }

        /// <summary>
        /// Undoes AddWaterToPools in the same two places and flags a rebuild.
        /// </summary>
        public void RemoveWaterFromPools(ClientGridCell cell)
        {
            m_waterLevelManager.SubWater(cell);
            m_waterSections[cell.X / m_sectionSize, cell.Y / m_sectionSize].RemoveWaterFromPools(cell);
            m_dirty = true;
        }

        public void UpdateSection(int x, int y)
        {
            m_waterSections[x, y].Update(m_waterLevelManager);
            m_dirty = true;
        }

        /// <summary>
        /// Does nothing unless dirty. The flag is cleared first, and water levels are aligned
        /// before any wave renderer is rebuilt.
        /// </summary>
        public void Update()
        {
            if (m_dirty == true)
            {
                m_dirty = false;
                m_waterLevelManager.AlignWaterLevel();
                foreach (SeaWavesRenderer waveController in m_waves)
                    waveController.Destroy();
                m_waves.Clear();
                // The active client component is cast to ClientRealm here, and its season gates
                // inland waves.
                ClientRealm cr = Client.Instance.ActiveComponent as ClientRealm;
                foreach (WaterPool pool in m_waterLevelManager.Pools)
                {
                    // Sea pools always get waves; other pools get them only outside winter and
                    // when the platform's WaterGeometryEdge setting is on.
                    if (pool.IsSea || ((cr.ClientRealmState.Season != SeasonType.Winter && Client.PlatformQualitySettings.WaterGeometryEdge)))
                    {
                        SeaWavesRenderer waveController = new SeaWavesRenderer(RealmWorldRendering.MasterGrid, m_parentGroup, pool.IsSea);
                        // The pool's cells are copied into a new array for the renderer.
                        ClientGridCell[] cells = new ClientGridCell[pool.Cells.Count];
                        int i = 0;
                        foreach (ClientGridCell cell in pool.Cells)
                            cells[i++] = cell;
                        waveController.Update(cells, pool.IsSea);
                        m_waves.Add(waveController);
                    }
                }
            }
        }

        /// <summary>
        /// A negative index means the cell is in no pool, which counts as not sea.
        /// </summary>
        public bool IsSeaWater(ClientGridCell cell)
        {
            int i = m_waterLevelManager.GetIndexOfWaterpool(cell);
            return i >= 0 && m_waterLevelManager.GetIsSeaByPoolIndex(i);
        }

        /// <summary>
        /// Re-checks a pooled cell after its level changes. Within WaterToleranceBetweenPlanes of
        /// the pool level, the pool is realigned and passed to JoinPool; otherwise the cell is
        /// removed and re-added so the manager places it again. Cells in no pool are ignored, and
        /// this method leaves the dirty flag alone.
        /// </summary>
        public void ChangeWaterCell(ClientGridCell cell)
        {
            int i = m_waterLevelManager.GetIndexOfWaterpool(cell);
            if (i >= 0)
            {
                WaterPool pl = m_waterLevelManager.GetPoolByIndex(i);
                // The cell level is truncated before comparing; example: pool level 5 and cell
                // level 7.6 give 7 and a difference of 2.
                int dif = Mathf.Abs(pl.Level - (int)cell.GlobalWaterLevel);
                if (dif <= ClientRealm.WaterSettings.WaterToleranceBetweenPlanes)
                {
                    pl.ReAlignWaterLevel();
                    m_waterLevelManager.JoinPool(pl);
                }
                else
                {
                    m_waterLevelManager.SubWater(cell);
                    m_waterLevelManager.AddWater(cell);
                }
            }
        }
    }
}
