/// <summary>
/// Perimeter variants: Random is the zero default, followed by Castle, Harbour and Bridge.
/// </summary>
public enum PerimeterVariation
{
	Random = 0,
	Castle,
	Harbour,
	Bridge,
}
