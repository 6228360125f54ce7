/*
 * Decides where natural resource cells may appear inside open regions and how many may exist.
 * Spawn locations are open-region cells that are free for a resource and fully surrounded by
 * existing unlocked neighbours. Active locations are open-region cells already holding a resource,
 * and SpawnChances weights the four resource types equally.
 */
using System.Collections.Generic;

namespace KingdomsRealm
{
    public class NaturalResourceManager : SystemManager, ISpawnManager
    {
        protected const int MinResourcesCount = 2;

        protected NaturalResourceManager(RealmState realmState) : base(realmState)
        {
        }

        public float SpawnSecondsRemaining { get; set; }

        /// <summary>
        /// Grows with the region grid's ProgressIndex: an index of 0 gives 3 and an index of 2
        /// gives 5.
        /// </summary>
        public int CurrentSpawnLimit { get { return 2 + RealmState.RegionGrid.ProgressIndex + 1; } }

        public HashSet<GridCell> GetSpawnLocations()
        {
            return GetOpenCells();
        }

        public HashSet<GridCell> GetActiveLocations()
        {
            var result = new HashSet<GridCell>();

            foreach (var region in RealmState.RegionGrid.Regions)
            {
                if (region.IsOpen)
                {
                    foreach (var cell in region.Cells)
                    {
                        if (cell.IsNaturalResource)
                        {
                            result.Add(cell);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The relative level is ignored, and the four weights of 25 sum to 100.
        /// </summary>
        public Dictionary<GridCellType, float> SpawnChances(RelativeLevel relativeLevel = RelativeLevel.None)
        {
            var result = new Dictionary<GridCellType, float>();
            
            result.Add(GridCellType.NaturalFood, 25);
            result.Add(GridCellType.NaturalStone, 25);
            result.Add(GridCellType.NaturalWood, 25);
            result.Add(GridCellType.NaturalSilver, 25);

            return result;
        }

        protected HashSet<GridCell> GetOpenCells()
        {
            var result = new HashSet<GridCell>();

            foreach (var region in RealmState.RegionGrid.Regions)
            {
                if (region.IsOpen)
                {
                    foreach (var cell in region.Cells)
                    {
                        if (IsValidCellForResource(cell))
                            result.Add(cell);
                    }
                }
            }

            return result;
        }

        protected static bool IsValidCellForResource(GridCell cell)
        {
            if (!cell.IsFreeForNaturalResource)
                return false;

            // A null neighbour or any neighbour not Unlocked rejects the cell, so a single locked
            // or missing cell around it is enough to exclude it.
            foreach (var neighbour in cell.NeighboursIncludingHardLocked)
            {
                if (neighbour == null || neighbour.LockType != GridCellLockingType.Unlocked)
                    return false;
            }

            return true;
        }

    }
}
