/*
 * Builds the metrics record for a crafted item discarded without being sold. The item's type,
 * stage index, completion flag and last crafting type are read from the item only when
 * MetricsValues is read. Optional entries cover the last roll, quality for a completed item, and
 * the cell's position.
 */
using System.Collections.Generic;
using KingdomsRealm;

/// <summary>
/// Called when the crafted item is destroyed without being sold.
/// </summary>
public class GameActionCraftedItemDestroyed : GameAction
{
    private readonly KingdomsRealm.GridCell m_gridCell;
    private readonly KingdomsRealm.CraftingItem m_item;
    private readonly string m_itemSubType;
    private readonly CraftingQualityType m_quality;

    public GameActionCraftedItemDestroyed(KingdomsRealm.GridCell gridCell, KingdomsRealm.CraftingItem item, string itemSubType, CraftingQualityType quality)
    {
        m_gridCell = gridCell;
        m_item = item;
        m_itemSubType = itemSubType;
        m_quality = quality;
    }

    public override string MetricsID
    {
        get { return "Crafted_Item_Destroyed"; }
    }

    public override Dictionary<string, object> MetricsValues
    {
        get
        {
            Dictionary<string, object> values = new Dictionary<string, object>
            {
                { "ItemType", m_item.Type },
                { "ItemSubType", m_itemSubType },
                { "Step", m_item.CurrentStageIndex.ToString() },
                { "Completed", m_item.IsCompleted },
                { "LastCraftingStepType", m_item.LastCraftingType }

            };

            // LastRoll is added only when the stage index points inside StageResults. With index 3
            // and five results it reads StageResults[2]; with index 0 nothing is added.
            if (m_item.CurrentStageIndex > 0 && m_item.CurrentStageIndex <= m_item.StageResults.Length)
            {
                values.Add("LastRoll", m_item.StageResults[m_item.CurrentStageIndex - 1]);
            }

            if (m_item.IsCompleted)
            {
                values.Add("Quality", m_quality);
            }

            // The grid cell may be null, in which case the record carries no position.
            if (m_gridCell != null)
            {
                values.Add("X", m_gridCell.X);
                values.Add("Y", m_gridCell.Y);
            }
            return values;
        }
    }
}
