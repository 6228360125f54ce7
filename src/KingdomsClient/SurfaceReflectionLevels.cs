using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// One reflection per band of water heights: each level owns a camera that mirrors the main
    /// camera about its water plane and renders the reflection layers into a texture that the
    /// water surfaces of that band sample. A level renders at most once per frame.
    /// </summary>
    public class SurfaceReflectionLevels
    {
        /// <summary>
        /// The reflection of the water planes of one band. Index is the band, counted up from the
        /// lowest water.
        /// </summary>
        public class Level
        {
            readonly Camera m_camera;

            public Level(int index, int textureSize, int layerMask, Transform parent)
            {
                Index = index;
                Texture = new RenderTexture(textureSize, textureSize, 16);
                Texture.name = "Reflection " + index;
                GameObject cameraObject = new GameObject("Reflection Camera " + index);
                cameraObject.transform.parent = parent;
                m_camera = cameraObject.AddComponent<Camera>();
                m_camera.enabled = false;
                m_camera.targetTexture = Texture;
                m_camera.cullingMask = layerMask;
                Dirty = true;
            }

            public int Index { get; private set; }

            public RenderTexture Texture { get; private set; }

            public bool Dirty { get; set; }

            /// <summary>
            /// Mirrors the main camera about the horizontal plane at the height and renders.
            /// </summary>
            public void Render(float height)
            {
                Camera main = Camera.main;
                if (!Dirty || main == null)
                    return;
                Dirty = false;

                Vector3 position = main.transform.position;
                position.y = 2 * height - position.y;
                Vector3 forward = main.transform.forward;
                forward.y = -forward.y;
                m_camera.transform.position = position;
                m_camera.transform.rotation = Quaternion.LookRotation(forward, Vector3.up);
                m_camera.fieldOfView = main.fieldOfView;
                m_camera.Render();
            }

            public void Destroy()
            {
                Object.Destroy(m_camera.gameObject);
                Texture.Release();
                Object.Destroy(Texture);
            }
        }

        readonly List<Level> m_levels = new List<Level>();
        readonly GameObject m_group;

        public SurfaceReflectionLevels(RealmWorldRendering realmWorldRendering, int levelCount, int textureSize, int layerMask)
        {
            m_group = new GameObject("Surface Reflections");
            for (int i = 0; i < levelCount; i++)
            {
                m_levels.Add(new Level(i, textureSize, layerMask, m_group.transform));
            }
        }

        /// <summary>
        /// Indices past the last band use the highest.
        /// </summary>
        public Level GetSurfaceByIndex(int index)
        {
            return m_levels[Mathf.Clamp(index, 0, m_levels.Count - 1)];
        }

        /// <summary>
        /// Called each frame: the camera may have moved, so every reflection is rendered again
        /// when next seen.
        /// </summary>
        public void DirtyAll()
        {
            foreach (Level level in m_levels)
            {
                level.Dirty = true;
            }
        }

        public void Destroy()
        {
            foreach (Level level in m_levels)
            {
                level.Destroy();
            }
            m_levels.Clear();
            Object.Destroy(m_group);
        }
    }
}
