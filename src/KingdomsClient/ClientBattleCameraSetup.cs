/*
 * Battle camera tuning values for the main, zoom-pan, zoomed, victory and defeat views, with no
 * logic of its own. The fields are public on a MonoBehaviour, so Unity serializes them and values
 * saved in the scene override these defaults.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class ClientBattleCameraSetup : MonoBehaviour
    {
        public float MainCameraSpeed = 0.3f;
        public float MainCameraBorder = 0.3f;

        public float MainCameraWidthNeg = 23f;
        public float MainCameraWidthPos = 23f;

        /// <summary>
        /// These two, like ZoomCameraOffsetZ, have no initializer and start at 0 unless set in the
        /// scene.
        /// </summary>
        public float ZoomPanExtraBorder;
        public float ZoomPanExtraHeight;

        public float ZoomCameraPanDamp = 3.0f;
        public float ZoomPanCameraSpeed = 0.05f;
        public float ZoomPanFlagsDisappear = 30.0f;

        public float ZoomCameraSpeed = 0.1f;
        public float ZoomCameraDistance = 12f;
        public float ZoomCameraAngle = 10f;
        public float ZoomCameraTurn = -10f;
        public float ZoomCameraFOV = 60f;

        public float ZoomCameraOffsetZ;

        public float VictoryCameraSpeed = 0.1f;
        public float VictoryCameraDistanceStart = 8f;
        public float VictoryCameraDistanceEnd = 4f;
        public float VictoryCameraHeight = 0.5f;
        public float VictoryCameraLookAt = 2.15f;
        public float VictoryCameraFOV = 30f;

        /// <summary>
        /// Min and max pairs; nothing here checks that each min stays at or below its max.
        /// </summary>
        public int DefeatSoldiersMin = 10;
        public int DefeatSoldiersMax = 20;
        public float DefeatDistanceMin = 2.0f;
        public float DefeatDistanceMax = 5.0f;

        public float SpritesMaxZoom = 0.85f;
    }
}
