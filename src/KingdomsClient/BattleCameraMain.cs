using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// The overview camera: the scene's placement of the main camera, slid sideways to keep the
    /// middle of the two front lines in view, within MainCameraWidthNeg / MainCameraWidthPos of the
    /// scene's placement. It only works out the pose; the zoom pan camera applies it.
    /// </summary>
    public class BattleCameraMain
    {
        readonly BattleCameraManager m_manager;

        Vector3 m_homePosition;
        float m_offset;

        public BattleCameraMain(BattleCameraManager manager)
        {
            m_manager = manager;
        }

        public Vector3 Position { get; private set; }
        public Quaternion Rotation { get; private set; }
        public float FieldOfView { get; private set; }

        /// <summary>
        /// Takes the camera's current placement as the overview.
        /// </summary>
        public void Initialize()
        {
            Transform transform = m_manager.Camera.transform;
            m_homePosition = transform.position;
            Position = transform.position;
            Rotation = transform.rotation;
            FieldOfView = m_manager.Camera.fieldOfView;
            m_offset = 0.0f;
        }

        /// <summary>
        /// Eases towards the middle of the front lines at MainCameraSpeed (a share of the gap per
        /// second); a middle within MainCameraBorder of the centre is left alone.
        /// </summary>
        public void Update(float deltaRealtime)
        {
            ClientBattleCameraSetup settings = ClientBattle.CameraSettings;
            BattlefieldView battlefield = m_manager.BattlefieldView;
            float frontX = 0.5f * ((float)battlefield.Model.LeftArmy.CurrentState.FrontLinePositionX + (float)battlefield.Model.RightArmy.CurrentState.FrontLinePositionX);
            float target = battlefield.GlobalPosition(new Vector3(frontX, 0.0f, 0.0f)).x - m_homePosition.x;
            if (Mathf.Abs(target - m_offset) > settings.MainCameraBorder)
            {
                m_offset += (target - m_offset) * Mathf.Min(1.0f, settings.MainCameraSpeed * deltaRealtime);
            }
            m_offset = Mathf.Clamp(m_offset, -settings.MainCameraWidthNeg, settings.MainCameraWidthPos);
            Position = m_homePosition + Vector3.right * m_offset;
        }
    }
}
