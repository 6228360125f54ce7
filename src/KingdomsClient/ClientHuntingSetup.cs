/*
 * Holds prefab arrays for bears, boars and wolves.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class ClientHuntingSetup : MonoBehaviour
    {
        public GameObject[] BearModels;
        public GameObject[] BoarModels;
        public GameObject[] WolfModels;
    }
}
