/// <summary>
/// None is zero, and a slope and four wall kinds follow, numbered 1 to 5.
/// </summary>
public enum PerimeterType
{
	None = 0,
	Slope,
	InnerWall,
	OuterWall,
	GatehouseWall,
	BarricadeWall,
}
