using UnityEngine;

namespace KingdomsClient
{
    public static class ColourHelpers
    {
        /// <summary>
        /// Perceived brightness, 0 (black) to 1 (white), weighted as the eye sees the channels
        /// (ITU-R BT.601); alpha is ignored.
        /// </summary>
        public static float Luminance(Color colour)
        {
            return 0.299f * colour.r + 0.587f * colour.g + 0.114f * colour.b;
        }
    }
}
