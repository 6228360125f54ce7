/*
 * Records a completed purchase with the item index, the gold bought, the player's honor level and
 * PvP rank, the currency and the price, all supplied by the caller. It uses a fixed event name and
 * leaves CellsChanged at false.
 */
using System.Collections.Generic;
using KingdomsRealm;

/// <summary>
/// Example:
/// Someone has payed for something and we have been redirected back here succesfully
/// </summary>
public class GameActionSuccessfulPayment : GameAction
{
    private readonly int m_goldAmount;
    private readonly int m_honorLevel;
    private readonly int m_pvpRank;
    private readonly int m_price;
    private readonly CurrencyType m_currency;
    private readonly int m_itemIndex;
    
    public GameActionSuccessfulPayment(int itemIndex, int goldAmount, int honorLevel, int pvpRank, CurrencyType currency, int price)
    {
        m_currency = currency;
        m_itemIndex = itemIndex;
        m_goldAmount = goldAmount;
        m_honorLevel = honorLevel;
        m_pvpRank = pvpRank;
        m_price = price;
    }

    public override string MetricsID
    {
        get { return "Successful_Payment"; }
    }

    public override Dictionary<string, object> MetricsValues
    {
        get
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            values.Add("Gold_Bought", m_goldAmount);
            values.Add("Honor_Level", m_honorLevel);
            values.Add("PVPRank", m_pvpRank);
            // Currency is stored as its enum name string, while every other value in this record
            // stays an int. The dictionary is rebuilt on each read.
            values.Add("Currency", m_currency.ToString());
            values.Add("ItemIndex", m_itemIndex);
            values.Add("Price", m_price);

            return values;
        }
    }
}
