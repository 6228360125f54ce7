/*
 * Holds prefab arrays for fishing boats and docked boats, set in the inspector.
 */
using UnityEngine;

public class ClientBoatsSetup: MonoBehaviour
{
    public GameObject[] FishingBoatModels;
    public GameObject[] DockedBoatModels;
}
