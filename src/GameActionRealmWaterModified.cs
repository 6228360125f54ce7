/*
 * Carries realm-wide totals of deep water cells, waterfront buildings and waterfront wheat after a
 * change to the realm's water.
 */
using KingdomsRealm;

public class GameActionRealmWaterModified : GameAction
{
    public int TotalDeepWaterCells { get; private set; }
    public int TotalWaterfrontWheat { get; private set; }
    public int TotalWaterfrontBuildings { get; private set; }

    /// <summary>
    /// Buildings come before wheat in the parameters, the reverse of the property order.
    /// </summary>
    public GameActionRealmWaterModified(int totalDeepWaterCells, int totalWaterfrontBuildings, int totalWaterfrontWheat)
    {
        TotalDeepWaterCells = totalDeepWaterCells;
        TotalWaterfrontWheat = totalWaterfrontWheat;
        TotalWaterfrontBuildings = totalWaterfrontBuildings;
    }
}
