/*
 * Reports trees felled by a woodcutter as a wood felling event. The resource, activity and
 * building values are fixed in the getter; only the amount comes from the caller.
 */
using System.Collections.Generic;
using KingdomsRealm;

/// <summary>
/// Called when a woodcutter has cleared woodCutAmount number of trees in his cell
/// </summary>
public class GameActionForestChopped : GameAction
{
    private readonly int m_amount;

    public GameActionForestChopped(int amount)
    {
        // The stored amount is ten times the argument, so 3 is reported as 30.
        m_amount = amount * 10;
    }

    public override bool CellsChanged
    {
        get { return true; }
    }

    public override string MetricsID
    {
        get { return "Trees_Fell"; }
    }

    public override Dictionary<string, object> MetricsValues
    {
        get
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            values.Add("Amount", m_amount);
            values.Add("Resource", ResourceType.Wood);
            values.Add("Activity", "Felling");
            values.Add("Building", GridCellType.WoodCutter);
            return values;
        }
    }
}
