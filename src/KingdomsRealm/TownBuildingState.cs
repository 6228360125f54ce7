/*
 * Tracks a town building's castle cell, activity, perimeter permission, worker needs for three
 * tiers and base acceleration cost. Initialise reads nine words in the order Serialize writes
 * them: castle X, castle Y, activity, perimeter flag, workers, three skilled worker counts and
 * cost. A non-null setup replaces the perimeter, worker and cost values, but the saved words are
 * still consumed.
 */
using System;
using System.IO;
namespace KingdomsRealm
{
	public class TownBuildingState
	{
		public GridCell TownCastleCell { get; set; }
		public BuildingPowerType BuildingActivity { get; set; }
		public bool CanHavePerimeter { get; private set; }
		public int BaseAccelerationCost { get; set; }
		public int WorkersRequired { get; private set; }
		/// <summary>
		/// One slot for each tier 0..2. The reference is readonly, but Initialise overwrites the
		/// contents.
		/// </summary>
		public readonly int[] SkilledWorkersRequired = new int[3];
		public void Initialise(RealmState realmState, GridCell cell, TextReader textReader, TownBuildingSetup setup)
		{
			int castleX = (textReader != null) ? int.Parse(ParsingHelpers.ReadWord(textReader)) : -1;
			int castleY = (textReader != null) ? int.Parse(ParsingHelpers.ReadWord(textReader)) : -1;
			// An X of -1 stands for no castle, and TownCastleCell then keeps its current value.
			if (castleX >= 0)
			{
				this.TownCastleCell = realmState.HexGrid.GetCell(castleX, castleY);
			}
			// A building with no saved data starts as Buildable.
			BuildingPowerType buildingPowerType = (textReader != null) ? ((BuildingPowerType)Enum.Parse(typeof(BuildingPowerType), ParsingHelpers.ReadWord(textReader))) : BuildingPowerType.Buildable;
			this.BuildingActivity = buildingPowerType;
			bool canHavePerimeter = textReader != null && bool.Parse(ParsingHelpers.ReadWord(textReader));
			this.CanHavePerimeter = ((setup != null) ? setup.CanHavePerimeter : canHavePerimeter);
			int workersRequired = (textReader != null) ? int.Parse(ParsingHelpers.ReadWord(textReader)) : 0;
			this.WorkersRequired = ((setup != null) ? setup.WorkersRequired : workersRequired);
			for (int i = 0; i < this.SkilledWorkersRequired.Length; i++)
			{
				int skilledWorkers = (textReader != null) ? int.Parse(ParsingHelpers.ReadWord(textReader)) : 0;
				this.SkilledWorkersRequired[i] = ((setup != null) ? setup.SkilledWorkersRequiredForTier(i) : skilledWorkers);
			}
			int savedAccelerationCost = (textReader != null) ? int.Parse(ParsingHelpers.ReadWord(textReader)) : 0;
			int setupAccelerationCost = (setup != null) ? setup.AccelerationCost : 0;
			this.BaseAccelerationCost = ((setup != null) ? setupAccelerationCost : savedAccelerationCost);
		}
		public string Serialize(bool serverSave)
		{
			// A missing castle is written as -1 -1, which Initialise reads back as no castle.
			int castleX = (this.TownCastleCell != null) ? this.TownCastleCell.X : -1;
			int castleY = (this.TownCastleCell != null) ? this.TownCastleCell.Y : -1;
			string text = string.Concat(new object[]
			{
			castleX,
			" ",
			castleY,
			" ",
			this.BuildingActivity,
			" ",
			this.CanHavePerimeter,
			" ",
			this.WorkersRequired,
			" "
			});
			for (int i = 0; i < this.SkilledWorkersRequired.Length; i++)
			{
				text = text + this.SkilledWorkersRequired[i] + " ";
			}
			return text + this.BaseAccelerationCost + " ";
		}
	}
}
