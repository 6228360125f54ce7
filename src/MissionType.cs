/// <summary>
/// Normal is 0, Challenging 1 and Brutal 2; None and Count both equal 3.
/// </summary>
public enum MissionType
{
	Normal = 0,
	Challenging,
	Brutal,
	None,
	Count = 3,
}
