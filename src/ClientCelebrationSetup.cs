/*
 * Holds celebration tuning: rotation limit and speed, stained-glass speed, and the material slots
 * and number textures it uses.
 */
using UnityEngine;

public class ClientCelebrationSetup : MonoBehaviour
{
    public float RotationMax = 45f;
    public float RotationVel = 0.5f;
    public float StaindglassVel = 6f;

    public Material[] StainedNumberSlots;
    public Texture[] StainedNumbers;
}
