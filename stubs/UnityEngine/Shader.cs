// Stand-in for the Unity engine (not the real engine): Shader, a name and the global shader values that are set.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
        internal static readonly Dictionary<string, object> s_globals = new Dictionary<string, object>();

        // Shaders are engine assets: Find gives one object per name, holding only the name.
        public static Shader Find(string name)
        {
            Shader shader;
            if (!s_shaders.TryGetValue(name, out shader)) s_shaders[name] = shader = new Shader { name = name };
            return shader;
        }

        public static void SetGlobalFloat(string propertyName, float value) { s_globals[propertyName] = value; }
        public static void SetGlobalVector(string propertyName, Vector4 value) { s_globals[propertyName] = value; }
        public static void SetGlobalColor(string propertyName, Color value) { s_globals[propertyName] = value; }
    }
}
