using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// A short-lived icon that animates itself each frame; UIManager drops it once Update
    /// reports it finished.
    /// </summary>
    public abstract class AnimatedIcon
    {
        protected GameObject m_gameObject;

        public GameObject GameObject
        {
            get { return m_gameObject; }
        }

        /// <summary>
        /// Steps the animation; true once it has finished.
        /// </summary>
        public abstract bool Update();

        public virtual void Destroy()
        {
            if (m_gameObject != null)
            {
                Object.Destroy(m_gameObject);
                m_gameObject = null;
            }
        }
    }
}
