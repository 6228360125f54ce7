using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// The window sizes the options offer on desktop, smallest first. One is valid when the
    /// display can show it.
    /// </summary>
    public static class Resolution
    {
        public static readonly UnityEngine.Resolution[] ResolutionInfos =
        {
            Size(1024, 768),
            Size(1280, 720),
            Size(1280, 800),
            Size(1366, 768),
            Size(1440, 900),
            Size(1600, 900),
            Size(1680, 1050),
            Size(1920, 1080),
            Size(1920, 1200),
            Size(2560, 1440)
        };

        public static bool IsValidResolution(int index)
        {
            UnityEngine.Resolution display = Screen.currentResolution;
            return ResolutionInfos[index].width <= display.width && ResolutionInfos[index].height <= display.height;
        }

        private static UnityEngine.Resolution Size(int width, int height)
        {
            return new UnityEngine.Resolution { width = width, height = height };
        }
    }
}
