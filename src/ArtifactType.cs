/// <summary>
/// Nine artifact kinds after None, numbered 0 to 9 in declared order.
/// </summary>
public enum ArtifactType
{
	None = 0,
	Chalice,
	Nail,
	Blood,
	ThornCrown,
	Robe,
	Veil,
	Cross,
	Lance,
	IronCrown,
}
