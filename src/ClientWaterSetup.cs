using UnityEngine;

/// <summary>
/// Season-tuned scales and offsets of the realm water, its edges and its waterfalls.
/// </summary>
public class ClientWaterSetup : MonoBehaviour
{
    public float WaterToleranceBetweenPlanes = 1;

    public float DeepWaterColorStep = 5;

    public float WaterDeepScale = 1;

    public float WaterDeepEdgeScale = 1;

    public float WaterShallowEdgeScale = 1;

    public float SeaWaterEdgeScale = 1;

    public float WaterFallScale = 1;

    public float WaterFlyingScale = 1;

    public float WaterSeaColorDistance = 100;

    public float WaterfallOffset;

    public float WaterfallStraightOffsetHeight;

    public float WaterfallInnerOffsetHeight;

    public float WaterfallOuterOffsetHeight;
}
