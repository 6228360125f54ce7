using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// What a quality tier turns on. Every platform's tiers run from very high (0) to very low
    /// (4), and a lower tier never costs more than a higher one, so the tier the benchmark picks
    /// for a lower frame rate only switches things off. Windows tiers draw soldiers one by one
    /// with the full models at full resolution; the tablet tiers (Android, iPad) batch them and
    /// render below screen size.
    /// </summary>
    public class PlatformQualitySettings
    {
        public enum ESoldiersTech
        {
            None,
            SingleMesh,
            SingleMeshEffect,
            Sprites
        }

        public enum ESoldiersQuality
        {
            High,
            Medium,
            Low
        }

        public enum WaterQualityType
        {
            Low,
            High,
            Reflection
        }

        private static readonly float[] ms_tabletRenderSizes = { 1f, 0.9f, 0.8f, 0.7f, 0.6f };
        private static readonly float[] ms_desktopRenderSizes = { 1f, 1f, 1f, 0.85f, 0.75f };
        private static readonly int[] ms_cloudSlices = { 4, 3, 2, 1, 1 };
        private static readonly int[] ms_terrainSegments = { 3, 3, 2, 2, 1 };
        private static readonly int[] ms_reflectionTextureSizes = { 512, 256, 128, 128, 128 };

        public readonly bool HighQuality;
        public readonly bool Alpha2Passes;
        public readonly bool BattleAnimationHalfFrames;
        public readonly bool CloudShadows;
        public readonly bool GrassLowQA;
        public readonly bool GrassTab;
        public readonly bool RealmHighQualityParticles;
        public readonly bool RealmTerrainHighQuality;
        public readonly bool WaterEdge;
        public readonly bool WaterGeometryEdge;
        public readonly bool WheatHighQuality;
        public readonly bool PostProBloom;
        public readonly bool PostProColorCorrectionCurves;
        public readonly bool PostProColorCorrectionLut;
        public readonly bool PostProContrastEnhance;
        public readonly bool PostProDepthOfField;
        public readonly bool PostProGlobalFog;
        public readonly bool PostProScreenOverlay;
        public readonly bool RealmFog;
        public readonly bool BattleFog;

        /// <summary>
        /// Each season's share of its light; the season lights keep their total at 1.
        /// </summary>
        public readonly float RealmSummerLightIntensity = 1f;
        public readonly float RealmAutumnLightIntensity = 1f;
        public readonly float RealmWinterLightIntensity = 1f;
        public readonly float RealmSpringLightIntensity = 1f;

        /// <summary>
        /// The rendered size as a fraction of the screen's width and height.
        /// </summary>
        public readonly Vector2 RealmRenderSize;
        public readonly Vector2 BattleRenderSize;

        public readonly int CloudSlices;
        public readonly int RealmTerrainSegments;
        public readonly int WaterReflectionTextureSize;
        public readonly LightShadows RealmShadows;
        public readonly ESoldiersTech SoldiersTech;
        public readonly ESoldiersQuality SoldiersQuality;
        public readonly WaterQualityType WaterQuality;

        /// <summary>
        /// The settings of a platform's tier; Default must be resolved to a tier first.
        /// </summary>
        public PlatformQualitySettings(QualityType quality)
        {
            bool desktop = quality.IsWindows();
            int level = Level(quality);

            HighQuality = level <= 2;
            Alpha2Passes = level <= 1;
            BattleAnimationHalfFrames = level >= 3;
            CloudShadows = level <= 2;
            GrassLowQA = level >= 3;
            GrassTab = level <= 1;
            RealmHighQualityParticles = level <= 1;
            RealmTerrainHighQuality = level <= 2;
            WaterEdge = level <= 1;
            WaterGeometryEdge = level <= 2;
            WheatHighQuality = level <= 1;
            PostProBloom = level <= 1;
            PostProColorCorrectionCurves = level <= 2;
            PostProColorCorrectionLut = level <= 2;
            PostProContrastEnhance = level <= 1;
            PostProDepthOfField = level == 0;
            PostProGlobalFog = level <= 1;
            PostProScreenOverlay = level <= 2;
            RealmFog = level <= 3;
            BattleFog = level <= 3;

            float renderSize = desktop ? ms_desktopRenderSizes[level] : ms_tabletRenderSizes[level];
            RealmRenderSize = new Vector2(renderSize, renderSize);
            BattleRenderSize = new Vector2(renderSize, renderSize);

            CloudSlices = ms_cloudSlices[level];
            RealmTerrainSegments = ms_terrainSegments[level];
            WaterReflectionTextureSize = ms_reflectionTextureSizes[level];
            RealmShadows = level <= 1 ? LightShadows.Soft : level == 2 ? LightShadows.Hard : LightShadows.None;
            WaterQuality = level <= 1 ? WaterQualityType.Reflection : level == 2 ? WaterQualityType.High : WaterQualityType.Low;

            if (desktop)
            {
                SoldiersTech = level <= 1 ? ESoldiersTech.None : level == 2 ? ESoldiersTech.SingleMeshEffect : level == 3 ? ESoldiersTech.SingleMesh : ESoldiersTech.Sprites;
                SoldiersQuality = level <= 2 ? ESoldiersQuality.High : level == 3 ? ESoldiersQuality.Medium : ESoldiersQuality.Low;
            }
            else
            {
                SoldiersTech = level <= 1 ? ESoldiersTech.SingleMeshEffect : level <= 3 ? ESoldiersTech.SingleMesh : ESoldiersTech.Sprites;
                SoldiersQuality = level <= 1 ? ESoldiersQuality.Medium : ESoldiersQuality.Low;
            }
        }

        /// <summary>
        /// 0 (very high) to 4 (very low). The iPad tiers are named after the device generation,
        /// the newest (iPad6) being the highest.
        /// </summary>
        private static int Level(QualityType quality)
        {
            if (quality.IsWindows())
            {
                return quality - QualityType.Windows0VeryHigh;
            }

            if (quality.IsIPad())
            {
                return QualityType.iPad6 - quality;
            }

            return quality - QualityType.Android0VeryHigh;
        }
    }
}
