/*
 * Carries the realm's total count of complete wheat after wheat completes, and flags changed
 * cells.
 */
using KingdomsRealm;

public class GameActionWheatComplete : GameAction
{
public override bool CellsChanged { get { return true; } }

    public int TotalRealmCompleteWheat { get; private set; }

    public GameActionWheatComplete(int totalRealmCompleteWheat)
    {
        TotalRealmCompleteWheat = totalRealmCompleteWheat;
    }
}
