/*
 * Keeps the list of DynamicTextures it created, forwarding each per-frame update to all of them
 * and destroying them singly or together.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    public class DynamicTextureManager
    {
        private readonly List<DynamicTexture> m_dynamicTextures = new List<DynamicTexture>();

        public DynamicTexture CreateTexture(DynamicTexture.CreateTextureDelegate createCallback)
        {
            var texture = new DynamicTexture(createCallback);
            m_dynamicTextures.Add(texture);
            return texture;
        }

        public void DestroyTexture(DynamicTexture texture)
        {
            // The texture is destroyed even if it was not in the list.
            m_dynamicTextures.Remove(texture);
            texture.Destroy();
        }

        public void Destroy()
        {
            foreach (DynamicTexture texture in m_dynamicTextures)
            {
                texture.Destroy();
            }

            m_dynamicTextures.Clear();
        }

        public void FramestepUpdate()
        {
            // Factory callbacks run inside this loop during a recreate. They must not create or
            // destroy textures through this manager, because changing the list during the foreach
            // throws.
            foreach (DynamicTexture texture in m_dynamicTextures)
            {
                texture.FramestepUpdate();
            }
        }
    }
}
