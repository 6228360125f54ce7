using UnityEngine;

/// <summary>
/// Placed on a season light or battle camera node: the fog distances that view uses. Both at 0
/// keep the fog as it is.
/// </summary>
public class CameraInfo : MonoBehaviour
{
    public float FogNear;

    public float FogFar;
}
