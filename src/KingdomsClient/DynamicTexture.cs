/*
 * Owns one RenderTexture that is rebuilt through a caller-supplied factory. FramestepUpdate
 * notices when the texture's GPU resource is no longer created and then recreates it on each of
 * the following eight calls. Recreate always destroys the previous texture first, so at most one
 * texture is held at a time.
 */
using System;
using UnityEngine;

namespace KingdomsClient
{
    public class DynamicTexture
    {
        public delegate RenderTexture CreateTextureDelegate();

        private readonly CreateTextureDelegate m_createTextureCallback;

        private RenderTexture m_renderTexture;

        /// <summary>
        /// Counts the recreations still due; it is set to 8 when the texture is found not created.
        /// </summary>
        private int _creationTimes;

        public RenderTexture RenderTexture
        {
            get { return m_renderTexture; }
        }

        public DynamicTexture(CreateTextureDelegate createTextureCallback)
        {
            m_createTextureCallback = createTextureCallback;
            // The texture exists as soon as the constructor returns.
            Recreate();
        }

        public void FramestepUpdate()
        {
            // The pending recreation runs before the check below. So the call that first notices
            // the loss does not rebuild; the next call does.
            if (_creationTimes > 0)
            {
                _creationTimes--;
                Recreate();
            }

            // If a texture still reports not created after a rebuild, this resets the count to 8
            // again.
            if( m_renderTexture != null && !m_renderTexture.IsCreated() )
            {
                _creationTimes = 8;
            }
        }

        public void Destroy()
        {
            if (m_renderTexture != null)
            {
                // Unbinds the active target before releasing, so a freed texture is not left
                // bound.
                RenderTexture.active = null;
                m_renderTexture.Release();
                UnityEngine.Object.Destroy(m_renderTexture);
                m_renderTexture = null;
            }
        }

        private void Recreate()
        {
            Destroy();
            m_renderTexture = m_createTextureCallback();
        }
    }
}
