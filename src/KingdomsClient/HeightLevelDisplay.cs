/*
 * Draws a level marker square over each cell near a selected cell as one mesh textured from a 3x3
 * atlas, and places pooled up or down arrows on blocking cells. Update, called each frame,
 * rebuilds the mesh only when the cell, the enable state or the blocking input changes, or when a
 * cell's lock state or displayed height differs from the Spot list saved at the last build.
 * ShowBlockingCells sets a focus cell and flags the next rebuild to assign arrows. UpdateArrows
 * returns arrows to their pools once the focus changes or their material-defined run time has
 * passed.
 */
using KingdomsRealm;
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    public class HeightLevelDisplay
    {
        /// <summary>
        /// Snapshot of one marked cell at the last rebuild; a change in its height or lock state
        /// triggers a new rebuild.
        /// </summary>
        private struct Spot
        {
            public ClientGridCell m_cell;
            public float m_heightLast;
            public GridCellLockingType m_lastLockState;
        }

        #region Member Variables

        /// <summary>
        /// Enable state at the last rebuild, compared against the GameObject's current active
        /// state.
        /// </summary>
        private bool m_enable = false;
        private ClientGridCell m_cellLast = null;
        /// <summary>
        /// Whether blocking cells were passed on the last call, so that one more rebuild runs after
        /// they stop.
        /// </summary>
        private bool m_blockedLast = false;
        private readonly GameObject m_gameObject;
        private readonly Mesh m_mesh;
        private readonly Material m_material;
        private readonly List<Spot> m_listSpots = new List<Spot>();
        private readonly List<GameObject> m_upArrowPool = new List<GameObject>();
        private readonly List<GameObject> m_downArrowPool = new List<GameObject>();
        /// <summary>
        /// Arrows currently shown, keyed by cell; an assigned arrow is in neither pool.
        /// </summary>
        private readonly Dictionary<ClientGridCell, AssignedArrow> m_assignedArrows = new Dictionary<ClientGridCell, AssignedArrow>();
        /// <summary>
        /// Cell whose blocking arrows are showing; cleared once no arrows remain.
        /// </summary>
        private GridCell m_focusCell = null;
        private float m_blockingCellsLastSetTime = 0;
        /// <summary>
        /// Set by ShowBlockingCells and cleared at the end of every Update, so arrows are assigned
        /// only during a rebuild in the very next Update.
        /// </summary>
        private bool m_showBlockingCellsNextUpdate = false;
        #endregion

        public HeightLevelDisplay()
        {
            m_gameObject = new GameObject("HeightLevels");
            m_mesh = m_gameObject.AddComponent<MeshFilter>().mesh;
            var renderer = m_gameObject.AddComponent<MeshRenderer>();

            // A private copy of the material, destroyed in Destroy.
            m_material = Object.Instantiate(ClientRealm.RealmUISettings.HeightLevelsMaterial);
            renderer.material = m_material;
            renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        }

        public void Destroy()
        {
            Object.Destroy(m_material);
            Object.Destroy(m_gameObject);
            Object.Destroy(m_mesh);

            foreach (GameObject arrow in m_upArrowPool)
            {
                DestroyArrow(arrow);
            }
            foreach (GameObject arrow in m_downArrowPool)
            {
                DestroyArrow(arrow);
            }
            foreach (AssignedArrow assigned in m_assignedArrows.Values)
            {
                DestroyArrow(assigned.GameObject);
            }
            m_upArrowPool.Clear();
            m_downArrowPool.Clear();
            m_assignedArrows.Clear();
        }

        private static void DestroyArrow(GameObject arrow)
        {
            Object.Destroy(arrow.GetComponent<MeshRenderer>().material);
            Object.Destroy(arrow);
        }

        public bool Enable
        {
            get { return m_gameObject.GetActive(); }
            set { m_gameObject.SetActive(value); }
        }

        /// <summary>
        /// Repeated calls for the same focus cell are ignored; a new focus first returns every
        /// assigned arrow to its pool, and passing null only clears the arrows.
        /// </summary>
        public void ShowBlockingCells(ClientGridCell forCell)
        {
            if (m_focusCell != forCell)
            {
                m_focusCell = forCell;

                var keys = new List<ClientGridCell>(m_assignedArrows.Keys);
                foreach (ClientGridCell key in keys)
                {
                    TryUnassignArrow(key);
                }

                if (m_focusCell != null)
                {
                    m_showBlockingCellsNextUpdate = true;
                    m_blockingCellsLastSetTime = Time.time;
                }
            }
        }

        public void Update(ClientGridCell cell, HashSet<GridCell> blockingCells = null, bool lowering = false)
        {
            // Check the height of all the spots to see if anything changed
            bool heightChanged = false;
            // Height follows the same rule as the rebuild below (position y plus 1, plus the water
            // depth when flooded), so an unchanged cell compares equal.
            foreach (Spot spot in m_listSpots)
            {
                //check if a cell has been locked
                if (spot.m_cell.LockType != spot.m_lastLockState)
                {
                    heightChanged = true;
                    break;
                }

                float height = spot.m_cell.Position.y + 1;
                if (spot.m_cell.HasWater)
                {
                    float waterDepth = spot.m_cell.WaterPoolHeight - spot.m_cell.Height;
                    height += waterDepth;
                }

                if (height != spot.m_heightLast)
                {
                    heightChanged = true;
                    break;
                }
            }

            bool isBlocked = blockingCells != null;
            // Any non-null blockingCells, even an empty set, forces a rebuild on every call.
            if (isBlocked || m_blockedLast || cell != m_cellLast || heightChanged || m_enable != this.Enable)
            {
                m_enable = this.Enable;
                m_cellLast = cell;
                m_blockedLast = isBlocked;

                // The mesh is cleared before the enable check, so a disabled display ends with an
                // empty mesh.
                m_mesh.Clear();

                if (m_enable)
                {
                    // Gather data.
                    m_listSpots.Clear();
                    var vertices = new List<Vector3>();
                    var uvs = new List<Vector2>();
                    var indices = new List<int>();
                    var color32s = new List<Color32>();
                    var lenght = new Vector2(ClientRealm.RealmUISettings.HeightLevelSize, ClientRealm.RealmUISettings.HeightLevelSize);

                    ClientHexGrid grid = (ClientHexGrid)cell.HexGrid;
                    int diameter = ClientRealm.RealmUISettings.HeightLevelsRadius;
                    // Scans a (2r+1) by (2r+1) block of coordinates around the selected cell and
                    // keeps cells closer than 1.125 r cell widths: with r = 3, 49 candidates are
                    // tested against 3.375 cell widths.
                    for (int y = 0; y < diameter * 2 + 1; y++)
                    {
                        for (int x = 0; x < diameter * 2 + 1; x++)
                        {
                            ClientGridCell spotCell = grid.GetCell(cell.X - diameter + x, cell.Y - diameter + y) as ClientGridCell;
                            if (spotCell != null && (spotCell.Position - cell.Position).magnitude < (grid.CellWidth * diameter * 1.125f))
                            {
                                Vector3 spotPosition = spotCell.Position + new Vector3(0, 1, 0);
                                if (spotCell.HasWater)
                                {
                                    float waterDepth = spotCell.WaterPoolHeight - spotCell.Height;
                                    spotPosition.y += waterDepth;
                                }

                                Spot spot = new Spot
                                {
                                    m_cell = spotCell,
                                    m_heightLast = spotPosition.y,
                                    m_lastLockState = spotCell.LockType
                                };
                                m_listSpots.Add(spot);

                                MakeSquare(spotPosition, lenght, spotCell.Level, vertices, uvs, indices);
                                Color32 color = new Color32(255, 255, 255, 255);
                                bool blocked = blockingCells != null && blockingCells.Contains(spotCell);
                                // Arrows are limited to cells at or below HexGrid.MaxCellLevel; a
                                // blocked cell gets a down arrow when lowering and an up arrow
                                // otherwise, and an unblocked cell loses its arrow.
                                if (m_showBlockingCellsNextUpdate && spotCell.Level <= HexGrid.MaxCellLevel)
                                {
                                    ShowArrow(blocked, spotCell, lowering, spotCell.Level);
                                }
                                // Need 4 verts, so need just 4 colors
                                for (int i = 0; i < 4; i++)
                                {
                                    // All colors are white; adding one per vertex keeps colors32
                                    // the same length as vertices.
                                    color32s.Add(color);
                                }
                            }
                        }
                    }

                    // Vertices are set before triangles, so every index refers to an existing
                    // vertex.
                    m_mesh.vertices = vertices.ToArray();
                    m_mesh.uv = uvs.ToArray();
                    m_mesh.triangles = indices.ToArray();
                    m_mesh.colors32 = color32s.ToArray();
                }
            }

            // Cleared even when no rebuild ran, which drops the pending arrow request.
            m_showBlockingCellsNextUpdate = false;
            UpdateArrows(cell);
        }

        private class AssignedArrow
        {
            public AssignedArrow(GameObject gameObject, bool down)
            {
                this.Down = down;
                this.GameObject = gameObject;
            }

            public GameObject GameObject { get; private set; }

            public bool Down { get; private set; }
        }

        /// <summary>
        /// An arrow stays on its cell, with the shader fed the current time, until the selection
        /// leaves the focus cell or the time since ShowBlockingCells exceeds _Cycles times _Seconds
        /// from its material; with 3 cycles of 0.5 s, that is 1.5 s.
        /// </summary>
        private void UpdateArrows(ClientGridCell selectedCell)
        {
            bool selectionChanged = m_focusCell != selectedCell;
            float deltaTime = Time.time - m_blockingCellsLastSetTime;
            var arrowsIterationCopy = new Dictionary<ClientGridCell, AssignedArrow>(m_assignedArrows);
            foreach (KeyValuePair<ClientGridCell, AssignedArrow> pair in arrowsIterationCopy)
            {
                ClientGridCell cell = pair.Key;
                AssignedArrow arrow = pair.Value;
                Material renderMaterial = arrow.GameObject.GetComponent<MeshRenderer>().material;
                float time = renderMaterial.GetFloat("_Cycles") * renderMaterial.GetFloat("_Seconds");
                if (!selectionChanged && deltaTime <= time)
                {
                    arrow.GameObject.transform.position = cell.Position;
                    renderMaterial.SetFloat("_UnityTime", Time.time);
                }
                else
                {
                    TryUnassignArrow(cell);
                }
            }

            if (m_assignedArrows.Count == 0)
            {
                // Lets a later ShowBlockingCells call for the same cell take effect again.
                m_focusCell = null;
            }
        }

        private void ShowArrow(bool show, ClientGridCell cell, bool down, int level)
        {
            if (show)
            {
                TryAssignArrow(cell, down, level);
            }
            else
            {
                TryUnassignArrow(cell);
            }
        }

        private void TryAssignArrow(ClientGridCell cell, bool down, int level)
        {
            // A cell that already shows an arrow keeps it, even if the requested direction
            // differs.
            if (m_assignedArrows.ContainsKey(cell))
            {
                return;
            }

            var pool = down ? m_downArrowPool : m_upArrowPool;
            // Reuses a pooled arrow when there is one; CreateArrow adds a new arrow to the pool,
            // so the removal below works in both cases.
            GameObject arrow = pool.Count > 0 ? pool.First() : CreateArrow(pool);

            arrow.SetActive(true);
            arrow.GetComponent<MeshRenderer>().material.SetFloat("_StartTime", Time.time);
            // The color table is indexed by level, which must lie within its length.
            arrow.GetComponent<MeshRenderer>().material.color = ClientRealm.RealmUISettings.HeightArrowLevelColors[level];

            if (!m_assignedArrows.ContainsKey(cell))
            {
                m_assignedArrows.Add(cell, null);
            }

            m_assignedArrows[cell] = new AssignedArrow(arrow, down);
            pool.Remove(arrow);
        }

        /// <summary>
        /// Hides the arrow and returns it to the pool for its direction; a cell without an arrow is
        /// ignored.
        /// </summary>
        private void TryUnassignArrow(ClientGridCell cell)
        {
            if (!m_assignedArrows.ContainsKey(cell))
            {
                return;
            }

            AssignedArrow arrow = m_assignedArrows[cell];
            GameObject arrowGO = arrow.GameObject;
            arrowGO.SetActive(false);
            var pool = arrow.Down ? m_downArrowPool : m_upArrowPool;
            pool.Add(arrowGO);
            m_assignedArrows.Remove(cell);
        }

        private GameObject CreateArrow(List<GameObject> arrowPool)
        {
            // The pool reference decides which prefab is used, so the caller must pass one of the
            // two pools.
            bool down = arrowPool == m_downArrowPool;
            var go = Object.Instantiate(down ? ClientRealm.RealmUISettings.HeightDisplayArrowDown : ClientRealm.RealmUISettings.HeightDisplayArrowUp) as GameObject;
            go.name = "HeightArrow_" + (down ? "DOWN" : "UP");
            go.SetActive(false);
            arrowPool.Add(go);
            return go;
        }

        /// <summary>
        /// Adds one quad 0.1 above pos, with half-extent lenght on x and z, and takes its atlas
        /// tile from the level.
        /// </summary>
        private void MakeSquare(Vector3 pos, Vector2 lenght, int inlevel, List<Vector3> vertices, List<Vector2> uvs, List<int> indices)
        {
            // Re-applies the stored enable state to the GameObject.
            Enable = m_enable;

            // Example: level 2 gives tile 5, which is column 5 % 3 = 2 and row 5 / 3 = 1, so u
            // spans 2/3 to 1 (mirrored to 1/3 to 0 by 1 - u) and v spans 1/3 to 2/3.
            int level = 7 - inlevel;
            int startVert = vertices.Count;
            vertices.Add(pos + new Vector3(-lenght.x, 0.1f, lenght.y));
            vertices.Add(pos + new Vector3(lenght.x, 0.1f, lenght.y));
            vertices.Add(pos + new Vector3(lenght.x, 0.1f, -lenght.y));
            vertices.Add(pos + new Vector3(-lenght.x, 0.1f, -lenght.y));

            float uMin = (1f / 3f) * (level % 3);
            float uMax = uMin + (1f / 3f);
            float vMin = (1f / 3f) * (level / 3);
            float vMax = vMin + (1f / 3f);
            uvs.Add(new Vector2(1f - uMin, vMax));
            uvs.Add(new Vector2(1f - uMax, vMax));
            uvs.Add(new Vector2(1f - uMax, vMin));
            uvs.Add(new Vector2(1f - uMin, vMin));

            // The two triangles, 0-1-2 and 2-3-0, share the diagonal from vertex 0 to vertex 2.
            indices.Add(startVert);
            indices.Add(startVert + 1);
            indices.Add(startVert + 2);
            indices.Add(startVert + 2);
            indices.Add(startVert + 3);
            indices.Add(startVert + 0);
        }
    }
}
