/// <summary>
/// Raised when the player's demolition of a building completes.
/// </summary>
public class GameActionBuildingDemolished : GameAction
{
}
