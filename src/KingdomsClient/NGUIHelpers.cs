using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// Between the screen and the interface. Interface positions are relative to the screen's
    /// centre, in interface units: screen pixels divided by UIScale.
    /// </summary>
    public static class NGUIHelpers
    {
        private static float ms_uiScale;

        /// <summary>
        /// Screen pixels per interface unit: the screen's height over the UI root's height. Worked
        /// out again after ResetUIScale, once a scene's UI root is there.
        /// </summary>
        public static float UIScale
        {
            get
            {
                if (ms_uiScale <= 0f)
                {
                    UIRoot root = ClientComponent.UIRoot != null ? ClientComponent.UIRoot.GetComponent<UIRoot>() : null;
                    if (root == null)
                    {
                        return 1f;
                    }

                    ms_uiScale = (float)Screen.height / root.activeHeight;
                }

                return ms_uiScale;
            }
        }

        public static void ResetUIScale()
        {
            ms_uiScale = 0f;
        }

        /// <summary>
        /// Activates or deactivates only on a change, as NGUI's activation walks all the
        /// children.
        /// </summary>
        public static void SetActive(GameObject go, bool state)
        {
            if (go.activeSelf != state)
            {
                NGUITools.SetActive(go, state);
            }
        }

        public static bool GetActive(GameObject go)
        {
            return go != null && go.activeInHierarchy;
        }

        /// <summary>
        /// Where the main camera shows a world point, from the screen's centre; in interface units
        /// unless inUIUnits is false (screen pixels). A camera drawing into a smaller texture is
        /// scaled up to the screen.
        /// </summary>
        public static Vector3 WorldToScreenPosition(Vector3 worldPosition, bool inUIUnits = true)
        {
            Camera camera = Camera.main;
            Vector3 position = camera.WorldToScreenPoint(worldPosition);
            RenderTexture target = camera.targetTexture;
            if (target != null)
            {
                position.x *= (float)Screen.width / target.width;
                position.y *= (float)Screen.height / target.height;
            }

            position -= new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
            return inUIUnits ? position / UIScale : position;
        }

        /// <summary>
        /// A position from the screen's centre, in pixels, made relative to a side of the screen
        /// (where the interface anchors it), in interface units.
        /// </summary>
        public static Vector3 ScreenPositionToAnchor(Vector3 screenPosition, UIAnchor.Side side)
        {
            Vector3 anchor = Vector3.zero;
            switch (side)
            {
                case UIAnchor.Side.BottomLeft: anchor = new Vector3(-1f, -1f, 0f); break;
                case UIAnchor.Side.Left: anchor = new Vector3(-1f, 0f, 0f); break;
                case UIAnchor.Side.TopLeft: anchor = new Vector3(-1f, 1f, 0f); break;
                case UIAnchor.Side.Top: anchor = new Vector3(0f, 1f, 0f); break;
                case UIAnchor.Side.TopRight: anchor = new Vector3(1f, 1f, 0f); break;
                case UIAnchor.Side.Right: anchor = new Vector3(1f, 0f, 0f); break;
                case UIAnchor.Side.BottomRight: anchor = new Vector3(1f, -1f, 0f); break;
                case UIAnchor.Side.Bottom: anchor = new Vector3(0f, -1f, 0f); break;
            }

            anchor.x *= Screen.width * 0.5f;
            anchor.y *= Screen.height * 0.5f;
            return (screenPosition - anchor) / UIScale;
        }

        /// <summary>
        /// The main camera's ray through a screen point, the point scaled down to the camera's
        /// texture when it draws into one.
        /// </summary>
        public static Ray ScreenPointToRay(Vector2 screenPoint)
        {
            Camera camera = Camera.main;
            RenderTexture target = camera.targetTexture;
            if (target != null)
            {
                screenPoint.x *= (float)target.width / Screen.width;
                screenPoint.y *= (float)target.height / Screen.height;
            }

            return camera.ScreenPointToRay(screenPoint);
        }

        /// <summary>
        /// The mouse position in screen pixels, from the screen's centre when centred.
        /// </summary>
        public static Vector3 MousePos(bool centred)
        {
            Vector3 position = Input.mousePosition;
            if (centred)
            {
                position -= new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
            }

            return position;
        }
    }
}
