/// <summary>
/// Names two hero titles, SaintProtector and GreatestDuelist, with Count equal to 2.
/// </summary>
public enum HeroType
{
    SaintProtector = 0,
    GreatestDuelist = 1,
    Count = 2
}
