using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// Interface colours shared by the realm and the battle: the won and lost panel headers and
    /// the palette the crests pick their colours from.
    /// </summary>
    public class ClientSharedUISetup : MonoBehaviour
    {
        public Color WinningPanelColorForeground;

        public Color WinningPanelColorBackground;

        public Color LosingPanelColorForeground;

        public Color LosingPanelColorBackground;

        public Color[] CrestColours;
    }
}
