using UnityEngine;

/// <summary>
/// Season terrain material, the texture of the cliffs around the realm, and the range of mud
/// blended into dirt cells.
/// </summary>
public class ClientTerrainMaterialSetup : MonoBehaviour
{
    public Material TerrainMaterial;

    public Texture BorderTexture;

    public Vector2 MinMaxMudRandom = new Vector2(0, 1);
}
