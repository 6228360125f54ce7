/*
 * When a farm finishes building, resets the displayed decay of every crop cell in its capability
 * area to zero. It also marks each such cell's rendering batch dirty so the crop is redrawn.
 */
using KingdomsRealm;
using System.Collections.Generic;

namespace KingdomsClient
{
    public class ClientFarmStructure : ClientStructure
    {
        public ClientFarmStructure(ClientRealmState realmState, ClientGridCell cell)
            : base(realmState, cell)
        {
        }

        protected override void OnConstructionComplete()
        {
            // reduce all crops in the area
            Dictionary<GridCell, int> farmCells = GetCapabilityAreaCells(false);

            foreach (KeyValuePair<GridCell, int> cellValue in farmCells)
            {
                ClientGridCell gridCell = (ClientGridCell)cellValue.Key;
                // Crop-type cells are expected to hold a ClientCropStructure; the cast throws
                // otherwise.
                if (gridCell.IsCropType)
                {
                    ((ClientCropStructure)gridCell.ClientStructure).DisplayDecayLevel = 0;
                    gridCell.RenderingSection.SetBatchesDirty(gridCell);
                }
            }
        }
    }
}
