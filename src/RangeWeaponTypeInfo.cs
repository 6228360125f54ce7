/*
 * Maps ranged weapons to their projectile and tests for bow types, counting the crossbow as a bow.
 * Only LongBow and CompositeBow use the flaming flag; crossbow and javelin ignore it.
 */
using UnityEngine;

public static class RangeWeaponTypeInfo
{
    public static bool IsBow(RangeWeaponType weaponType)
    {
        return weaponType == RangeWeaponType.Crossbow || weaponType == RangeWeaponType.LongBow || weaponType == RangeWeaponType.CompositeBow;
    }

    public static ProjectileType GetProjectileType(RangeWeaponType weaponType, bool flaming)
    {
        switch (weaponType)
        {
            case RangeWeaponType.LongBow:
            case RangeWeaponType.CompositeBow:
                return flaming ? ProjectileType.FlamingArrow : ProjectileType.Arrow;
            case RangeWeaponType.Crossbow: return ProjectileType.CrossbowBolt;
            case RangeWeaponType.Javelin: return ProjectileType.Javelin;       
        }

        return ProjectileType.None;
    }
}
