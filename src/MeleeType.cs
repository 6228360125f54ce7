/// <summary>
/// None is 0, the four melee kinds take 1 to 4, and Count is 5.
/// </summary>
public enum MeleeType
{
	None = 0,
	Melee,
	Cavalry,
	Spear,
	HeavyMelee,
	Count,
}
