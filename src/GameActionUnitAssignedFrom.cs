using KingdomsRealm;

/// <summary>
/// Raised when a unit is assigned to the army; IsFullArmy tells whether the army is now full.
/// </summary>
public class GameActionUnitAssignedFrom : GameAction
{
    public GameActionUnitAssignedFrom(bool isFullArmy)
    {
        IsFullArmy = isFullArmy;
    }

    public bool IsFullArmy { get; private set; }
}
