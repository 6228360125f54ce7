/*
 * Groups ArmourType values into cloth, leather and metal families by plain equality checks; a
 * value outside a family makes that family's check return false.
 */
using UnityEngine;

public static class ArmourTypeInfo
{
    public static bool IsClothArmour(ArmourType armour)
    {
        return armour == ArmourType.Cloth;
    }

    public static bool IsLeatherArmour(ArmourType armour)
    {
        return armour == ArmourType.SoftLeather || armour == ArmourType.HardLeather;
    }

    public static bool IsMetalArmour(ArmourType armour)
    {
        return armour == ArmourType.ChainMail || armour == ArmourType.ScaleArmour || armour == ArmourType.SemiPlate;
    }
}
