/*
 * Holds one quality level's water look as fields set in the Unity inspector: materials for the
 * water, sea, waves, sky reflection and wetland, the sky reflection texture, the water and sea
 * colours, and arrays of prefabs for straight, inner-corner and outer-corner waterfalls; the class
 * has no logic of its own.
 */
using UnityEngine;

/// <summary>
/// Quality-specific water materials, colours and waterfall prefabs.
/// </summary>
public class ClientWaterSetupQuality : MonoBehaviour
{
    public Material WaterMaterial;

    public Material SeaWaterMaterial;

    public Material WaterWavesMaterial;

    public Material SeaWavesMaterial;

    public Material MaterialSkyReflection;

    public Material WetlandMaterial;

    public Texture TextureSkyReflection;

    public Color WaterShallowColor;

    public Color WaterDeepColor;

    public Color WaterDeepColorDeep;

    public Color WaterBankColor;

    public Color WaterFallColor;

    public Color SeaWaterShallowColor;

    public Color WaterSeaColorSummer;

    public Color WetColor;

    public GameObject[] WaterfallStraightPrefab;

    public GameObject[] WaterfallInnerCornerPrefab;

    public GameObject[] WaterfallOuterCornerPrefab;
}
