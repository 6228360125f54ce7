/*
 * Cancels UIRoot scaling so the object keeps a fixed pixel size. For example, a 1536-pixel-high
 * screen with activeHeight 768 gives localScale 0.5.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class UIFixedScale : MonoBehaviour
    {
        private UIRoot m_uiRoot;

        public void Start()
        {
            m_uiRoot = transform.root.GetComponent<UIRoot>();
        }

        public void Update()
        {
            float pixelSizeAdjustment = (float)Screen.height / m_uiRoot.activeHeight;
            transform.localScale = Vector3.one / pixelSizeAdjustment;
        }
    }
}
