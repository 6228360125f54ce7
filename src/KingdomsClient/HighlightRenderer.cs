/*
 * Creates, tracks and removes highlight visuals. Single cell highlights come from a prefab and are
 * kept in a static registry, and fill highlights are built from them one per cell. Outline
 * highlights are generated meshes. For each cell, a six-bit mask marks every side with no
 * neighbour in the area, and BuildGeometry adds one vertical quad on each marked side. All the
 * quads are merged into one mesh on a new unshadowed object.
 */
using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;



namespace KingdomsClient
{
    public static class HighlightRenderer
    {
        /// <summary>
        /// Registry of outline highlights. Its count is also used to name each new outline object.
        /// </summary>
        private static readonly List<AreaOutlineHighlight> AreaHighlights = new List<AreaOutlineHighlight>();

        /// <summary>
        /// The unit quad lies in the XY plane, 4 units tall. Its half-width, 0.5 / 0.866 ≈ 0.577,
        /// is half the side of a hexagon whose centre-to-side distance is 1.
        /// </summary>
        private static readonly Vector3[] masterVerts =
        {
            2f*Vector3.down + 0.5f*Vector3.left / 0.866f,
            2f*Vector3.up + 0.5f*Vector3.left / 0.866f,
            2f*Vector3.up + 0.5f*Vector3.right / 0.866f,
            2f*Vector3.down + 0.5f*Vector3.right / 0.866f
        };

        /// <summary>
        /// Two triangles, 0-1-2 and 0-2-3, cover the quad.
        /// </summary>
        private static readonly int[] masterTris = {0, 1, 2, 0, 2, 3};

        /// <summary>
        /// One UV per corner in vertex order, so the texture spans each quad once.
        /// </summary>
        private static readonly Vector2[] masterUVs =
        {
            Vector2.zero,
            Vector2.up,
            Vector2.up + Vector2.right,
            Vector2.right
        };

        private static readonly List<CellHighlight> CellHighlights = new List<CellHighlight>();

        /// <summary>
        /// Calls each highlight's own Destroy, then empties the registry.
        /// </summary>
        public static void Destroy()
        {
            foreach (var highlight in CellHighlights)
                highlight.Destroy();
            CellHighlights.Clear();
        }

        public static void RemoveCellHighlight(CellHighlight highlight)
        {
            Object.Destroy(highlight.GameObject);
            CellHighlights.Remove(highlight);
        }

        public static void RemoveAreaOutlineHighlight(AreaOutlineHighlight highlight)
        {
            Object.Destroy(highlight.GameObject);
            AreaHighlights.Remove(highlight);
        }

        public static CellHighlight CreateCellHighlight(ClientGridCell cell)
        {
            CellHighlight highlight = CreateCellHighlight();

            return highlight;
        }

        /// <summary>
        /// The new highlight starts inactive and stays hidden until Show is called on it.
        /// </summary>
        public static CellHighlight CreateCellHighlight()
        {
            var highlight = new CellHighlight(Object.Instantiate(ClientRealm.RealmUISettings.SelectedCellHighlightModel));
            CellHighlights.Add(highlight);
            return highlight;
        }

        /// <summary>
        /// Adds one new cell highlight per cell, in list order. Each cell is cast to
        /// ClientGridCell, so the list must hold only that type.
        /// </summary>
        public static AreaFillHighlight CreateAreaFillHighlight(List<GridCell> gridCells, Color colour)
        {
            var highlight = new AreaFillHighlight(gridCells);
            foreach (ClientGridCell cell in gridCells)
            {
                highlight.CellHighlights.Add(CreateCellHighlight(cell));
            }
            return highlight;
        }

        public static void RemoveAreaFillHighlight(AreaFillHighlight highlight)
        {
            foreach (var cellHighlight in highlight.CellHighlights)
                RemoveCellHighlight(cellHighlight);
            highlight.CellHighlights.Clear();
        }

        /// <summary>
        /// Bit d is set when neighbour d is missing or outside the area. For example, a cell whose
        /// neighbours 0, 1 and 2 lie inside the area gets mask 0b111000 = 56.
        /// </summary>
        public static AreaOutlineHighlight CreateAreaOutlineHighlight(Dictionary<GridCell, int> cellDistancePairs)
        {
            List<int> edgeMasks = new List<int>();

            foreach (var cellDistancePair in cellDistancePairs)
            {
                var cell = cellDistancePair.Key;

                int mask = 0;

                var neighbours = cell.Neighbours;
                for (int direction = 0; direction < 6; direction++)
                {
                    if (neighbours[direction] == null || !cellDistancePairs.ContainsKey(neighbours[direction]))
                        mask |= 1 << (direction & 31);
                }

                edgeMasks.Add(mask);
            }


            // BuildGeometry walks the same unchanged dictionary, so its i-th entry lines up with
            // edgeMasks[i].
            return BuildGeometry(cellDistancePairs, edgeMasks);
        }

        private static AreaOutlineHighlight BuildGeometry(Dictionary<GridCell, int> cellDistancePairs, List<int> edgeMasks)
        {
            var mesh = new Mesh();

            var verts = new List<Vector3>();
            var tris = new List<int>();
            var UVs = new List<Vector2>();

            int index = 0;
            foreach (var cellDistancePair in cellDistancePairs)
            {

                // Keys must be ClientGridCell instances for this cast to succeed.
                ClientGridCell cell = (ClientGridCell)cellDistancePair.Key;
                int mask = edgeMasks[index];

                var cellPosition = cell.Position;


                for (int direction = 0; direction < 6; direction++)
                {
                    // Cells fully surrounded by the area have mask 0 and add no geometry.
                    if ((mask & (1 << direction)) != 0)
                    {
                        //Triangles
                        for (int i = 0; i < masterTris.Length; ++i)
                        {
                            // Indices are added before this quad's vertices, so verts.Count is the
                            // quad's base index. For example, after two quads the base is 8,
                            // giving 8, 9, 10, 8, 10, 11.
                            tris.Add(verts.Count + masterTris[i]);
                        }

                        for (int i = 0; i < masterVerts.Length; ++i)
                        {
                            var rotation = new Quaternion();
                            // Turns the quad to face its side, so direction 0 gives 90 degrees and
                            // direction 1 gives 30.
                            rotation.eulerAngles = new Vector3(0, 90 - direction * 60, 0);

                            var newPosition = (rotation * masterVerts[i]);
                            // Only x and z are scaled. The strip keeps a height of ±2 world units
                            // whatever the cell size.
                            newPosition.x *= ClientRealm.TerrainSettings.CellTotalWidth * 0.5f;
                            newPosition.z *= ClientRealm.TerrainSettings.CellTotalWidth * 0.5f;

                            // Moves the quad half a cell width outward along the direction, onto
                            // that side of the hex.
                            newPosition += ClientHexDirection.HexDirectionVector(direction) * ClientRealm.TerrainSettings.CellTotalWidth * 0.5f;

                            verts.Add(cellPosition + newPosition);
                            UVs.Add(masterUVs[i]);
                        }
                    }
                }
                index++;

            }

            mesh.vertices = verts.ToArray();
            mesh.triangles = tris.ToArray();
            mesh.uv = UVs.ToArray();

            mesh.RecalculateBounds();
            mesh.RecalculateNormals();

            var gameObject = new GameObject("Highlight_" + (AreaHighlights.Count + 1));

            var meshFilter = gameObject.AddComponent<MeshFilter>();
            meshFilter.mesh = mesh;

            var meshRenderer = gameObject.AddComponent<MeshRenderer>();
            meshRenderer.material = ClientRealm.RealmUISettings.AreaHighlightMaterial;
            meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            meshRenderer.receiveShadows = false;

            // The new object starts at the origin and is raised by the mesh's half-height in y.
            var goPos = gameObject.transform.position;
            goPos.y += mesh.bounds.extents.y;
            gameObject.transform.position = goPos;

            var highlight = new AreaOutlineHighlight(new List<GridCell>(cellDistancePairs.Keys), gameObject);
            AreaHighlights.Add(highlight);

            return highlight;
        }
    }
}
