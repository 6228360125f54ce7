/// <summary>
/// None is 0, twelve skills take 1 to 12, and Count is 13.
/// </summary>
public enum SkillType
{
	None,
	Rally,
	RiderBrotherhood,
	FeatherBrotherhood,
	Precision,
	Flurry,
	WildShot,
	Enrage,
	CriticalStrike,
	BattleCry,
	Invictus,
	SpearWall,
	Saviors,
	Count,
}
