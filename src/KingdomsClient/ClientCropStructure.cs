/*
 * Tracks a crop's decay as one of ten display levels and marks the rendering batches dirty only
 * when that level changes.
 */
using UnityEngine;
using KingdomsRealm;

namespace KingdomsClient
{
	public class ClientCropStructure : ClientStructure
	{
		private const int CropDecayVisualLevelsCount = 10;

		public int DisplayDecayLevel { get; set; }

		public ClientCropStructure(ClientRealmState realmState, ClientGridCell cell) : base(realmState, cell)
		{
			// The decay fraction is scaled to 10 steps and truncated; for example, 0.47 gives
			// level 4, and 1.0 gives 10.
			DisplayDecayLevel = (int)(GridCell.DecayNormal * CropDecayVisualLevelsCount);
		}

		protected override void UpdateProgressDisplay()
		{
			base.UpdateProgressDisplay();

			int evaluatedDecayLevel = (int)(GridCell.DecayNormal * CropDecayVisualLevelsCount);
			// Comparing levels rather than raw decay keeps batch rebuilds to the moments when a
			// visible step is crossed.
			if (evaluatedDecayLevel != DisplayDecayLevel)
			{
				ClientGridCell.RenderingSection.SetBatchesDirty(GridCell);
				DisplayDecayLevel = evaluatedDecayLevel;
			}
		}
	}
}
