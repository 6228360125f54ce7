/*
 * Signals a filled dam and flags that grid cells changed.
 */
using KingdomsRealm;

public class GameActionDamFilled : GameAction
{
    public override bool CellsChanged { get { return true; } }

    public override string MetricsID
    {
        get { return "Dam_Filled"; }
    }
}
