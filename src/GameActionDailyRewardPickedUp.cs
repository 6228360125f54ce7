/*
 * Records a daily reward being collected as one resource type and one amount. It marks the cells
 * as changed and reports both values under a fixed event name.
 */
using System.Collections.Generic;
using KingdomsRealm;

public class GameActionDailyRewardPickedUp : GameAction
{
    private readonly ResourceType m_resourceType;
    private readonly int m_amount;

    public GameActionDailyRewardPickedUp(ResourceType type, int amount)
    {
        m_resourceType = type;
        m_amount = amount;
    }

    public override bool CellsChanged
    {
        get { return true; }
    }


    public override string MetricsID
    {
        get { return "Daily_Reward_Picked_Up"; }
    }

    public override Dictionary<string, object> MetricsValues
    {
        get
        {
            // A new dictionary is built on every read, so a caller changing the result does not
            // affect later reads.
            Dictionary<string, object> values = new Dictionary<string, object>();
            values.Add("Resource", m_resourceType);
            values.Add("Amount", m_amount);

            return values;
        }
    }
}
