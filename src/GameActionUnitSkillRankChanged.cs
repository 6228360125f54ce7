/// <summary>
/// Raised when a military unit's skill rank changes.
/// </summary>
public class GameActionUnitSkillRankChanged : GameAction
{
}
