/// <summary>
/// Raised when a building's upgrade completes.
/// </summary>
public class GameActionBuildingUpgraded : GameAction
{
}
