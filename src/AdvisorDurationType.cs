/// <summary>
/// Advisor duration kinds; the single value FortyEightHours is numbered 0.
/// </summary>
public enum AdvisorDurationType
{
	FortyEightHours,
}
