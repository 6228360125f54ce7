// Stand-in for the Unity engine (not the real engine): GUITexture keeps its texture, colour and placement; nothing is drawn.
namespace UnityEngine
{
    public sealed class GUITexture : Behaviour
    {
        public Texture texture { get; set; }
        public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        public Rect pixelInset { get; set; }
    }
}
