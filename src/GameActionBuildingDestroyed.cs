using KingdomsRealm;

/// <summary>
/// Raised before a destroyed building's cell is changed, so Cell still holds the building.
/// </summary>
public class GameActionBuildingDestroyed : GameAction
{
    public GameActionBuildingDestroyed(GridCell cell)
    {
        Cell = cell;
    }

    public GridCell Cell { get; private set; }
}
