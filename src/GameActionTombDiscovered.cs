/*
 * Signals a discovered tomb and flags that grid cells changed.
 */
using KingdomsRealm;

public class GameActionTombDiscovered : GameAction
{
    public override bool CellsChanged { get { return true; } }

    public override string MetricsID
    {
        get { return "Tomb_Discovered"; }
    }
}
