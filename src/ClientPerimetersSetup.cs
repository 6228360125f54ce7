/*
 * Holds perimeter prefabs set in the inspector, grouped by piece type. Slopes, inner walls, outer
 * walls and barricades each have a variation array and joint pieces, and there is also a gatehouse
 * array and a bridge elevation piece.
 */
using UnityEngine;

public class ClientPerimetersSetup : MonoBehaviour
{
    public GameObject[] SlopeVariationsE;
    public GameObject SlopeJoinTier1NW;
    public GameObject SlopeJoinTier1NWInverted;

    public GameObject[] InnerWallVariationsE;
    public GameObject InnerWallJoinTier1NW;

    public GameObject[] OuterWallVariationsE;
    public GameObject OuterWallJoinTier1NW;
    public GameObject[] GatehouseWallVariations;

    public GameObject BridgeWallElevation;

    public GameObject[] BarricadeVariationsE;
    public GameObject[] BarricadeJoins;

    /// <summary>
    /// These four fields hold dash strings only. This class does not read them.
    /// </summary>
    public string ___ = "-------------------";
    public string ______ = "-------------------";
    public string _________ = "-------------------";
    public string __________ = "-------------------";
}
