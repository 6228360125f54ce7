/// <summary>
/// Three mode labels numbered 0 to 2, with Simple_Mode as the default.
/// </summary>
public enum MultiPositionTypeLabel
{
	Simple_Mode = 0,
	Large_Mode,
	MultiPosition_Mode,
}
