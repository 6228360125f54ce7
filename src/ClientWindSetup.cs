using UnityEngine;

/// <summary>
/// Wind values handed to the vegetation and water shaders as globals.
/// </summary>
public class ClientWindSetup : MonoBehaviour
{
    public float WindMacroScale = 1;

    public float WindMicroScale = 1;

    public float WindStrength = 1;

    public float WindVelocity = 1;
}
