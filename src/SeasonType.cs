/// <summary>
/// Summer is 0 through Spring at 3; None and Count both equal 4.
/// </summary>
public enum SeasonType
{
	Summer = 0,
	Autumn,
	Winter,
	Spring,
	None,
	Count = 4,
}
