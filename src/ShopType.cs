/// <summary>
/// Store kinds: None is the zero default, and three store values follow, numbered 1 to 3.
/// </summary>
public enum ShopType
{
	None,
	Steam,
	GooglePlay,
	Apple,
}
