// Stand-in for the engine's standard image effects (not the effects themselves): camera components
// that keep their settings and draw nothing.
using UnityEngine;

public class PostEffectsBase : MonoBehaviour
{
}

public class Bloom : PostEffectsBase
{
}

public class FastBloom : PostEffectsBase
{
}

public class ColorCorrectionLut2 : PostEffectsBase
{
}

public class ColorCorrectionCurves : PostEffectsBase
{
}

public class ContrastEnhance : PostEffectsBase
{
}

public class GlobalFog : PostEffectsBase
{
}

public class ScreenOverlay : PostEffectsBase
{
}

public class DepthOfField34 : PostEffectsBase
{
    public bool visualize;
}

public class DepthOfFieldScatter : PostEffectsBase
{
    public bool visualizeFocus;
    public float focalLength = 10.0f;
    public float focalSize = 0.05f;
    public float aperture = 11.5f;
    public float maxBlurSize = 2.0f;
}
