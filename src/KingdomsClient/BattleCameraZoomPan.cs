using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// The player's camera in the Main view: the overview pose moved in along its view towards
    /// the ground by the zoom (0 the overview, 1 ZoomCameraDistance from the ground point), and,
    /// when zoomed in, panned by dragging. The pan keeps moving after a drag and slows down at
    /// ZoomCameraPanDamp; banners hide once the camera is closer than ZoomPanFlagsDisappear.
    /// </summary>
    public class BattleCameraZoomPan
    {
        readonly BattleCameraManager m_manager;

        float m_zoom;
        Vector3 m_pan;
        Vector3 m_panSpeed;

        public BattleCameraZoomPan(BattleCameraManager manager)
        {
            m_manager = manager;
        }

        /// <summary>
        /// Eases the zoom in use towards the manager's zoom at ZoomCameraSpeed per frame step of a
        /// thirtieth of a second.
        /// </summary>
        public void UpdateZoom(float deltaRealtime)
        {
            m_zoom += (m_manager.Zoom - m_zoom) * Mathf.Min(1.0f, ClientBattle.CameraSettings.ZoomCameraSpeed * 30.0f * deltaRealtime);
        }

        public void ResetSpeed()
        {
            m_panSpeed = Vector3.zero;
        }

        /// <summary>
        /// A drag of the screen moves the ground the other way, faster the closer the zoom.
        /// </summary>
        public void Drag(Vector2 delta)
        {
            if (m_zoom <= 0.0f)
            {
                return;
            }
            Transform transform = m_manager.Camera.transform;
            Vector3 right = transform.right;
            Vector3 forward = transform.forward;
            right.y = 0.0f;
            forward.y = 0.0f;
            m_panSpeed -= (right.normalized * delta.x + forward.normalized * delta.y) * ClientBattle.CameraSettings.ZoomPanCameraSpeed * m_zoom;
        }

        public void Update(float deltaRealtime)
        {
            BattleCameraManager.StateType state = m_manager.State;
            if (state != BattleCameraManager.StateType.Main && state != BattleCameraManager.StateType.MyArmy)
            {
                return;
            }

            ClientBattleCameraSetup settings = ClientBattle.CameraSettings;
            BattleCameraMain main = m_manager.CameraMain;

            m_pan += m_panSpeed * deltaRealtime;
            m_panSpeed -= m_panSpeed * Mathf.Min(1.0f, settings.ZoomCameraPanDamp * deltaRealtime);
            float limitX = Mathf.Max(settings.MainCameraWidthNeg, settings.MainCameraWidthPos) + settings.ZoomPanExtraBorder;
            // Zooming out draws the pan back in with the limits.
            m_pan.x = Mathf.Clamp(m_pan.x, -limitX * m_zoom, limitX * m_zoom);
            m_pan.z = Mathf.Clamp(m_pan.z, -settings.ZoomPanExtraBorder * m_zoom, settings.ZoomPanExtraBorder * m_zoom);
            m_pan.y = 0.0f;

            // The ground point the overview looks at.
            Vector3 forward = main.Rotation * Vector3.forward;
            float toGround = forward.y < -0.01f ? -main.Position.y / forward.y : settings.ZoomCameraDistance;
            Vector3 lookPoint = main.Position + forward * toGround;
            Vector3 closePosition = lookPoint - forward * settings.ZoomCameraDistance + Vector3.up * settings.ZoomPanExtraHeight;

            Transform transform = m_manager.Camera.transform;
            transform.position = Vector3.Lerp(main.Position, closePosition, m_zoom) + m_pan;
            transform.rotation = main.Rotation;
            m_manager.Camera.fieldOfView = main.FieldOfView;

            if (state == BattleCameraManager.StateType.Main)
            {
                m_manager.ClientBattle.ShowBanners = (transform.position - (lookPoint + m_pan)).magnitude > settings.ZoomPanFlagsDisappear;
            }
        }
    }
}
