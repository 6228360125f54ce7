/*
 * Keeps a "CraftingReminder" icon over a vendor structure's cell in step with the crafting
 * manager's item for that cell. The check runs on every frame step, after the base update. The
 * icon appears only when an item has started but is paused and the structure can still produce. It
 * is removed when crafting resumes, when production stops being possible, or when the cell has no
 * item at all.
 */
using UnityEngine;
using KingdomsRealm;

namespace KingdomsClient
{
	public class ClientBlacksmithStructure : ClientTownVendorStructure
	{
		public int LastQualityBarFlashed = -10;
        public CraftingItemType CraftingItemType;
        public int ItemIndex;

        public ClientBlacksmithStructure(ClientRealmState realmState, ClientGridCell cell) : base(realmState, cell)
		{
		}

		public override void FrameStepUpdate()
		{
			base.FrameStepUpdate();

            CraftingItem item = ClientRealmState.ClientCraftingManager.GetCraftingItem(GridCell);
            if(item != null)
            {
                // The branches are an else-if chain, so the removal cases run before the show case
                // and a frame never both removes and re-adds the icon.
                if (ClientRealmState.ClientCraftingManager.IsCellCurrentlyCrafting(GridCell) && item.CurrentStageIndex > 0 &&
                    ClientRealmState.UIManager.CellHasActionIcon(ClientGridCell, "CraftingReminder"))
                {
                    ClientRealmState.UIManager.TryRemoveGridCellIcon(ClientGridCell, "CraftingReminder");
                }
                else if (ClientRealmState.CellHasActionIcon(ClientGridCell, "CraftingReminder") && !GridCell.Structure.CanProduce)
                {
                    ClientRealmState.UIManager.TryRemoveGridCellIcon(ClientGridCell, "CraftingReminder");
                }
                else if (!ClientRealmState.ClientCraftingManager.IsCellCurrentlyCrafting(GridCell) &&
                    item.CurrentStageIndex > 0 && item.CurrentStageIndex < 5 && GridCell.Structure.CanProduce &&
                    !ClientRealmState.CellHasActionIcon(ClientGridCell, "CraftingReminder"))
                {
                    ClientRealmState.UIManager.ShowGridCellIcon(ClientGridCell, Vector2.up * 32.0F, "CraftingReminder",
                        IconType.CraftingReminder, Color.white, Vector3.one, false, 0.0F, false, true);
                }
            }
            else if (ClientRealmState.UIManager.CellHasActionIcon(ClientGridCell, "CraftingReminder"))
            {
                ClientRealmState.UIManager.TryRemoveGridCellIcon(ClientGridCell, "CraftingReminder");
            }
        }
    }
}
