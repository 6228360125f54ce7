/// <summary>
/// None is -1, so the stats Attack at 0 to Charge at 3 index from zero; Count is 4.
/// </summary>
public enum StatType
{
	None = -1,
	Attack,
	Defence,
	RangeAttack,
	Charge,
	Count,
}
