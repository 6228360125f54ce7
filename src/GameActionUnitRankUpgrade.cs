/// <summary>
/// Raised when a military unit's rank is upgraded.
/// </summary>
public class GameActionUnitRankUpgrade : GameAction
{
}
