using KingdomsBattle;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// The close-up camera of the Zoom view: it looks at one unit of the local army from
    /// ZoomCameraDistance, ZoomCameraAngle degrees above the ground and ZoomCameraTurn degrees
    /// round from the army's facing (ZoomCameraOffsetZ to the side), and follows it at
    /// ZoomCameraSpeed. The unit is the one fighting nearest the front, chosen again when the
    /// manager allows a new target or the unit falls.
    /// </summary>
    public class BattleCameraZoom
    {
        readonly BattleCameraManager m_manager;

        UnitView m_target;

        public BattleCameraZoom(BattleCameraManager manager)
        {
            m_manager = manager;
        }

        public void Update(float deltaRealtime)
        {
            if (m_target == null || !m_target.IsAlive || m_manager.CanChangeZoomTarget)
            {
                m_target = ChooseTarget();
                if (m_target == null)
                {
                    return;
                }
            }

            ClientBattleCameraSetup settings = ClientBattle.CameraSettings;
            ArmyView army = m_target.Army;
            Vector3 focus = m_manager.BattlefieldView.GlobalPosition(army.GetLocalTerrainPosition(m_target.CentrePosition) + Vector3.forward * settings.ZoomCameraOffsetZ);
            // Behind the unit along its army's facing, turned and raised by the settings.
            float facing = (army.Model.Side == SideType.Left) ? 90.0f : -90.0f;
            Quaternion rotation = Quaternion.Euler(settings.ZoomCameraAngle, facing + settings.ZoomCameraTurn, 0.0f);
            rotation = m_manager.BattlefieldView.ArmiesRootNode.rotation * rotation;
            Vector3 position = focus - rotation * Vector3.forward * settings.ZoomCameraDistance;

            float step = Mathf.Min(1.0f, settings.ZoomCameraSpeed * 30.0f * deltaRealtime);
            Transform transform = m_manager.Camera.transform;
            transform.position = Vector3.Lerp(transform.position, position, step);
            transform.rotation = Quaternion.Slerp(transform.rotation, rotation, step);
            m_manager.Camera.fieldOfView = Mathf.Lerp(m_manager.Camera.fieldOfView, settings.ZoomCameraFOV, step);
        }

        UnitView ChooseTarget()
        {
            ArmyView army = m_manager.ClientBattle.ClientArmyView;
            UnitView best = null;
            float bestFront = float.MinValue;
            foreach (UnitView unit in army.Units)
            {
                if (!unit.IsAlive || unit.Model.IsReserve)
                {
                    continue;
                }
                // Fighting units first, then the one furthest forward.
                float front = unit.CentrePosition.x * army.Model.ForwardX + (unit.Model.CurrentState.Enemy != null ? 1000.0f : 0.0f);
                if (front > bestFront)
                {
                    bestFront = front;
                    best = unit;
                }
            }
            return best;
        }
    }
}
