/// <summary>
/// Parsed by name (CraftingItem); None is 0 so an unset item type reads as None.
/// </summary>
public enum CraftingItemType
{
	None = 0,
	Troopsequipments,
	Medals,
	MilitaryUnit,
	BattleConsumable,
}
