using UnityEngine;

/// <summary>
/// Season vegetation models and how densely they are scattered over the cells.
/// </summary>
public class ClientVegetationSetup : MonoBehaviour
{
    public GameObject[] DecidTreeModels;

    public GameObject[] PineTreeModels;

    public GameObject[] DecidStumpModels;

    public GameObject[] PineStumpModels;

    public GameObject[] GrassModels;

    public GameObject[] SandModels;

    public GameObject[] BarrenModels;

    public GameObject[] WheatModels;

    public GameObject[] WetLandModels;

    /// <summary>
    /// Models scattered on a cell, by grass level or forest rank.
    /// </summary>
    public int TreesPerCell = 7;

    public int PlantsPerCell = 5;

    public float MinScale = 0.8f;

    public float MaxScale = 1.2f;

    public Color ColourVariationA = Color.white;

    public Color ColourVariationB = Color.white;
}
