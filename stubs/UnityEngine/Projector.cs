// Stand-in for the Unity engine (not the real engine): Projector keeps its material and settings; it projects nothing.
namespace UnityEngine
{
    public sealed class Projector : Behaviour
    {
        public Material material { get; set; }
        public float orthographicSize { get; set; } = 10f;
    }
}
