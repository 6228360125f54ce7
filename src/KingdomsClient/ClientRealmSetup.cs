/*
 * Holds realm-wide client settings: crest flag materials, resend interval, camera limits, render
 * section size and batching limits. It also defines two serializable groups for highlight colour
 * tweens and upgrade panel placement.
 */
using System;
using UnityEngine;

namespace KingdomsClient
{
    public class ClientRealmSetup : MonoBehaviour
    {
        public Material CrestFlagsMaterial;

        public Material CrestFlagsCompositeMaterial;

        public int ResendMessageSeconds = 4;

        public float CameraMinimumDistance = 10;

        public float CameraMinimumAngle = 20;

        public int RenderSectionCellCountX = 5;

        public float BatchedModelsScale = 1;

        /// <summary>
        /// 65000 stays below 65535, the most vertices a mesh with 16-bit indices can address.
        /// </summary>
        public int BatchMaxVertexCount = 65000;

        /// <summary>
        /// This always reports false.
        /// </summary>
        public bool EditMode
        {
            get
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Serializable, so it can be edited inside a component: a tween time between two colours.
    /// </summary>
    [Serializable]
    public class HighlightColorSequence
    {
        public float TweenTime;
        public Color ColorA;
        public Color ColorB;
    }

    /// <summary>
    /// Serializable. It holds scale and height values for upgrade panels, with separate castle and
    /// non-castle versions.
    /// </summary>
    [Serializable]
    public class UpgradePanelSettings
    {
        public float NonCastleY;
        public float CastleScale = 0.75f;
        public float NonCastleScale = 1f;
        public float CastleY = 4;
        public float CastleSceneY = -25f;
        public float NonCastleSceneY = -3;
    }
}
