/*
 * Merges many small model meshes into a few large combined meshes per material and edits their
 * vertex colours afterwards. GeometryBatcher collects transformed meshes through AddModel, and
 * FinishBatching turns everything pending into one new GameObject appended to GameObjects. Colour
 * edits address vertices by a global index: index / 65000 selects the GameObject and index % 65000
 * the vertex inside it. BatchedModelInfo keeps a model's start index and base colours so
 * SetModelColorsTints can re-tint it later. ClearBatchedModels destroys every mesh and object so
 * the next batching starts from index 0.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;


namespace KingdomsClient
{
    /// <summary>
    /// Links one model to its vertex range in a batcher: the global start index, the original
    /// vertex colours and the last tint written.
    /// </summary>
    public class BatchedModelInfo
    {
        private Color32 m_lastColorTint;
        private readonly Color32[] m_colors;
        private readonly GeometryBatcher m_batcher;
        private readonly int m_startVert;

        /// <summary>
        /// verts must hold at least one vertex. Center is the midpoint of the x and y bounds, with
        /// z taken from the first vertex. For example, x from -2 to 4 and y from 0 to 10 gives (1,
        /// 5, verts[0].z).
        /// </summary>
        public BatchedModelInfo(Vector3[] verts, GeometryBatcher batcher = null, Color32[] colors = null, int startVert = 0) {
            m_batcher = batcher;
            m_colors = colors;
            m_startVert = startVert;
            float minX = float.MaxValue;
            float maxX = float.MinValue;
            float minY = float.MaxValue;
            float maxY = float.MinValue;
            for (int i = 0; i < verts.Length; ++i) {
                minX = Mathf.Min(minX, verts[i].x);
                maxX = Mathf.Max(maxX, verts[i].x);
                minY = Mathf.Min(minY, verts[i].y);
                maxY = Mathf.Max(maxY, verts[i].y);
            }
            Center = new Vector3(Mathf.Lerp(minX, maxX, 0.5f), Mathf.Lerp(minY, maxY, 0.5f), verts[0].z);
        }

        public Vector3 Center { get; private set; }

        /// <summary>
        /// Multiplies each model's base colours by the tint per channel and keeps alpha. For
        /// example, a base red of 200 with tint r 0.5 becomes 100. Returns early when every model
        /// already has this tint, so an empty list does nothing. All models are written through
        /// modelInfos[0]'s batcher, so the list must come from one batcher.
        /// </summary>
        public static void SetModelColorsTints(List<BatchedModelInfo> modelInfos, Color colour) {
            bool hasChanged = false;
            foreach (var modelInfo in modelInfos) {
                if ((Color)modelInfo.m_lastColorTint != colour) {
                    hasChanged = true;
                    break;
                }
            }
            if (!hasChanged)
                return;

            int meshIndex = modelInfos[0].m_startVert / 65000;
            var gameObject = modelInfos[0].m_batcher.GameObjects[meshIndex];
            var meshColors = gameObject.GetComponent<MeshFilter>().sharedMesh.colors32;

            int gameObjectStart = modelInfos[0].m_startVert / 65000;

            // colors32 returns a copy, so each mesh's array is read once and written back only
            // when the loop crosses into another mesh, plus once at the end. Writes to the copy
            // would otherwise be lost.
            foreach (var modelInfo in modelInfos) {
                if ((Color)modelInfo.m_lastColorTint == colour)
                    continue; // already tinted to the desired level

                modelInfo.m_lastColorTint = colour;
                for (int i = 0; i < modelInfo.m_colors.Length; ++i) {
                    meshIndex = (modelInfo.m_startVert + i) / 65000;
                    if (meshIndex != gameObjectStart) {
                        gameObject.GetComponent<MeshFilter>().sharedMesh.colors32 = meshColors;
                        gameObject = modelInfos[0].m_batcher.GameObjects[meshIndex];
                        meshColors = gameObject.GetComponent<MeshFilter>().sharedMesh.colors32;
                        gameObjectStart = meshIndex;
                    }
                    meshColors[(modelInfo.m_startVert + i) % 65000] = new Color32((byte)(modelInfo.m_colors[i].r * colour.r),
                        (byte)(modelInfo.m_colors[i].g * colour.g),
                        (byte)(modelInfo.m_colors[i].b * colour.b),
                        modelInfo.m_colors[i].a);
                    modelInfo.m_lastColorTint = colour;
                }
            }
            gameObject.GetComponent<MeshFilter>().sharedMesh.colors32 = meshColors;
        }
    }

    /// <summary>
    /// Holds pending combine instances for one material and the GameObjects built from them.
    /// </summary>
    public class GeometryBatcher
    {
        #region Data

        private readonly List<CombineInstance> m_combines = new List<CombineInstance>();

        private readonly List<GameObject> m_gameObjects = new List<GameObject>();

        private readonly RealmWorldRendering.MaterialBatch m_material;
        private readonly Transform m_parentGroup;
        private readonly int m_queueAlpha;

        #endregion // Data

        #region Initialisation

        public GeometryBatcher(Material material, Transform parentGroup, int maxVertexCount, int layer, int queueAlpha) {
            // m_material is null when the given material is not a MaterialBatch, and
            // CreateGameObject dereferences it.
            m_material = material as RealmWorldRendering.MaterialBatch;
            m_parentGroup = parentGroup;
            Layer = layer;
            m_queueAlpha = queueAlpha;
        }

        #endregion // Initialisation

        #region Properties

        public List<GameObject> GameObjects { get { return m_gameObjects; } }
        public int Layer { get; set; }

        #endregion // Properties

        #region Methods

        /// <summary>
        /// Overwrites colours for a run of global vertex indices beginning at start. The run may
        /// span meshes, and each mesh's array is written back before switching. For example, start
        /// 64998 with 4 colours writes two vertices at the end of mesh 0 and indices 0 and 1 of
        /// mesh 1.
        /// </summary>
        public void SetVertColors(int start, Color32[] colors) {
            int gameObjectIndex = start / 65000;
            var gameObject = m_gameObjects[gameObjectIndex];
            var meshColors = new List<Color32>(gameObject.GetComponent<MeshFilter>().sharedMesh.colors32);
            for (int vertIndex = start; vertIndex < start + colors.Length; ++vertIndex) {
                int meshIndex = vertIndex % 65000;
                int meshIndexTest = vertIndex / 65000;
                if (gameObjectIndex != meshIndexTest) {
                    gameObject.GetComponent<MeshFilter>().sharedMesh.colors32 = meshColors.ToArray();
                    gameObjectIndex = meshIndexTest;
                    gameObject = m_gameObjects[meshIndexTest];
                    meshColors = new List<Color32>(gameObject.GetComponent<MeshFilter>().sharedMesh.colors32);
                }
                meshColors[meshIndex] = colors[vertIndex - start];
            }
            gameObject.GetComponent<MeshFilter>().sharedMesh.colors32 = meshColors.ToArray();

        }

        /// <summary>
        /// Destroys every combined mesh and GameObject, skipping null entries, then empties the
        /// list. Pending combines are left untouched.
        /// </summary>
        public void ClearBatchedModels() {
            foreach (var gameObject in m_gameObjects) {
                if (gameObject != null) {
                    var meshFilter = gameObject.GetComponent<MeshFilter>();
                    if (meshFilter != null) {
                        if (meshFilter.sharedMesh != null) {
                            Object.Destroy(meshFilter.sharedMesh);
                            meshFilter.sharedMesh = null;
                        }
                        if (meshFilter.mesh != null) {
                            Object.Destroy(meshFilter.mesh);
                            meshFilter.mesh = null;
                        }
                    }
                    Object.Destroy(gameObject);
                }
            }
            m_gameObjects.Clear();
        }

        /// <summary>
        /// A GameObject is built only when something is pending. The pending list is then cleared
        /// so the next batch starts empty.
        /// </summary>
        public void FinishBatching() {
            if (m_combines.Count > 0) {
                m_gameObjects.Add(CreateGameObject());
            }
            m_combines.Clear();
        }

        /// <summary>
        /// The submodel offset is scaled and mirrored when flipX is set. flipX also negates the x
        /// scale, so the mesh is mirrored about its placement point. Meshes are queued only when
        /// the GrassTab quality setting is on or the submodel uses diffuse lighting.
        /// </summary>
        public BatchedModelInfo AddModel(BatchSubmodelInfo model, Vector3 position, Quaternion rotation, Vector3 scale, Color colourVariation, bool flipX) {
            var offset = VectorHelpers.Mul(model.Offset, scale);
            if (flipX)
                offset.x = -offset.x;

            var matrix = Matrix4x4.TRS(position + offset, rotation,
                new Vector3(model.Scale.x * (flipX ? -scale.x : scale.x), model.Scale.y * scale.y, model.Scale.z * scale.z));

            if (Client.PlatformQualitySettings.GrassTab || model.Lighting == BatchSubmodelInfo.LightingType.Diffuse) {
                m_combines.Add(new CombineInstance {
                    mesh = model.Mesh,
                    transform = matrix
                });
            }
            return null;
        }

        private GameObject CreateGameObject() {
            GameObject obj = new GameObject { name = m_material.name };
            obj.transform.parent = m_parentGroup;
            obj.layer = Layer;

            if (m_combines.Count > 0) {
                var filter = obj.AddComponent<MeshFilter>();
                var mesh = new Mesh();
                // All pending meshes become one mesh, with submeshes merged and each instance's
                // transform applied.
                mesh.CombineMeshes(m_combines.ToArray(), true, true);
                filter.mesh = mesh;
                var renderer = obj.AddComponent<MeshRenderer>();
                if (!Client.PlatformQualitySettings.HighQuality) {
                    renderer.shadowCastingMode = ShadowCastingMode.Off;
                    renderer.receiveShadows = false;
                }
                // A queueAlpha below zero uses the batch material itself. Otherwise it selects
                // that entry from the batch's Materials.
                renderer.sharedMaterial = m_queueAlpha < 0 ? m_material : m_material.Materials[m_queueAlpha];
                ClientRealm realm = (ClientRealm)(Client.Instance.ActiveComponent as ClientRealm);
                // Base intensity 0.5 is scaled by the current season's light setting; a setting of
                // 1.2 gives 0.6 grey. The active client component must be a ClientRealm.
                float intensity = 0.5f;
                switch (realm.ClientRealmState.Season) {
                    case SeasonType.Autumn: intensity *= Client.PlatformQualitySettings.RealmAutumnLightIntensity; break;
                    case SeasonType.Spring: intensity *= Client.PlatformQualitySettings.RealmSpringLightIntensity; break;
                    case SeasonType.Summer: intensity *= Client.PlatformQualitySettings.RealmSummerLightIntensity; break;
                    case SeasonType.Winter: intensity *= Client.PlatformQualitySettings.RealmWinterLightIntensity; break;
                }
                // _Color is set on the shared material, so every renderer using it picks up the
                // seasonal tint.
                renderer.sharedMaterial.SetColor("_Color", new Color(intensity, intensity, intensity, 1.0f));
            }
            return obj;
        }
        #endregion // Methods
    }
}
