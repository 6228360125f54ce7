/*
 * Holds one hero's name, crest and portrait attribute values, action count and PvP rank, built
 * from a player profile or read back from text. Serialize writes the name with spaces turned to
 * underscores, then each attribute array as a length followed by its values, then the action count
 * and rank, with a space after every word; the reader constructor consumes the words in that
 * order.
 */
using System.IO;

public class HeroDetails
{
    public HeroDetails(TextReader reader)
    {
        // A name written as "Red_Fox" comes back as "Red Fox", and any underscores that were in
        // the original name also come back as spaces.
        Name = ParsingHelpers.ReadWord(reader).Replace("_", " ");
        // The length word decides how many values follow: "3 1 0 2" yields the array 1, 0, 2.
        var crestAttributesLength = int.Parse(ParsingHelpers.ReadWord(reader));
        CrestAttributes = new int[crestAttributesLength];
        for (var i = 0; i < crestAttributesLength; ++i)
        {
            CrestAttributes[i] = int.Parse(ParsingHelpers.ReadWord(reader));
        }

        var portraitAttributesLength = int.Parse(ParsingHelpers.ReadWord(reader));
        PortraitAttributes = new int[portraitAttributesLength];
        for (var i = 0; i < portraitAttributesLength; ++i)
        {
            PortraitAttributes[i] = int.Parse(ParsingHelpers.ReadWord(reader));
        }

        ActionCount = int.Parse(ParsingHelpers.ReadWord(reader));
        PvPRank = int.Parse(ParsingHelpers.ReadWord(reader));
    }

    public HeroDetails(PlayerProfile profile, HeroType heroType, int pvpRank = 19, int actionCount = 99)
    {
        // A null profile gets the name "Default Generated" and default crest and portrait setups,
        // and the portrait default depends on whether the type is GreatestDuelist.
        var hasProfile = profile != null;
        var defaultProfileName = "Default Generated";
        Name = hasProfile ?  profile.Name : defaultProfileName;
        CrestAttributes = hasProfile
            ? CrestConfig.Deserialize(profile.CrestSettingsSerialized).AttributeValues
            : CrestConfig.CreateDefaultSetup().AttributeValues;
        PortraitAttributes = hasProfile
            ? PortraitConfig.Deserialize(profile.PortraitSettingsSerialized).AttributeValues
            : PortraitConfig.CreateDefaultSetup(heroType == HeroType.GreatestDuelist).AttributeValues;
        ActionCount = actionCount;
        PvPRank = pvpRank;
    }

    public string Name { get; set; }
    public int[] CrestAttributes { get; private set; }
    public int[] PortraitAttributes { get; private set; }
    public int ActionCount { get; private set; }
    public int PvPRank { get; private set; }

    public string Serialize()
    {
        var serializedResult = Name.Replace(" ", "_") + " ";
        serializedResult += CrestAttributes.Length + " ";
        for (var i = 0; i < CrestAttributes.Length; ++i)
        {
            serializedResult += CrestAttributes[i] + " ";
        }

        serializedResult += PortraitAttributes.Length + " ";
        for (var i = 0; i < PortraitAttributes.Length; ++i)
        {
            serializedResult += PortraitAttributes[i] + " ";
        }
        serializedResult += ActionCount + " ";
        serializedResult += PvPRank + " ";
        
        return serializedResult;
    }
}
