/// <summary>
/// None is -1, so the tabs Heroes at 0 and Friends at 1 index from zero; Count is 2.
/// </summary>
public enum RecordsPanelGroupTabType
{
	None = -1,
	Heroes = 0,
	Friends,
	Count,
}
