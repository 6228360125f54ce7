// Stand-in for the Unity engine (not the real engine): Mesh keeps its vertex data (the getters give copies,
// as the engine's do); bounds, normals and CombineMeshes are worked out for real. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] m_vertices = new Vector3[0];
        Vector3[] m_normals = new Vector3[0];
        Vector4[] m_tangents = new Vector4[0];
        Vector2[] m_uv = new Vector2[0];
        Vector2[] m_uv2 = new Vector2[0];
        Color[] m_colors = new Color[0];
        BoneWeight[] m_boneWeights = new BoneWeight[0];
        Matrix4x4[] m_bindposes = new Matrix4x4[0];
        List<int[]> m_subMeshes = new List<int[]> { new int[0] };
        Bounds m_bounds;

        public Vector3[] vertices { get { return Copy(m_vertices); } set { m_vertices = Copy(value); RecalculateBounds(); } }
        /// <summary>
        /// This setter, like those of tangents, uv, uv2, colors and boneWeights, takes an array of
        /// any length, unlike the engine, which rejects one whose size differs from vertexCount and
        /// logs an error.
        /// </summary>
        public Vector3[] normals { get { return Copy(m_normals); } set { m_normals = Copy(value); } }
        public Vector4[] tangents { get { return Copy(m_tangents); } set { m_tangents = Copy(value); } }
        public Vector2[] uv { get { return Copy(m_uv); } set { m_uv = Copy(value); } }
        public Vector2[] uv2 { get { return Copy(m_uv2); } set { m_uv2 = Copy(value); } }
        public Color[] colors { get { return Copy(m_colors); } set { m_colors = Copy(value); } }
        public BoneWeight[] boneWeights { get { return Copy(m_boneWeights); } set { m_boneWeights = Copy(value); } }
        public Matrix4x4[] bindposes { get { return Copy(m_bindposes); } set { m_bindposes = Copy(value); } }
        public int vertexCount { get { return m_vertices.Length; } }
        public Bounds bounds { get { return m_bounds; } set { m_bounds = value; } }

        public Color32[] colors32
        {
            get { return Array.ConvertAll(m_colors, c => (Color32)c); }
            set { m_colors = Array.ConvertAll(value ?? new Color32[0], c => (Color)c); }
        }

        // All sub-meshes' triangles together; setting them makes one sub-mesh.
        public int[] triangles
        {
            get
            {
                List<int> all = new List<int>();
                foreach (int[] t in m_subMeshes) all.AddRange(t);
                return all.ToArray();
            }
            // Unlike the engine, setting triangles here neither recalculates bounds nor rejects
            // indices outside the vertex array; this stub recalculates bounds only when vertices
            // are set.
            set { m_subMeshes = new List<int[]> { Copy(value) }; }
        }

        public int subMeshCount
        {
            get { return m_subMeshes.Count; }
            set
            {
                while (m_subMeshes.Count < value) m_subMeshes.Add(new int[0]);
                if (m_subMeshes.Count > value) m_subMeshes.RemoveRange(value, m_subMeshes.Count - value);
            }
        }

        public int[] GetTriangles(int submesh) { return Copy(m_subMeshes[submesh]); }

        public void Clear()
        {
            m_vertices = new Vector3[0]; m_normals = new Vector3[0]; m_tangents = new Vector4[0];
            m_uv = new Vector2[0]; m_uv2 = new Vector2[0]; m_colors = new Color[0];
            m_boneWeights = new BoneWeight[0]; m_bindposes = new Matrix4x4[0];
            m_subMeshes = new List<int[]> { new int[0] };
            m_bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (m_vertices.Length == 0) { m_bounds = new Bounds(); return; }
            Vector3 min = m_vertices[0], max = m_vertices[0];
            foreach (Vector3 v in m_vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            m_bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        // Area-weighted face normals summed at each vertex.
        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[m_vertices.Length];
            int[] t = triangles;
            for (int i = 0; i + 2 < t.Length; i += 3)
            {
                Vector3 face = Vector3.Cross(m_vertices[t[i + 1]] - m_vertices[t[i]], m_vertices[t[i + 2]] - m_vertices[t[i]]);
                n[t[i]] += face; n[t[i + 1]] += face; n[t[i + 2]] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_normals = n;
        }

        // Appends every instance's mesh (moved by its matrix when useMatrices) into this one.
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            List<Vector3> verts = new List<Vector3>(), norms = new List<Vector3>();
            List<Vector4> tans = new List<Vector4>();
            List<Vector2> uvs = new List<Vector2>(), uvs2 = new List<Vector2>();
            List<Color> cols = new List<Color>();
            List<int[]> subs = new List<int[]>();
            List<int> merged = new List<int>();
            foreach (CombineInstance ci in combine)
            {
                Mesh m = ci.mesh;
                if (m == null) continue;
                Matrix4x4 mat = useMatrices ? ci.transform : Matrix4x4.identity;
                int offset = verts.Count, count = m.m_vertices.Length;
                foreach (Vector3 v in m.m_vertices) verts.Add(mat.MultiplyPoint3x4(v));
                foreach (Vector3 v in Fill(m.m_normals, count, Vector3.zero)) norms.Add(mat.MultiplyVector(v).normalized);
                foreach (Vector4 v in Fill(m.m_tangents, count, Vector4.zero))
                {
                    Vector3 d = mat.MultiplyVector(v).normalized;
                    tans.Add(new Vector4(d.x, d.y, d.z, v.w));
                }
                uvs.AddRange(Fill(m.m_uv, count, Vector2.zero));
                uvs2.AddRange(Fill(m.m_uv2, count, Vector2.zero));
                cols.AddRange(Fill(m.m_colors, count, Color.white));
                int[] src = m.m_subMeshes[Math.Min(ci.subMeshIndex, m.m_subMeshes.Count - 1)];
                int[] moved = Array.ConvertAll(src, i => i + offset);
                if (mergeSubMeshes) merged.AddRange(moved); else subs.Add(moved);
            }
            Clear();
            m_vertices = verts.ToArray(); m_normals = norms.ToArray(); m_tangents = tans.ToArray();
            m_uv = uvs.ToArray(); m_uv2 = uvs2.ToArray(); m_colors = cols.ToArray();
            m_subMeshes = mergeSubMeshes || subs.Count == 0 ? new List<int[]> { merged.ToArray() } : subs;
            RecalculateBounds();
        }

        static T[] Fill<T>(T[] values, int count, T fallback)
        {
            if (values.Length == count) return values;
            T[] filled = new T[count];
            for (int i = 0; i < count; i++) filled[i] = i < values.Length ? values[i] : fallback;
            return filled;
        }

        static T[] Copy<T>(T[] values) { return values == null ? new T[0] : (T[])values.Clone(); }

        internal override Object CloneAsset()
        {
            Mesh copy = (Mesh)base.CloneAsset();
            copy.m_subMeshes = new List<int[]>(m_subMeshes);
            return copy;
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public struct BoneWeight
    {
        public int boneIndex0 { get; set; }
        public int boneIndex1 { get; set; }
        public int boneIndex2 { get; set; }
        public int boneIndex3 { get; set; }
    }
}
