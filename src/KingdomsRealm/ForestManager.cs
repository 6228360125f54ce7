/*
 * Models forest spread across the hex grid. GetPropagationCellChances scans every cell and takes
 * each fully grown forest cell as a source. It pairs that cell with each neighbour that can start
 * a forest, scoring the pair from the forest setup by height difference, adjacent water and
 * stumps. The resulting PropagationChances yields both the scored pairs and the distinct target
 * cells that GetSpawnLocations returns. GetActiveLocations separately lists tree cells still below
 * their maximum production rank, and SpawnChances reports the configured per-level chances for the
 * two forest types.
 */
using System.Collections.Generic;

namespace KingdomsRealm
{
    public class ForestManager : SystemManager, ISpawnManager
    {
        protected ForestManager(RealmState realmState) : base(realmState)
        {
        }

        public float SpawnSecondsRemaining { get; set; }

        public int CurrentSpawnLimit { get { return -1; } }

        public HashSet<GridCell> GetSpawnLocations()
        {
            // A cell beside several mature sources appears once here, though the underlying list
            // holds one PropagationChance per source.
            var locations = GetPropagationCellChances();
            return locations.Locations;
        }

        public HashSet<GridCell> GetActiveLocations()
        {
            var result = new HashSet<GridCell>();

            var cells = RealmState.HexGrid.Cells;
            var cellCountX = cells.GetLength(0);
            var cellCountY = cells.GetLength(1);

            for (var x = 0; x < cellCountX; x++)
            {
                for (var y = 0; y < cellCountY; y++)
                {
                    var cell = cells[x, y];
                    // A tree cell counts as active only while still growing; once it reaches
                    // MaxProductionRank it drops out of this set.
                    if (cell.IsTreeType && cell.ProductionRank < cell.MaxProductionRank)
                    {
                        result.Add(cell);
                    }
                }
            }

            return result;
        }

        public Dictionary<GridCellType, float> SpawnChances(RelativeLevel relativeLevel)
        {
            var result = new Dictionary<GridCellType, float>();
            var systemManagerSetup = RealmState.GetSystemManagerSetup(SystemManagerType.Forest);

            // Only PineForest and DecidForest get entries, and any other relativeLevel, such as
            // None, yields an empty dictionary.
            switch (relativeLevel)
            {
                case RelativeLevel.Same:
                    result.Add(GridCellType.PineForest, systemManagerSetup.FlatPropagationChance(GridCellType.PineForest));
                    result.Add(GridCellType.DecidForest, systemManagerSetup.FlatPropagationChance(GridCellType.DecidForest));

                    break;
                case RelativeLevel.Higher:
                    result.Add(GridCellType.PineForest, systemManagerSetup.UpHillPropagationChance(GridCellType.PineForest));
                    result.Add(GridCellType.DecidForest, systemManagerSetup.UpHillPropagationChance(GridCellType.DecidForest));

                    break;
                case RelativeLevel.Lower:
                    result.Add(GridCellType.PineForest, systemManagerSetup.DownHillPropagationChance(GridCellType.PineForest));
                    result.Add(GridCellType.DecidForest, systemManagerSetup.DownHillPropagationChance(GridCellType.DecidForest));
                    break;
            }

            return result;
        }

        public PropagationChances GetPropagationCellChances()
        {
            var result = new List<PropagationChance>();
            var systemManagerSetup = RealmState.GetSystemManagerSetup(SystemManagerType.Forest);

            var cells = RealmState.HexGrid.Cells;
            var cellCountX = cells.GetLength(0);
            var cellCountY = cells.GetLength(1);

            // Walks every cell of the grid on every call, so the cost grows with the whole grid
            // size, not with the number of forests.
            for (var x = 0; x < cellCountX; x++)
            {
                for (var y = 0; y < cellCountY; y++)
                {
                    var cell = cells[x, y];
                    if (!cell.IsForestType)
                    {
                        continue;
                    }

                    if (cell.ProductionRank < cell.MaxProductionRank)
                    {
                        // only mature forest cell can propagate
                        continue;
                    }

                    // Each qualifying neighbour gets its own entry per mature source, so one
                    // target can appear several times with different From cells and chances; null
                    // neighbours are skipped.
                    foreach (var neighbour in cell.Neighbours)
                    {
                        if (neighbour == null || !neighbour.CanStartForest)
                        {
                            continue;
                        }

                        // Level is measured from source to neighbour: a neighbour above the source
                        // is Higher and takes the uphill chance.
                        var relativeLevel = neighbour.Level == cell.Level
                            ? RelativeLevel.Same :
                                neighbour.Level > cell.Level ?
                                    RelativeLevel.Higher
                                    : RelativeLevel.Lower;

                        // The base chance is looked up by the source cell's type, not the
                        // neighbour's.
                        var chance = relativeLevel == RelativeLevel.Higher
                            ? systemManagerSetup.UpHillPropagationChance(cell.CellType)
                            : relativeLevel == RelativeLevel.Lower
                                ? systemManagerSetup.DownHillPropagationChance(cell.CellType)
                                : systemManagerSetup.FlatPropagationChance(cell.CellType);

                        if (neighbour.WaterDistance == 1)
                        {
                            // The water bonus is added before the stumps multiplier, so it is
                            // scaled too. A flat chance of 0.2, a bonus of 0.1 and a multiplier of
                            // 0.5 give (0.2 + 0.1) * 0.5 = 0.15.
                            chance += systemManagerSetup.WaterPropagationChanceIncrease(cell.CellType);
                        }

                        if (neighbour.IsStumpsType)
                        {
                            chance *= systemManagerSetup.PropagationToStumpsChanceMuliplier;
                        }

                        result.Add(new PropagationChance(cell, neighbour, chance));
                    }

                }
            }

            return new PropagationChances(result);
        }

        public class PropagationChances
        {
            /// <summary>
            /// Stores the given sequence as it is, and Chances hands back that same sequence.
            /// </summary>
            readonly IEnumerable<PropagationChance> m_chances;

            public PropagationChances(IEnumerable<PropagationChance> chances)
            {
                m_chances = chances;
            }

            public IEnumerable<PropagationChance> Chances { get { return m_chances; } }

            public HashSet<GridCell> Locations
            {
                get
                {
                    // Builds a new set on every read, collapsing repeated targets into one, so
                    // reading it in a loop repeats the walk each time.
                    var result = new HashSet<GridCell>();

                    foreach (var chance in m_chances)
                    {
                        result.Add(chance.To);
                    }

                    return result;
                }
            }
        }

        /// <summary>
        /// One scored pair: a mature source cell, the neighbour it may spread into, and the chance
        /// computed for that pair.
        /// </summary>
        public class PropagationChance
        {
            public PropagationChance(GridCell from, GridCell to, float chance)
            {
                From = from;
                To = to;
                Chance = chance;
            }

            public GridCell From { get; private set; }
            public GridCell To { get; private set; }
            public float Chance { get; private set; }

            public RelativeLevel RelativeLevel {
                get
                {
                    // Recomputed from the cells' current Level values on every read, using the
                    // same comparison as GetPropagationCellChances.
                    return To.Level == From.Level
                        ? RelativeLevel.Same : 
                            To.Level > From.Level ? 
                                RelativeLevel.Higher 
                                : RelativeLevel.Lower;
                }
            }
        }
    }
}
