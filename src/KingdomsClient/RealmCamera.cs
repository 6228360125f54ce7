using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// The realm's main camera. It looks north (+z) at a point on the ground from a distance and
    /// pitch set by the zoom: zoom 1 is the placement the scene gives the camera, zoom 0 the
    /// realm setup's minimum distance and angle. The look-at point is dragged by the finger,
    /// glides on after the drag and stays within the open regions; pans move it over a set time.
    /// </summary>
    public class RealmCamera
    {
        public delegate void OnCameraMove();

        public delegate void OnCameraPanComplete();

        const float ZoomSpeed = 0.1f;

        Camera m_camera;
        OnCameraMove m_onCameraMove;
        readonly float m_maxDistance;
        readonly float m_maxAngle;
        Rect m_boundaries;
        bool m_hasBoundaries;
        Vector3 m_velocity;
        bool m_dragging;
        Vector3 m_lastPosition;
        float m_lastAngle;

        // Pan in progress
        Vector3 m_panFrom;
        Vector3 m_panTo;
        float m_panZoomFrom;
        float m_panZoomTo;
        float m_panTime;
        float m_panDuration;
        OnCameraPanComplete m_onPanComplete;

        GameObject m_particle;
        GameObject m_particleSnow;

        public RealmCamera(ClientRealmState realmState, Camera camera, OnCameraMove onCameraMove, ClientRealm realm, ClientRegionGrid regionGrid)
        {
            m_camera = camera;
            m_onCameraMove = onCameraMove;

            // The scene's camera placement is the widest view.
            Vector3 forward = camera.transform.forward;
            float pitch = Mathf.Asin(Mathf.Clamp(-forward.y, 0.01f, 1f));
            m_maxAngle = pitch * Mathf.Rad2Deg;
            m_maxDistance = camera.transform.position.y / Mathf.Sin(pitch);
            Vector3 lookAt = camera.transform.position + forward * m_maxDistance;
            LookAtPos = new Vector3(lookAt.x, 0f, lookAt.z);
            NormalisedZoom = 1f;
            NameCameraParticle = string.Empty;
            NameCameraParticleSnow = string.Empty;
            SetBoundaries(regionGrid);
        }

        public Vector3 LookAtPos { get; private set; }

        /// <summary>
        /// 0 is closest, 1 the widest view.
        /// </summary>
        public float NormalisedZoom { get; private set; }

        public bool IsInputLocked { get; set; }

        /// <summary>
        /// True while a pan runs; input and further pans wait for it.
        /// </summary>
        public bool PanIsBlocking { get; private set; }

        public bool Controllable
        {
            get { return !IsInputLocked && !PanIsBlocking; }
        }

        public bool ParticlesDirty { get; set; }

        public string NameCameraParticle { get; set; }

        public string NameCameraParticleSnow { get; set; }

        public void Update()
        {
            if (m_camera == null)
                return;

            float deltaTime = Time.deltaTime;
            if (PanIsBlocking)
            {
                m_panTime += deltaTime;
                float t = m_panDuration > 0f ? Mathf.Clamp01(m_panTime / m_panDuration) : 1f;
                float eased = t * t * (3 - 2 * t);
                LookAtPos = Vector3.Lerp(m_panFrom, m_panTo, eased);
                NormalisedZoom = Mathf.Lerp(m_panZoomFrom, m_panZoomTo, eased);
                if (t >= 1f)
                {
                    PanIsBlocking = false;
                    OnCameraPanComplete onPanComplete = m_onPanComplete;
                    m_onPanComplete = null;
                    if (onPanComplete != null)
                        onPanComplete();
                }
            }
            else if (!m_dragging && m_velocity.sqrMagnitude > 0.0001f)
            {
                // The glide after a drag slows by the damping each second.
                LookAtPos = ClampToBoundaries(LookAtPos + m_velocity * deltaTime);
                m_velocity *= Mathf.Clamp01(1f - ClientRealm.CameraSettings.DampScale * deltaTime);
            }

            UpdateParticles();
            ApplyPose();
        }

        /// <summary>
        /// Moves straight to the point at the zoom, ending any glide.
        /// </summary>
        public void Set(Vector3 lookAt, float normalisedZoom)
        {
            m_velocity = Vector3.zero;
            LookAtPos = ClampToBoundaries(new Vector3(lookAt.x, 0f, lookAt.z));
            NormalisedZoom = Mathf.Clamp01(normalisedZoom);
            ApplyPose();
        }

        public void Zoom(float delta)
        {
            NormalisedZoom = Mathf.Clamp01(NormalisedZoom - delta * ZoomSpeed);
            ApplyPose();
        }

        public void StartDrag()
        {
            m_dragging = true;
            m_velocity = Vector3.zero;
        }

        /// <summary>
        /// The look-at point follows the finger; its speed is kept for the glide after release.
        /// </summary>
        public void Drag(Vector2 delta, Vector3 lookAt)
        {
            Vector3 previous = LookAtPos;
            LookAtPos = ClampToBoundaries(new Vector3(lookAt.x, 0f, lookAt.z));
            if (Time.deltaTime > 0f)
            {
                m_velocity = Vector3.ClampMagnitude((LookAtPos - previous) / Time.deltaTime * ClientRealm.CameraSettings.CameraVelocityScale,
                    ClientRealm.CameraSettings.MaxVelocity);
            }
            ApplyPose();
        }

        public void EndDrag()
        {
            m_dragging = false;
        }

        /// <summary>
        /// Starts a pan to the point over the time; a zoom below 0 keeps the current one. Refused
        /// while another pan runs unless forced.
        /// </summary>
        public bool TryBeginPan(Vector3 target, float time, float zoom, OnCameraPanComplete onPanComplete, bool force)
        {
            if (PanIsBlocking && !force)
                return false;

            m_velocity = Vector3.zero;
            m_panFrom = LookAtPos;
            m_panTo = ClampToBoundaries(new Vector3(target.x, 0f, target.z));
            m_panZoomFrom = NormalisedZoom;
            m_panZoomTo = zoom < 0f ? NormalisedZoom : Mathf.Clamp01(zoom);
            m_panTime = 0f;
            m_panDuration = time;
            m_onPanComplete = onPanComplete;
            PanIsBlocking = true;
            return true;
        }

        /// <summary>
        /// The look-at point stays within the open regions, widened by the camera setup's offsets.
        /// </summary>
        public void SetBoundaries(ClientRegionGrid regionGrid)
        {
            Rect open = regionGrid.OpenWorldBounds;
            m_hasBoundaries = open.width > 0f && open.height > 0f;
            ClientCameraSetup settings = ClientRealm.CameraSettings;
            m_boundaries = Rect.MinMaxRect(open.xMin - settings.OffsetLeft, open.yMin - settings.OffsetBottom,
                open.xMax + settings.OffsetRight, open.yMax + settings.OffsetTop);
        }

        /// <summary>
        /// After a region opened: the bounds grow, and the camera may pan to the new region.
        /// </summary>
        public void UpdateCameraBoundariesWhenRegionGridChanged(ClientRegionGrid regionGrid, Vector3 lastOpenedRegionCenter, bool panIntoNewArea)
        {
            SetBoundaries(regionGrid);
            if (panIntoNewArea)
            {
                TryBeginPan(lastOpenedRegionCenter, 2.0f, 1.0f, null, true);
            }
            else
            {
                LookAtPos = ClampToBoundaries(LookAtPos);
            }
        }

        /// <summary>
        /// The season light's camera info sets the fog; without it the render setup's fog stays.
        /// </summary>
        public void SetSeason(SeasonType season, CameraInfo cameraInfo)
        {
            if (cameraInfo != null && (cameraInfo.FogFar != 0f || cameraInfo.FogNear != 0f))
            {
                RenderSettings.fogStartDistance = cameraInfo.FogNear;
                RenderSettings.fogEndDistance = cameraInfo.FogFar;
            }
            ParticlesDirty = true;
        }

        public void Destroy()
        {
            m_onCameraMove = null;
            m_onPanComplete = null;
            m_particle = null;
            m_particleSnow = null;
            m_camera = null;
        }

        #region Private methods

        Vector3 ClampToBoundaries(Vector3 position)
        {
            if (!m_hasBoundaries)
                return position;
            return new Vector3(Mathf.Clamp(position.x, m_boundaries.xMin, m_boundaries.xMax), position.y,
                Mathf.Clamp(position.z, m_boundaries.yMin, m_boundaries.yMax));
        }

        void ApplyPose()
        {
            if (m_camera == null)
                return;

            float distance = Mathf.Lerp(ClientRealm.RealmSettings.CameraMinimumDistance, m_maxDistance, NormalisedZoom);
            float angle = Mathf.Lerp(ClientRealm.RealmSettings.CameraMinimumAngle, m_maxAngle, NormalisedZoom);
            float radians = angle * Mathf.Deg2Rad;
            Vector3 position = LookAtPos + new Vector3(0f, Mathf.Sin(radians), -Mathf.Cos(radians)) * distance;
            m_camera.transform.position = position;
            m_camera.transform.rotation = Quaternion.Euler(angle, 0f, 0f);

            if (position != m_lastPosition || angle != m_lastAngle)
            {
                m_lastPosition = position;
                m_lastAngle = angle;
                if (m_onCameraMove != null)
                    m_onCameraMove();
            }
        }

        /// <summary>
        /// The season particles (falling leaves, snow) follow the view: the first stays with the
        /// camera, the snow falls over the look-at point.
        /// </summary>
        void UpdateParticles()
        {
            if (ParticlesDirty)
            {
                ParticlesDirty = false;
                m_particle = string.IsNullOrEmpty(NameCameraParticle) ? null : GameObject.Find(NameCameraParticle);
                m_particleSnow = string.IsNullOrEmpty(NameCameraParticleSnow) ? null : GameObject.Find(NameCameraParticleSnow);
            }
            if (m_particle != null)
            {
                m_particle.transform.position = m_camera.transform.position;
            }
            if (m_particleSnow != null && m_particleSnow != m_particle)
            {
                m_particleSnow.transform.position = LookAtPos;
            }
        }

        #endregion
    }
}
