/// <summary>
/// None is 0, and 34 unit types follow, from Levies at 1 to PictWarriors at 34. Count is 35, so a
/// table sized by Count holds None plus every unit.
/// </summary>
public enum UnitType
{
	None = 0,
	Levies,
	Hunters,
	SaxonMercenaries,
	PictMercenaries,
	VikingMercenaries,
	Swordsmen,
	Macemen,
	Axemen,
	Spearmen,
	LongswordKnights,
	GreatswordKnights,
	GreataxeKnights,
	LightCavalry,
	MediumCavalry,
	KnightsCavalry,
	LongbowArchers,
	CompositeBowArchers,
	Crossbowmen,
	JavelinThrowers,
	Ballista,
	Mangonel,
	Trebuchet,
	Marauders,
	Poachers,
	Deserters,
	Plunderers,
	VikingAxemen,
	VikingSwordsmen,
	VikingArchers,
	VikingHunters,
	VikingLords,
	PictHunters,
	PictLords,
	PictWarriors,
	Count,
}
