/*
 * Reports one processed crafting stage. It holds the item's type, the subtype, two resource costs,
 * the stage index, the completion flag, that stage's roll and the last crafting type. Quality is
 * added once the item is complete, and the position when a cell is known. IsCompleted lets callers
 * read the completion flag without the item and treats a missing item as not completed.
 */
using System.Collections.Generic;
using KingdomsRealm;

/// <summary>
/// Called when the current crafting stage has been processed, whether completed or not.
/// </summary>
public class GameActionCraftingStepCompleted : GameAction
{
    public readonly CraftingQualityType Quality;

    private readonly KingdomsRealm.GridCell m_gridCell;
    private readonly KingdomsRealm.CraftingItem m_item;
    private readonly string m_itemSubType;
    private readonly ResourceType m_resourceType0;
    private readonly int m_resourceAmount0;
    private readonly ResourceType m_resourceType1;
    private readonly int m_resourceAmount1;

    public GameActionCraftingStepCompleted(KingdomsRealm.GridCell gridCell, KingdomsRealm.CraftingItem item, string itemSubType, ResourceType resourceType0, int resourceAmount0, ResourceType resourceType1, int resourceAmount1, CraftingQualityType quality)
    {
        m_gridCell = gridCell;
        m_item = item;
        m_itemSubType = itemSubType;
        m_resourceType0 = resourceType0;
        m_resourceAmount0 = resourceAmount0;
        m_resourceType1 = resourceType1;
        m_resourceAmount1 = resourceAmount1;
        Quality = quality;
    }

    public override string MetricsID
    {
        get { return "Crafting_Step_Completed"; }
    }

    public bool IsCompleted
    {
        get { return m_item != null ? m_item.IsCompleted : false; }
    }

    public override Dictionary<string, object> MetricsValues
    {
        get
        {
            // Both cost keys are "Cost_" plus the type name, so passing the same type twice makes
            // this initializer throw on the duplicate key. LastRoll reads
            // StageResults[CurrentStageIndex - 1], so CurrentStageIndex must be at least 1; index
            // 2 reads StageResults[1], and at 0 the access is out of range.
            Dictionary<string, object> values = new Dictionary<string, object>
            {
                { "ItemType", m_item.Type },
                { "ItemSubType", m_itemSubType },
                { "Cost_" + m_resourceType0, m_resourceAmount0 },
                { "Cost_" + m_resourceType1, m_resourceAmount1 },
                { "Step", m_item.CurrentStageIndex.ToString() },
                { "Completed", m_item.IsCompleted },
                { "LastRoll", m_item.StageResults[m_item.CurrentStageIndex - 1] },
                { "LastCraftingStepType", m_item.LastCraftingType }
            };
            if (m_item.IsCompleted)
            {
                values.Add("Quality", Quality);
            }

            if (m_gridCell != null)
            {
                values.Add("X", m_gridCell.X);
                values.Add("Y", m_gridCell.Y);
            }
            return values;
        }
    }
}
