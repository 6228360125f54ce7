/*
 * Names one edge of a hex cell by that cell and a HexDirection, tagged with a perimeter type.
 */
namespace KingdomsRealm
{
public class GridCellPerimeter
{
    public GridCellPerimeter( GridCell gridCell, PerimeterType perimeterType, int direction )
    {
        GridCell = gridCell;
        Direction = direction;
        PerimeterType = perimeterType;
    }
    
    #region Properties

    public GridCell GridCell { get; private set; }

    public int Direction { get; private set; }

    public PerimeterType PerimeterType { get; private set; }

    #endregion

    /// <summary>
    /// The facing cell is whatever the cell's neighbour slot for Direction holds, so the pair spans
    /// the edge.
    /// </summary>
    public void GetCells( out GridCell perimeterCell, out GridCell facingCell )
    {
        perimeterCell = GridCell;
        facingCell = GridCell.Neighbours[ Direction ];
    }
    
    public override string ToString()
    {
        return GridCell + " " + Direction;
    }
}
}
