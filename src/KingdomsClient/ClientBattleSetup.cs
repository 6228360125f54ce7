/*
 * Battle presentation settings: prefabs, colours and numeric constants set in the Unity inspector,
 * plus lookup helpers that map a power, skill, projectile, season or unit type to the matching
 * field. Each helper is a switch that returns a field for its listed cases and a fixed fallback
 * for anything else: magenta for colours, null for prefabs, 0.6 for heights, Vector3.zero for
 * offsets and 0 for delays. The helpers read the fields on every call and cache nothing, so a
 * value changed in the scene or at runtime affects every later lookup.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class ClientBattleSetup : MonoBehaviour
    {
        #region Projectiles and projectile decals

        /// <summary>
        /// Header only draws a label in the inspector; it does not change how the fields below are
        /// stored or used.
        /// </summary>
        [Header("Projectiles")]
        public GameObject BallistaArrowPrefab;
        public GameObject TrebuchetRockPrefab;
        public GameObject MangonelJarPrefab;
        public GameObject CrossbowBoltPrefab;
        public GameObject JavelinPrefab;
        public GameObject ArrowNormalPrefab;
        public GameObject ArrowFlamingPrefab;

        [Header("Projectile Impact effects")]
        public GameObject MangonelJarImpactOtherPrefab;
        public GameObject MangonelJarImpactWinterPrefab;
        public GameObject TrebuchetRockImpactOtherPrefab;
        public GameObject TrebuchetRockImpactWinterPrefab;
        public GameObject BallistaArrowImpactOtherPrefab;
        public GameObject BallistaArrowImpactWinterPrefab;

        [Header("Projectile Explosion decals")]
        public GameObject ExplosionDecalPrefab;
        /// <summary>
        /// Neither decal range is read by any helper in this class, and nothing enforces x not
        /// exceeding y.
        /// </summary>
        public Vector2 MangonelJarDecalMinMax;
        public Vector2 TrebuchetRockDecalMinMax;

        [Header("Status effects")]
        public GameObject ManOnFirePrefab;
        public GameObject HorseOnFirePrefab;

        [Header("Projectile Swarm prefabs")]
        public GameObject SwarmProjectile;
        public GameObject SwarmExplosion;
        public GameObject SwarmLoop;

        [Header("Projectile Howto constants")]
        public Vector3 BallistaBoltStartOffset;
        public Vector3 MangonelJarStartOffset;
        public Vector3 TrebuchetRockStartOffset;
        public Vector3 CrossbowBoltStartOffset;
        public Vector3 JavelinStartOffset;
        public Vector3 ArrowStartOffset;

        /// <summary>
        /// Returned by GetProjectileStartDelay; unset delays are 0, the same value an unlisted
        /// projectile type gets.
        /// </summary>
        public float BallistaBoltStartDelay;
        public float MangonelJarStartDelay;
        public float TrebuchetRockStartDelay;
        public float CrossbowBoltStartDelay;
        public float JavelinStartDelay;
        public float ArrowStartDelay;

        #endregion Projectiles and projectile decals

        #region Battle Map Icons

        [Header("Map Unit Icons")]
        public GameObject SelectedUnitIconPrefab;
        public GameObject SelectedUnitRangeEnemyIconPrefab;
        public GameObject HighlightedUnitIconPrefab;
        public GameObject TutorialIndicateUnitIconPrefab;
        public GameObject BallistaTargetPositionPrefab;
        public GameObject MangonelTargetPositionPrefab;
        public GameObject TrebuchetTargetPositionPrefab;
        public GameObject TargetedPositionInvalidPrefab;
        public GameObject RangeMarkerIconPrefab;
        public GameObject RangeMarkerCrossbowIconPrefab;
        /// <summary>
        /// ArtilleryTargetedPositionColour picks between these two from its scoutBonus flag.
        /// </summary>
        public Color ArtilleryTargetedPositionColourNormal;
        public Color ArtilleryTargetedPositionColourScout;
        public GameObject TargetedUnitValidIconPrefab;
        public GameObject ChargingUnitIconPrefab;
        /// <summary>
        /// GetScoutTargetPrefab picks between these two rings from its friendly flag.
        /// </summary>
        public GameObject ScoutRingFriendlyPrefab;
        public GameObject ScoutRingEnemyPrefab;

        #endregion Battle Map Icons

        #region Visual Constants

        [Header("Shader Constants")]

        [Header("Animation constants")]

        public int ResendMessageSeconds = 5;
        public int PvpSaveStateTimesteps = 100;
        public float SoldierAnimationCrossfadeTime = 0.3f;
        public float SoldierRangeSpineRotationSpeed = 30.0f;

        public float SoldierDeadNonKeepSinkSpeed = 0.1f;
        public float SoldierDeadNonKeepSinkTime = 5f;

        public Vector3 ManOnFireBrightContrastTime = new Vector3(0.3f, 0.7f, 1f);

        /// <summary>
        /// Returned by GetProjectileHeight; FlamingArrow reuses ArrowHeight, and that method's 0.6
        /// fallback matches this default but not a value edited in the scene.
        /// </summary>
        public float ArrowHeight = 0.6f;
        public float BallistaArrowHeight = 0.2f;
        public float MangonelJarHeight = 0.2f;
        public float TrebuchetRockHeight = 0.2f;
        public float CrossbowBoltHeight = 0.3f;
        public float JavelinHeight = 0.4f;

        public Vector3 ArrowScaleZoom = new Vector3(1.0f, 0.5f, 0.5f);

        /// <summary>
        /// Defaults are opaque white for own units and opaque black for enemy units.
        /// </summary>
        public Color IconDefaultColorMy = new Color(1f, 1f, 1f, 1f);
        public Color IconDefaultColorEnemy = new Color(0f, 0f, 0f, 1f);

        [Header("Banner Effects")]

        public GameObject BannerSwordLeftLightPrefab;
        public GameObject BannerSwordLeftDarkPrefab;
        public GameObject BannerSwordRightLightPrefab;
        public GameObject BannerSwordRightDarkPrefab;

        public GameObject BannerCavalryLeftLightPrefab;
        public GameObject BannerCavalryLeftDarkPrefab;
        public GameObject BannerCavalryRightLightPrefab;
        public GameObject BannerCavalryRightDarkPrefab;

        public GameObject BannerMeleeLeftLightPrefab;
        public GameObject BannerMeleeLeftDarkPrefab;
        public GameObject BannerMeleeRightLightPrefab;
        public GameObject BannerMeleeRightDarkPrefab;

        public GameObject BannerPikeLeftLightPrefab;
        public GameObject BannerPikeLeftDarkPrefab;
        public GameObject BannerPikeRightLightPrefab;
        public GameObject BannerPikeRightDarkPrefab;

        public GameObject BannerRangedLeftLightPrefab;
        public GameObject BannerRangedLeftDarkPrefab;
        public GameObject BannerRangedRightLightPrefab;
        public GameObject BannerRangedRightDarkPrefab;

        public GameObject BannerJavelinLeftLightPrefab;
        public GameObject BannerJavelinLeftDarkPrefab;
        public GameObject BannerJavelinRightLightPrefab;
        public GameObject BannerJavelinRightDarkPrefab;

        public int BannerLeftRotation;
        public int BannerRightRotation;

        /// <summary>
        /// GetPowerColour and GetSkillColour return these. ArtilleryColour, FrightenedColour and
        /// ChargingColor are returned by neither.
        /// </summary>
        public Color WarCryColour;
        public Color ShieldWallColour;
        public Color SlayThemAllColour;
        public Color ScoutColour;
        public Color SwarmColour;
        public Color TakeAimColour;
        public Color ReinforceColour;
        public Color LastStandColour;
        public Color OverwhelmColour;
        public Color ArtilleryColour;
        public Color FrightenedColour;
        /// <summary>
        /// Array length comes from the inspector; no helper here indexes it, so any bounds checking
        /// falls to whoever reads it.
        /// </summary>
        public Color[] ChargingColor;

        public float BannerFlagLuminanceThreshold = 0.5f;
        public float BannerTornMinimum = 0.25f;

        public float FresnelEffectIntensity = 1.5f;
        public float FresnelEffectTime = 1.0f;
        public float FresnelEffectMin = 1.0f;
        public float FresnelEffectMax = 3.0f;

        public float UnitSelectionBoundingBoxGrow = 4.0f;

        #endregion Visual Constants

        #region Helper functions

        /// <summary>
        /// Maps nine power types to their colour fields. Any unlisted PowerType falls through to
        /// magenta rather than failing, so an unmapped power still draws, in a colour that stands
        /// out.
        /// </summary>
        public Color GetPowerColour(PowerType powerType)
        {
            switch (powerType)
            {
                case PowerType.LastStand:
                    return LastStandColour;

                case PowerType.Reinforce:
                    return ReinforceColour;

                case PowerType.Scout:
                    return ScoutColour;

                case PowerType.ShieldWall:
                    return ShieldWallColour;

                case PowerType.SlayThemAll:
                    return SlayThemAllColour;

                case PowerType.Swarm:
                    return SwarmColour;

                case PowerType.TakeAim:
                    return TakeAimColour;

                case PowerType.WarCry:
                    return WarCryColour;

                case PowerType.Overwhelm:
                    return OverwhelmColour;
            }

            return Color.magenta;
        }

        /// <summary>
        /// Folds skills onto the power colours, so a change to one field recolours a whole group:
        /// editing ReinforceColour changes Rally, RiderBrotherhood and FeatherBrotherhood together.
        /// Unlisted skills return magenta.
        /// </summary>
        public Color GetSkillColour(SkillType skillType)
        {
            switch (skillType)
            {
                case SkillType.Rally:
                case SkillType.RiderBrotherhood:
                case SkillType.FeatherBrotherhood:
                    return ReinforceColour;

                case SkillType.Precision:
                case SkillType.Flurry:
                case SkillType.WildShot:
                    return TakeAimColour;

                case SkillType.Enrage:
                case SkillType.CriticalStrike:
                    return SlayThemAllColour;

                case SkillType.BattleCry:
                    return WarCryColour;

                case SkillType.Invictus:
                    return ShieldWallColour;

                case SkillType.SpearWall:
                    return LastStandColour;

                case SkillType.Saviors:
                    return OverwhelmColour;
            }

            return Color.magenta;
        }

        public GameObject GetScoutTargetPrefab(bool friendly)
        {
            return friendly ? ScoutRingFriendlyPrefab : ScoutRingEnemyPrefab;
        }

        /// <summary>
        /// Returns null for an unlisted type, and also when the matching field was left unassigned
        /// in the inspector, so callers need a null check before passing the result to Instantiate,
        /// which throws on null.
        /// </summary>
        public GameObject GetProjectilePrefab(ProjectileType type)
        {
            switch (type)
            {

                case ProjectileType.BallistaBolt: return BallistaArrowPrefab;
                case ProjectileType.TrebuchetRock: return TrebuchetRockPrefab;
                case ProjectileType.MangonelJar: return MangonelJarPrefab;

                case ProjectileType.CrossbowBolt: return CrossbowBoltPrefab;
                case ProjectileType.Javelin: return JavelinPrefab;

                case ProjectileType.Arrow: return ArrowNormalPrefab;
                case ProjectileType.FlamingArrow: return ArrowFlamingPrefab;
            }

            return null;
        }

        /// <summary>
        /// Only the three artillery projectiles have impact effects. Winter picks the winter
        /// variant and every other season the shared one; for example, TrebuchetRock in Spring
        /// returns TrebuchetRockImpactOtherPrefab. Crossbow bolts, javelins and arrows return null.
        /// </summary>
        public GameObject GetAOEProjectileImpactPrefab(ProjectileType type, SeasonType season)
        {
            switch (type)
            {
                case ProjectileType.TrebuchetRock:
                    return season == SeasonType.Winter ? TrebuchetRockImpactWinterPrefab : TrebuchetRockImpactOtherPrefab;

                case ProjectileType.MangonelJar:
                    return season == SeasonType.Winter ? MangonelJarImpactWinterPrefab : MangonelJarImpactOtherPrefab;

                case ProjectileType.BallistaBolt:
                    return season == SeasonType.Winter ? BallistaArrowImpactWinterPrefab : BallistaArrowImpactOtherPrefab;

            }

            return null;
        }

        /// <summary>
        /// Both arrow types share ArrowHeight. An unlisted type gets a hard-coded 0.6 that does not
        /// follow scene edits.
        /// </summary>
        public float GetProjectileHeight(ProjectileType type)
        {
            switch (type)
            {
                case ProjectileType.BallistaBolt: return BallistaArrowHeight;
                case ProjectileType.MangonelJar: return MangonelJarHeight;
                case ProjectileType.TrebuchetRock: return TrebuchetRockHeight;

                case ProjectileType.CrossbowBolt: return CrossbowBoltHeight;
                case ProjectileType.Javelin: return JavelinHeight;

                case ProjectileType.Arrow: return ArrowHeight;
                case ProjectileType.FlamingArrow: return ArrowHeight;
            }

            return 0.6f;
        }

        /// <summary>
        /// Same type mapping as GetProjectileHeight; an unlisted type gets no offset.
        /// </summary>
        public Vector3 GetProjectileStartOffset(ProjectileType type)
        {
            switch (type)
            {
                case ProjectileType.BallistaBolt: return BallistaBoltStartOffset;
                case ProjectileType.MangonelJar: return MangonelJarStartOffset;
                case ProjectileType.TrebuchetRock: return TrebuchetRockStartOffset;

                case ProjectileType.CrossbowBolt: return CrossbowBoltStartOffset;
                case ProjectileType.Javelin: return JavelinStartOffset;

                case ProjectileType.Arrow: return ArrowStartOffset;
                case ProjectileType.FlamingArrow: return ArrowStartOffset;
            }

            return Vector3.zero;
        }

        /// <summary>
        /// Same type mapping again; an unlisted type starts with no delay.
        /// </summary>
        public float GetProjectileStartDelay(ProjectileType type)
        {
            switch (type)
            {
                case ProjectileType.BallistaBolt: return BallistaBoltStartDelay;
                case ProjectileType.MangonelJar: return MangonelJarStartDelay;
                case ProjectileType.TrebuchetRock: return TrebuchetRockStartDelay;

                case ProjectileType.CrossbowBolt: return CrossbowBoltStartDelay;
                case ProjectileType.Javelin: return JavelinStartDelay;

                case ProjectileType.Arrow: return ArrowStartDelay;
                case ProjectileType.FlamingArrow: return ArrowStartDelay;
            }

            return 0f;
        }

        /// <summary>
        /// Only the three artillery unit types have target position markers; every other UnitType
        /// returns null.
        /// </summary>
        public GameObject GetTargetPositionPrefab(UnitType type)
        {
            switch (type)
            {
                case UnitType.Ballista: return BallistaTargetPositionPrefab;
                case UnitType.Mangonel: return MangonelTargetPositionPrefab;
                case UnitType.Trebuchet: return TrebuchetTargetPositionPrefab;
            }

            return null;
        }

        public Color ArtilleryTargetedPositionColour(bool scoutBonus)
        {
            return scoutBonus ? ArtilleryTargetedPositionColourScout : ArtilleryTargetedPositionColourNormal;
        }

        #endregion Helper functions
    }
}
