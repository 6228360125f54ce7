/*
 * Supplies the fish spawn rules to the spawn system. A cell with no structure and at least the
 * fish setup's minimum water count is a candidate spawn spot, and a cell flagged as fish is
 * active. The only spawn chance offered is the one for the fish cell type.
 */
using System.Collections.Generic;
namespace KingdomsRealm
{
	public class FishManager : SystemManager, ISpawnManager
	{
		public float SpawnSecondsRemaining
		{
			get;
			set;
		}
		/// <summary>
		/// Read from the fish setup on each access, so setup changes apply at once.
		/// </summary>
		public int CurrentSpawnLimit
		{
			get
			{
				return this.RealmState.GetSystemManagerSetup(SystemManagerType.Fish).SpawnLimit;
			}
		}
		public HashSet<GridCell> GetSpawnLocations()
		{
			// Scans the whole grid, and the set holds each cell once.
			HashSet<GridCell> hashSet = new HashSet<GridCell>();
			GridCell[,] cells = this.RealmState.HexGrid.Cells;
			for (int i = 0; i < cells.GetLength(0); i++)
			{
				for (int j = 0; j < cells.GetLength(1); j++)
				{
					GridCell gridCell = cells[i, j];
					if (!gridCell.HasStructure && gridCell.WaterCount >= this.RealmState.GetSystemManagerSetup(SystemManagerType.Fish).MinSpawnWaterLevel)
					{
						hashSet.Add(gridCell);
					}
				}
			}
			return hashSet;
		}
		public HashSet<GridCell> GetActiveLocations()
		{
			HashSet<GridCell> hashSet = new HashSet<GridCell>();
			GridCell[,] cells = this.RealmState.HexGrid.Cells;
			for (int i = 0; i < cells.GetLength(0); i++)
			{
				for (int j = 0; j < cells.GetLength(1); j++)
				{
					GridCell gridCell = cells[i, j];
					if (gridCell.IsFish)
					{
						hashSet.Add(gridCell);
					}
				}
			}
			return hashSet;
		}
		/// <summary>
		/// A new single-entry dictionary is built on every call.
		/// </summary>
		public Dictionary<GridCellType, float> SpawnChances(RelativeLevel relativeLevel = RelativeLevel.None)
		{
			return new Dictionary<GridCellType, float>
			{
				{
					GridCellType.Fish,
					this.RealmState.GetSystemManagerSetup(SystemManagerType.Fish).SpawnChance(GridCellType.Fish)
				}
			};
		}
		protected FishManager(RealmState realmState) : base(realmState)
		{
		}
	}
}
