using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// The cinematic camera: a path is a scene node whose children (in name order) are pairs of
    /// camera placements, "…_start" then "…_end", each pair one shot that the camera travels in
    /// ShotTime. At the end of a shot the camera holds until transitions are allowed, then cuts to
    /// the next shot; after the last shot of a battle still running it hands back to the main
    /// view, while a finished battle's path holds its last shot. Each shot takes its post
    /// effects and fog from its placements.
    /// </summary>
    public class BattleCameraPath
    {
        const float ShotTime = 6.0f;

        readonly BattleCameraManager m_manager;
        readonly List<Transform> m_keys = new List<Transform>();

        int m_shot;
        float m_time;

        public BattleCameraPath(BattleCameraManager manager)
        {
            m_manager = manager;
        }

        /// <summary>
        /// Set by the battle: the intro stays on its first shot until the battle is ready.
        /// </summary>
        public bool AllowTransitions { get; set; }

        public void Initialize(GameObject path)
        {
            m_keys.Clear();
            foreach (Transform key in path.transform)
            {
                if (key.name != "BA_man_scale")
                {
                    m_keys.Add(key);
                }
            }
            m_keys.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
            m_shot = 0;
            m_time = 0.0f;
            StartShot();
        }

        public void Update(float deltaRealtime)
        {
            int shotCount = (m_keys.Count + 1) / 2;
            if (shotCount == 0)
            {
                return;
            }

            m_time += deltaRealtime;
            if (m_time >= ShotTime && AllowTransitions)
            {
                if (m_shot + 1 < shotCount)
                {
                    ++m_shot;
                    m_time = 0.0f;
                    StartShot();
                }
                else if (!m_manager.IsFinish())
                {
                    m_manager.State = BattleCameraManager.StateType.Main;
                    return;
                }
            }

            Transform from = m_keys[2 * m_shot];
            Transform to = m_keys[Mathf.Min(2 * m_shot + 1, m_keys.Count - 1)];
            // Eased in and out: 3t² - 2t³.
            float t = Mathf.Clamp01(m_time / ShotTime);
            t = t * t * (3.0f - 2.0f * t);
            Transform transform = m_manager.Camera.transform;
            transform.position = Vector3.Lerp(from.position, to.position, t);
            transform.rotation = Quaternion.Slerp(from.rotation, to.rotation, t);
            Camera fromCamera = from.GetComponent<Camera>();
            Camera toCamera = to.GetComponent<Camera>();
            if (fromCamera != null && toCamera != null)
            {
                m_manager.Camera.fieldOfView = Mathf.Lerp(fromCamera.fieldOfView, toCamera.fieldOfView, t);
            }
            m_manager.SetupPostProcessingBlend(to.gameObject, t);
        }

        void StartShot()
        {
            if (m_keys.Count > 0)
            {
                m_manager.SetupPostProcessing(m_keys[2 * m_shot].gameObject);
            }
        }
    }
}
