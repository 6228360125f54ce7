/*
 * Holds the reed and boulder model prefabs for bank contours, set in the inspector.
 */
using UnityEngine;

public class ClientBankContourSetupQuality : MonoBehaviour
{
    public GameObject[] ReedModels;

    public GameObject[] BoulderModels;
}
