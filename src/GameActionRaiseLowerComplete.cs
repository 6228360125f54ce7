/*
 * Records terrain at a cell being raised or lowered, with its cost. It takes the metrics name from
 * the Raised flag and flags a cell change. The cell's X and Y are copied at construction, so a
 * null cell throws there.
 */
using KingdomsRealm;
using System.Collections.Generic;

public class GameActionRaiseLowerComplete : GameAction
{
    public GameActionRaiseLowerComplete(KingdomsRealm.GridCell cell, bool raised, ConstructionCost cost)
    {
        Raised = raised;
        X = cell.X;
        Y = cell.Y;
        Cost = cost;
    }

    public override bool CellsChanged
    {
        get { return true; }
    }

    public override string MetricsID
    {
        get { return Raised ? "Terrain_Raise" : "Terrain_Lower"; }
    }

    public bool Raised { get; private set; }
    public int X { get; private set; }
    public int Y { get; private set; }
    public ConstructionCost Cost { get; private set; }

    public override Dictionary<string, object> MetricsValues
    {
        get
        {
            Dictionary<string, object> values = new Dictionary<string, object>();

            // A null cost gives an empty record. Otherwise only nonzero amounts appear, each keyed
            // "Cost_" plus the type name, for example Cost_Gold.
            if (Cost != null)
            {
                for (int i = 0; i < (int)ResourceType.Count; ++i)
                {
                    ResourceType type = (ResourceType) i;
                    if (Cost.Amount(type) == 0) continue;

                    values.Add("Cost_" + type, Cost.Amount(type));
                }
            }

            return values;
        }
    }
}
