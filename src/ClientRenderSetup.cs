using UnityEngine;

/// <summary>
/// Fog and ambient light of a season or battlefield, written to the render settings.
/// </summary>
public class ClientRenderSetup : MonoBehaviour
{
    public Color AmbientLight = Color.grey;

    public Color FogColor = Color.grey;

    public float FogStartDistance;

    public float FogEndDistance = 1000;

    public void ApplySettings(bool fog)
    {
        RenderSettings.ambientLight = AmbientLight;
        RenderSettings.fog = fog;
        RenderSettings.fogColor = FogColor;
        RenderSettings.fogStartDistance = FogStartDistance;
        RenderSettings.fogEndDistance = FogEndDistance;
    }
}
