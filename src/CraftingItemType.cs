/// <summary>
/// Parsed by name (CraftingItem). The four item types index CraftingSetup.Crafts (CraftingManager);
/// None, for no item, comes after them.
/// </summary>
public enum CraftingItemType
{
	Troopsequipments,
	Medals,
	MilitaryUnit,
	BattleConsumable,
	None,
}
