using System.IO;

namespace KingdomsRealm
{
    /// <summary>
    /// One group of a digsite's resource chances: each resource with its chance weight. The default
    /// group is empty.
    /// </summary>
    public class DigsiteSetup
    {
        public ResourceType[] Resources = new ResourceType[0];
        public int[]          Chances   = new int[0];

        /// <summary>
        /// Writes the count, then a "resource chance" pair per resource.
        /// </summary>
        public void Serialize(TextWriter writer)
        {
            writer.Write(Resources.Length + " ");
            for (int i = 0; i < Resources.Length; i++)
            {
                writer.Write(Resources[i] + " " + Chances[i] + " ");
            }
        }
    }
}
