using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// An animated icon in the world: a copy of the prefab placed in world coordinates.
    /// </summary>
    public abstract class AnimatedIcon3D : AnimatedIcon
    {
        protected AnimatedIcon3D(GameObject prefab)
        {
            m_gameObject = (GameObject)Object.Instantiate(prefab);
        }
    }
}
