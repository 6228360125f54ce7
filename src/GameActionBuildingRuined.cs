/// <summary>
/// Raised when a building falls to ruin.
/// </summary>
public class GameActionBuildingRuined : GameAction
{
}
