/*
 * Holds cloud shadow tuning: models, drift velocity, a minimum and maximum scale range, an angle
 * range, and the size of the cloud layout as a width and height count.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class ClientCloudShadowSetup : MonoBehaviour
    {
        public GameObject[] CloudShadowModels;
        /// <summary>
        /// The y components are 0, so shadows drift and scale only across the ground plane.
        /// </summary>
        public Vector3 CloudShadowVelocity = new Vector3(2f, 0, -0.2f);
        public Vector3 CloudShadowScaleMin = new Vector3(15, 0, 15);
        public Vector3 CloudShadowScaleMax = new Vector3(20, 0, 20);
        public float RangAngle = 90;
        public int CloudWidth = 5;
        public int CloudHeight = 3;
    }
}
