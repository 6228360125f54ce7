/*
 * Records applying a portrait configuration: its gold cost, whether it was flagged illegal, and
 * one value per portrait attribute, all reported as metrics.
 */
using System.Collections.Generic;

public class GameActionPortraitConfiguration : GameAction
{
    public override string MetricsID { get { return "Portrait_Apply"; } }
    private readonly int[] m_attributes;
    private readonly bool m_wasIllegal;
    private readonly int m_cost;
    
    public GameActionPortraitConfiguration(int[] attributes, int cost, bool wasIllegal)
    {
        m_attributes = attributes;
        m_cost = cost;
        m_wasIllegal = wasIllegal;
    }

    public override Dictionary<string, object> MetricsValues
    {
        get
        {
            var valuesList = new Dictionary<string, object>();
            valuesList.Add("Amount", m_cost);
            valuesList.Add("Resource", ResourceType.Gold);
            valuesList.Add("Was Illegal", (m_wasIllegal ? 1 : 0));
            
            // Reads exactly the first eight entries, each keyed by the PortraitAttributeType name
            // for that index; fewer than eight entries throws IndexOutOfRangeException when
            // metrics are read.
            for (var i = 0; i < 8; ++i)
            {
                valuesList.Add(((PortraitAttributeType)i).ToString(), m_attributes[i]);
            }

            return valuesList;
        }
    }
}
