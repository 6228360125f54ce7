using UnityEngine;

/// <summary>
/// Quality-specific wheat fur material and the colours of the wheat shells.
/// </summary>
public class ClientVegetationSetupQuality : MonoBehaviour
{
    public Material WheatFurMaterial;

    public Color WheatFurColorGrowSmall;

    public Color WheatFurColorGrowTall;

    public Color WheatFurColorFull;

    public Color WheatFurColorDead;

    public Color WheatFurColorDown;

    public Color WheatFurColorUp;
}
