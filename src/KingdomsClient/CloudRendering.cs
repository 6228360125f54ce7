/*
 * Builds and owns the layered cloud mesh that surrounds the open regions of the map. The
 * constructor creates one GameObject per quality-defined slice. With several slices, each one gets
 * a stacked height, its own render queue and a child object with a second renderer.
 * GenerateCloudGeometry builds the geometry once from the region grid and the open-region boundary
 * polygon. It then assigns the same mesh, and the same child mesh, to every slice, so slices
 * differ only in material and position. Vertex alpha is cleared near the boundary except where a
 * vertex lies inside shapes grown from closed regions that border open ones, and fully transparent
 * triangles are dropped.
 */
using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public class CloudRendering
    {
        #region Public Methods

        public CloudRendering(HexGrid hexGrid, Transform parent)
        {
            // The slice count comes from the platform quality settings. Each slice gets its own
            // instantiated copy of the cloud material, so the per-slice shader values set below
            // stay on that copy.
            int cloudSlices = Client.PlatformQualitySettings.CloudSlices;
            m_gameObjects = new GameObject[cloudSlices];
            for (int i = 0; i < cloudSlices; ++i)
            {
                var go = new GameObject("Clouds " + i);
                go.transform.parent = parent;
                go.AddComponent<MeshFilter>();
                var renderer = go.AddComponent<MeshRenderer>();
                renderer.material = Object.Instantiate(ClientRealm.CloudSettings.Material);

                // A single slice keeps the configured material and only the configured position
                // offset. More than one slice switches to the slider shader and stacks the slices
                // upward.
                if (cloudSlices == 1)
                {
                    go.transform.position += new Vector3(ClientRealm.CloudSettings.PositionOffsetX,
                                                         ClientRealm.CloudSettings.PositionOffsetY,
                                                         ClientRealm.CloudSettings.PositionOffsetZ);
                }
                else
                {
                    renderer.material.shader = Shader.Find("TWD/CloudSlidersShader");
                    // Each slice takes two render-queue slots: the slice uses 9500 + 2i and its
                    // child uses 9500 + 2i - 1. For i = 2 the child draws at 9503, just before the
                    // slice at 9504, and higher slices draw after lower ones.
                    renderer.material.renderQueue = 9500 + i * 2;
                    renderer.material.SetFloat("_ColorMod", 0.9f);
                    renderer.material.SetFloat("_AlphaMod", 0.3f);
                    // One random _Plus value in [0, 5] is shared by the slice and its child, so
                    // both layers of a slice use the same value.
                    var plus = Random.Range(0f, 5f);
                    renderer.material.SetFloat("_Plus", plus);
                    // Slices rise 1.5 units apart above a 2.4 unit base, so slice 2 sits at
                    // PositionOffsetY + 5.4.
                    go.transform.position += new Vector3(ClientRealm.CloudSettings.PositionOffsetX,
                                                         ClientRealm.CloudSettings.PositionOffsetY + 2.4f + i * 1.5f,
                                                         ClientRealm.CloudSettings.PositionOffsetZ);
                    // A freshly created object has no children, so in this branch every slice gets
                    // exactly one child. GenerateCloudGeometry relies on that child to hold the
                    // low mesh.
                    if (go.transform.childCount == 0)
                    {
                        var child = new GameObject("CloudChild");
                        child.transform.parent = go.transform;
                        child.transform.localPosition = Vector3.zero;
                        child.AddComponent<MeshFilter>();
                        var childRenderer = child.AddComponent<MeshRenderer>();
                        childRenderer.material = Object.Instantiate(ClientRealm.CloudSettings.Material);
                        childRenderer.material.shader = Shader.Find("TWD/CloudSlidersShader");
                        childRenderer.material.renderQueue = 9500 + i * 2 - 1;
                        childRenderer.material.SetFloat("_ColorMod", 0.9f);
                        childRenderer.material.SetFloat("_AlphaMod", 0.3f);
                        childRenderer.material.SetFloat("_Plus", plus);
                        childRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                        childRenderer.receiveShadows = false;
                    }
                }

                renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                renderer.receiveShadows = false;

                // Every iteration stores the same grid. GenerateCloudGeometry reads the region
                // layout from it.
                m_regionGrid = (ClientRegionGrid)hexGrid.RegionGrid;
                m_gameObjects[i] = go;
            }

            SeasonChange();
        }

        public void SeasonChange()
        {
        }

        /// <summary>
        /// Destroys every slice object, together with its child, and the shared high mesh. Because
        /// m_gameObjects is then null, GenerateCloudGeometry cannot be called afterwards.
        /// </summary>
        public void Destroy()
        {
            foreach (var meshFilter in m_gameObjects)
            {
                Object.Destroy(meshFilter);
            }

            Object.Destroy(m_mesh);

            m_gameObjects = null;
            if (m_boundaryPolygon != null)
            {
                m_boundaryPolygon.Clear();
            }
        }

        /// <summary>
        /// Rebuilds the geometry for all slices. Mesh references are cleared first, so that when
        /// the private overload reads MeshFilter.mesh on slice 0, Unity creates a new empty mesh
        /// for it.
        /// </summary>
        public void GenerateCloudGeometry()
        {
            foreach (var go in m_gameObjects)
            {
                go.GetComponent<MeshFilter>().mesh = null;
                if (go.transform.childCount != 0)
                {
                    go.transform.GetChild(0).GetComponent<MeshFilter>().mesh = null;
                }
            }

            // Every slice pointed to this mesh, so it is destroyed once here before being
            // replaced.
            if (m_mesh != null)
            {
                Object.Destroy(m_mesh);
            }

            // Geometry is built once from slice 0 and then shared. Every slice gets m_mesh and
            // every child gets m_meshLow, so all slices render identical shapes at different
            // heights.
            GenerateCloudGeometry(m_gameObjects[0]);
            foreach (var go in m_gameObjects)
            {
                go.GetComponent<MeshFilter>().mesh = m_mesh;
                if (go.transform.childCount != 0)
                {
                    go.transform.GetChild(0).GetComponent<MeshFilter>().mesh = m_meshLow;
                }
            }
        }

        /// <summary>
        /// Works in stages: quads over closed regions next to open ones, three rings derived from
        /// the open-region boundary, per-vertex alpha from those quads, removal of invisible
        /// triangles, and finally either one mesh or a high/low split by triangle size.
        /// </summary>
        private void GenerateCloudGeometry(GameObject go)
        {
            // Integer polygons in Clipper units: world coordinates are multiplied by 100000, so
            // 30000000 is 300 world units.
            var newRegionPolygon = new List<List<ClipperLib.IntPoint>>();
            for (int y = 0; y < m_regionGrid.RegionCountY; ++y)
            {
                for (int x = 0; x < m_regionGrid.RegionCountX; ++x)
                {
                    Region region = m_regionGrid.Regions[x + y * m_regionGrid.RegionCountX];
                    // Only open regions are examined. Each closed, non-null neighbour adds one
                    // quad, so a closed region bordering two open regions contributes two quads.
                    if (region.IsOpen)
                    {
                        for (int i = 0; i < region.Neighbours.Length; ++i)
                        {
                            Region neighbour = region.Neighbours[i];
                            if (neighbour == null)
                            {
                                continue;
                            }

                            if (neighbour.IsOpen)
                            {
                                continue;
                            }

                            // Neighbour slots 0 to 3 are read as left, right, bottom and top,
                            // matching the case labels below.
                            Region left = neighbour.Neighbours[0];
                            Region right = neighbour.Neighbours[1];
                            Region bottom = neighbour.Neighbours[2];
                            Region top = neighbour.Neighbours[3];

                            // Each shift starts at plus or minus 300 units and flips sign when the
                            // closed neighbour's own neighbour on that side is open. This moves
                            // the matching far corner of the quad the other way along the edge.
                            float leftShift = 30000000;
                            float rightShift = 30000000;
                            float bottomShift = -30000000;
                            float topShift = -30000000;

                            if (left != null && left.IsOpen)
                            {
                                leftShift = -30000000;
                            }

                            if (right != null && right.IsOpen)
                            {
                                rightShift = -30000000;
                            }

                            if (bottom != null && bottom.IsOpen)
                            {
                                bottomShift = 30000000;
                            }

                            if (top != null && top.IsOpen)
                            {
                                topShift = 30000000;
                            }

                            // Corners come from the open region's cell range: region (x, y) spans
                            // cells x*RegionCellCountX to (x+1)*RegionCellCountX on one axis, and
                            // likewise with RegionCellCountY on the other.
                            var lbCorner = ClientHexGrid.Cell2DPosition(m_regionGrid.WorldCellSizeX, x * m_regionGrid.RegionCellCountX, y * m_regionGrid.RegionCellCountY);
                            var ltCorner = ClientHexGrid.Cell2DPosition(m_regionGrid.WorldCellSizeX, x * m_regionGrid.RegionCellCountX, (y + 1) * m_regionGrid.RegionCellCountY);
                            var rtCorner = ClientHexGrid.Cell2DPosition(m_regionGrid.WorldCellSizeX, (x + 1) * m_regionGrid.RegionCellCountX, (y + 1) * m_regionGrid.RegionCellCountY);
                            var rbCorner = ClientHexGrid.Cell2DPosition(m_regionGrid.WorldCellSizeX, (x + 1) * m_regionGrid.RegionCellCountX, y * m_regionGrid.RegionCellCountY);

                            var first = new ClipperLib.IntPoint();
                            var second = new ClipperLib.IntPoint();
                            var third = new ClipperLib.IntPoint();
                            var fourth = new ClipperLib.IntPoint();

                            // i is the side of the open region on which the closed neighbour lies.
                            // Each case anchors the quad on the open region's corners and places
                            // the other two points 300 units away, adjusted by the shifts.
                            switch (i)
                            {
                                case 0: //Neigbour from left side...
                                    first = new ClipperLib.IntPoint((long)(rbCorner.x * 100000f), (long)rbCorner.z * 100000L);
                                    second = new ClipperLib.IntPoint((long)(rbCorner.x * 100000f + 30000000), (long)(rbCorner.z * 100000f + topShift));
                                    third = new ClipperLib.IntPoint((long)(rbCorner.x * 100000f + 30000000), (long)(rtCorner.z * 100000f + rightShift));
                                    fourth = new ClipperLib.IntPoint((long)(rbCorner.x * 100000f), (long)rtCorner.z * 100000L);
                                    break;
                                case 1: //Neigbour from right side...
                                    first = new ClipperLib.IntPoint((long)(ltCorner.x * 100000f), (long)ltCorner.z * 100000L);
                                    second = new ClipperLib.IntPoint((long)(rtCorner.x * 100000f), (long)rtCorner.z * 100000L);
                                    third = new ClipperLib.IntPoint((long)(rtCorner.x * 100000f + leftShift), (long)(rtCorner.z * 100000f + 30000000));
                                    fourth = new ClipperLib.IntPoint((long)(ltCorner.x * 100000f + bottomShift), (long)(ltCorner.z * 100000f + 30000000));
                                    break;
                                case 2: //Neigbour from bottom side...
                                    first = new ClipperLib.IntPoint((long)(lbCorner.x * 100000f), (long)lbCorner.z * 100000L);
                                    second = new ClipperLib.IntPoint((long)(lbCorner.x * 100000f - 30000000), (long)(lbCorner.z * 100000f + topShift));
                                    third = new ClipperLib.IntPoint((long)(lbCorner.x * 100000f - 30000000), (long)(ltCorner.z * 100000f + rightShift));
                                    fourth = new ClipperLib.IntPoint((long)(lbCorner.x * 100000f), (long)ltCorner.z * 100000L);
                                    break;
                                case 3: //Neigbour from top side...
                                    first = new ClipperLib.IntPoint((long)(lbCorner.x * 100000f), (long)lbCorner.z * 100000L);
                                    second = new ClipperLib.IntPoint((long)(rbCorner.x * 100000f), (long)rbCorner.z * 100000L);
                                    third = new ClipperLib.IntPoint((long)(rbCorner.x * 100000f + leftShift), (long)(rbCorner.z * 100000f - 30000000));
                                    fourth = new ClipperLib.IntPoint((long)(lbCorner.x * 100000f + bottomShift), (long)(lbCorner.z * 100000f - 30000000));
                                    break;
                            }

                            var newRegion = new List<ClipperLib.IntPoint> { first, second, third, fourth };

                            // All quads are given positive orientation before offsetting, whatever
                            // order their case produced.
                            if (!ClipperLib.Clipper.Orientation(newRegion))
                            {
                                newRegion.Reverse();
                            }

                            newRegionPolygon.Add(newRegion);
                        }
                    }
                }
            }

            // Grows the quads by 1 world unit with mitred corners so touching quads overlap. It
            // then removes vertices within 1 unit of their neighbours and grows the result by a
            // further 100 units (1e7 / 100000).
            newRegionPolygon = ClipperLib.Clipper.OffsetPolygons(newRegionPolygon, 100000d, ClipperLib.JoinType.jtMiter);
            newRegionPolygon = ClipperLib.Clipper.CleanPolygons(newRegionPolygon, 100000d);
            newRegionPolygon = ClipperLib.Clipper.OffsetPolygons(newRegionPolygon, 1e+07);
            var newRegionPolygonVectors = new List<List<Vector3>>();
            foreach (var polyRegion in newRegionPolygon)
            {
                // Converted back to world space with the same 100000 scale. These shapes decide
                // which cloud vertices stay visible.
                newRegionPolygonVectors.Add(TerrainUtilities.CreatePolygonFromVertices(polyRegion, 100000));
            }

            m_boundaryPolygon = new List<Vector3>(m_regionGrid.OpenRegionPolygon);
            // A size of -10000 makes the initial min +5000 and max -5000 on each axis. Encapsulate
            // then takes the extent from the points rather than from the origin, as long as they
            // lie within that range.
            var boundaryPolygonBounds = new Bounds(Vector3.zero, Vector3.one * -10000f);
            foreach (var p in m_boundaryPolygon)
            {
                boundaryPolygonBounds.Encapsulate(p);
            }

            // Three copies of the boundary become the three rings of the cloud band. All three are
            // shifted by PositionOffsetZ and each is extruded by its own distance.
            var polygon0 = new List<Vector3>(m_boundaryPolygon);
            var polygon1 = new List<Vector3>(m_boundaryPolygon);
            var polygon2 = new List<Vector3>(m_boundaryPolygon);

            TerrainUtilities.OffsetPolygon(ref polygon0, new Vector3(0f, 0f, ClientRealm.CloudSettings.PositionOffsetZ));
            TerrainUtilities.OffsetPolygon(ref polygon1, new Vector3(0f, 0f, ClientRealm.CloudSettings.PositionOffsetZ));
            TerrainUtilities.OffsetPolygon(ref polygon2, new Vector3(0f, 0f, ClientRealm.CloudSettings.PositionOffsetZ));

            TerrainUtilities.ExtrudePolygon(ref polygon0, ClientRealm.CloudSettings.ExtrusionDistance1);
            TerrainUtilities.ExtrudePolygon(ref polygon1, ClientRealm.CloudSettings.ExtrusionDistance2);
            TerrainUtilities.ExtrudePolygon(ref polygon2, ClientRealm.CloudSettings.ExtrusionDistance3);

            const int unitsPerVertice = 50;
            // One subdivision unit per 50 world units of the boundary's maximum x; with max.x =
            // 2000 the value is 40.
            int ringSize = (int)(boundaryPolygonBounds.max.x / unitsPerVertice);
            TerrainUtilities.SubdividePolygon(ref polygon0, ringSize, true);
            TerrainUtilities.SubdividePolygon(ref polygon1, ringSize, true);
            TerrainUtilities.SubdividePolygon(ref polygon2, ringSize, true);
            // Only rings 1 and 2 are smoothed; ring 0 keeps its subdivided shape.
            TerrainUtilities.SmoothPolygon(ref polygon1, 1);
            TerrainUtilities.SmoothPolygon(ref polygon2, 1);

            // Appending the first point closes each ring with a duplicate vertex, which lets
            // CreateIndices stitch the seam without wrapping indices.
            polygon0.Add(polygon0[0]);
            polygon1.Add(polygon1[0]);
            polygon2.Add(polygon2[0]);

            var vertices = new List<Vector3>();
            vertices.AddRange(polygon0);
            vertices.AddRange(polygon1);
            vertices.AddRange(polygon2);

            var indices = new List<int>();

            // Indices treat all three rings as polygon0.Count long, so subdivision must leave the
            // three rings with equal counts; the tangent loops below assume the same.
            indices.AddRange(CreateIndices(polygon0.Count, 3));

            var colors = new List<Color>(polygon0.Count + polygon1.Count + polygon2.Count);

            // Rings 0 and 1 start opaque and ring 2 starts transparent, so the band fades out
            // toward ring 2.
            for (int i = 0; i < polygon0.Count; ++i)
            {
                colors.Add(new Color(1f, 1f, 1f, 1f));
            }

            for (int i = 0; i < polygon1.Count; ++i)
            {
                colors.Add(new Color(1f, 1f, 1f, 1f));
            }

            for (int i = 0; i < polygon2.Count; ++i)
            {
                colors.Add(new Color(1f, 1f, 1f, 0f));
            }

            for (int i = 0; i < vertices.Count; ++i)
            {
                bool alpha = false;
                // Vertices left of max.x - 32 and below min.z + 100 are hidden before the region
                // test is even tried.
                if (vertices[i].x < boundaryPolygonBounds.max.x - 32f)
                {
                    if (vertices[i].z < boundaryPolygonBounds.min.z + 100f)
                    {
                        colors[i] = new Color(colors[i].r, colors[i].g, colors[i].b, 0f);
                        continue;
                    }
                }

                // A vertex inside any of the grown shapes keeps its alpha.
                foreach (var newPoly in newRegionPolygonVectors)
                {
                    if (TerrainUtilities.IsPointInsidePolygon(newPoly, vertices[i]))
                    {
                        alpha = true;
                    }
                }

                // Otherwise the vertex is hidden only when it lies below both max.x + 1000 and
                // max.z + 1000. Vertices past either limit keep their alpha even outside the
                // shapes.
                if (!alpha)
                {
                    if (vertices[i].x < boundaryPolygonBounds.max.x + 1000f)
                    {
                        if (vertices[i].z < boundaryPolygonBounds.max.z + 1000f)
                        {
                            colors[i] = new Color(colors[i].r, colors[i].g, colors[i].b, 0f);
                        }
                    }
                }
            }

            // Each ring gets one constant tangent: ring 0 (0,0,1), ring 1 (0,1,0), ring 2 (1,0,0).
            var tangents = new List<Vector4>(polygon0.Count * 3);

            for (int i = 0; i < polygon0.Count; ++i)
            {
                tangents.Add(new Vector4(0f, 0f, 1f, 0f));
            }

            for (int i = 0; i < polygon0.Count; ++i)
            {
                tangents.Add(new Vector4(0f, 1f, 0f, 0f));
            }

            for (int i = 0; i < polygon0.Count; ++i)
            {
                tangents.Add(new Vector4(1f, 0f, 0f, 0f));
            }

            var normals = new List<Vector3>();
            normals.AddRange(TerrainUtilities.CreateNormalsFromPolygon(polygon0));
            normals.AddRange(TerrainUtilities.CreateNormalsFromPolygon(polygon1));
            normals.AddRange(TerrainUtilities.CreateNormalsFromPolygon(polygon2));

            // Maps old vertex indices to compacted ones; -1 marks a vertex not yet copied.
            var indicesForNormals = new int[vertices.Count];
            for (int i = 0; i < vertices.Count; ++i)
            {
                indicesForNormals[i] = -1;
            }

            var newIndices = new List<int>();
            var newVertices = new List<Vector3>();
            var newColors = new List<Color>();
            var newTangents = new List<Vector4>();
            var newNormals = new List<Vector3>();

            for (int i = 0; i < indices.Count; i += 3)
            {
                // A triangle is dropped only when all three corners are fully transparent; one
                // visible corner keeps it.
                if (colors[indices[i]].a <= 0f && colors[indices[i + 1]].a <= 0f && colors[indices[i + 2]].a <= 0f)
                {
                    continue;
                }

                // Vertices are copied in first-use order. If the first kept triangle is (5, 2, 9),
                // those vertices become 0, 1 and 2, and later triangles reuse the mapping.
                for (int j = 0; j < 3; ++j)
                {
                    if (indicesForNormals[indices[i + j]] < 0)
                    {
                        indicesForNormals[indices[i + j]] = newVertices.Count;
                        newVertices.Add(vertices[indices[i + j]]);
                        newColors.Add(colors[indices[i + j]]);
                        newTangents.Add(tangents[indices[i + j]]);
                        newNormals.Add(normals[indices[i + j]]);
                    }

                    newIndices.Add(indicesForNormals[indices[i + j]]);
                }
            }

            // With no child, which is the single-slice case, everything goes into one mesh taken
            // from the slice's MeshFilter.
            if (go.transform.childCount == 0)
            {
                m_mesh = go.GetComponent<MeshFilter>().mesh;
                m_mesh.Clear();
                m_mesh.vertices = newVertices.ToArray();
                m_mesh.triangles = newIndices.ToArray();
                m_mesh.colors = newColors.ToArray();
                m_mesh.tangents = newTangents.ToArray();
                m_mesh.normals = newNormals.ToArray();
            }
            else
            {
                var indices0 = new List<int>();
                var indices1 = new List<int>();
                // Triangles are split by edge length. With ExtrusionDistance1 = 100, any edge
                // longer than 50 units (2500 squared) sends the triangle to the main mesh,
                // otherwise it goes to the child's low mesh. Both meshes get the full vertex
                // arrays.
                float cornerRange = ClientRealm.CloudSettings.ExtrusionDistance1 * 0.5f;
                float cornerSqrRangeMax = cornerRange * cornerRange;

                for (int i = 0; i < newIndices.Count; i += 3)
                {
                    var v0 = newVertices[newIndices[i]];
                    var v1 = newVertices[newIndices[i + 1]];
                    var v2 = newVertices[newIndices[i + 2]];

                    if ((v0 - v1).sqrMagnitude > cornerSqrRangeMax || (v0 - v2).sqrMagnitude > cornerSqrRangeMax || (v2 - v1).sqrMagnitude > cornerSqrRangeMax)
                    {
                        indices0.Add(newIndices[i]);
                        indices0.Add(newIndices[i + 1]);
                        indices0.Add(newIndices[i + 2]);
                    }
                    else
                    {
                        indices1.Add(newIndices[i]);
                        indices1.Add(newIndices[i + 1]);
                        indices1.Add(newIndices[i + 2]);
                    }
                }

                m_mesh = go.GetComponent<MeshFilter>().mesh;
                m_mesh.Clear();
                m_mesh.vertices = newVertices.ToArray();
                m_mesh.triangles = indices0.ToArray();
                m_mesh.colors = newColors.ToArray();
                m_mesh.tangents = newTangents.ToArray();
                m_mesh.normals = newNormals.ToArray();

                m_meshLow = go.transform.GetChild(0).GetComponent<MeshFilter>().mesh;
                m_meshLow.Clear();
                m_meshLow.vertices = newVertices.ToArray();
                m_meshLow.triangles = indices1.ToArray();
                m_meshLow.colors = newColors.ToArray();
                m_meshLow.tangents = newTangents.ToArray();
                m_meshLow.normals = newNormals.ToArray();
            }
        }

        /// <summary>
        /// Builds a strip of two triangles per segment between each pair of consecutive rings of
        /// size points. With size 4 and 3 rings it emits 2 ring pairs × 3 quads × 2 triangles = 36
        /// indices; the first quad gives (1, 0, 4) and (1, 4, 5).
        /// </summary>
        private static IEnumerable<int> CreateIndices(int size, int rings)
        {
            var buffer = new List<int>();
            for (int j = 0; j < rings - 1; j++)
            {
                for (int i = 0; i < size - 1; i++)
                {
                    int topIndex1 = i;
                    int topIndex2 = i + 1;
                    if (topIndex2 > (size - 1))
                    {
                        topIndex2 = 0;
                    }

                    int offsetTop = j * size;
                    int offsetBottom = (j + 1) * size;
                    buffer.Add(topIndex2 + offsetTop);
                    buffer.Add(topIndex1 + offsetTop);
                    buffer.Add(topIndex1 + offsetBottom);
                    buffer.Add(topIndex2 + offsetTop);
                    buffer.Add(topIndex1 + offsetBottom);
                    buffer.Add(topIndex2 + offsetBottom);
                }
            }

            return buffer;
        }
        #endregion
        #region Properties

        private readonly ClientRegionGrid m_regionGrid; //For local access...
        /// <summary>
        /// Boundary copy from the last build, kept so Destroy can clear it.
        /// </summary>
        private List<Vector3> m_boundaryPolygon;
        /// <summary>
        /// Mesh shared by every slice; it is created through slice 0's MeshFilter and destroyed on
        /// rebuild and in Destroy.
        /// </summary>
        private Mesh m_mesh;
        /// <summary>
        /// Child-layer mesh holding the small triangles; it is only set when slices have children.
        /// </summary>
        private Mesh m_meshLow;
        /// <summary>
        /// One object per cloud slice, indexed by slice number.
        /// </summary>
        private GameObject[] m_gameObjects;
        #endregion
    }
}
