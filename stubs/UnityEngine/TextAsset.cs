// Stand-in for the Unity engine (not the real engine): TextAsset, the text of a file that the project ships.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly string m_text;
        readonly byte[] m_bytes;

        public TextAsset() : this("", new byte[0]) { }

        internal TextAsset(string text, byte[] bytes) { m_text = text; m_bytes = bytes; }

        public string text { get { return m_text; } }
        public byte[] bytes { get { return (byte[])m_bytes.Clone(); } }

        public override string ToString() { return m_text; }
    }
}
