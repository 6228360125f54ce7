/*
 * Records buying a unit type for a gold cost. It reports the type, the amount and Gold as the
 * resource under Unit_Type_Bought.
 */
using System.Collections.Generic;
using KingdomsRealm;

public class GameActionUnitTypeBought : GameAction
{
    public override string MetricsID { get { return "Unit_Type_Bought"; } }
    
    public GameActionUnitTypeBought(UnitType type, int goldCost)
    {
        Type = type;
        GoldCost = goldCost;
    }

    public UnitType Type { get; private set; }
    public int GoldCost { get; private set; }


    public override Dictionary<string, object> MetricsValues
    {
        get
        {
            var valuesList = new Dictionary<string, object>();
            valuesList.Add("Type", Type);
            valuesList.Add("Amount", GoldCost);
            valuesList.Add("Resource", ResourceType.Gold);

            return valuesList;
        }
    }
}
