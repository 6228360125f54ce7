/*
 * Records unlocking a crest attribute at a given index for a gold cost; the attribute, index and
 * cost are fixed at construction and reported as metrics, with Gold as the resource.
 */
using System.Collections.Generic;

public class GameActionCrestAttributeUnlock : GameAction
{
    public override string MetricsID { get { return "Crest_Attribute_Unlock"; } }
    
    private readonly int m_index;
    private readonly int m_cost;
    private readonly CrestAttributeType m_attribute;

    public GameActionCrestAttributeUnlock(CrestAttributeType attribute, int index, int cost)
    {
        m_attribute = attribute;
        m_index = index;
        m_cost = cost;
    }
    
    public override Dictionary<string, object> MetricsValues
    {
        get
        {
            var valuesList = new Dictionary<string, object>();
            valuesList.Add("Attribute", m_attribute);
            valuesList.Add("Index", m_index);
            // Uses the same Amount and Resource keys as the other gold-spending actions in these
            // files.
            valuesList.Add("Amount", m_cost);
            valuesList.Add("Resource", ResourceType.Gold);
            return valuesList;
        }
    }
}
