/*
 * Signals a caught fish under the Fish_Caught metrics ID and flags that grid cells changed.
 */
using KingdomsRealm;

public class GameActionFishCaught : GameAction
{
    public override bool CellsChanged { get { return true; } }

    public override string MetricsID
    {
        get { return "Fish_Caught"; }
    }

    public int NewGroupSize { get; private set; }
    public MobileType MobileType { get; private set; }
}
