/*
 * Describes the sale of a crafted item for metrics. The item type, the caller-supplied subtype,
 * the gold reward and the quality are always reported. The cell's X and Y are reported only when a
 * cell was given.
 */
using System.Collections.Generic;
using KingdomsRealm;

/// <summary>
/// Called when the crafted item is sold.
/// </summary>
public class GameActionCraftedItemSold : GameAction
{
    private readonly KingdomsRealm.GridCell m_gridCell;
    private readonly KingdomsRealm.CraftingItem m_item;
    private readonly string m_itemSubType;
    private readonly CraftingQualityType m_quality;
    private readonly int m_goldReward;

    public GameActionCraftedItemSold(KingdomsRealm.GridCell gridCell, KingdomsRealm.CraftingItem item, string itemSubType, CraftingQualityType quality, int goldReward)
    {
        m_gridCell = gridCell;
        m_item = item;
        m_itemSubType = itemSubType;
        m_quality = quality;
        m_goldReward = goldReward;
    }

    public override string MetricsID
    {
        get { return "Crafted_Item_Sold"; }
    }

    public override Dictionary<string, object> MetricsValues
    {
        get
        {
            // Quality is added whether or not the item reports itself completed. The item must be
            // non-null, since its Type is read without a check.
            Dictionary<string, object> values = new Dictionary<string, object>
            {
                { "ItemType", m_item.Type },
                { "ItemSubType", m_itemSubType },
                { "GoldReward", m_goldReward },
                { "Quality", m_quality },
            };
            
            if (m_gridCell != null)
            {
                values.Add("X", m_gridCell.X);
                values.Add("Y", m_gridCell.Y);
            }
            return values;
        }
    }
}
