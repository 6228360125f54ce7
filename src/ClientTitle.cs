/*
 * Builds a Wind from the Inspector's force vector and setup in Awake and advances it once per
 * frame, in the editor as well as in play mode.
 */
using UnityEngine;

[AddComponentMenu( "ClientSettings & Setup/Client Title" ),ExecuteInEditMode]
public class ClientTitle : MonoBehaviour
{
    private Wind _wind;

    public Vector4 WindForces = new Vector4( 1.0f, 45.0f, 0.5f, 3.0f );

    public ClientWindSetup ClientWindSetup = new ClientWindSetup
    {
        WindStrength      = 10.0f,
        WindVelocity      = 0.5f,
        WindMacroScale    = 0.01f,
        WindMicroScale    = 0.01f,
    };

    public void Awake()
    {
        _wind = new Wind( WindForces, ClientWindSetup );
    }

    public void Update()
    {
        _wind.Update();
    }
}
