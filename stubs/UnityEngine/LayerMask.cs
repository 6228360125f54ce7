// Stand-in for the Unity engine (not the real engine): LayerMask. The engine's built-in layers have their fixed
// numbers; the project's own layers (a project setting not in the sources) get the free numbers from 8 on,
// in the order they are first asked for.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly Dictionary<string, int> s_layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
        };

        public int value;

        public static int NameToLayer(string layerName)
        {
            int layer;
            if (s_layers.TryGetValue(layerName, out layer)) return layer;
            layer = 8 + s_layers.Count - 5;
            if (layer > 31) return -1;
            s_layers[layerName] = layer;
            return layer;
        }

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
    }
}
