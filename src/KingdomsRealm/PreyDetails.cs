using System.IO;

namespace KingdomsRealm
{
    /// <summary>
    /// What hunting one kind of prey yields: "minHuntValue maxHuntValue".
    /// </summary>
    public class PreyDetails
    {
        public PreyDetails(TextReader reader)
        {
            MinHuntValue = int.Parse(ParsingHelpers.ReadWord(reader));
            MaxHuntValue = int.Parse(ParsingHelpers.ReadWord(reader));
        }

        public int MinHuntValue { get; private set; }
        public int MaxHuntValue { get; private set; }
    }
}
