/*
 * Records a finished prospect together with its dig count. It flags a cell change and reports the
 * count as "Dig_Count" under the event name "Prospect".
 */
using System.Collections.Generic;
using UnityEngine;
using KingdomsRealm;

/// <summary>
/// Example:
/// Prospect completed event.
/// </summary>
public class GameActionProspectCompleted : GameAction
{
    private readonly int m_digCount;

    public GameActionProspectCompleted(int digCount)
    {
        m_digCount = digCount;
    }

    public override bool CellsChanged
    {
        get { return true; }
    }


    public override string MetricsID
    {
        get { return "Prospect"; }
    }

    public override Dictionary<string, object> MetricsValues
    {
        get
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            values.Add("Dig_Count", m_digCount);

            return values;
        }
    }
}
