/*
 * Holds the two hero categories, one slot per HeroType value, along with a decade-ended flag and
 * the hours left in the decade. Serialize writes the flag, both categories and then the hours;
 * Deserialize reads them back in that order.
 */
using System.IO;

public class HeroesCategoriesDetails
{
    public HeroesCategoriesDetails(TextReader reader)
    {
        Deserialize(reader);
    }
    
    public HeroesCategoriesDetails(HeroCategoryDetails[] heroesOfTheDecadeLists, int remainingHoursInDecade)
    {
        for (var i = 0; i < m_heroCategoriesDetails.Length; i++)
        {
            // A null or short input array, or a null entry in it, gets an empty category whose
            // type is the slot index.
            if (heroesOfTheDecadeLists != null && i < heroesOfTheDecadeLists.Length && heroesOfTheDecadeLists[i] != null)
            {
                m_heroCategoriesDetails[i] = heroesOfTheDecadeLists[i];
                continue;
            }

            m_heroCategoriesDetails[i] = new HeroCategoryDetails(null, (HeroType) i);
        }

        m_remainingHoursInDecade = remainingHoursInDecade;
    }

    private int m_remainingHoursInDecade;

    private readonly HeroCategoryDetails[] m_heroCategoriesDetails = new HeroCategoryDetails[2];

    public bool DecadeEnded { get; set; }

    public string Serialize()
    {
        var serializedResult = "";
        serializedResult += DecadeEnded + " ";
            
        for (var i = 0; i < 2; ++i)
        {
            serializedResult += m_heroCategoriesDetails[i].Serialize();
        }

        serializedResult += " " + m_remainingHoursInDecade;
        return serializedResult;
    }

    public HeroCategoryDetails GetHeroCategoryDetails(HeroType heroType)
    {
        // The type's numeric value is used as the slot index, so only values 0 and 1 fit the
        // array.
        return m_heroCategoriesDetails[(int) heroType];
    }

    public int RemainingHoursInDecade
    {
        get { return m_remainingHoursInDecade; }
    }

    private void Deserialize(TextReader reader)
    {
        DecadeEnded = bool.Parse(ParsingHelpers.ReadWord(reader));
        
        for (var i = 0; i < 2; ++i)
        {
            m_heroCategoriesDetails[i] = new HeroCategoryDetails(reader);
        }

        m_remainingHoursInDecade = int.Parse(ParsingHelpers.ReadWord(reader));
    }
}
