// Stand-in for the Unity engine (not the real engine): Light keeps its settings and lights nothing.
namespace UnityEngine
{
    public sealed class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public LightShadows shadows { get; set; } = LightShadows.None;
    }

    public enum LightShadows { None = 0, Hard = 1, Soft = 2 }
}
