/// <summary>
/// None is -1, the tabs run from Army at 0 to Masters at 4, and Count is 5.
/// </summary>
public enum SetupsPanelGroupTabType
{
	None = -1,
	Army = 0,
	Portrait,
	Crest,
	Power,
	Masters,
	Count,
}
