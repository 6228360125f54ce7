/// <summary>
/// Converts between SeasonType and lowercase names through SeasonNames, whose order must match the
/// enum's integer values. GetSeason returns the first name contained in the lowercased input, or
/// None.
/// </summary>
public static class SeasonTypeInfo
{
    public static readonly string[] SeasonNames = { "summer", "autumn", "winter", "spring", "none" };

    public static string SeasonName(SeasonType seasonType) { return SeasonNames[(int)seasonType]; }

    public static SeasonType GetSeason(string searchString)
    {
        searchString = searchString.ToLower();

        for (int index = 0; index < SeasonNames.Length; ++index)
        {
            if (searchString.Contains(SeasonNames[index]))
            {
                return (SeasonType) index;
            }
        }

        return SeasonType.None;
    }
}
