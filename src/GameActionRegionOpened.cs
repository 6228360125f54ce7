/// <summary>
/// Raised when a region of the realm opens.
/// </summary>
public class GameActionRegionOpened : GameAction
{
}
