/// <summary>
/// Three position modes numbered 0 to 2, with SingleSource as the default.
/// </summary>
public enum MultiPositionType
{
	MultiPositionType_SingleSource = 0,
	MultiPositionType_MultiSources,
	MultiPositionType_MultiDirections,
}
