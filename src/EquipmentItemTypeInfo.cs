/*
 * Describes craftable equipment items: which crafting category an item belongs to, its slot within
 * that category, the localized name and effect IDs of medals, and the sprite names for items and
 * equipment slots. Troop equipment comes in four slots (weapon, shield, armour and ranged weapon),
 * each with tiers T0 to T3, while the four saint medals form a second category.
 * GetEquipmentCraftItemType and GetEquipmentCraftSectionIndex only make sense read together, since
 * section indices 0 to 3 repeat across both categories. Several lookups throw
 * ArgumentOutOfRangeException for values they do not cover, so IsMedal serves as the guard before
 * asking for a medal's name or description.
 */
using System;

public static class EquipmentItemTypeInfo
{
    /// <summary>
    /// All sixteen tiered troop items, T0 through T3 of each slot, map to Troopsequipments, and the
    /// four medals map to Medals. Any other value gives CraftingItemType.None.
    /// </summary>
    public static CraftingItemType GetEquipmentCraftItemType(EquipmentItemType equipmentType)
    {
        switch (equipmentType)
        {
            case EquipmentItemType.T0SuperiorArmour:
            case EquipmentItemType.T1SuperiorArmour:
            case EquipmentItemType.T2SuperiorArmour:
            case EquipmentItemType.T3SuperiorArmour:
            case EquipmentItemType.T0SuperiorShield:
            case EquipmentItemType.T1SuperiorShield:
            case EquipmentItemType.T2SuperiorShield:
            case EquipmentItemType.T3SuperiorShield:
            case EquipmentItemType.T0SuperiorWeapon:
            case EquipmentItemType.T1SuperiorWeapon:
            case EquipmentItemType.T2SuperiorWeapon:
            case EquipmentItemType.T3SuperiorWeapon:
            case EquipmentItemType.T0SuperiorRangeWeapon:
            case EquipmentItemType.T1SuperiorRangeWeapon:
            case EquipmentItemType.T2SuperiorRangeWeapon:
            case EquipmentItemType.T3SuperiorRangeWeapon:
                return CraftingItemType.Troopsequipments;

            case EquipmentItemType.StDavidMedal:
            case EquipmentItemType.StGeorgeMedal:
            case EquipmentItemType.StAndrewMedal:
            case EquipmentItemType.StEustaceMedal:
                return CraftingItemType.Medals;

            default:
                return CraftingItemType.None;
        }
    }

    /// <summary>
    /// Gives an item's position within its crafting category. Troop items are grouped by slot with
    /// tier ignored, so T0SuperiorShield and T3SuperiorShield both give 1, while medals take 0 to 3
    /// in alphabetical order of saint. The same index means different things in the two categories,
    /// so it has to be paired with GetEquipmentCraftItemType.
    /// </summary>
    public static int GetEquipmentCraftSectionIndex(EquipmentItemType equipmentType)
    {
        switch (equipmentType)
        {
            case EquipmentItemType.T0SuperiorWeapon:
            case EquipmentItemType.T1SuperiorWeapon:
            case EquipmentItemType.T2SuperiorWeapon:
            case EquipmentItemType.T3SuperiorWeapon:
                return 0;
            case EquipmentItemType.T0SuperiorShield:
            case EquipmentItemType.T1SuperiorShield:
            case EquipmentItemType.T2SuperiorShield:
            case EquipmentItemType.T3SuperiorShield:
                return 1;
            case EquipmentItemType.T0SuperiorArmour:
            case EquipmentItemType.T1SuperiorArmour:
            case EquipmentItemType.T2SuperiorArmour:
            case EquipmentItemType.T3SuperiorArmour:
                return 2;
            case EquipmentItemType.T0SuperiorRangeWeapon:
            case EquipmentItemType.T1SuperiorRangeWeapon:
            case EquipmentItemType.T2SuperiorRangeWeapon:
            case EquipmentItemType.T3SuperiorRangeWeapon:
                return 3;

            case EquipmentItemType.StAndrewMedal:
                return 0;
            case EquipmentItemType.StDavidMedal:
                return 1;
            case EquipmentItemType.StEustaceMedal:
                return 2;
            case EquipmentItemType.StGeorgeMedal:
                return 3;
        }
        // Values with no case also get 0, the same index as weapons and StAndrewMedal, so the
        // result alone does not show that the item was unknown.
        return 0;
    }

    public static LocalizedStringID GetMedalNameID(EquipmentItemType medalType)
    {
        switch (medalType)
        {
            case EquipmentItemType.StAndrewMedal:
                return LocalizedStringID.UnitCustomise_Equipment_StAndrewMedal;
            case EquipmentItemType.StGeorgeMedal:
                return LocalizedStringID.UnitCustomise_Equipment_StGeorgeMedal;
            case EquipmentItemType.StDavidMedal:
                return LocalizedStringID.UnitCustomise_Equipment_StDavidMedal;
            case EquipmentItemType.StEustaceMedal:
                return LocalizedStringID.UnitCustomise_Equipment_StEustaceMedal;
        }

        // Non-medal items throw here instead of returning LocalizedStringID.None, so a caller that
        // may hold a non-medal item should test IsMedal first.
        throw new ArgumentOutOfRangeException();
    }

    public static LocalizedStringID GetMedalDescriptionID(EquipmentItemType medalType)
    {
        switch (medalType)
        {
            case EquipmentItemType.StAndrewMedal:
                return LocalizedStringID.UnitCustomise_Equipment_StAndrewMedal_Effect;
            case EquipmentItemType.StGeorgeMedal:
                return LocalizedStringID.UnitCustomise_Equipment_StGeorgeMedal_Effect;
            case EquipmentItemType.StDavidMedal:
                return LocalizedStringID.UnitCustomise_Equipment_StDavidMedal_Effect;
            case EquipmentItemType.StEustaceMedal:
                return LocalizedStringID.UnitCustomise_Equipment_StEustaceMedal_Effect;
        }

        // Same rule as GetMedalNameID: only the four medals have an effect ID, and anything else
        // throws.
        throw new ArgumentOutOfRangeException();
    }

    /// <summary>
    /// Lists the same four medals that GetEquipmentCraftItemType maps to Medals and that the medal
    /// name and description lookups accept without throwing.
    /// </summary>
    public static bool IsMedal(EquipmentItemType itemType)
    {
        switch (itemType)
        {
            case EquipmentItemType.StDavidMedal:
            case EquipmentItemType.StGeorgeMedal:
            case EquipmentItemType.StAndrewMedal:
            case EquipmentItemType.StEustaceMedal:
                return true;

            default:
                return false;
        }
    }

    /// <summary>
    /// Gives the slot-level sprite, which is the silver variant and therefore the same name
    /// GetEquipmentItemSpriteName returns for the T3 item of that slot. EquipmentType.Medal has no
    /// case and throws.
    /// </summary>
    public static string GetEquipmentSpriteName(EquipmentType equipmentType)
    {
        switch (equipmentType)
        {
            case EquipmentType.Weapon:
                return "RE_crafting_sword_silver";
            case EquipmentType.Armour:
                return "RE_crafting_breastplate_silver";
            case EquipmentType.Shield:
                return "RE_crafting_kiteshield_silver";
            case EquipmentType.RangeWeapon:
                return "RE_crafting_arrows_silver";
        }
        throw new ArgumentOutOfRangeException();
    }

    /// <summary>
    /// The tier picks the metal in the name: T1 is iron, T2 is steel and T3 is silver, so
    /// T2SuperiorShield gives "RE_crafting_kiteshield_steel". The T0 items have no case, so like
    /// any unlisted value they reach the throw below.
    /// </summary>
    public static string GetEquipmentItemSpriteName(EquipmentItemType type)
    {
        switch (type)
        {
            case EquipmentItemType.T1SuperiorArmour:
                return "RE_crafting_breastplate_iron";
            case EquipmentItemType.T2SuperiorArmour:
                return "RE_crafting_breastplate_steel";
            case EquipmentItemType.T3SuperiorArmour:
                return "RE_crafting_breastplate_silver";
            case EquipmentItemType.T1SuperiorShield:
                return "RE_crafting_kiteshield_iron";
            case EquipmentItemType.T2SuperiorShield:
                return "RE_crafting_kiteshield_steel";
            case EquipmentItemType.T3SuperiorShield:
                return "RE_crafting_kiteshield_silver";
            case EquipmentItemType.T1SuperiorWeapon:
                return "RE_crafting_sword_iron";
            case EquipmentItemType.T2SuperiorWeapon:
                return "RE_crafting_sword_steel";
            case EquipmentItemType.T3SuperiorWeapon:
                return "RE_crafting_sword_silver";
            case EquipmentItemType.T1SuperiorRangeWeapon:
                return "RE_crafting_arrows_iron";
            case EquipmentItemType.T2SuperiorRangeWeapon:
                return "RE_crafting_arrows_steel";
            case EquipmentItemType.T3SuperiorRangeWeapon:
                return "RE_crafting_arrows_silver";
            case EquipmentItemType.StDavidMedal:
                return "RE_crafting_medal_david";
            case EquipmentItemType.StGeorgeMedal:
                return "RE_crafting_medal_george";
            case EquipmentItemType.StAndrewMedal:
                return "RE_crafting_medal_andrew";
            case EquipmentItemType.StEustaceMedal:
                return "RE_crafting_medal_eustace";
        }
        throw new ArgumentOutOfRangeException("type");
    }

    /// <summary>
    /// Bracelet sprite names are fixed strings with no per-item variant; the portrait version is
    /// returned by the method below.
    /// </summary>
    public static string GetCraftingBraceletSpriteName()
    {
        return "RE_crafting_bracelet";
    }

    public static string GetCraftingBraceletPortraitSpriteName()
    {
        return "RE_crafting_bracelet_portrait";
    }

}
