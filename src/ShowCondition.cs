/// <summary>
/// Show conditions: None is 0, WhenBurning is 1 and NumGroups is 2.
/// </summary>
public enum ShowCondition
{
	None,
	WhenBurning,
	NumGroups,
}
