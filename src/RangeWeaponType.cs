/// <summary>
/// None is 0, five weapons take 1 to 5, and Count is 6.
/// </summary>
public enum RangeWeaponType
{
	None = 0,
	LongBow,
	CompositeBow,
	Crossbow,
	Javelin,
	Jar,
	Count,
}
