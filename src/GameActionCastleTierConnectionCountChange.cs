using KingdomsRealm;

/// <summary>
/// Raised when the number of towns connected to a castle changes.
/// </summary>
public class GameActionCastleTierConnectionCountChange : GameAction
{
    public GameActionCastleTierConnectionCountChange(GridCell castle)
    {
        Castle = castle;
    }

    public GridCell Castle { get; private set; }
}
