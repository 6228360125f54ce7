using KingdomsRealm;

/// <summary>
/// One kind of pickup lying on a cell: the resource, how many units, and the cell (and its type)
/// that produced it. Visible is cleared by whoever hides the package's icons.
/// </summary>
public class ResourcePackage
{
    public readonly GridCellType AssociatedCellType;
    public readonly ResourceType Type;
    public readonly int          UnitCount;
    public readonly GridCell     AssociatedCell;
    public bool                  Visible = true;

    public ResourcePackage(GridCellType associatedCellType, ResourceType type, int unitCount, GridCell associatedCell)
    {
        AssociatedCellType = associatedCellType;
        Type = type;
        UnitCount = unitCount;
        AssociatedCell = associatedCell;
    }
}
