using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// An animated icon drawn by the interface: a copy of the prefab under the "GridCellIcons"
    /// node, placed in interface coordinates.
    /// </summary>
    public abstract class AnimatedIcon2D : AnimatedIcon
    {
        protected AnimatedIcon2D(GameObject prefab)
        {
            m_gameObject = NGUITools.AddChild(ClientComponent.UIRoot.FindIncludingInactive("GridCellIcons").gameObject, prefab);
        }
    }
}
