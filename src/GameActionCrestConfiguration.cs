/*
 * Records applying a crest configuration: its gold cost, whether it was flagged illegal, and one
 * value per crest attribute, all reported as metrics.
 */
using System.Collections.Generic;

public class GameActionCrestConfiguration : GameAction
{
    public override string MetricsID { get { return "Crest_Apply"; } }
    private readonly int[] m_attributes;
    private readonly bool m_wasIllegal;
    private readonly int m_cost;
    
    public GameActionCrestConfiguration(int[] attributes, int cost, bool wasIllegal)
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
            
            // Only the first six entries are read, each keyed by the CrestAttributeType name for
            // that index; an array shorter than six throws IndexOutOfRangeException when metrics
            // are read.
            for (var i = 0; i < 6; ++i)
            {
                valuesList.Add(((CrestAttributeType) i).ToString(), m_attributes[i]);
            }

            return valuesList;
        }
    }
}
