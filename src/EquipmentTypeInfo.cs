/// <summary>
/// Maps an equipment slot type to the localized IDs shown when choosing an item to craft. One
/// switch supplies the name and one supplies the description, and any value not listed, in either
/// switch, yields LocalizedStringID.None.
/// </summary>
public static class EquipmentTypeInfo
{
    public static LocalizedStringID GetEquipmentTypeNameID(EquipmentType equipmentType)
    {
        switch(equipmentType)
        {
            case EquipmentType.Weapon:
                return LocalizedStringID.Crafting_ChooseItem_Weapon;
            case EquipmentType.Shield:
                return LocalizedStringID.Crafting_ChooseItem_Shield;
            case EquipmentType.Armour:
                return LocalizedStringID.Crafting_ChooseItem_Armour;
            case EquipmentType.RangeWeapon:
                return LocalizedStringID.Crafting_ChooseItem_RangedWeapon;
            case EquipmentType.Medal:
                return LocalizedStringID.Crafting_ChooseItem_Medals;
        }
	    return LocalizedStringID.None;
    }

	public static LocalizedStringID GetEquipmentTypeDescriptionID(EquipmentType equipmentType)
    {
		switch (equipmentType)
		{
			case EquipmentType.Weapon:
				return LocalizedStringID.Crafting_ChooseItem_Weapon_Description;
			case EquipmentType.Shield:
				return LocalizedStringID.Crafting_ChooseItem_SheildWeapon_Description;
			case EquipmentType.Armour:
				return LocalizedStringID.Crafting_ChooseItem_ArmourWeapon_Description;
			case EquipmentType.RangeWeapon:
				return LocalizedStringID.Crafting_ChooseItem_RangedWeapon_Description;
			case EquipmentType.Medal:
				// Medal has no separate description ID here; it returns the same
				// Crafting_ChooseItem_Medals ID that GetEquipmentTypeNameID gives as its name.
				return LocalizedStringID.Crafting_ChooseItem_Medals;
		}

		return LocalizedStringID.None;
    }
}
