/// <summary>
/// Eight weapon kinds with implicit values, Dagger 0 through GreatSword 7.
/// </summary>
public enum ContactWeaponType
{
	Dagger,
	ShortSword,
	LongSword,
	Axe,
	Mace,
	Spear,
	GreatAxe,
	GreatSword,
}
