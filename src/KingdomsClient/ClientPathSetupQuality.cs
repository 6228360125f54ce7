/*
 * Holds bridge prefabs and maps each bridge piece kind to a section prefab.
 */
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public class ClientPathSetupQuality : MonoBehaviour
    {
        public GameObject[] BridgeSections;
        public GameObject BridgeTower;
        public GameObject BridgeTowerArch;

        /// <summary>
        /// Maps OnePiece to entry 0, Start to 1, Middle to 2, StartDisconnected to 3,
        /// MiddleDisconnected to 4 and DoubleDisconnected to 5, so BridgeSections needs six
        /// entries. None and any other value give null.
        /// </summary>
        public GameObject GetBridgePrefab(BridgePiece bridgePiece)
        {
            switch (bridgePiece)
            {
                case BridgePiece.None:
                    break;
                case BridgePiece.OnePiece:
                    return BridgeSections[0];
                case BridgePiece.Start:
                    return BridgeSections[1];
                case BridgePiece.StartDisconnected:
                    return BridgeSections[3];
                case BridgePiece.Middle:
                    return BridgeSections[2];
                case BridgePiece.MiddleDisconnected:
                    return BridgeSections[4];
                case BridgePiece.DoubleDisconnected:
                    return BridgeSections[5];
                default:
                    break;
            }
            return null;
        }
    }
}
