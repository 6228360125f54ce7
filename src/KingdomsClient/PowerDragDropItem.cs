/*
 * Draggable power item that reports to its PowerSetupPanel when a drag starts, while it moves and
 * when it is dropped onto another PowerDragDropItem. While the tutorial is active a drag never
 * starts. CopyData copies Type, panel and Left to a clone, so the clone reports to the same panel.
 */
using UnityEngine;

namespace KingdomsClient
{
public class PowerDragDropItem : UIDragDropItem
{
	public PowerType Type;
	public PowerSetupPanel PowerSetupPanel;
	public bool Left;

	protected override void CopyData(UIDragDropItem clone)
	{
		PowerDragDropItem item = clone as PowerDragDropItem;
		if (item != null)
		{
			item.Type = Type;
            item.PowerSetupPanel = PowerSetupPanel;
            item.Left = Left;
		}
	}
	
	protected override void OnDragDropStart()
	{
        if (Camera.main.GetComponent<ClientRealm>().ClientRealmState.TutorialActive)
        {
            // Exit early without calling the base implementation, so that there is no visible 'item returned' animation.
            return;
        }

		PowerSetupPanel.OnLeftItemDragStart(this);
		
		base.OnDragDropStart();
	}
	
	protected override void OnDragDropRelease(GameObject surface)
	{
		if (PowerSetupPanel != null && surface != null)
		{
			// Only drops onto another power item are reported to the panel. Drops on any surface
			// still reach the base release.
			PowerDragDropItem ds = surface.GetComponent<PowerDragDropItem>();
			if (ds != null)
			{
                PowerSetupPanel.OnLeftItemDragRelease(Type, this, ds);
            }
		}
		
		base.OnDragDropRelease(surface);
	}

    protected override void OnDragDropMove(Vector3 delta)
    {
        // Moves are reported only for items that carry a power type.
        if (Type != PowerType.None)
        {
            PowerSetupPanel.OnLeftItemDragMove(this);
        }
    }
}
}
