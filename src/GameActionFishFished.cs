/// <summary>
/// Raised when a fisher lands a catch.
/// </summary>
public class GameActionFishFished : GameAction
{
}
