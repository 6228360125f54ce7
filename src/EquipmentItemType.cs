/// <summary>
/// Lists sixteen superior items in four blocks of four tiers, T0 to T3, for armour, shield, weapon
/// and ranged weapon, then four medals, then Count at 21. Hex and decimal literals are mixed, but
/// the values run from 1 to 20 without gaps after None at 0. Within the superior items, (value − 1)
/// mod 4 gives the tier; for example, T1SuperiorShield is 6, and 5 mod 4 gives 1.
/// </summary>
public enum EquipmentItemType
{
    None = 0,
    T0SuperiorArmour = 1,
    T1SuperiorArmour = 2,
    T2SuperiorArmour = 3,
    T3SuperiorArmour = 4,
    T0SuperiorShield = 5,
    T1SuperiorShield = 6,
    T2SuperiorShield = 7,
    T3SuperiorShield = 8,
    T0SuperiorWeapon = 9,
    T1SuperiorWeapon = 10,
    T2SuperiorWeapon = 11,
    T3SuperiorWeapon = 12,
    T0SuperiorRangeWeapon = 13,
    T1SuperiorRangeWeapon = 14,
    T2SuperiorRangeWeapon = 15,
    T3SuperiorRangeWeapon = 0x10,
    StDavidMedal = 0x11,
    StGeorgeMedal = 0x12,
    StAndrewMedal = 0x13,
    StEustaceMedal = 20,
    Count = 0x15
}
