using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// On a water surface: before the surface is drawn, its reflection level is rendered at the
    /// surface's height and handed to the material.
    /// </summary>
    public class SurfaceReflection : MonoBehaviour
    {
        public Vector3 Offset;

        public SurfaceReflectionLevels.Level SurfaceReflectionLevel;

        void OnWillRenderObject()
        {
            if (SurfaceReflectionLevel == null)
                return;

            SurfaceReflectionLevel.Render(transform.position.y + Offset.y);
            Renderer surfaceRenderer = GetComponent<Renderer>();
            if (surfaceRenderer != null)
            {
                surfaceRenderer.sharedMaterial.SetTexture("_ReflectionTex", SurfaceReflectionLevel.Texture);
            }
        }
    }
}
