/*
 * Captures a cell whose construction or deconstruction finished: its type, its position and counts
 * supplied by the caller. It flags a cell change and reports a "Building_Construct" record with
 * the type and coordinates. The type is also exposed through CellType for analytics.
 */
using System.Collections.Generic;
using KingdomsRealm;

/// <summary>
/// Called when construction / deconstruction of a cell completes and that cell should update.
/// </summary>
public class GameActionConstructionComplete : GameAction
{
    private readonly GridCellType m_cellType;

    public GameActionConstructionComplete(GridCellType cellType, int x, int y, int realmCellTypeCount, int length = 0)
    {
        //if the building is a DecidForest or a PineForest then just save tree
        GridCellType cellTypeTemp = cellType == GridCellType.DecidForest || cellType == GridCellType.PineForest ?
                                    GridCellType.Tree : cellType;

        X = x;
        Y = y;
        m_cellType = cellTypeTemp;
        // Length defaults to 0 when omitted. Length and RealmCellTypeCount are kept for callers
        // but are not part of the metrics values.
        Length = length;
        RealmCellTypeCount = realmCellTypeCount;
    }

    public override bool CellsChanged
    {
        get { return true; }
    }

    public override string MetricsID
    {
        get { return "Building_Construct"; }
    }

    public override GridCellType CellType
    {
        get { return m_cellType; }
    }

    public int X { get; private set; }
    public int Y { get; private set; }
    public int Length { get; private set; }
    public int RealmCellTypeCount { get; private set; }

    public override Dictionary<string, object> MetricsValues
    {
        get
        {
            Dictionary<string, object> values = new Dictionary<string, object>
            {
                { "Building", m_cellType },
                { "X", X },
                { "Y", Y }
            };
            return values;
        }
    }
}
