/// <summary>
/// Parsed by name from the battle server (ClientBattle), so the names are the wire form.
/// </summary>
public enum ConsumableType
{
	None = 0,
	FlamingArrows,
	FieldBlacksmith,
	SaxonMercenaries,
	PictMercenaries,
	VikingMercenaries,
	TacticalAdvisor,
}
