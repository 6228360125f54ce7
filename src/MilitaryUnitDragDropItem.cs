/*
 * Draggable unit item for army setup. While it has a panel and a UnitID of 0 or more, it forwards
 * drag start, each move and the release to ArmySetupPanel. The release passes along the
 * MilitaryUnitDragDropSurface found on the drop target. The base drag behaviour runs in every
 * case.
 */
using KingdomsClient;
using UnityEngine;

public class MilitaryUnitDragDropItem : UIDragDropItem
{
    [System.Serializable]
    public enum ItemType
    {
        ScrollList, 	// item is drag-drop to left scroll list
        ButtonGrid		// item is drag-drop to right UIButton grid
    }
    /// <summary>
    /// With the default -1 the item still drags, but nothing is reported to the panel.
    /// </summary>
    public int UnitID = -1;
    public ArmySetupPanel ArmySetupPanel;
    public ItemType Type;

    /// <summary>
    /// Copies the unit, the panel and the item type to the clone, so it reports the same way.
    /// </summary>
    protected override void CopyData(UIDragDropItem clone)
    {
        MilitaryUnitDragDropItem item = clone as MilitaryUnitDragDropItem;
        if (item != null)
        {
            item.UnitID = UnitID;
            item.ArmySetupPanel = ArmySetupPanel;
            item.Type = Type;
        }
    }

    protected override void OnDragDropStart()
    {
        if (ArmySetupPanel != null && UnitID > -1)
        {
            ArmySetupPanel.StartDrag(UnitID, transform, Type);
        }
        base.OnDragDropStart();
    }

    protected override void OnDragDropRelease(GameObject surface)
    {
        if (ArmySetupPanel != null && UnitID > -1 && surface != null)
        {
            MilitaryUnitDragDropSurface ds = surface.GetComponent<MilitaryUnitDragDropSurface>();
            // ds is null when the drop target has no MilitaryUnitDragDropSurface component.
            ArmySetupPanel.ReleaseDrag(UnitID, ds);
        }
        base.OnDragDropRelease(surface);
    }

    protected override void OnDragDropMove(Vector3 delta)
    {
        if (ArmySetupPanel != null && UnitID > -1)
        {
            ArmySetupPanel.UpdateDrag();
        }
        base.OnDragDropMove(delta);
    }
}
