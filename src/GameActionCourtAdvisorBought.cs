/*
 * Records buying a court advisor for a given duration and gold cost, and reports both as metrics
 * with Gold as the resource spent.
 */
using System.Collections.Generic;
using KingdomsRealm;

public class GameActionCourtAdvisorBought : GameAction
{
    public override string MetricsID { get { return "Court_Advisor_Bought"; } }
    
    public GameActionCourtAdvisorBought(int duration, int goldCost)
    {
        Duration = duration;
        GoldCost = goldCost;
    }

    public int Duration { get; private set; }
    public int GoldCost { get; private set; }

    
    public override Dictionary<string, object> MetricsValues
    {
        get
        {
            var valuesList = new Dictionary<string, object>();
            valuesList.Add("Duration", Duration);
            valuesList.Add("Amount", GoldCost);
            // The resource is fixed to Gold because the constructor takes only a gold cost.
            valuesList.Add("Resource", ResourceType.Gold);

            return valuesList;
        }
    }
}
