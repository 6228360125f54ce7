// Stand-in for the Unity engine (not the real engine): Renderer and its kinds keep their materials and settings;
// nothing is drawn. Reading .material / .materials gives the renderer its own copies, as the engine does.
using System;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_materials = new Material[0];
        [NonSerialized] bool m_ownMaterials;

        public bool enabled { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;

        public Material sharedMaterial
        {
            get { return m_materials.Length > 0 ? m_materials[0] : null; }
            set { SetFirst(value); m_ownMaterials = false; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_materials.Clone(); }
            set { m_materials = value == null ? new Material[0] : (Material[])value.Clone(); m_ownMaterials = false; }
        }

        public Material material
        {
            get { MakeOwnMaterials(); return sharedMaterial; }
            set { SetFirst(value); }
        }

        public Material[] materials
        {
            get { MakeOwnMaterials(); return (Material[])m_materials.Clone(); }
            set { m_materials = value == null ? new Material[0] : (Material[])value.Clone(); m_ownMaterials = true; }
        }

        void SetFirst(Material value)
        {
            if (m_materials.Length == 0) m_materials = new Material[1];
            m_materials[0] = value;
        }

        void MakeOwnMaterials()
        {
            if (m_ownMaterials) return;
            m_ownMaterials = true;
            for (int i = 0; i < m_materials.Length; i++)
                if (m_materials[i] != null) m_materials[i] = new Material(m_materials[i]) { name = m_materials[i].name + " (Instance)" };
        }

        // The world box of the mesh this renderer draws (empty when it has none).
        public Bounds bounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                Mesh mesh = this is SkinnedMeshRenderer skinned ? skinned.sharedMesh : filter != null ? filter.sharedMesh : null;
                if (mesh == null) return new Bounds(transform.position, Vector3.zero);
                Bounds local = mesh.bounds;
                Matrix4x4 m = transform.localToWorldMatrix;
                Bounds world = new Bounds(m.MultiplyPoint3x4(local.center), Vector3.zero);
                Vector3 e = local.extents;
                for (int i = 0; i < 8; i++)
                    world.Encapsulate(m.MultiplyPoint3x4(local.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
                return world;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public bool updateWhenOffscreen { get; set; }
        /// <summary>
        /// This is only stored here, because bounds ignores localBounds, bones and
        /// updateWhenOffscreen, while Unity bases a skinned renderer's bounds on localBounds when
        /// updateWhenOffscreen is off.
        /// </summary>
        public Bounds localBounds { get; set; }
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
    }

    public sealed class MeshFilter : Component
    {
        Mesh m_mesh;

        public Mesh sharedMesh { get { return m_mesh; } set { m_mesh = value; } }

        // Reading mesh gives this filter its own copy of a shared mesh, as the engine does.
        public Mesh mesh
        {
            get
            {
                // CloneAsset copies a shared mesh here and names the copy with "(Clone)", while
                // Unity names a mesh copied this way with " Instance".
                if (m_mesh == null) m_mesh = new Mesh();
                else if (!m_ownMesh) m_mesh = (Mesh)m_mesh.CloneAsset();
                m_ownMesh = true;
                return m_mesh;
            }
            set { m_mesh = value; m_ownMesh = true; }
        }

        [NonSerialized] bool m_ownMesh;
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1,
        TwoSided = 2,
        ShadowsOnly = 3,
    }
}
