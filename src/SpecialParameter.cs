/// <summary>
/// Special parameter: None is 0 and LastActionCell is 1.
/// </summary>
public enum SpecialParameter
{
	None = 0,
	LastActionCell,
}
