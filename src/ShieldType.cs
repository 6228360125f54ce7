/// <summary>
/// None is 0, the shield sizes take 1 to 3, and Count is 4.
/// </summary>
public enum ShieldType
{
	None = 0,
	Small,
	Medium,
	Large,
	Count,
}
