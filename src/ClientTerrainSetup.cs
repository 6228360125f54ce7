using UnityEngine;

/// <summary>
/// Sizes of the hexagonal terrain cells. The total width is the distance between the centres of
/// two neighbouring cells; the flat top of a cell reaches the inner radius from its centre, and
/// the border between two cells is split into CellBorderSubdivisions steps.
/// </summary>
public class ClientTerrainSetup : MonoBehaviour
{
    public int CellBorderSubdivisions = 3;

    public float CellBorderWidth = 3;

    public float CellTotalWidth = 20;

    public float CellLevelHeight = 5;

    public float CellRadius = 11.547f;

    public float CellInnerRadius = 7;
}
