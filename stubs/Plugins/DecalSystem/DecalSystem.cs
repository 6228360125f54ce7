// Stand-in for the Edelweiss decal system (not the plug-in itself): it keeps the projectors and the
// meshes handed to it; it cuts and draws nothing.
using System.Collections.Generic;
using UnityEngine;

namespace Edelweiss.DecalSystem
{
    /// <summary>The decals object of a prefab: its atlas rectangles and the last mesh it was given.</summary>
    public class DS_Decals : MonoBehaviour
    {
        public Rect[] uvRectangles = new Rect[0];

        public DecalsMesh CurrentDecalsMesh { get; private set; }

        public void UpdateDecalsMeshes(DecalsMesh decalsMesh)
        {
            CurrentDecalsMesh = decalsMesh;
        }
    }

    /// <summary>The projector settings of a prefab.</summary>
    public class DS_DecalProjector : MonoBehaviour
    {
        public float cullingAngle = 90.0f;
        public float meshOffset;
        public LayerMask affectedLayers;
    }

    public class DecalProjector
    {
        public Vector3 Position;
        public Quaternion Rotation;
        public Vector3 Scale;
        public float CullingAngle;
        public float MeshOffset;
        public int UVRectangleIndex;
        public int UV2RectangleIndex;

        public DecalProjector(Vector3 position, Quaternion rotation, Vector3 scale, float cullingAngle, float meshOffset, int uvRectangleIndex, int uv2RectangleIndex)
        {
            Position = position;
            Rotation = rotation;
            Scale = scale;
            CullingAngle = cullingAngle;
            MeshOffset = meshOffset;
            UVRectangleIndex = uvRectangleIndex;
            UV2RectangleIndex = uv2RectangleIndex;
        }
    }

    /// <summary>The projectors of a decals object and the meshes added for them.</summary>
    public class DecalsMesh
    {
        public readonly DS_Decals Decals;
        public readonly List<DecalProjector> Projectors = new List<DecalProjector>();
        public readonly List<Mesh> Meshes = new List<Mesh>();

        public DecalsMesh(DS_Decals decals)
        {
            Decals = decals;
        }

        public void AddProjector(DecalProjector projector)
        {
            Projectors.Add(projector);
        }

        public void Add(Mesh mesh, Matrix4x4 worldToLocalMatrix, Matrix4x4 localToWorldMatrix)
        {
            Meshes.Add(mesh);
        }

        public void OffsetActiveProjectorVertices()
        {
        }
    }

    public class DecalsMeshCutter
    {
        public void CutDecalsPlanes(DecalsMesh decalsMesh)
        {
        }
    }
}
