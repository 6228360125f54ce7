/*
 * Carries a grazer group's mobile type and its new size after a change, and flags changed cells;
 * it overrides no metrics members.
 */
using KingdomsRealm;

public class GameActionGrazerGroupSizeChanged : GameAction
{
    public override bool CellsChanged { get { return true; } }

    public int NewGroupSize { get; private set; }
    public MobileType MobileType { get; private set; }

    public GameActionGrazerGroupSizeChanged(MobileType mobileType, int newSize)
    {
        MobileType = mobileType;
        NewGroupSize = newSize;
    }
}
