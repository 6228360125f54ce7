/// <summary>
/// Gives each battle consumable its localized name and description IDs, plus the sprite names of
/// its large and small battle icons, using chains of equality checks. IsMercenaries groups the
/// three mercenary consumables, and the description lookup relies on it so that all of them share
/// one description. Unknown values fall through to LocalizedStringID.None or to null.
/// </summary>
public static class ConsumableTypeInfo
{
	public static bool IsMercenaries(ConsumableType consumable)
	{
		return consumable == ConsumableType.SaxonMercenaries || consumable == ConsumableType.PictMercenaries || consumable == ConsumableType.VikingMercenaries;
	}

	public static LocalizedStringID ConsumableNameStringID(ConsumableType consumable)
	{
		// None has a name ID of its own, unlike values with no check here, which get
		// LocalizedStringID.None at the end.
		if (consumable == ConsumableType.None)
			return LocalizedStringID.Battle_Consumable_None_Name;
		if (consumable == ConsumableType.FlamingArrows)
			return LocalizedStringID.Battle_Consumable_FlamingArrows_Name;
		if (consumable == ConsumableType.FieldBlacksmith)
			return LocalizedStringID.Battle_Consumable_FieldBlacksmith_Name;
		if (consumable == ConsumableType.SaxonMercenaries)
			return LocalizedStringID.Battle_Consumable_SaxonMercs_Name;
		if (consumable == ConsumableType.PictMercenaries)
			return LocalizedStringID.Battle_Consumable_PictMercs_Name;
		if (consumable == ConsumableType.VikingMercenaries)
			return LocalizedStringID.Battle_Consumable_VikingMercs_Name;
		if (consumable == ConsumableType.TacticalAdvisor)
			return LocalizedStringID.Battle_Consumable_TacticalAdvisor_Name;

		return LocalizedStringID.None;
	}

	public static LocalizedStringID ConsumableDescriptionStringID(ConsumableType consumable)
	{
		// Checked first, so Saxon, Pict and Viking mercenaries all return the Saxon description
		// ID. None is not a mercenary type and ends at LocalizedStringID.None.
		if (IsMercenaries(consumable))
			return LocalizedStringID.Battle_Consumable_SaxonMercs_Description;
        if (consumable == ConsumableType.FlamingArrows)
            return LocalizedStringID.Battle_Consumable_FlamingArrows_Description;
        if (consumable == ConsumableType.FieldBlacksmith)
            return LocalizedStringID.Battle_Consumable_FieldBlacksmith_Description;
        if (consumable == ConsumableType.TacticalAdvisor)
            return LocalizedStringID.Battle_Consumable_TacticalAdvisor_Description;

		return LocalizedStringID.None;
	}

	public static string ConsumableBattleIconName(ConsumableType consumable)
	{
		if (consumable == ConsumableType.FlamingArrows)
			return "BA_consumables_flamearrows";
		if (consumable == ConsumableType.FieldBlacksmith)
			return "BA_consumables_blacksmith";
		if (consumable == ConsumableType.SaxonMercenaries)
			return "BA_consumables_saxonmercenaries";
		if (consumable == ConsumableType.PictMercenaries)
			return "BA_consumables_pictmercenaries";
		if (consumable == ConsumableType.VikingMercenaries)
			return "BA_consumables_vikingmercenaries";
		if (consumable == ConsumableType.TacticalAdvisor)
			return "BA_consumables_tactician";

		// None and any unlisted value have no icon and get null.
		return null;
	}

	/// <summary>
	/// Same mapping as ConsumableBattleIconName with "_small" appended to each name; for example,
	/// "BA_consumables_tactician" becomes "BA_consumables_tactician_small". A new consumable needs
	/// a branch in both methods.
	/// </summary>
	public static string ConsumableBattleSmallIconName(ConsumableType consumable)
	{
		if (consumable == ConsumableType.FlamingArrows)
			return "BA_consumables_flamearrows_small";
		if (consumable == ConsumableType.FieldBlacksmith)
			return "BA_consumables_blacksmith_small";
		if (consumable == ConsumableType.SaxonMercenaries)
			return "BA_consumables_saxonmercenaries_small";
		if (consumable == ConsumableType.PictMercenaries)
			return "BA_consumables_pictmercenaries_small";
		if (consumable == ConsumableType.VikingMercenaries)
			return "BA_consumables_vikingmercenaries_small";
		if (consumable == ConsumableType.TacticalAdvisor)
			return "BA_consumables_tactician_small";
		return null;
	}
}
