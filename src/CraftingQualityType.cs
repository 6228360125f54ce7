/// <summary>
/// Rises with quality: Failed is the scrap result, Perfect the best. None is a crafting step
/// that has no quality result.
/// </summary>
public enum CraftingQualityType
{
	Failed = 0,
	Normal,
	Good,
	Perfect,
	None,
}
