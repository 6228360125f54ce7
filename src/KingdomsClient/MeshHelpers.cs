/*
 * Computes per-vertex tangents for a mesh from its triangles, positions, UVs and normals, and
 * writes them back to mesh.tangents. The first pass derives each triangle's tangent and bitangent
 * from how its UVs change along its edges and adds them to all three corners. The second pass
 * orthonormalizes each summed tangent against the vertex normal and stores the handedness in w.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class MeshHelpers
    {
        public static void CalculateMeshTangents(Mesh mesh)
        {
            int[] t = mesh.triangles;
            Vector3[] v = mesh.vertices;
            Vector2[] u = mesh.uv;
            Vector3[] n = mesh.normals;
            int triangleCount = t.Length;
            int vertexCount = v.Length;

            Vector3[] tan1 = new Vector3[vertexCount];
            Vector3[] tan2 = new Vector3[vertexCount];
            Vector4[] tangents = new Vector4[vertexCount];

            // Triangles are stored as index triples, so a steps by three.
            for (int a = 0; a < triangleCount; a += 3)
            {
                long i1 = t[a + 0];
                long i2 = t[a + 1];
                long i3 = t[a + 2];

                Vector3 v1 = v[i1];
                Vector3 v2 = v[i2];
                Vector3 v3 = v[i3];

                Vector2 w1 = u[i1];
                Vector2 w2 = u[i2];
                Vector2 w3 = u[i3];

                float x1 = v2.x - v1.x;
                float x2 = v3.x - v1.x;
                float y1 = v2.y - v1.y;
                float y2 = v3.y - v1.y;
                float z1 = v2.z - v1.z;
                float z2 = v3.z - v1.z;

                float s1 = w2.x - w1.x;
                float s2 = w3.x - w1.x;
                float t1 = w2.y - w1.y;
                float t2 = w3.y - w1.y;

                // r is the inverse of the UV determinant. If a triangle's UVs are collinear the
                // determinant is 0 and r becomes infinite.
                float r = 1.0f / (s1 * t2 - s2 * t1);
                Vector3 t_c = new Vector3((t2 * x1 - t1 * x2) * r, (t2 * y1 - t1 * y2) * r, (t2 * z1 - t1 * z2) * r);
                Vector3 s_c = new Vector3((s1 * x2 - s2 * x1) * r, (s1 * y2 - s2 * y1) * r, (s1 * z2 - s2 * z1) * r);

                // Adds instead of assigning, so a vertex shared by several triangles gets the sum
                // of their contributions, which the second pass normalizes.
                tan1[i1] += t_c;
                tan1[i2] += t_c;
                tan1[i3] += t_c;

                tan2[i1] += s_c;
                tan2[i2] += s_c;
                tan2[i3] += s_c;
            }

            for (int i = 0; i < vertexCount; ++i)
            {
                Vector3 normal = n[i];
                Vector3 tangent = tan1[i];

                // Makes the normal unit length, and makes the tangent unit length and
                // perpendicular to the normal.
                Vector3.OrthoNormalize(ref normal, ref tangent);
                tangents[i].x = tangent.x;
                tangents[i].y = tangent.y;
                tangents[i].z = tangent.z;

                // w is -1 when the cross product of normal and tangent points away from the summed
                // bitangent, which marks mirrored UVs, and 1 otherwise.
                tangents[i].w = (Vector3.Dot(Vector3.Cross(normal, tangent), tan2[i]) < 0.0f) ? -1.0f : 1.0f;
            }

            mesh.tangents = tangents;
        }
    }
}
