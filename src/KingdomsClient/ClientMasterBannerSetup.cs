/*
 * Holds a master banner prefab and an array of banner reference objects.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class ClientMasterBannerSetup : MonoBehaviour
    {
        public GameObject MasterBanner;

        public GameObject[] MasterBannersRef;
    }
}
