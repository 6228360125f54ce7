/*
 * Holds camera tuning set in the inspector: edge offsets, velocity scale, damping and a velocity
 * cap, plus near and far depth-of-field values and focal points and sizes for the 34 camera blur.
 */
using UnityEngine;

public class ClientCameraSetup : MonoBehaviour
{
    public float OffsetLeft;
    public float OffsetTop;
    public float OffsetRight;
    public float OffsetBottom;

    public float CameraVelocityScale;
    public float DampScale;
    public float MaxVelocity;

    #region Depth Of Field

    public float FarFocalDiscanceDOF = 429.26f;
    public float FarFocalSizeDOF = 0.4f;
    public float FarApertureDOF = 26f;

    public float NearFocalDiscanceDOF = 300f;
    public float NearFocalSizeDOF = 2f;
    public float NearApertureDOF = 26f;

    #endregion

    #region 34 Camera Blur

    public float Far34FocalPoint = 460;
    public float Near34FocalPoint = 275;

    public float Far34FocalSize = 40;
    public float Near34FocalSize = 80;

    #endregion
}
