/*
 * Maps the four bow and thrown projectiles back to the weapon that fires them, with both arrow
 * kinds mapping to LongBow, and tests for the three artillery projectiles.
 */
using UnityEngine;

public static class ProjectileTypeInfo
{
    public static RangeWeaponType GetRangeWeaponType(ProjectileType projectile)
    {
        switch (projectile)
        {
            case ProjectileType.Arrow: return RangeWeaponType.LongBow;
            case ProjectileType.FlamingArrow: return RangeWeaponType.LongBow;
            case ProjectileType.Javelin: return RangeWeaponType.Javelin;
            case ProjectileType.CrossbowBolt: return RangeWeaponType.Crossbow;
        }

        return RangeWeaponType.None;
    }

    public static bool IsArtilleryProjectile(ProjectileType projectile)
    {
        return projectile == ProjectileType.BallistaBolt
            || projectile == ProjectileType.TrebuchetRock
            || projectile == ProjectileType.MangonelJar;
    }
}
