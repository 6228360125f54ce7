/*
 * Merges many small grass objects into a few camera-facing meshes. BatchingGrass splits the
 * children of each added grass root across a 5 by 5 grid of BatchingGrassGroup cells. Each group
 * bakes its items into one mesh, with vertices turned toward the main camera and triangles sorted
 * far to near for transparent drawing. Removing grass rebuilds the affected groups at once.
 * CreateGrassMesh only marks groups dirty, and Update later rebuilds the dirty ones the main
 * camera can see.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    public class BatchingGrassGroup
    {
        private Vector3 m_extraUp;
        private GameObject m_lastObject;
        /// <summary>
        /// Grass items held by this cell; the float in each pair is the claimed flag set by
        /// CreateGroups.
        /// </summary>
        private List<Pair<float, GameObject>> m_listGrass = new List<Pair<float, GameObject>>();
        private Bounds m_bounds;
        private bool m_shadows;

        public BatchingGrassGroup(Bounds bounds)
        {
            m_bounds = bounds;
            // A new group starts dirty so its first visible Update builds the mesh.
            Dirty = true;
        }

        public Bounds Bounds { get { return m_bounds; } }
        public bool Dirty { get; private set; }

        public void AddGrass(Pair<float, GameObject> item)
        {
            m_listGrass.Add(item);
        }

        public void RemoveGrassInRadius(Vector3 pos, float radius)
        {
            float sqrRadius = radius * radius;
            // A match is replaced by the last item and the list shrinks, then i steps back so the
            // moved item is tested too; item order is not kept.
            for (int i = 0; i < m_listGrass.Count; ++i)
            {
                float sqrMagnitude = (m_listGrass[i].Second.transform.position - pos).sqrMagnitude;
                if (sqrMagnitude < sqrRadius)
                {
                    int last = m_listGrass.Count - 1;
                    m_listGrass[i] = m_listGrass[last];
                    m_listGrass.RemoveAt(last);
                    --i;
                }
            }

            // The mesh is rebuilt at once with the main camera and the extraUp stored by the last
            // CreateGrassMesh.
            DestroyGrassMesh();
            CreateGrassMesh(Camera.main, m_extraUp);
        }

        public void DestroyGrassMesh()
        {
            if (m_lastObject != null)
            {
                // This group created the mesh, material and object, so all three are destroyed
                // here.
                Object.Destroy(m_lastObject.GetComponent<MeshFilter>().mesh);
                Object.Destroy(m_lastObject.GetComponent<MeshRenderer>().sharedMaterial);
                Object.Destroy(m_lastObject);
            }
            Dirty = true;
        }

        public void CreateGrassMesh(Camera camera, Vector3 extraUp)
        {
            Dirty = false;
            if (m_listGrass.Count > 0)
            {
                List<Vector3> vertices = new List<Vector3>();
                List<Color> colors = new List<Color>();
                List<Vector2> uvs = new List<Vector2>();
                List<int> tris = new List<int>();

                // Every item shares the first item's material, cloned so the render queue set
                // below leaves the source material unchanged.
                Material mat = Object.Instantiate(m_listGrass[0].Second.GetComponent<Renderer>().material) as Material;

                //First of all construct a list of triangle with the index pointing in the vertices list, and then sort it
                List<FaceSort> lFaces = new List<FaceSort>();
                Vector3 pos = Vector3.zero;

                foreach (var itemPair in m_listGrass)
                {
                    GameObject item = itemPair.Second;

                    Mesh cur = item.GetComponent<MeshFilter>().mesh;
                    
                    int actualSize = vertices.Count;
                    for (int i = 0; i < cur.vertices.Length; i++)
                    {
                        Vector3 v = cur.vertices[i];
                        // Each local vertex axis maps onto the camera's right, up (tilted by
                        // extraUp and normalised) and forward vectors, so the blades face the
                        // camera as it stood at build time; pos sums these offsets.
                        Vector3 tempVertex = v.x * camera.transform.right + v.y * (camera.transform.up + extraUp).normalized + v.z * camera.transform.forward;
                        pos += tempVertex;

                        Vector3 vertex = item.transform.position + tempVertex;
                        vertices.Add(vertex);
                        // Vertex colour marks vertices above the item's local origin white and
                        // those at or below it black.
                        colors.Add(cur.vertices[i].y > 0 ? Color.white : Color.black);
                        uvs.Add(cur.uv[i]);
                    }
                    
                    pos /= cur.vertices.Length;

                    for (int i = 0; i < cur.triangles.Length; i += 3)
                    {
                        FaceSort fs = new FaceSort();
                        // Triangle indices are shifted by the vertex count before this item so
                        // they point at this item's vertices in the merged list.
                        fs.indices[0] = cur.triangles[i + 0] + actualSize;
                        fs.indices[1] = cur.triangles[i + 1] + actualSize;
                        fs.indices[2] = cur.triangles[i + 2] + actualSize;
                        // Each face's sort key is the mean viewport depth of its three vertices.
                        fs.averageZ = (camera.WorldToViewportPoint(vertices[fs.indices[0]]).z +
                                       camera.WorldToViewportPoint(vertices[fs.indices[1]]).z +
                                       camera.WorldToViewportPoint(vertices[fs.indices[2]]).z) / 3;
                        lFaces.Add(fs);
                    }
                }

                // Sorted by falling depth so farther triangles come first and nearer ones draw
                // over them.
                lFaces.Sort(FaceSortComparison);
                foreach (FaceSort faceSort in lFaces)
                {
                    tris.Add(faceSort.indices[0]);
                    tris.Add(faceSort.indices[1]);
                    tris.Add(faceSort.indices[2]);
                }

                GameObject batchingGrass = new GameObject("Grass_" + camera.gameObject.name);
                Mesh mesh = batchingGrass.AddComponent<MeshFilter>().mesh;
                MeshRenderer mr = batchingGrass.AddComponent<MeshRenderer>();
                mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                mr.material = mat;
                // Render queue is 4000 plus the whole-unit distance of pos along the camera's
                // forward axis.
                mr.material.renderQueue = 4000 + (int)(Vector3.Dot(pos - camera.transform.position, camera.transform.forward));

                mesh.vertices = vertices.ToArray();
                mesh.colors = colors.ToArray();
                mesh.uv = uvs.ToArray();
                mesh.triangles = tris.ToArray();
                m_lastObject = batchingGrass;
                m_lastObject.GetComponent<MeshRenderer>().receiveShadows = m_shadows;
            }
            else
            {
                // With no items no object is built, and the group stays clean until marked dirty
                // again.
                m_lastObject = null;
            }
            m_extraUp = extraUp;
        }

        public void EnableShadows(bool b)
        {
            // Kept so meshes built later get the same setting, then applied to the current mesh if
            // one exists.
            m_shadows = b;
            if (m_lastObject != null)
            {
                m_lastObject.GetComponent<MeshRenderer>().receiveShadows = m_shadows;
            }
        }
        private int FaceSortComparison(FaceSort left, FaceSort right)
        {
            // Never returns zero; the greater depth sorts first.
            return left.averageZ > right.averageZ ? -1 : 1;
        }

        class FaceSort //This class is for sorting trasparent stuffs
        {
            public int[] indices = new int[3];
            public float averageZ;
        }
    }

    public class BatchingGrass
    {
        private Vector3 m_ExtraUp;
        private List<BatchingGrassGroup> m_GrassGroup = new List<BatchingGrassGroup>();
        private Bounds m_bounds;

        public BatchingGrass()
        {
            // The negative size puts min above max, so the first Encapsulate collapses the box
            // onto that point for positions within 5000 of the origin.
            m_bounds = new Bounds(Vector3.zero, Vector3.one * -10000.0f);
        }

        public void Destroy()
        {
            foreach (var g in m_GrassGroup)
            {
                g.DestroyGrassMesh();
            }
            m_GrassGroup.Clear();
        }

        public void AddGrass(GameObject go)
        {
            // Each direct child of go is one grass item; the overall bounds grow to include it,
            // and it starts unclaimed with -1.
            if (go != null)
            {
                List<Pair<float, GameObject>> childList = new List<Pair<float, GameObject>>();

                for (int i = 0; i < go.transform.childCount; ++i)
                {
                    var objectList = go.transform.GetChild(i);
                    m_bounds.Encapsulate(objectList.position);
                    childList.Add(new Pair<float, GameObject>(-1.0f, objectList.gameObject));
                }
                // Each call adds another 25 groups, sized from the bounds built up over all calls
                // so far.
                CreateGroups(childList);
            }
        }

        public void RemoveGrassInRadius(Vector3 pos, float radius)
        {
            // Test with nice bounds
            foreach (var g in m_GrassGroup)
            {
                // XZ test against the group bounds widened by radius; only groups that pass are
                // searched item by item.
                if (pos.x > g.Bounds.min.x - radius)
                {
                    if (pos.x < g.Bounds.max.x + radius)
                    {
                        if (pos.z > g.Bounds.min.z - radius)
                        {
                            if (pos.z < g.Bounds.max.z + radius)
                            {
                                g.RemoveGrassInRadius(pos, radius);
                            }
                        }
                    }
                }
            }
        }

        public void Update()
        {
            foreach (var g in m_GrassGroup)
            {
                // Only dirty groups inside the main camera frustum are rebuilt; hidden dirty
                // groups wait until they come into view.
                Plane[] cameraFrustum = GeometryUtility.CalculateFrustumPlanes(Camera.main);
                if (GeometryUtility.TestPlanesAABB(cameraFrustum, g.Bounds))
                {
                    if (g.Dirty)
                    {
                        g.DestroyGrassMesh();
                        g.CreateGrassMesh(Camera.main, m_ExtraUp);
                    }
                }
            }
        }

        public void CreateGrassMesh(Vector3 extraUp)
        {
            // Builds nothing itself: it stores extraUp and destroys every mesh, which marks each
            // group dirty for Update to rebuild.
            m_ExtraUp = extraUp;
            foreach (var g in m_GrassGroup)
            {
                g.DestroyGrassMesh();
            }
        }

        private void CreateGroups(List<Pair<float, GameObject>> listGrass)
        {
            // Cell size is 1.25 times the bounds extent divided by 5, plus 0.1; an X extent of 40
            // gives 10.1. Centres sit at min plus whole multiples of that size, so each cell
            // reaches half a cell either side.
            Vector3 dim = (m_bounds.max - m_bounds.min) * 1.25f;
            dim = new Vector3(dim.x / 5 + 0.1f , dim.y * 10, dim.z / 5 + 0.1f);
            for (int z = 0; z < 5; ++z)
            {
                for (int x = 0; x < 5; ++x)
                {
                    Bounds b = new Bounds(m_bounds.min + new Vector3(dim.x * x, dim.y * 0.5f, dim.z * z), dim);
                    // Cell height is then fixed to -100..100 so only X and Z decide membership.
                    b.max = new Vector3(b.max.x, 100.0f, b.max.z);
                    b.min = new Vector3(b.min.x, -100.0f, b.min.z);

                    BatchingGrassGroup bgg = new BatchingGrassGroup(b);
                    foreach (var g in listGrass)
                    {
                        // An item is taken by the first cell containing it, so one on a shared
                        // edge joins only one group.
                        if (g.First <= 0.0f && b.Contains(g.Second.transform.position))
                        {
                            g.First = 1.0f;
                            bgg.AddGrass(g);
                        }
                    }
                    m_GrassGroup.Add(bgg);
                }
            }
            // Items that no cell contained are marked claimed as well and belong to no group.
            foreach (var g in listGrass)
            {
                if (g.First <= 0.0f)
                {
                    g.First = 1.0f;
                }
            }
        }

        public void EnableShadows(bool b)
        {
            foreach (var g in m_GrassGroup)
            {
                g.EnableShadows(b);
            }
        }
    }
}
