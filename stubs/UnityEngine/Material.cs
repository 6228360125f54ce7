// Stand-in for the Unity engine (not the real engine): Material, a shader and the property values set on it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        Dictionary<string, object> m_values = new Dictionary<string, object>();

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            renderQueue = source.renderQueue;
            m_values = new Dictionary<string, object>(source.m_values);
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        // A property counts as present once a value has been set for it (the shader's own list is an engine asset).
        public bool HasProperty(string propertyName) { return m_values.ContainsKey(propertyName); }

        public void SetColor(string propertyName, Color value) { m_values[propertyName] = value; }
        public void SetFloat(string propertyName, float value) { m_values[propertyName] = value; }
        public void SetVector(string propertyName, Vector4 value) { m_values[propertyName] = value; }
        public void SetTexture(string propertyName, Texture value) { m_values[propertyName] = value; }

        public Color GetColor(string propertyName) { return Get(propertyName, new Color(0f, 0f, 0f, 0f)); }
        public float GetFloat(string propertyName) { return Get(propertyName, 0f); }
        public Vector4 GetVector(string propertyName) { return Get(propertyName, Vector4.zero); }
        public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName, null); }

        T Get<T>(string propertyName, T fallback)
        {
            object value;
            return m_values.TryGetValue(propertyName, out value) && value is T t ? t : fallback;
        }

        internal override Object CloneAsset()
        {
            Material copy = (Material)base.CloneAsset();
            copy.m_values = new Dictionary<string, object>(m_values);
            return copy;
        }
    }
}
