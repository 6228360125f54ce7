/*
 * Maps each UnitType to game categories, a building cell, sprite names and localized text IDs, and
 * parses unit type names read from text. All members are static and keep no state, so they can be
 * called in any order. Types a lookup does not list fall to a neutral default: None for the enum
 * results, null for sprite names and false for the predicates. IsMilitia builds on IsMercenaries,
 * and IsFootman is defined only by excluding the IsCavalry and IsArtillery sets. ParseType strips
 * an optional tier prefix and renames one alias before handing the rest to Enum.Parse.
 */
using System;

public static class UnitTypeInfo
{
	/// <summary>
	/// Returns the consumable for each of the three mercenary types. Any other type returns
	/// ConsumableType.None, including militia that are not mercenaries.
	/// </summary>
	public static ConsumableType MercenariesConsumableType( UnitType type )
	{
		switch (type)
		{
			case UnitType.SaxonMercenaries:
				return ConsumableType.SaxonMercenaries;
			case UnitType.PictMercenaries:
				return ConsumableType.PictMercenaries;
			case UnitType.VikingMercenaries:
				return ConsumableType.VikingMercenaries;
			default:
				return ConsumableType.None;
		}
	}

	/// <summary>
	/// True only for the three siege types. IsFootman uses this to exclude them, and
	/// GetArtilleryButtonSpriteName has a sprite for exactly these three.
	/// </summary>
	public static bool IsArtillery( UnitType type )
	{
		return (type == UnitType.Ballista || type == UnitType.Mangonel || type == UnitType.Trebuchet);
	}

	/// <summary>
	/// Checks the same three types that MercenariesConsumableType handles, so the two lists need to
	/// change together.
	/// </summary>
	public static bool IsMercenaries(UnitType type)
	{
		return (type == UnitType.SaxonMercenaries || type == UnitType.PictMercenaries || type == UnitType.VikingMercenaries);
	}

	/// <summary>
	/// Covers the mercenaries through IsMercenaries, then Marauders, Poachers, Deserters,
	/// Plunderers and the Viking and Pict types, plus Levies and Hunters. IsUserUnit also accepts
	/// those last two, so both predicates hold for them. The three parenthesized groups are all
	/// joined by OR, so the grouping does not affect the result.
	/// </summary>
	public static bool IsMilitia( UnitType unitType )
	{
		return (IsMercenaries(unitType) || unitType == UnitType.Levies || unitType == UnitType.Hunters || unitType == UnitType.Marauders || unitType == UnitType.Poachers || unitType == UnitType.Deserters) ||
			   		   (unitType == UnitType.Plunderers || unitType == UnitType.VikingAxemen || unitType == UnitType.VikingSwordsmen || unitType == UnitType.VikingArchers || unitType == UnitType.VikingHunters || 
						unitType == UnitType.VikingLords || unitType == UnitType.PictHunters || unitType == UnitType.PictLords || unitType == UnitType.PictWarriors);
	}

	/// <summary>
	/// Accepts 19 types: Levies and Hunters, plus the 17 types that GetCellTypeFromUnitType assigns
	/// to a building. Any type not listed returns false, including every mercenary.
	/// </summary>
	public static bool IsUserUnit( UnitType unitType )
	{
		switch (unitType)
		{
			case UnitType.Levies:
			case UnitType.Hunters:
			case UnitType.Swordsmen:
			case UnitType.Macemen:
			case UnitType.Axemen:
			case UnitType.Spearmen:
			case UnitType.LongswordKnights:
			case UnitType.GreatswordKnights:
			case UnitType.GreataxeKnights:
			case UnitType.LightCavalry:
			case UnitType.MediumCavalry:
			case UnitType.KnightsCavalry:
			case UnitType.LongbowArchers:
			case UnitType.CompositeBowArchers:
			case UnitType.Crossbowmen:
			case UnitType.JavelinThrowers:
			case UnitType.Ballista:
			case UnitType.Mangonel:
			case UnitType.Trebuchet:
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns the grid cell building tied to a type, for example Crossbowmen gives ArcheryRange.
	/// Levies and Hunters pass IsUserUnit but are not listed here, so they get None like any other
	/// unlisted type.
	/// </summary>
	public static GridCellType GetCellTypeFromUnitType( UnitType unitType ) {
		switch (unitType) {
			case UnitType.Swordsmen:
			case UnitType.Macemen:
			case UnitType.Axemen:
			case UnitType.Spearmen:
				return GridCellType.Barracks;
			case UnitType.LongswordKnights:
			case UnitType.GreatswordKnights:
			case UnitType.GreataxeKnights:
				return GridCellType.KnightsQuarters;
			case UnitType.LightCavalry:
			case UnitType.MediumCavalry:
			case UnitType.KnightsCavalry:
				return GridCellType.Stables;
			case UnitType.LongbowArchers:
			case UnitType.CompositeBowArchers:
			case UnitType.Crossbowmen:
			case UnitType.JavelinThrowers:
				return GridCellType.ArcheryRange;
			case UnitType.Ballista:
			case UnitType.Mangonel:
			case UnitType.Trebuchet:
				return GridCellType.Workshop;
		}
		return GridCellType.None;
	}

	/// <summary>
	/// Besides the three cavalry types that have a Stables cell, this also counts Plunderers, so
	/// IsFootman returns false for Plunderers as well.
	/// </summary>
	public static bool IsCavalry(UnitType type)
	{
		switch (type)
		{
			case UnitType.LightCavalry:
			case UnitType.MediumCavalry:
			case UnitType.KnightsCavalry:
			case UnitType.Plunderers:
				return true;
		}
		return false;
	}

	/// <summary>
	/// KnightsCavalry appears here and in IsCavalry, so code that tests the two predicates
	/// separately finds it in both.
	/// </summary>
	public static bool IsKnight(UnitType type)
	{
		switch (type)
		{
			case UnitType.LongswordKnights:
			case UnitType.GreatswordKnights:
			case UnitType.GreataxeKnights:
			case UnitType.KnightsCavalry:
				return true;
		}
		return false;
	}

	/// <summary>
	/// Spans the four archery-range types, Hunters and several militia types. PictMercenaries
	/// counts as ranged but Saxon and Viking mercenaries do not, and no artillery type is listed.
	/// </summary>
	public static bool IsRangedUnit( UnitType type )
	{
		switch (type)
		{
			case UnitType.LongbowArchers:
			case UnitType.CompositeBowArchers:
			case UnitType.Crossbowmen:
			case UnitType.JavelinThrowers:
			case UnitType.Poachers:
			case UnitType.VikingArchers:
			case UnitType.VikingHunters:
			case UnitType.PictHunters:
			case UnitType.PictWarriors:
			case UnitType.Hunters:
			case UnitType.PictMercenaries:
				return true;
		}
		return false;
	}

	/// <summary>
	/// Works by exclusion, so ranged and militia types count as footmen unless they appear in
	/// IsCavalry or IsArtillery. Example: Plunderers is cavalry and gives false, while
	/// VikingArchers is in neither list and gives true.
	/// </summary>
	public static bool IsFootman(UnitType type)
	{
		return (!IsCavalry(type) && !IsArtillery(type));
	}

	/// <summary>
	/// The result stays null for anything other than the three artillery types, so a caller that
	/// loads the sprite has to handle null.
	/// </summary>
	public static string GetArtilleryButtonSpriteName( UnitType unitType )
	{
		string result = null;
		switch (unitType)
		{
			case UnitType.Ballista:
				result = "BA_siege_ballista";
				break;
			case UnitType.Mangonel:
				result = "BA_siege_mangonel";
				break;
			case UnitType.Trebuchet:
				result = "BA_siege_trebuchet";
				break;
		}

		return result;
	}

	/// <summary>
	/// Returns the large portrait name for a type, or null for an unlisted type. Some types share
	/// art: VikingMercenaries reuses the Viking axeman portrait and PictMercenaries the Pict
	/// warrior one. The longbow, javelin and composite bow names also carry a poacher segment.
	/// </summary>
	public static string GetPortraitSpriteName( UnitType unitType )
	{
		string result = null;
		switch (unitType)
		{
			case UnitType.Levies:
				result = "portrait_peasant";
				break;
			case UnitType.Hunters:
				result = "portrait_hunter";
				break;
			case UnitType.SaxonMercenaries:
				result = "portrait_mercenary";
				break;
			case UnitType.Swordsmen:
				result = "portrait_swordsman";
				break;
			case UnitType.Macemen:
				result = "portrait_maceman";
				break;
			case UnitType.Axemen:
				result = "portrait_axeman";
				break;
			case UnitType.Spearmen:
				result = "portrait_spearman";
				break;
			case UnitType.LongswordKnights:
				result = "portrait_long_sword_knight";
				break;
			case UnitType.GreatswordKnights:
				result = "portrait_great_sword_knight";
				break;
			case UnitType.GreataxeKnights:
				result = "portrait_great_axe_knight";
				break;
			case UnitType.LightCavalry:
				result = "portrait_light_cavalry";
				break;
			case UnitType.MediumCavalry:
				result = "portrait_med_cavalry";
				break;
			case UnitType.KnightsCavalry:
				result = "portrait_knight_cavalry";
				break;
			case UnitType.LongbowArchers:
				result = "portrait_poacher_long_bow_archer";
				break;
			case UnitType.JavelinThrowers:
				result = "portrait_poacher_javelin_thrower";
				break;
			case UnitType.CompositeBowArchers:
				result = "portrait_poacher_comp_bow_archer";
				break;
			case UnitType.Crossbowmen:
				result = "portrait_crossbowman";
				break;
			case UnitType.Ballista:
				result = "portrait_ballista";
				break;
			case UnitType.Mangonel:
				result = "portrait_mangonel";
				break;
			case UnitType.Trebuchet:
				result = "portrait_trebuchet";
				break;
			case UnitType.Marauders:
				result = "portrait_marauder";
				break;
			case UnitType.Poachers:
				result = "portrait_poacher";
				break;
			case UnitType.Deserters:
				result = "portrait_deserter";
				break;
			case UnitType.Plunderers:
				result = "portrait_plunderer";
				break;
			case UnitType.VikingAxemen:
				result = "portrait_viking_axeman";
				break;
			case UnitType.VikingSwordsmen:
				result = "portrait_viking_swordsman";
				break;
			case UnitType.VikingArchers:
				result = "portrait_viking_archer";
				break;
			case UnitType.VikingHunters:
				result = "portrait_viking_hunter";
				break;
			case UnitType.VikingLords:
				result = "portrait_viking_lord";
				break;
			case UnitType.VikingMercenaries:
				result = "portrait_viking_axeman";
				break;
			case UnitType.PictHunters:
				result = "portrait_pict_hunter";
				break;
			case UnitType.PictLords:
				result = "portrait_pict_lord";
				break;
			case UnitType.PictWarriors:
				result = "portrait_pict_warrior";
				break;
			case UnitType.PictMercenaries:
				result = "portrait_pict_warrior";
				break;
		}

		return result;
	}

	/// <summary>
	/// Returns the small panel portrait name for a type, or null for an unlisted type. The sharing
	/// differs from GetPortraitSpriteName: VikingMercenaries gets the Viking swordsman image here
	/// but the axeman one there, and Mangonel uses a name ending in onager. Change both tables
	/// together when adding a type.
	/// </summary>
	public static string GetSmallPortraitSpriteName(UnitType unitType)
	{
		string smallPortraitName = null;
		switch (unitType)
		{
			case UnitType.Axemen:
				smallPortraitName = "RE_panel_unit_portrait_axeman";
				break;
			case UnitType.CompositeBowArchers:
				smallPortraitName = "RE_panel_unit_portrait_archercomp";
				break;
			case UnitType.Crossbowmen:
				smallPortraitName = "RE_panel_unit_portrait_crossbowman";
				break;
			case UnitType.GreatswordKnights:
				smallPortraitName = "RE_panel_unit_portrait_great_sword_knight";
				break;
			case UnitType.GreataxeKnights:
				smallPortraitName = "RE_panel_unit_portrait_great_axe_knight";
				break;
			case UnitType.Hunters:
				smallPortraitName = "RE_panel_unit_portrait_hunter";
				break;
			case UnitType.KnightsCavalry:
				smallPortraitName = "RE_panel_unit_portrait_knight_cavalry";
				break;
			case UnitType.JavelinThrowers:
				smallPortraitName = "RE_panel_unit_portrait_javelin_thrower";
				break;
			case UnitType.LightCavalry:
				smallPortraitName = "RE_panel_unit_portrait_light_cavalry";
				break;
			case UnitType.LongbowArchers:
				smallPortraitName = "RE_panel_unit_portrait_archerlongbow";
				break;
			case UnitType.LongswordKnights:
				smallPortraitName = "RE_panel_unit_portrait_longsword_knight";
				break;
			case UnitType.Macemen:
				smallPortraitName = "RE_panel_unit_portrait_maceman";
				break;
			case UnitType.MediumCavalry:
				smallPortraitName = "RE_panel_unit_portrait_medium_cavalry";
				break;
			case UnitType.SaxonMercenaries:
				smallPortraitName = "RE_panel_unit_portrait_mercenary";
				break;
			case UnitType.Levies:
				smallPortraitName = "RE_panel_unit_portrait_peasant";
				break;
			case UnitType.Spearmen:
				smallPortraitName = "RE_panel_unit_portrait_spearman";
				break;
			case UnitType.Swordsmen:
				smallPortraitName = "RE_panel_unit_portrait_swordsman";
				break;
			case UnitType.Ballista:
				smallPortraitName = "RE_panel_unit_portrait_ballista";
				break;
			case UnitType.Mangonel:
				smallPortraitName = "RE_panel_unit_portrait_onager";
				break;
			case UnitType.Trebuchet:
				smallPortraitName = "RE_panel_unit_portrait_trebuchet";
				break;
			case UnitType.Marauders:
				smallPortraitName = "RE_panel_unit_portrait_marauder";
				break;
			case UnitType.Poachers:
				smallPortraitName = "RE_panel_unit_portrait_poacher";
				break;
			case UnitType.Deserters:
				smallPortraitName = "RE_panel_unit_portrait_deserter";
				break;
			case UnitType.Plunderers:
				smallPortraitName = "RE_panel_unit_portrait_plunderer";
				break;
			case UnitType.VikingAxemen:
				smallPortraitName = "RE_panel_unit_portrait_viking_axeman";
				break;
			case UnitType.VikingSwordsmen:
				smallPortraitName = "RE_panel_unit_portrait_viking_swordsman";
				break;
			case UnitType.VikingArchers:
				smallPortraitName = "RE_panel_unit_portrait_viking_archer";
				break;
			case UnitType.VikingHunters:
				smallPortraitName = "RE_panel_unit_portrait_viking_hunter";
				break;
			case UnitType.VikingLords:
				smallPortraitName = "RE_panel_unit_portrait_viking_lord";
				break;
			case UnitType.VikingMercenaries:
				smallPortraitName = "RE_panel_unit_portrait_viking_swordsman";
				break;
			case UnitType.PictHunters:
				smallPortraitName = "RE_panel_unit_portrait_pict_hunter";
				break;
			case UnitType.PictLords:
				smallPortraitName = "RE_panel_unit_portrait_pict_lord";
				break;
			case UnitType.PictWarriors:
				smallPortraitName = "RE_panel_unit_portrait_pict_warrior";
				break;
			case UnitType.PictMercenaries:
				smallPortraitName = "RE_panel_unit_portrait_pict_warrior";
				break;
		}
		return smallPortraitName;
	}

	/// <summary>
	/// Returns the name text ID for a type, or None for an unlisted type. Mercenary types borrow
	/// other IDs: SaxonMercenaries uses the plain Mercenaries name, VikingMercenaries the Viking
	/// axemen name and PictMercenaries the Pict warriors name. These choices match
	/// GetPortraitSpriteName, but not the small portrait used for VikingMercenaries.
	/// </summary>
	public static LocalizedStringID GetNameLocalizedStringID( UnitType unitType )
	{
		switch (unitType)
		{
			case UnitType.Levies:
				return LocalizedStringID.PeasantLevies_Name;
			case UnitType.Hunters:
				return LocalizedStringID.Hunters_Name;
			case UnitType.SaxonMercenaries:
				return LocalizedStringID.Mercenaries_Name;
			case UnitType.Swordsmen:
				return LocalizedStringID.Swordsmen_Name;
			case UnitType.Macemen:
				return LocalizedStringID.Macemen_Name;
			case UnitType.Axemen:
				return LocalizedStringID.Axemen_Name;
			case UnitType.Spearmen:
				return LocalizedStringID.Spearmen_Name;
			case UnitType.LongswordKnights:
				return LocalizedStringID.LongswordKnights_Name;
			case UnitType.GreatswordKnights:
				return LocalizedStringID.GreatswordKnights_Name;
			case UnitType.GreataxeKnights:
				return LocalizedStringID.GreataxeKnights_Name;
			case UnitType.LightCavalry:
				return LocalizedStringID.LightCavalry_Name;
			case UnitType.MediumCavalry:
				return LocalizedStringID.MediumCavalry_Name;
			case UnitType.KnightsCavalry:
				return LocalizedStringID.KnightCavalry_Name;
			case UnitType.JavelinThrowers:
				return LocalizedStringID.JavelinThrowers_Name;
			case UnitType.LongbowArchers:
				return LocalizedStringID.LongbowArchers_Name;
			case UnitType.CompositeBowArchers:
				return LocalizedStringID.CompositeBowArchers_Name;
			case UnitType.Crossbowmen:
				return LocalizedStringID.Crossbowmen_Name;
			case UnitType.Ballista:
				return LocalizedStringID.Ballista_Name;
			case UnitType.Mangonel:
				return LocalizedStringID.Mangonel_Name;
			case UnitType.Trebuchet:
				return LocalizedStringID.Trebuchet_Name;
			case UnitType.Marauders:
				return LocalizedStringID.Marauders_Name;
			case UnitType.Poachers:
				return LocalizedStringID.Poachers_Name;
			case UnitType.Deserters:
				return LocalizedStringID.Deserters_Name;
			case UnitType.Plunderers:
				return LocalizedStringID.Plunderers_Name;
			case UnitType.VikingAxemen:
				return LocalizedStringID.VikingAxemen_Name;
			case UnitType.VikingSwordsmen:
				return LocalizedStringID.VikingSwordsmen_Name;
			case UnitType.VikingArchers:
				return LocalizedStringID.VikingArchers_Name;
			case UnitType.VikingLords:
				return LocalizedStringID.VikingLords_Name;
			case UnitType.VikingHunters:
				return LocalizedStringID.VikingHunters_Name;
			case UnitType.VikingMercenaries:
				return LocalizedStringID.VikingAxemen_Name;
			case UnitType.PictHunters:
				return LocalizedStringID.PictHunters_Name;
			case UnitType.PictLords:
				return LocalizedStringID.PictLords_Name;
			case UnitType.PictWarriors:
				return LocalizedStringID.PictWarriors_Name;
			case UnitType.PictMercenaries:
				return LocalizedStringID.PictWarriors_Name;
		}
		return LocalizedStringID.None;
	}

	/// <summary>
	/// Description IDs exist only for the same 19 types that IsUserUnit accepts. Any other type,
	/// including every mercenary, returns None.
	/// </summary>
	public static LocalizedStringID GetDescriptionLocalizedStringID( UnitType unitType )
	{
		switch (unitType)
		{
			case UnitType.Levies:
				return LocalizedStringID.UnitCustomise_Description_Levies;
			case UnitType.Hunters:
				return LocalizedStringID.UnitCustomise_Description_Hunter;
			case UnitType.Swordsmen:
				return LocalizedStringID.UnitCustomise_Description_Swordsmen;
			case UnitType.Macemen:
				return LocalizedStringID.UnitCustomise_Description_Macemen;
			case UnitType.Axemen:
				return LocalizedStringID.UnitCustomise_Description_Axemen;
			case UnitType.Spearmen:
				return LocalizedStringID.UnitCustomise_Description_Spearmen;
			case UnitType.LongswordKnights:
				return LocalizedStringID.UnitCustomise_Description_LongswordKnights;
			case UnitType.GreatswordKnights:
				return LocalizedStringID.UnitCustomise_Description_GreatswordKnights;
			case UnitType.GreataxeKnights:
				return LocalizedStringID.UnitCustomise_Description_GreataxeKnights;
			case UnitType.LightCavalry:
				return LocalizedStringID.UnitCustomise_Description_LightCavalry;
			case UnitType.MediumCavalry:
				return LocalizedStringID.UnitCustomise_Description_MediumCavalry;
			case UnitType.KnightsCavalry:
				return LocalizedStringID.UnitCustomise_Description_KnightsCavalry;
			case UnitType.LongbowArchers:
				return LocalizedStringID.UnitCustomise_Description_LongbowArchers;
			case UnitType.JavelinThrowers:
				return LocalizedStringID.UnitCustomise_Description_JavelinThrowers;
			case UnitType.CompositeBowArchers:
				return LocalizedStringID.UnitCustomise_Description_CompositeBowArchers;
			case UnitType.Crossbowmen:
				return LocalizedStringID.UnitCustomise_Description_Crossbowmen;
			case UnitType.Ballista:
				return LocalizedStringID.UnitCustomise_Description_Ballista;
			case UnitType.Mangonel:
				return LocalizedStringID.UnitCustomise_Description_Mangonel;
			case UnitType.Trebuchet:
				return LocalizedStringID.UnitCustomise_Description_Trebuchet;
		}
		return LocalizedStringID.None;
	}

	/// <summary>
	/// Parses a name that may start with a tier prefix of 'T' and one digit, returning the type and
	/// passing a zero-based tier out through unitTier. Example: "T3Swordsmen" gives Swordsmen with
	/// tier 2, and "Swordsmen" gives tier 0.
	/// </summary>
	public static UnitType ParseType(string unitTypeName, out int unitTier)
	{
		// Sets the tier before the prefix check because an out parameter has to be assigned on
		// every path, including names that have no prefix.
		unitTier = 0;
		// Reads indexes 0 and 1 directly, so null, empty or one-character names throw before
		// parsing starts. A name such as "Trebuchet" starts with 'T' but its second character is
		// not a digit, so it is parsed whole. Only one digit is read, so "T10X" takes digit 1 and
		// leaves "0X" as the name.
		if (unitTypeName[0] == 'T' && char.IsDigit(unitTypeName[1]))
		{
			// The digit in the text is one-based and the stored tier is zero-based: 'T1' gives
			// tier 0, and 'T0' gives -1.
			unitTier = int.Parse(unitTypeName[1].ToString()) - 1;
			unitTypeName = unitTypeName.Substring(2);
		}

		// swap out mercenaries for SaxonMercenaries
		if (unitTypeName == "Mercenaries")
		{
			// This check runs after the prefix is removed, so "T2Mercenaries" also becomes
			// SaxonMercenaries, with tier 1.
			unitTypeName = "SaxonMercenaries";
		}

		// Passing true makes the match ignore case, so "swordsmen" parses. A name that matches no
		// UnitType member makes Enum.Parse throw an ArgumentException.
		return (UnitType)Enum.Parse(typeof(UnitType), unitTypeName, true);
	}
}
