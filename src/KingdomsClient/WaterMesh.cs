/*
 * Builds and owns the drawn surface of one water pool inside one section: a GameObject with its
 * own mesh, a copy of a material, and a list of spawned waterfall prefabs. The constructor fills
 * two hex direction tables and creates the object, choosing the shader from the sea flag, the
 * season and the water quality. WaterSection then sets WaterLevel and WaterHeight, adds cells and
 * calls Update. Update rebuilds the whole mesh: one hex vertex block per pool cell and per
 * touching neighbour, triangles bridging those blocks, rim and waterfall blocks at the edges,
 * waterfall objects along drops, and a colour fade. Destroy releases the object, mesh, material
 * and waterfalls.
 */
#region Using directives

using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Rendering;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

#endregion

namespace KingdomsClient
{
    public class WaterMesh
    {
        readonly TerrainMasterGrid m_terrainMasterGrid;
        readonly WaterSection m_waterSection;
        readonly WaterLevelManager m_waterLevelManager;

        readonly int m_x;
        readonly int m_y;
        readonly int m_indexPool;

        GameObject m_gameObject;
        Mesh m_mesh;
        Material m_material;

        /// <summary>
        /// The pool level this mesh draws. HasWater and HasWaterfall compare each cell's
        /// GlobalWaterLevelAlign against it, and CreateMesh derives the reflection surface index
        /// from it.
        /// </summary>
        int m_waterLevel;
        private readonly List<GameObject> m_waterfalls = new List<GameObject>();

        /// <summary>
        /// Unit directions in the ground plane for the six hex edges, used to face straight
        /// waterfalls. Entry i lies at 90 − 60·i degrees, measured from +z toward +x, so entry 0 is
        /// (1,0,0) and entry 1 is about (0.5,0,0.87).
        /// </summary>
        private readonly Vector3[] m_waterfallsDir = new Vector3[6];
        /// <summary>
        /// The same construction shifted by 30 degrees for the hex corners, used by outer-corner
        /// waterfalls. Entry 0 lies at 60 degrees, about (0.87,0,0.5).
        /// </summary>
        private readonly Vector3[] m_waterfallsCornerDir = new Vector3[6];
        /// <summary>
        /// The cells of this pool inside the owning section. Because it is a set, a cell added
        /// twice still gets a single hex.
        /// </summary>
        private readonly HashSet<ClientGridCell> m_waterCells = new HashSet<ClientGridCell>();

        public WaterMesh(
            WaterSection waterSection,
            int x,
            int y,
            int ipool,
            TerrainMasterGrid terrainMasterGrid,
            bool bSea,
            WaterLevelManager waterLevelManager)
        {
            m_waterSection = waterSection;
            m_terrainMasterGrid = terrainMasterGrid;
            m_waterLevelManager = waterLevelManager;
            // Initial level and height. WaterSection assigns the pool's values before calling
            // Update, and both are read throughout mesh building.
            m_waterLevel = 1000;
            WaterHeight = 1000.0f;

            m_x = x;
            m_y = y;
            m_indexPool = ipool;
            IsSea = bSea;

            // Fill both direction tables once; the waterfall helpers index them by neighbour
            // direction 0–5.
            for (int i = 0; i < 6; i++)
            {
                float angle = 90.0f - i * 60.0f;
                float angleInRadians = angle * Mathf.Deg2Rad;

                m_waterfallsDir[i] = new Vector3(Mathf.Sin(angleInRadians), 0, Mathf.Cos(angleInRadians));

                float c_angle = 60.0f - i * 60.0f;
                float c_angleInRadians = c_angle * Mathf.Deg2Rad;
                m_waterfallsCornerDir[i] = new Vector3(Mathf.Sin(c_angleInRadians), 0, Mathf.Cos(c_angleInRadians));
            }

            // The object, mesh filter, renderer and material exist from construction on, so Update
            // only has to fill the mesh.
            CreateObject();
        }

        private bool IsSea { get; set; }

        /// <summary>
        /// Height at which every water vertex is placed. CreateMesh briefly overwrites it to lower
        /// waterfall blocks and restores it right after.
        /// </summary>
        public float WaterHeight { private get; set; }

        public int WaterLevel
        {
            set
            {
                m_waterLevel = value;
            }
        }

        #region Public methods

        /// <summary>
        /// Update rebuilds from the whole current set each time it runs.
        /// </summary>
        public void AddWaterCell(ClientGridCell cell)
        {
            m_waterCells.Add(cell);
        }

        /// <summary>
        /// Re-parents the object and rebuilds all geometry and waterfalls from the current cells,
        /// so WaterHeight and WaterLevel should already hold the pool's values.
        /// </summary>
        public void Update(Transform parent)
        {
            CreateMesh(parent);
        }

        /// <summary>
        /// After this the mesh and object are destroyed, so the instance cannot be updated again.
        /// </summary>
        public void Destroy()
        {
            DestroyObject();
        }

        #endregion Public methods

        #region Private methods

        private void CreateWaterfallStraight(float height, ClientGridCell cell, int i, ClientGridCell cellNeighbour)
        {
            // The fall sits at the cell centre, raised to the snapped height. The prefab variant
            // is (X + Y) modulo the prefab count, so with three prefabs a cell at (3, 4) uses
            // variant 1; the prefab array must not be empty or the modulo throws.
            Vector3 position = cell.Position;
            position.y = height;
            int variant = (cell.X + cell.Y) % ClientRealm.WaterSettingsQuality.WaterfallStraightPrefab.Length;
            GameObject waterfallNew =
                Object.Instantiate(
                    ClientRealm.WaterSettingsQuality.WaterfallStraightPrefab[variant],
                    position + new Vector3(0, ClientRealm.WaterSettings.WaterfallStraightOffsetHeight, 0),
                    Quaternion.LookRotation(m_waterfallsDir[i], Vector3.up)) as GameObject;
            // Appends the running waterfall count to the clone's name so instances can be told
            // apart.
            waterfallNew.name += m_waterfalls.Count;

            waterfallNew.transform.parent = cell.GroupNode;
            // After this −90 degree yaw the object's right axis equals the edge direction it was
            // looking along, so the next line pushes it WaterfallOffset units outward along that
            // edge.
            waterfallNew.transform.Rotate(Vector3.up, -90.0f);
            waterfallNew.transform.position += waterfallNew.transform.right * ClientRealm.WaterSettings.WaterfallOffset;
            waterfallNew.tag = "Waterfalls";
            // Depth scale is set equal to height scale, while x keeps the prefab's value.
            waterfallNew.transform.localScale = new Vector3(waterfallNew.transform.localScale.x, waterfallNew.transform.localScale.y, waterfallNew.transform.localScale.y);

            // Particles are attached except in winter. Their level is the target pool's height
            // plus 1.125, plus 0.375 more for a sea pool, so a sea pool at 3.0 gives 4.5.
            if (m_waterSection.WaterRendering.RealmWorldRendering.HexGrid.ClientRealmState.Season != SeasonType.Winter)
            {
                int waterPoolIndex = m_waterLevelManager.GetIndexOfWaterpool(cellNeighbour);
                float level = m_waterLevelManager.GetHeightByPoolIndex(waterPoolIndex);
                level += 1.125f + (m_waterLevelManager.GetIsSeaByPoolIndex(waterPoolIndex) ? 0.375f : 0.0f);
                ClientRealm.WaterfallParticlesSettings.SetParticle(waterfallNew, cellNeighbour, level);
            }

            // Tracked so DestroyObject can remove it.
            m_waterfalls.Add(waterfallNew);
        }

        private void CreateWaterfallOuter(float height, ClientGridCell cell, int i)
        {
            // Placed like the straight variant, but facing a corner direction and without
            // particles.
            Vector3 position = cell.Position;
            position.y = height;
            int variant = (cell.X + cell.Y) % ClientRealm.WaterSettingsQuality.WaterfallOuterCornerPrefab.Length;
            GameObject waterfallNew =
                Object.Instantiate(
                ClientRealm.WaterSettingsQuality.WaterfallOuterCornerPrefab[variant],
                position + new Vector3(0, ClientRealm.WaterSettings.WaterfallOuterOffsetHeight, 0),
                Quaternion.LookRotation(m_waterfallsCornerDir[i], Vector3.up)) as GameObject;
            waterfallNew.name = "waterfallouter " + m_waterfalls.Count;

            waterfallNew.transform.parent = cell.GroupNode;
            waterfallNew.transform.Rotate(Vector3.up, -90.0f);
            waterfallNew.transform.position += waterfallNew.transform.right * ClientRealm.WaterSettings.WaterfallOffset;
            waterfallNew.tag = "Waterfalls";
            waterfallNew.transform.localScale = new Vector3(waterfallNew.transform.localScale.x, waterfallNew.transform.localScale.y, waterfallNew.transform.localScale.y);
            m_waterfalls.Add(waterfallNew);
        }

        private void CreateWaterfallInner(float height, ClientGridCell cell, ClientGridCell neighbour, ClientGridCell neighbourlast)
        {
            // All three cells are dereferenced, so a missing one skips this waterfall entirely.
            if (cell != null && neighbour != null && neighbourlast != null)
            {
                // The heading adds the step from neighbourlast to neighbour and the step from the
                // cell to neighbour, then flattens the sum to the ground plane and normalises it.
                Vector3 dir = neighbour.Position - neighbourlast.Position + (neighbour.Position - cell.Position);
                dir.y = 0;
                dir.Normalize();
                // Placed halfway between the cell and neighbourlast.
                Vector3 position = (cell.Position + neighbourlast.Position) * 0.5f;
                position.y = height;
                int variant = (cell.X + cell.Y) % ClientRealm.WaterSettingsQuality.WaterfallInnerCornerPrefab.Length;
                GameObject waterfallNew =
                    Object.Instantiate(
                    ClientRealm.WaterSettingsQuality.WaterfallInnerCornerPrefab[variant],
                    position + new Vector3(0, ClientRealm.WaterSettings.WaterfallInnerOffsetHeight, 0),
                    Quaternion.LookRotation(dir, Vector3.up)) as GameObject;
                waterfallNew.name = "waterfallinner " + m_waterfalls.Count;

                waterfallNew.transform.parent = cell.GroupNode;
                waterfallNew.transform.Rotate(Vector3.up, -90.0f);
                waterfallNew.transform.position += waterfallNew.transform.right * ClientRealm.WaterSettings.WaterfallOffset;
                waterfallNew.tag = "Waterfalls";
                waterfallNew.transform.localScale = new Vector3(waterfallNew.transform.localScale.x, waterfallNew.transform.localScale.y, waterfallNew.transform.localScale.y);
                m_waterfalls.Add(waterfallNew);
            }
        }

        private void CreateWaterfall(ClientGridCell cell, int i, int ilast, ClientGridCell cellNeighbour)
        {
            // Snaps the pool's water height down to a whole number of CellLevelHeight steps above
            // the cell. With the cell at 2, WaterHeight 9 and a step of 3, the gap of 7 leaves a
            // remainder of 1, giving a waterfall height of 8.
            float height = cell.Position.y + (WaterHeight - cell.Position.y) - ((WaterHeight - cell.Position.y) % ClientRealm.TerrainSettings.CellLevelHeight);

            // This tests the neighbour's own HasWater flag, not the pool-level test. A neighbour
            // with no water at all means this call closes a run of falls with a corner piece at
            // ilast.
            if (!cell.NeighboursIncludingHardLocked[i].HasWater)
            {
                ClientGridCell neighbourlast = (ClientGridCell)cell.NeighboursIncludingHardLocked[ilast];
                ClientGridCell neighbournext = (ClientGridCell)cell.NeighboursIncludingHardLocked[i];
                // Height test: the neighbour's height against the cell lifted by a fifth of
                // CellLevelHeight for each unit of WaterCount plus one. A gap over 5 units gets an
                // outer corner and a smaller gap an inner corner; with CellLevelHeight 5 and
                // WaterCount 2, the reference is the cell height plus 3.
                float hdif = neighbournext.Position.y - (cell.Position.y + (ClientRealm.TerrainSettings.CellLevelHeight / 5.0f) * (1.0f + cell.WaterCount));
                if (Mathf.Abs(hdif) > 5.0f)
                {
                    CreateWaterfallOuter(height, cell, ilast);
                }
                else
                {
                    CreateWaterfallInner(height, cell, neighbourlast, neighbournext);
                }
            }
            else
            {
                // Neighbour i holds water on a lower plane, so a straight fall goes on edge i and
                // then a corner toward the previous direction.
                CreateWaterfallStraight(height, cell, i, cellNeighbour);
                // A set ilast means the previous direction already has a fall, so the two are
                // joined by an outer corner at (i + 5) % 6, which is 5 when i is 0.
                if (ilast != -1)
                {
                    i = (i + 5) % 6;
                    CreateWaterfallOuter(height, cell, i);
                }
                else
                {
                    // This is the first fall of a run. Neighbours i and i − 1 choose an outer or
                    // inner corner by the same height test, and nothing is placed when either
                    // neighbour is missing.
                    ilast = (i + 5) % 6;
                    ClientGridCell neighbourlast = (ClientGridCell)cell.NeighboursIncludingHardLocked[i];
                    ClientGridCell neighbournext = (ClientGridCell)cell.NeighboursIncludingHardLocked[ilast];
                    if (neighbourlast != null && neighbournext != null)
                    {
                        float hdif = neighbournext.Position.y - (cell.Position.y + (ClientRealm.TerrainSettings.CellLevelHeight / 5.0f) * (1.0f + cell.WaterCount));
                        if (Mathf.Abs(hdif) > 5.0f)
                        {
                            CreateWaterfallOuter(height, cell, ilast);
                        }
                        else
                        {
                            CreateWaterfallInner(height, cell, neighbourlast, neighbournext);
                        }
                    }
                }
            }
        }

        private void CreateMeshAddVertexHex(
            IList<Vector3> vertices,
            // ReSharper disable SuggestBaseTypeForParameter
            IList<Vector2> data0,
            IList<Vector2> data1,
            // ReSharper restore SuggestBaseTypeForParameter
            IList<Color> colors,
            ClientGridCell cell,
            Color color,
            float reflection,
            float shallow,
            float scale)
        {
            // Appends one vertex per polygon point of the cell, all at WaterHeight, with each
            // point scaled about the cell centre; with scale 0.5, a point 2 units east of the
            // centre lands 1 unit east. The triangle code treats every block as six corners in a
            // fixed order.
            List<Vector3> polygon = m_terrainMasterGrid.GetPolygonFromCell(cell);

            foreach (Vector3 ver in polygon)
            {
                // All four lists get one entry per point, which keeps them the same length as the
                // vertex list, as the mesh requires.
                vertices.Add(new Vector3(((ver.x - cell.Position.x) * scale) + cell.Position.x, WaterHeight, ((ver.z - cell.Position.z) * scale) + cell.Position.z));
                // uv carries the reflection and shallow factors. uv2.x carries the water count in
                // fifths (a count of 5 gives 1.0), and uv2.y stays 0 unless SeaWaterEdge sets it.
                data0.Add(new Vector2(reflection, shallow));
                data1.Add(new Vector2((float)cell.WaterCount / 5.0f, 0));
                colors.Add(color);
            }
        }

        /// <summary>
        /// A cell counts as water of this mesh when it is sea, or when it has water and its aligned
        /// level equals this mesh's level. Water on any other plane counts as dry here.
        /// </summary>
        bool HasWater(ClientGridCell cell)
        {
            if (cell.IsSea)
            {
                return true;
            }
            int cellLevel = cell.GlobalWaterLevelAlign;
            return cell.HasWater && m_waterLevel == cellLevel;
        }

        /// <summary>
        /// Water on a strictly lower aligned plane, so the edge toward such a cell gets a
        /// waterfall. Sea status plays no part in this test.
        /// </summary>
        bool HasWaterfall(ClientGridCell cell)
        {
            int cellLevel = cell.GlobalWaterLevelAlign;
            return cell.HasWater && (cellLevel < m_waterLevel);
        }

        /// <summary>
        /// Computes a shore direction for each corner of a sea edge block that starts at vertex s,
        /// writes it into uv2.y and shifts those vertices by offset. It must run right after that
        /// block is appended, because it walks every vertex from s to the end and indexes the
        /// corner array by vertex − s.
        /// </summary>
        void SeaWaterEdge(ClientGridCell cell, int s, Vector3 offset, List<Vector3> vertices, List<Vector2> data1)
        {
            Vector3[] v = new Vector3[6];
            int[] n = new int[6];
            // Uses Neighbours rather than NeighboursIncludingHardLocked. Each neighbour with water
            // adds its unit direction to corner slots i and i + 1, the two ends of edge i, and n
            // counts the contributions.
            for (int i = 0; i < cell.Neighbours.Count; i++)
            {
                ClientGridCell neighbour = (ClientGridCell)cell.Neighbours[i];
                if (neighbour != null && neighbour.HasWater)
                {
                    Vector3 hv = neighbour.Position - cell.Position;
                    Vector3 hvNormal = hv.normalized;
                    n[i] = n[i] + 1;
                    v[i] = v[i] + hvNormal;
                    n[(i + 1) % 6] = n[(i + 1) % 6] + 1;
                    v[(i + 1) % 6] = v[(i + 1) % 6] + hvNormal;
                }
            }

            // Summed directions are normalised, and corners with no wet edge stay zero.
            for (int i = 0; i < v.Length; i++)
            {
                if (v[i].sqrMagnitude > 0.0f)
                {
                    v[i] = v[i].normalized;
                }
            }
            // A corner touched by only one wet edge copies the direction of an adjacent corner
            // touched by two, checking the next corner before the previous one.
            for (int i = 0; i < n.Length; i++)
            {
                if (n[i] == 1)
                {
                    if (n[(i + 1) % 6] == 2)
                    {
                        v[i] = v[(i + 1) % 6];
                    }
                    else if (n[(i + 5) % 6] == 2)
                    {
                        v[i] = v[(i + 5) % 6];
                    }
                }
            }
            // Maps each corner direction onto 0–1 by its z component: pointing along +z gives 1,
            // along −z gives 0, and a zero vector gives 0.5.
            for (int i = s; i < vertices.Count; i++)
            {
                data1[i] = new Vector2(data1[i].x, (Vector3.Dot(v[i - s], Vector3.forward) * 0.5f) + 0.5f);
                vertices[i] += offset;
            }
        }

        /// <summary>
        /// Create the mesh with all its poly and with a texture combine.
        /// </summary>
        /// <param name="parent">Parent node.</param>
        private void CreateMesh(Transform parent)
        {
            m_gameObject.transform.parent = parent;

            // These lists grow in step, with one uv, one uv2 and one colour per vertex; triangles
            // hold indices into the vertex list.
            List<Vector3> vertices = new List<Vector3>();
            List<Vector2> data0 = new List<Vector2>();
            List<Vector2> data1 = new List<Vector2>();
            List<int> triangles = new List<int>();
            List<Color> colors = new List<Color>();

            // Maps each cell that already owns a vertex block to the index of its first vertex.
            // This stops a cell shared by several neighbours from being added twice, and every
            // triangle index is that start plus a corner from 0 to 5.
            Dictionary<ClientGridCell, int> addedCell = new Dictionary<ClientGridCell, int>();

            foreach (ClientGridCell cell in m_waterCells)
            {
                int ilocal = vertices.Count;
                addedCell[cell] = ilocal;
                // Depth tint: WaterCount × DeepWaterColorStep, clamped, blends the two deep
                // colours, so a step of 0.25 and a count of 2 give 0.5, an even mix. The blend's
                // alpha moves into the reflection channel and the colour's alpha is forced to 1,
                // which later selects these vertices for the sea colour fade.
                float heightcale = Mathf.Clamp(1.0f - ((float)cell.WaterCount * ClientRealm.WaterSettings.DeepWaterColorStep), 0.0f, 1.0f);
                Color col1 = ClientRealm.WaterSettingsQuality.WaterDeepColor * heightcale + ClientRealm.WaterSettingsQuality.WaterDeepColorDeep * (1.0f - heightcale);
                float repaint = col1.a;
                col1.a = 1.0f;
                CreateMeshAddVertexHex(vertices, data0, data1, colors, cell, col1, repaint, 1.0f, ClientRealm.WaterSettings.WaterDeepScale);
                // Four triangles fan around corner 4 to cover the hexagon: (0,5,4), (1,0,4),
                // (2,1,4) and (3,2,4).
                for (int i = 0; i < 4; i++)
                {
                    triangles.Add(ilocal + ((i + 2 + 4) % 6));
                    triangles.Add(ilocal + ((i + 1 + 4) % 6));
                    triangles.Add(ilocal + 4);
                }
            }

            // Second pass: each cell is joined to water neighbours on its own plane in directions
            // 0–2.
            foreach (ClientGridCell cell in m_waterCells)
            {
                int ilast = -1;

                for (int i = 0; i < 3; i++)
                {
                    ClientGridCell neighbour = (ClientGridCell)cell.NeighboursIncludingHardLocked[i];
                    if (neighbour != null && HasWater(neighbour))
                    {
                        // Every cell of this mesh already got a block in the first pass, so a
                        // neighbour missing here lies outside this mesh's cells and gets its own
                        // deep block.
                        if (addedCell.ContainsKey(neighbour) == false)
                        {
                            addedCell[neighbour] = vertices.Count;
                            float heightcale = Mathf.Clamp(1.0f - ((float)neighbour.WaterCount * ClientRealm.WaterSettings.DeepWaterColorStep), 0.0f, 1.0f);
                            Color col1 = ClientRealm.WaterSettingsQuality.WaterDeepColor * heightcale + ClientRealm.WaterSettingsQuality.WaterDeepColorDeep * (1.0f - heightcale);
                            float repaint = col1.a;
                            col1.a = 1.0f;
                            CreateMeshAddVertexHex(vertices, data0, data1, colors, neighbour, col1, repaint, 1.0f, ClientRealm.WaterSettings.WaterDeepScale);
                        }

                        int neighbourlocal = addedCell[neighbour];
                        int clocal = addedCell[cell];
                        // Two triangles bridge the cell's edge (i, i + 1) to the neighbour's
                        // corners 3 + i and 4 + i, the side facing back toward the cell.
                        triangles.Add(clocal + i);
                        triangles.Add(clocal + 1 + i);
                        triangles.Add(neighbourlocal + ((4 + i) % 6));

                        triangles.Add(neighbourlocal + ((3 + i) % 6));
                        triangles.Add(neighbourlocal + ((4 + i) % 6));
                        triangles.Add(clocal + 1 + i);

                        // Here ilast holds the previous neighbour's first vertex, not a direction.
                        // The extra triangle fills the gap at the corner the cell shares with two
                        // consecutive water neighbours, and a dry direction resets it.
                        if (ilast != -1)
                        {
                            triangles.Add(clocal + i);
                            triangles.Add(neighbourlocal + ((4 + i) % 6));
                            triangles.Add(ilast + ((2 + i) % 6));
                        }

                        ilast = neighbourlocal;
                    }
                    else
                    {
                        ilast = -1;
                    }
                }
            }

            //Sea water
            foreach (ClientGridCell cell in m_waterCells)
            {
                // Sea pass: only harbour cells of a sea mesh add edge blocks here, for dry
                // neighbours at or above the water height that have no block yet. The triangles
                // for these blocks come from the edge pass below.
                if (IsSea)
                {
                    ClientHarbourStructure hsc = cell.Structure as ClientHarbourStructure;
                    if (hsc == null)
                    {
                        continue;
                    }
                    // t is the direction opposite the harbour's facing. Direction 1 gives t = 4,
                    // so the blocks in directions 3, 4 and 5 are left unshifted.
                    int t = (hsc.Common.Direction + 3) % 6;
                    for (int i = 0; i < 6; i++)
                    {
                        ClientGridCell neighbour = (ClientGridCell)cell.NeighboursIncludingHardLocked[i];
                        if (neighbour != null && !HasWater(neighbour) && neighbour.Height >= WaterHeight && (neighbour.HasWater == false && addedCell.ContainsKey(neighbour) == false))
                        {
                            addedCell[neighbour] = vertices.Count;
                            int start = vertices.Count;
                            CreateMeshAddVertexHex(vertices, data0, data1, colors, neighbour, ClientRealm.WaterSettingsQuality.SeaWaterShallowColor, 1.0f, 1.0f, ClientRealm.WaterSettings.SeaWaterEdgeScale);
                            // The offset is the main camera's up vector with x and z negated, so a
                            // main camera must exist when a sea mesh is built.
                            Vector3 offset = Camera.main.transform.up;
                            offset.x = -offset.x;
                            offset.z = -offset.z;
                            if (i == t || ((i + 5) % 6) == t || ((i + 1) % 6) == t)
                            {
                                offset = new Vector3(0, 0, 0);
                            }
                            SeaWaterEdge(neighbour, start, offset, vertices, data1);
                        }
                    }
                }
            }

            // Edge pass. The first loop gives every neighbour a vertex block, styled by height and
            // water; the second loop builds the bridging triangles and the waterfalls.
            foreach (ClientGridCell cell in m_waterCells)
            {
                int ilastlast = -1;
                int ilast = -1;
                for (int i = 0; i < 6; i++)
                {
                    int isdown = -1;
                    ClientGridCell neighbour = (ClientGridCell)cell.NeighboursIncludingHardLocked[i];
                    if (neighbour == null)
                    {
                        continue;
                    }

                    if (HasWater(neighbour) == false)
                    {
                        if (addedCell.ContainsKey(neighbour) == false)
                        {
                            addedCell[neighbour] = vertices.Count;
                            // Dry neighbour below the water surface.
                            if (neighbour.Height < WaterHeight)
                            {
                                // The neighbour's water sits on a lower plane. Its block is built
                                // 0.25 under the cell's height (a cell at 6 gives 5.75) by
                                // swapping WaterHeight, which CreateMeshAddVertexHex reads. The
                                // old value is restored so later blocks stay at pool height, and
                                // isdown records the direction.
                                if (HasWaterfall(neighbour))
                                {
                                    isdown = i;
                                    float lastwaterheight = WaterHeight;
                                    WaterHeight = cell.Height - (0.25f);
                                    CreateMeshAddVertexHex(vertices, data0, data1, colors, neighbour, ClientRealm.WaterSettingsQuality.WaterFallColor, 1.0f, 1.0f, ClientRealm.WaterSettings.WaterFallScale);
                                    WaterHeight = lastwaterheight;
                                }
                                else
                                {
                                    // A neighbour lower than the cell, or walled off from it, gets
                                    // a shallow colour with zero reflection at WaterFlyingScale.
                                    if ((neighbour.Height < cell.Height) || KingdomsRealm.GridCell.AreCellsSeperatedByTownWall(cell, neighbour))
                                    {
                                        CreateMeshAddVertexHex(vertices, data0, data1, colors, neighbour, ClientRealm.WaterSettingsQuality.WaterShallowColor, 0.0f, 0.0f, ClientRealm.WaterSettings.WaterFlyingScale);
                                    }
                                    else
                                    {
                                        // Active dams and castles get a bank-coloured rim, and
                                        // other ground gets a shallow rim.
                                        if (neighbour.IsActiveDam || neighbour.IsCastle)
                                        {
                                            CreateMeshAddVertexHex(vertices, data0, data1, colors, neighbour, ClientRealm.WaterSettingsQuality.WaterBankColor, 1.0f, 1.0f, ClientRealm.WaterSettings.WaterDeepEdgeScale);
                                        }
                                        else
                                        {
                                            CreateMeshAddVertexHex(vertices, data0, data1, colors, neighbour, ClientRealm.WaterSettingsQuality.WaterShallowColor, 0.0f, 0.0f, ClientRealm.WaterSettings.WaterShallowEdgeScale);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Dry neighbour at or above the surface: sea meshes get a shifted
                                // sea edge block with shore directions, and other pools get a bank
                                // rim.
                                if (IsSea && neighbour.HasWater == false)
                                {
                                    int start = vertices.Count;
                                    CreateMeshAddVertexHex(vertices, data0, data1, colors, neighbour, ClientRealm.WaterSettingsQuality.SeaWaterShallowColor, 1.0f, 1.0f, ClientRealm.WaterSettings.SeaWaterEdgeScale);
                                    Vector3 offset = Camera.main.transform.up;
                                    offset.x = -offset.x;
                                    offset.z = -offset.z;
                                    SeaWaterEdge(neighbour, start, offset, vertices, data1);
                                }
                                else
                                {
                                    CreateMeshAddVertexHex(vertices, data0, data1, colors, neighbour, ClientRealm.WaterSettingsQuality.WaterBankColor, 1.0f, 1.0f, ClientRealm.WaterSettings.WaterDeepEdgeScale);
                                }
                            }
                        }
                    }
                    else if (addedCell.ContainsKey(neighbour) == false)
                    {
                        addedCell[neighbour] = vertices.Count;
                        float heightcale = Mathf.Clamp(1.0f - ((float)neighbour.WaterCount * ClientRealm.WaterSettings.DeepWaterColorStep), 0.0f, 1.0f);
                        Color col1 = ClientRealm.WaterSettingsQuality.WaterDeepColor * heightcale + ClientRealm.WaterSettingsQuality.WaterDeepColorDeep * (1.0f - heightcale);
                        float repaint = col1.a;
                        col1.a = 1.0f;
                        CreateMeshAddVertexHex(vertices, data0, data1, colors, neighbour, col1, repaint, 1.0f, ClientRealm.WaterSettings.WaterDeepScale);
                    }

                    // Direction 5's block start seeds ilastlast, so that direction 0 in the next
                    // loop can fill its corner against direction 5.
                    if (i == 5)
                    {
                        ilastlast = addedCell[neighbour];
                    }

                    // Null neighbours skip this line. As a result, ilast leaves the loop holding
                    // the last non-null direction if that neighbour just got a waterfall block,
                    // and −1 otherwise.
                    ilast = isdown;
                }

                for (int i = 0; i < 6; i++)
                {
                    ClientGridCell neighbour = (ClientGridCell)cell.NeighboursIncludingHardLocked[i];
                    // A missing neighbour breaks both chains, so no corner triangle or waterfall
                    // corner spans the gap.
                    if (neighbour == null || addedCell.ContainsKey(neighbour) == false)
                    {
                        ilastlast = -1;
                        ilast = -1;
                        continue;
                    }

                    int waterfallneighbournextlocal = addedCell[neighbour];
                    int cLocal = addedCell[cell];
                    if (HasWater(neighbour) == false)
                    {
                        // Waterfall edge: the fall is placed with the previous fall's direction,
                        // so consecutive falls get a joining corner, and then this direction is
                        // remembered.
                        if (HasWaterfall(neighbour))
                        {
                            CreateWaterfall(cell, i, ilast, neighbour);
                            ilast = i;
                        }
                        else
                        {
                            // A run of falls that ends at a fully dry neighbour gets a closing
                            // corner, aimed at the previous fall's neighbour.
                            if (ilast != -1 && neighbour.HasWater == false)
                            {
                                CreateWaterfall(cell, i, ilast, (ClientGridCell)cell.NeighboursIncludingHardLocked[ilast]);
                            }
                            ilast = -1;
                        }

                        // The same bridge as in the second pass, from the cell's edge (i, i + 1)
                        // to the neighbour's facing corners, with a corner fill when the previous
                        // direction also has a block.
                        triangles.Add(cLocal + i);
                        triangles.Add(cLocal + ((1 + i) % 6));
                        triangles.Add(waterfallneighbournextlocal + ((i + 4) % 6));

                        triangles.Add(waterfallneighbournextlocal + ((i + 3) % 6));
                        triangles.Add(waterfallneighbournextlocal + ((i + 4) % 6));
                        triangles.Add(cLocal + ((1 + i) % 6));

                        if (ilastlast != -1)
                        {
                            triangles.Add(cLocal + i);
                            triangles.Add(waterfallneighbournextlocal + ((4 + i) % 6));
                            triangles.Add(ilastlast + ((2 + i) % 6));
                        }

                        ilastlast = waterfallneighbournextlocal;
                    }
                    else
                    {
                        // Water neighbours get no triangles in this loop; they only set the corner
                        // start and break the waterfall run.
                        ilastlast = addedCell[neighbour];
                        ilast = -1;
                    }
                }
            }

            // Vertices whose colour alpha is 1, which includes every deep block, fade toward the
            // summer sea colour when z drops below WaterSeaColorDistance. With a distance of 100,
            // a vertex at z 25 takes a quarter of its own colour and three quarters sea colour;
            // Color.Lerp clamps, so a negative z gives pure sea colour.
            for (int i = 0; i < vertices.Count; i++)
            {
                if (colors[i].a >= 1.0f)
                {
                    if (vertices[i].z < ClientRealm.WaterSettings.WaterSeaColorDistance)
                    {
                        colors[i] = Color.Lerp(ClientRealm.WaterSettingsQuality.WaterSeaColorSummer, colors[i], vertices[i].z / ClientRealm.WaterSettings.WaterSeaColorDistance);
                    }
                }
            }

            // Triangles are assigned last so that their indices refer to vertices already on the
            // mesh. The per-vertex arrays share one length because every block appended to all
            // four lists together.
            m_mesh.vertices = vertices.ToArray();
            m_mesh.uv = data0.ToArray();
            m_mesh.uv2 = data1.ToArray();
            m_mesh.colors = colors.ToArray();
            m_mesh.triangles = triangles.ToArray();

            // The SurfaceReflection component exists only under this same quality setting, where
            // CreateObject adds it.
            if (Client.PlatformQualitySettings.WaterQuality == PlatformQualitySettings.WaterQualityType.Reflection)
            {
                SurfaceReflection surfaceReflectionGameObject = m_gameObject.GetComponent("SurfaceReflection") as SurfaceReflection;
                surfaceReflectionGameObject.Offset = new Vector3(0, WaterHeight, 0);
                // Reflection surfaces are grouped in fives of water level: level 11 gives index
                // (11 − 1) / 5 = 2. That surface's Index × 5 becomes the vertical offset.
                surfaceReflectionGameObject.SurfaceReflectionLevel = m_waterSection.WaterRendering.RealmWorldRendering.SurfaceReflectionLevels.GetSurfaceByIndex((m_waterLevel - 1) / 5);
                int height = surfaceReflectionGameObject.SurfaceReflectionLevel.Index;
                surfaceReflectionGameObject.Offset = new Vector3(0, height * 5, 0);
            }
        }

        /// <summary>
        /// Create and build material, mesh and GameObject for this water pool.
        /// </summary>
        private void CreateObject()
        {
            // The name carries the section coordinates and the pool's sequence number within the
            // section.
            m_gameObject = new GameObject("Water " + m_x + ", " + m_y + ", " + m_indexPool);
            m_gameObject.layer = LayerMask.NameToLayer("Water");
            // MeshFilter.mesh gives this object its own mesh instance, which DestroyObject
            // destroys.
            m_mesh = m_gameObject.AddComponent<MeshFilter>().mesh;                        

            if (Client.PlatformQualitySettings.WaterQuality == PlatformQualitySettings.WaterQualityType.Reflection)
            {
                m_gameObject.AddComponent<SurfaceReflection>();
            }

            MeshRenderer meshRenderer = m_gameObject.AddComponent<MeshRenderer>();
            if (IsSea)
            {
                // Materials are instantiated copies, so shader and property changes stay within
                // this pool; DestroyObject destroys the copy.
                m_material = Object.Instantiate(ClientRealm.WaterSettingsQuality.SeaWaterMaterial);
                if (Client.PlatformQualitySettings.WaterQuality == PlatformQualitySettings.WaterQualityType.Reflection || Client.PlatformQualitySettings.WaterQuality == PlatformQualitySettings.WaterQualityType.High)
                {
                    if (Client.PlatformQualitySettings.WaterEdge)
                    {
                        m_material.shader = Shader.Find("TWD/Water/SeaWaterHQReflectionEdge");
                    }
                    else
                    {
                        m_material.shader = Shader.Find("TWD/Water/SeaWaterHQReflection");
                    }
                }      
            }
            else
            {
                m_material = Object.Instantiate(ClientRealm.WaterSettingsQuality.WaterMaterial);
                // The active client component is cast to ClientRealm. In winter, non-sea water
                // keeps the base material's shader.
                ClientRealm ca = Client.Instance.ActiveComponent as ClientRealm;
                if (ca.ClientRealmState.Season != SeasonType.Winter)
                {
                    if (Client.PlatformQualitySettings.WaterQuality == PlatformQualitySettings.WaterQualityType.Reflection || Client.PlatformQualitySettings.WaterQuality == PlatformQualitySettings.WaterQualityType.High)
                    {
                        m_material.shader = Shader.Find(Client.PlatformQualitySettings.WaterEdge ? "TWD/Water/WaterHQReflectionEdge" : "TWD/Water/WaterHQReflection");
                    }
                }
            }

            // High quality copies _Speed from the sky reflection material when both materials
            // define it, and sets the sky reflection texture. Reflection quality zeroes _Speed,
            // and other levels keep the material's values.
            switch (Client.PlatformQualitySettings.WaterQuality)
            {
                case PlatformQualitySettings.WaterQualityType.High:
                    if (m_material.HasProperty("_Speed") && ClientRealm.WaterSettingsQuality.MaterialSkyReflection.HasProperty("_Speed"))
                    {
                        m_material.SetVector("_Speed", ClientRealm.WaterSettingsQuality.MaterialSkyReflection.GetVector("_Speed"));
                    }
                    m_material.SetTexture("_ReflectionTex", ClientRealm.WaterSettingsQuality.TextureSkyReflection);
                    break;

                case PlatformQualitySettings.WaterQualityType.Reflection:
                    if (m_material.HasProperty("_Speed"))
                    {
                        m_material.SetVector("_Speed", new Vector4(0.0f, 0.0f, 0.0f, 0.0f));
                    }
                    break;
            }

            meshRenderer.material = m_material;
            meshRenderer.shadowCastingMode = ShadowCastingMode.Off;
        }

        /// <summary>
        /// Clean the structure and its components.
        /// </summary>
        private void DestroyObject()
        {
            // Unity objects test false once destroyed or never set, so each release is skipped
            // when there is nothing to release.
            if (m_material)
            {
                Object.Destroy(m_material);
            }
            if (m_mesh)
            {
                Object.Destroy(m_mesh);
            }
            if (m_gameObject)
            {
                Object.Destroy(m_gameObject);
            }
            // Waterfalls are parented under cell group nodes rather than this object, so they must
            // be destroyed one by one.
            foreach (GameObject go in m_waterfalls)
            {
                Object.Destroy(go);
            }
        }

        #endregion Private methods
    }
}
