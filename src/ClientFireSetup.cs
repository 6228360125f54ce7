/*
 * Holds fire effect prefab arrays for crops, pine trees and deciduous trees.
 */
using UnityEngine;

public class ClientFireSetup : MonoBehaviour 
{
    public GameObject[] CropFires;

    public GameObject[] PineTreeFires;

    public GameObject[] DecidiousTreeFires;
}
