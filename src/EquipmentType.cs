/// <summary>
/// Lists equipment slots Weapon through Medal at 1 to 5, and Count is 6, one past the last.
/// </summary>
public enum EquipmentType
{
    None = 0,
    Weapon = 1,
    Armour = 2,
    Shield = 3,
    RangeWeapon = 4,
    Medal = 5,
    Count = 6
}
