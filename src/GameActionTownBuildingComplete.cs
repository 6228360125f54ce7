using KingdomsRealm;

/// <summary>
/// Called when construction / deconstruction of a cell completes and that cell should update.
/// </summary>
public class GameActionTownBuildingComplete : GameActionConstructionComplete
{
    public GameActionTownBuildingComplete(GridCellType cellType, int x, int y, int realmCellTypeCount, int activeTownBuildingCount, int totalMilitaryWorkersAssigned) : base(cellType, x, y, realmCellTypeCount)
    {
        ActiveTownBuildingCount = activeTownBuildingCount;
        TotalMilitaryWorkersAssigned = totalMilitaryWorkersAssigned;
    }

    public override bool CellsChanged
    {
        get { return true; }
    }

    public int ActiveTownBuildingCount { get; private set; }
    public int TotalMilitaryWorkersAssigned { get; private set; }
}
