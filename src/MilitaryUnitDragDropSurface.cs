/*
 * Drop target marker holding integer X and Y values read by drop handling.
 */
using UnityEngine;

public class MilitaryUnitDragDropSurface : MonoBehaviour
{
    public int X;
    public int Y;
}
