/*
 * Holds grass settings: the number of grass levels, 10 by default, and a blending maximum of 0.4.
 */
using UnityEngine;

public class ClientGrassSetup : MonoBehaviour
{
    public int NumGrassLevels = 10;

    public float GrassBlendingMax = 0.4f;
}
