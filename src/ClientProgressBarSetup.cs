/*
 * Holds progress bar colours for the depleted and full states, and a brightness value.
 */
using UnityEngine;

public class ClientProgressBarSetup : MonoBehaviour
{
    public Color Depleted;
    public Color Full;
    public float Brightness;
}
