/*
 * Holds one hero type's list of hero details, built from player profiles, from a ready array, or
 * by reading whitespace-separated words. Serialize writes the type name, the hero count and then
 * each hero's own text; Deserialize reads the same words in the same order, so the two must change
 * together. The list is exposed directly, and its first entry is treated as the top hero.
 */
using System.Collections.Generic;
using System.IO;

public class HeroCategoryDetails
{
    public HeroCategoryDetails(TextReader reader)
    {
        Deserialize(reader);
    }

    public HeroCategoryDetails(IEnumerable<PlayerProfile> profiles, HeroType heroType)
    {
        HeroType = heroType;
        m_categoryHeroesDetails.Clear();

        if (profiles != null)
        {
            foreach (var profile in profiles)
            {
                // Every profile gets a rank of 19 and the default action count, and a null profile
                // list leaves the category empty.
                m_categoryHeroesDetails.Add(new HeroDetails(profile, heroType, 19));
            }
        }
    }

    public HeroCategoryDetails(HeroType heroType, HeroDetails[] heroes)
    {
        HeroType = heroType;
        m_categoryHeroesDetails.Clear();
        if (heroes != null)
        {
            for (int i = 0; i < heroes.Length; i++)
            {
                m_categoryHeroesDetails.Add(heroes[i]);
            }
        }
    }

    private readonly List<HeroDetails> m_categoryHeroesDetails = new List<HeroDetails>();

    public HeroType HeroType { get; private set; }
    public HeroDetails TopHeroDetails
    {
        get
        {
            // An empty category has no top hero and returns null.
            return (m_categoryHeroesDetails.Count > 0 ? m_categoryHeroesDetails[0] : null);
        }
    }

    public List<HeroDetails> HeroesDetails
    {
        get { return m_categoryHeroesDetails; }
    }

    public string Serialize()
    {
        var serializedResult = "";
        serializedResult += HeroType + " ";
        serializedResult += m_categoryHeroesDetails.Count + " ";
        foreach (var heroDetails in m_categoryHeroesDetails)
        {
            serializedResult += heroDetails.Serialize();
        }

        return serializedResult;
    }

    private void Deserialize(TextReader reader)
    {
        HeroType = (HeroType) System.Enum.Parse(typeof (HeroType), ParsingHelpers.ReadWord(reader));
        m_categoryHeroesDetails.Clear();
        var categoryHeroCount = int.Parse(ParsingHelpers.ReadWord(reader));
        for (var i = 0; i < categoryHeroCount; ++i)
        {
            m_categoryHeroesDetails.Add(new HeroDetails(reader));            
        }
    }
}
