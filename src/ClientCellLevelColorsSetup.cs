/*
 * Holds a colour array that starts with five entries, one per cell level, editable in the
 * inspector.
 */
using UnityEngine;

public class ClientCellLevelColorsSetup : MonoBehaviour
{
    public Color[] Colors = new Color[5];
}
