/*
 * Models one hex cell of the realm's grid: its coordinates, terrain level, water, lock state and
 * the structure or mobile sitting on it, plus the spatial queries other game code runs from a
 * cell. Each cell keeps two neighbour tables, one with every adjacent cell and one without
 * hard-locked cells, and the searches here (ring-by-ring floods, pruned recursive distance walks,
 * predecessor-based path building) walk one of the two. Setup runs in an order the code depends
 * on: SetNeighboursIncludingHardLocked for every cell, then UpdateLock, then SetNeighbours,
 * because locking reads the full table and the filtered table reads each neighbour's LockType.
 * Action, master and water-source state is held in the RealmState reached through HexGrid, so most
 * queries read it rather than fields here.
 */
using System.Collections.Generic;
using System.IO;
using System;

namespace KingdomsRealm
{
    // not a MonoBehaviour
    public abstract partial class GridCell
    {
        /// <summary>
        /// Level a cell must sit at for a town, castle or complete enemy tower to count as a bridge
        /// endpoint in CalculatePossibleBridgeDirections.
        /// </summary>
        public const int PathLevel = 2;
        /// <summary>
        /// Water units that equal one terrain level; GlobalWaterLevel multiplies Level by it, so
        /// level 2 holding 3 units gives 2*5+3 = 13, and IsDeepWater means more than one level's
        /// worth.
        /// </summary>
        public const int LevelWaterCount = 5;
        public const int SeaWaterCount = 3;
        /// <summary>
        /// The thresholds below are chained: flood for bridges and harbours is 5, bridge destroy
        /// 5+2 = 7, harbour destroy 7-1 = 6, structure destroy 7-4 = 3, town wall and dam destroy
        /// 3+1 = 4. Changing LevelWaterCount or the bridge value shifts all of them.
        /// </summary>
        public const int FloodBridgeWaterCount = LevelWaterCount;
        public const int DestroyBridgeWaterCount = FloodBridgeWaterCount + 2;
        public const int FloodHarbourWaterCount = LevelWaterCount;
        public const int DestroyHarbourWaterCount = DestroyBridgeWaterCount - 1;
        public const int DestroyStructureWaterCount = DestroyBridgeWaterCount - 4;
        public const int DestroyTownWallWaterCount = DestroyStructureWaterCount + 1;
        public const int DestroyDamWaterCount = DestroyTownWallWaterCount;
        /// <summary>
        /// IsIrrigated accepts a WaterDistance up to this, so cells 0, 1 or 2 steps from water
        /// qualify.
        /// </summary>
        public const int MaxPropagationWaterDistance = 2;
        /// <summary>
        /// IsClearableIce allows ice only up to this many water units, so a frozen cell holding 6
        /// or more cannot be cleared.
        /// </summary>
        public const int MaxIceChipWaterLevels = 5;
        protected const string IsWettedSymbol = "F";
        protected const string IsDrySymbol = "I";

        /// <summary>
        /// Per-direction offsets for GetNeighbourPosition: rows are staggered, so the X step
        /// depends on whether the current row Y is even or odd, while the Y step is shared.
        /// Direction 1 from (4,4) lands on (5,5), but from (4,5) it lands on (4,6). The neighbour
        /// builders use indices 0 to 5 only; index 6 adds nothing.
        /// </summary>
        private static readonly int[] EvenIncrementsX = new[] { 1, 1, 0, -1, 0, 1, 0 };
        private static readonly int[] OddIncrementsX = new[] { 1, 0, -1, -1, -1, 0, 0 };
        private static readonly int[] IncrementsY = new[] { 0, 1, 1, 0, -1, -1, 0 };

        /// <summary>
        /// Protected so subclasses can write it; in this class it is only read.
        /// </summary>
        protected int m_waterCount;
        /// <summary>
        /// Backing value for GrassLevel; the setter raises Dirty only on an actual change.
        /// </summary>
        private int m_grassLevel;

        /// <summary>
        /// Subclasses decide whether the player may turn this cell into changeType given the realm
        /// state; direction is 0 when not passed.
        /// </summary>
        public abstract bool CanChangeToByPlayer(GridCellType changeType, RealmState realmState, int direction = 0);

        #region Properties

        public bool Is(int x, int y)
        {
            return X == x && Y == y;
        }

        /// <summary>
        /// Only an empty filtered Neighbours table is created here; NeighboursIncludingHardLocked
        /// stays null until SetNeighboursIncludingHardLocked runs, and UpdateLock, TownWallCount,
        /// IsSeaEdge and GetPerimeter all index or iterate it, so they need that call first.
        /// </summary>
        protected GridCell(int x, int y, HexGrid hexGrid, Region region)
        {
            X = x;
            Y = y;
            HexGrid = hexGrid;
            Region = region;
            Neighbours = new GridCellNeighbours();
        }

        /// <summary>
        /// Every realm lookup goes through HexGrid, so a cell needs its grid before any action,
        /// master or water-source query can answer.
        /// </summary>
        private RealmState RealmState
        {
            get
            {
                return HexGrid.RealmState;
            }
        }

        public GridCellNeighbours Neighbours { get; private set; }

        public GridCellNeighbours NeighboursIncludingHardLocked { get; private set; }

        /// <summary>
        /// The base getter always reports false and the setter discards the value, so the many
        /// Dirty = true writes only record anything in a subclass that overrides this.
        /// </summary>
        public virtual bool Dirty { get { return false; } set { } }

        public int X { get; private set; }

        public int Y { get; private set; }

        /// <summary>
        /// Packs X into the high 16 bits and Y into the low 16 bits, so (3,5) gives 3*65536+5 =
        /// 196613; keys stay distinct while both coordinates lie between 0 and 65535.
        /// </summary>
        public uint Key { get { return (uint)((X << 16) | Y); } }

        public virtual int Level { get; set; }

        public HexGrid HexGrid { get; private set; }

        public Region Region { get; private set; }

        /// <summary>
        /// Row-major index plus a block of CellCountX*CellCountY per CellType value. On a 10 by 8
        /// grid, cell (2,3) with type value 1 gives 2 + 30 + 80 = 112, so the same cell yields a
        /// different seed after its type changes.
        /// </summary>
        public int RandomSeed
        {
            get
            {
                return X + Y * HexGrid.CellCountX + HexGrid.CellCountX * HexGrid.CellCountY * (int)CellType;
            }
        }

        public SharedStructure Structure { get; set; }

        public SharedMobile Mobile { get; protected set; }

        public int WaterCount
        {
            get
            {
                return m_waterCount;
            }
        }

        /// <summary>
        /// Height of the water on this cell.
        /// </summary>
        public int LocalWaterLevel
        {
            get
            {
                return WaterCount;
            }
        }

        /// <summary>
        /// Absolute water surface height in water units: terrain converted at LevelWaterCount per
        /// level plus the water standing on it. Cross-cell comparisons in FindClosestCellType,
        /// GeneratePathFrom and HasWaterOverlapWith use this rather than WaterCount.
        /// </summary>
        public int GlobalWaterLevel
        {
            get
            {
                return (Level * LevelWaterCount) + WaterCount;
            }
        }

        /// <summary>
        /// Set from outside this class; IsIrrigated compares it with MaxPropagationWaterDistance.
        /// </summary>
        public int WaterDistance { get; set; }

        public GridCellLockingType LockType { get; private set; }

        public GridCellType CellType { get; protected set; }

        public bool HasGrazers
        {
            get
            {
                return Mobile != null && Mobile.Grazer != null;
            }
        }

        public bool HasSheep
        {
            get
            {
                return HasGrazers && Mobile.Grazer.GrazerType == GrazerType.Sheep;
            }
        }

        public bool HasCattle
        {
            get
            {
                return HasGrazers && Mobile.Grazer.GrazerType == GrazerType.Cattle;
            }
        }

        /// <summary>
        /// Non-zero while a raid or invasion claims the cell; HasInvaderLock ignores it on camp
        /// cells, IsBeingRaidedOrInvaded does not.
        /// </summary>
        public ulong Invader { get; set; }

        /// <summary>
        /// Tracking range for the current Tier from the Hunting system setup;
        /// GetTierTrackingDistance does the same lookup for any tier.
        /// </summary>
        public int TrackingDistance
        {
            get
            {
                return RealmState.GetSystemManagerSetup(SystemManagerType.Hunting).TierTrackingDistance(Tier);
            }
        }

        public bool IsWetted { get; set; }

        /// <summary>
        /// Dry ground that has been wetted, limited to Barren and Riverbed; a wetted cell still
        /// holding water does not count.
        /// </summary>
        public bool IsWetLand
        {
            get
            {
                return WaterCount == 0 &&
                       IsWetted &&
                       (CellType == GridCellType.Barren || CellType == GridCellType.Riverbed);
            }
        }

        public int GetTierTrackingDistance(int tier)
        {
            return RealmState.GetSystemManagerSetup(SystemManagerType.Hunting).TierTrackingDistance(tier);
        }

        /// <summary>
        /// Looks two rings deep: a wet cell qualifies when some neighbour, hard-locked ones
        /// included, is sea or itself touches sea. Sea cells are hard-locked by UpdateLock, which
        /// is why both steps use the full table.
        /// </summary>
        public bool IsSeaEdge
        {
            get
            {
                if (HasWater)
                {
                    foreach (GridCell cell in NeighboursIncludingHardLocked)
                    {
                        if (cell.IsSea || cell.HasNeigbouringType(GridCellType.Sea, true))
                            return true;
                    }
                }

                return false;
            }
        }

        public int GrassLevel
        {
            get
            {
                return m_grassLevel;
            }
            set
            {
                // Equal writes are dropped so they do not raise Dirty.
                if (m_grassLevel != value)
                {
                    m_grassLevel = value;
                    Dirty = true;
                }
            }
        }

        /// <summary>
        /// A mobile on the cell supplies its own cost. Otherwise only cells that are neither
        /// natural resources nor being hunted, and are in one of the listed timed states, are
        /// priced from the remaining seconds of their exclusive action; every other case, including
        /// a listed state with no exclusive action, costs 0.
        /// </summary>
        public int SpeedupCost
        {
            get
            {
                if (Mobile != null)
                    return Mobile.SpeedupCost;
                else if (!IsNaturalResource && !IsBeingHunted)
                {
                    // Construction is priced only for castles, and extracting a gold deposit is
                    // left out of the extraction case.
                    bool isImportantWorker = IsCastle && IsBeingConstructed;
                    if (isImportantWorker || IsBeingDemolished || IsBeingUpgraded || IsBeingCollected || (IsBeingExtracted && !IsGoldDeposit) || IsBeingDug || IsBeingRaised
                        || IsBeingLowered || IsCreatingWorker || IsBeingTracked || (IsTown && IsProducing) || (IsQuarry && IsProspecting) || (IsDigsite && IsBeingCleared))
                    {
                        CellAction action = RealmState.GetExclusiveCellAction(this, CellActionType.None);
                        if (action != null)
                        {
                            // In the tutorial the cost is clamped to at least 1, so a nearly
                            // finished action still shows a price; elsewhere a 0 from
                            // GetSpeedupCost passes through.
                            int minimum = RealmState.TutorialActive ? 1 : 0; // Want to use the desired value in the tutorial
                            return Math.Max(minimum, RealmState.GetSpeedupCost((int)action.TimeRemaining));
                        }
                    }
                }

                return 0;
            }
        }

        /// <summary>
        /// Scans master type values 0 through 14 and reports whether any lists this CellType among
        /// its legal buildings; it ignores cooldowns and existing assignments, which
        /// CanAssignMaster checks.
        /// </summary>
        public bool CanHaveMasterAssigned
        {
            get
            {
                for (int i = 0; i < 15; ++i)
                {
                    GridCellType[] legalBuildings = RealmState.MasterTypeDetails((MasterType)i).LegalBuildings;
                    foreach (GridCellType cellType in legalBuildings)
                    {
                        if (cellType == CellType)
                            return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Uses the filtered table, so hard-locked cells are never seen, and only Unlocked
        /// neighbours count, not SoftLocked ones.
        /// </summary>
        public bool HasUnlockedNeighbour
        {
            get
            {
                foreach (GridCell c in Neighbours)
                {
                    if (c.IsUnlocked)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Walls a non-base town building could carry: one per side whose slot in the filtered
        /// table is empty (grid edge or hard-locked) or holds a non-castle. A building with two
        /// castle sides gets 4; anything that is not a non-base town gets 0.
        /// </summary>
        protected int MaximumTownWallCount
        {
            get
            {
                if (!IsNonBaseTown)
                {
                    return 0;
                }

                int count = 0;

                for (int i = 0; i < 6; ++i)
                {
                    if (Neighbours[i] == null || !Neighbours[i].IsCastle)
                    {
                        count++;
                    }
                }

                return count;

            }
        }

        /// <summary>
        /// Counts sides toward non-hard-locked neighbours with any perimeter other than None or
        /// Slope, so walls of every kind are included but hard-locked sides are not.
        /// </summary>
        public int PerimeterCount
        {
            get
            {
                int count = 0;

                foreach (GridCell cell in Neighbours)
                {
                    PerimeterType perimeterType = HexGrid.GetPerimeter(this, cell);
                    if (perimeterType != PerimeterType.None && perimeterType != PerimeterType.Slope)
                        count++;
                }

                return count;
            }
        }

        /// <summary>
        /// Counts town-wall perimeters on all six sides, hard-locked ones included, reading
        /// HexGrid.GetPerimeter directly so the GatehouseWall substitution in GetPerimeter(int) is
        /// not applied.
        /// </summary>
        public int TownWallCount
        {
            get
            {
                int count = 0;

                foreach (GridCell cell in NeighboursIncludingHardLocked)
                {
                    PerimeterType perimeterType = HexGrid.GetPerimeter(this, cell);

                    if (PerimeterTypeInfo.IsTownWall(perimeterType))
                        count++;
                }

                return count;
            }
        }

        public bool HasPerimeters
        {
            get
            {
                return PerimeterCount > 0;
            }
        }

        /// <summary>
        /// A null RealmState makes both source checks false instead of throwing.
        /// </summary>
        public bool IsWaterSource
        {
            get
            {
                return RealmState != null && RealmState.IsWaterSource(this);
            }
        }

        public bool IsTemporaryWaterSource
        {
            get
            {
                return RealmState != null && RealmState.IsTemporaryWaterSource(this);
            }
        }

        /// <summary>
        /// Gives -1 for anything but an enemy tower; the setter writes TowerIndex without that
        /// check, so it needs a cell with a Structure.
        /// </summary>
        public int EnemyTowerIndex
        {
            get
            {
                return IsEnemyTower ? Structure.Common.TowerIndex : -1;
            }
            set
            {
                Structure.Common.TowerIndex = value;
            }
        }

        #endregion

        #region Public

        /// <summary>
        /// For demolition, lists neighbours across which a town wall stands, as read through
        /// GetPerimeter(i), so an outer wall crossed by a path reads as GatehouseWall; otherwise
        /// lists those where CanBuildTownWall allows a new wall. Only directions with a neighbour
        /// in the filtered table are considered, although the perimeter checks index the full
        /// table.
        /// </summary>
        public List<GridCell> GetValidWallActionNeighbours(bool forDemolish)
        {
            List<GridCell> result = new List<GridCell>();

            // Neighbours
            for (int i = 0; i < 6; ++i)
            {
                GridCell neighbour = Neighbours[i];
                if (neighbour != null)
                {
                    PerimeterType perimeterType = GetPerimeter(i);
                    if (forDemolish)
                    {
                        if (PerimeterTypeInfo.IsTownWall(perimeterType))
                            result.Add(neighbour);
                    }
                    else if (CanBuildTownWall(i))
                        result.Add(neighbour);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns null when the change is allowed, otherwise the cells in the way: this cell when
        /// already at HexGrid.MaxCellLevel for a raise or at 0 for a lower, and each neighbour
        /// lower (for a raise) or higher (for a lower) unless this cell is itself mid-lower or
        /// mid-raise. Water, lock and grazer blocks from CanRaise and CanLower are not listed, so
        /// the set can come back empty.
        /// </summary>
        public HashSet<GridCell> GetRaiseLowerBlockingCells(bool raise)
        {
            if (raise && CanRaise() || (!raise) && CanLower())
                return null;

            HashSet<GridCell> result = new HashSet<GridCell>();

            if ((raise && Level >= HexGrid.MaxCellLevel) || (!raise && Level <= 0))
                result.Add(this);

            foreach (GridCell cell in Neighbours)
            {
                if ((raise && cell.Level < Level && !IsBeingLowered) || (!raise && cell.Level > Level && !IsBeingRaised))
                    result.Add(cell);
            }

            return result;
        }

        /// <summary>
        /// Repeatedly asks FindClosestCellType for the nearest harbour reachable over water at
        /// nearly the same surface height, rejecting those with no free boats (when requested),
        /// inactive ones and ones under construction. Each rejection grows the set, so every pass
        /// finds a different harbour and the loop ends. A set passed as excludedHarbours is used
        /// directly and comes back holding the rejected harbours too.
        /// </summary>
        public GridCell ClosestHarbourExtractor(bool withAvailableBoatsOnly = true, HashSet<GridCell> excludedHarbours = null)
        {
            GridCell harbourCell;
            HashSet<GridCell> rejectedHarbours = excludedHarbours ?? new HashSet<GridCell>();
            do
            {
                harbourCell = FindClosestCellType(GridCellType.Harbour, rejectedHarbours, true, true);
                if (harbourCell != null)
                {
                    if ((withAvailableBoatsOnly && harbourCell.AvailableBoats <= 0) || !harbourCell.Active || harbourCell.IsBeingConstructed)
                        rejectedHarbours.Add(harbourCell);
                    else return harbourCell;
                }
            } while (harbourCell != null);

            return null;
        }
        #endregion

        #region Path

        /// <summary>
        /// Records the direction as PathDirection and sets its bit in the mask, so direction 3 ORs
        /// in 8. Structure.Path must exist; earlier bits are kept, so a path can hold several
        /// connections while PathDirection holds only the last one added.
        /// </summary>
        public void AddPathConnection(int direction)
        {
            PathDirection = direction;
            Structure.Path.ExplicitConnectionMask |= (byte)(1 << direction);

            Dirty = true;
        }

        public void RemovePathConnection(int direction)
        {
            // Bits are cleared only on a path or bridge that has at least one connection; Dirty is
            // raised either way.
            if (IsPathType && PathConnectionCount > 0)
            {
                Structure.Path.ExplicitConnectionMask &= (byte)~(1 << direction);
            }

            Dirty = true;
        }

        /// <summary>
        /// Returns the proper level for calculating the waterfall source level between this and its neighbour
        /// </summary>
        /// <param name="neighbour"></param>
        /// <returns></returns>
        public int WaterBlockerCorrectedLevel(GridCell neighbour)
        {
            int dividedLevel = Level;

            // A town wall between the cells, or a castle on either side, makes the higher of the
            // two levels the base.
            bool seperated = AreCellsSeperatedByTownWall(this, neighbour);

            if (seperated)
                dividedLevel = Math.Max(Level, neighbour.Level);

            // Active dams, castles and walled-off pairs add one level that water must clear. Level
            // 1 beside a level 3 neighbour behind a wall gives max(1,3) + 1 = 4.
            return dividedLevel + (IsActiveDam || IsCastle || seperated ? 1 : 0);
        }

        /// <summary>
        /// Treats each cell's water as the span from its floor (Level*5) to its surface
        /// (GlobalWaterLevel) and tests for strict overlap. Cell A at level 1 with 6 units spans 5
        /// to 11 and B at level 2 with 1 unit spans 10 to 11, so they overlap; with 5 units A's
        /// surface is 10, equal to B's floor, and they do not. Dry cells and pairs split by a town
        /// wall or castle never overlap.
        /// </summary>
        public bool HasWaterOverlapWith(GridCell neighbour)
        {
            if (!HasWater || !neighbour.HasWater || AreCellsSeperatedByTownWall(this, neighbour))
                return false;

            int levelA = Level * LevelWaterCount;
            int gwlA = GlobalWaterLevel;
            int levelB = neighbour.Level * LevelWaterCount;
            int gwlB = neighbour.GlobalWaterLevel;
            return gwlA > levelB && levelA < gwlB;
        }

        /// <summary>
        /// includeHardlocked switches to the full table, which a Sea search needs because sea cells
        /// are hard-locked.
        /// </summary>
        public bool HasNeigbouringType(GridCellType type, bool includeHardlocked = false)
        {
            GridCellNeighbours cells = includeHardlocked ? NeighboursIncludingHardLocked : Neighbours;

            foreach (GridCell would_be_chip in cells)
            {
                if (would_be_chip.CellType == type)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Breadth-first search in rings that returns the first match in the nearest ring, or null.
        /// Sea searches walk the full table, other types only the filtered one. pathRequiresWater
        /// admits only wet non-dam cells and sameWaterLevel only surfaces within 1 unit of this
        /// cell's own; these filters apply to the target too. Excluded matches are not returned but
        /// are still expanded through.
        /// </summary>
        public GridCell FindClosestCellType(GridCellType cellType, HashSet<GridCell> excluding = null, bool pathRequiresWater = false, bool sameWaterLevel = false)
        {
            HashSet<GridCell> searchHistory = new HashSet<GridCell> { this };
            List<GridCell> iterationSet = new List<GridCell> { this };
            List<GridCell> nextIterationSet = new List<GridCell>();
            GridCellNeighbours neighbours;

            do
            {
                foreach (GridCell cell in iterationSet)
                {
                    neighbours = cellType == GridCellType.Sea ? cell.NeighboursIncludingHardLocked : cell.Neighbours;

                    foreach (GridCell neighbour in neighbours)
                    {
                        if (pathRequiresWater && (!neighbour.HasWater || neighbour.IsDam) ||
                            (sameWaterLevel && Math.Abs(neighbour.GlobalWaterLevel - GlobalWaterLevel) > 1) || searchHistory.Contains(neighbour))
                            continue;

                        if (neighbour.CellType == cellType && (excluding == null || !excluding.Contains(neighbour)))
                        {
                            return neighbour;
                        }

                        // Marking a cell visited when it is queued keeps it in at most one ring.
                        searchHistory.Add(neighbour);
                        nextIterationSet.Add(neighbour);
                    }
                }

                iterationSet.Clear();
                iterationSet.AddRange(nextIterationSet);
                nextIterationSet.Clear();

            } while (iterationSet.Count > 0);

            return null;
        }

        /// <summary>
        /// Ring-by-ring search for the nearest wet cell over the filtered table, with distance set
        /// to the ring number: 0 when this cell is wet, 1 for a direct neighbour, and int.MaxValue
        /// with a null result when no reachable cell holds water.
        /// </summary>
        public GridCell FindClosestWater(out int distance)
        {
            distance = 0;

            if (WaterCount > 0)
                return this;

            HashSet<GridCell> searchHistory = new HashSet<GridCell> { this };
            List<GridCell> iterationSet = new List<GridCell> { this };
            List<GridCell> nextIterationSet = new List<GridCell>();

            do
            {
                // Incremented before the ring is scanned, so a hit in that ring returns this
                // value.
                distance++;

                foreach (GridCell cell in iterationSet)
                {
                    foreach (GridCell neighbour in cell.Neighbours)
                    {
                        GridCell t = neighbour;
                        if (t == null || searchHistory.Contains(t))
                            continue;

                        if (t.WaterCount > 0)
                            return t;

                        searchHistory.Add(t);
                        nextIterationSet.Add(t);
                    }
                }

                iterationSet.Clear();
                iterationSet.AddRange(nextIterationSet);
                nextIterationSet.Clear();

            } while (iterationSet.Count > 0);

            distance = int.MaxValue;
            return null;
        }

        /// <summary>
        /// Null on either side means no separation; a castle on either side always separates
        /// regardless of perimeter; otherwise the shared perimeter must be a town wall, and
        /// GetPerimeter gives None for hard-locked or non-adjacent cells.
        /// </summary>
        public static bool AreCellsSeperatedByTownWall(GridCell cellA, GridCell cellB)
        {
            if (cellA == null || cellB == null)
                return false;

            if (cellA.IsCastle || cellB.IsCastle)
                return true;

            PerimeterType perimeter = cellA.GetPerimeter(cellB);

            return PerimeterTypeInfo.IsTownWall(perimeter);
        }

        /// <summary>
        /// Counts neighbours whose own mask points back at this cell, the connections held by the
        /// neighbour rather than by this cell. With activePathsOnly a neighbour must also be a
        /// connected path or bridge with a structure.
        /// </summary>
        public int CountExplicitlyConnectedNeighbouringPaths(bool activePathsOnly = false)
        {
            int count = 0;

            for (int i = 0; i < 6; ++i)
            {
                GridCell neighbour = Neighbours[i];
                if (neighbour == null || (activePathsOnly && !neighbour.IsActivePathType))
                    continue;

                int directionFromNeighbour = neighbour.DirectionTo(this);
                if (directionFromNeighbour >= 0 && neighbour.HasExplicitConnection(directionFromNeighbour))
                    count++;
            }

            return count;
        }

        /// <summary>
        /// Indexes the full table, so hard-locked neighbours have perimeters too; negative
        /// directions and empty slots give None. An OuterWall becomes GatehouseWall when either
        /// cell holds an explicit path connection toward the other and neither is under
        /// construction.
        /// </summary>
        public PerimeterType GetPerimeter(int direction)
        {
            if (direction < 0)
                return PerimeterType.None;

            GridCell otherCell = NeighboursIncludingHardLocked[direction];

            if (otherCell == null)
                return PerimeterType.None;

            var perimeter = HexGrid.GetPerimeter(this, otherCell);

            if (HasExplicitConnection(otherCell) || otherCell.HasExplicitConnection(this))
            {
                if (perimeter == PerimeterType.OuterWall && !IsBeingConstructed && !otherCell.IsBeingConstructed)
                    return PerimeterType.GatehouseWall;
            }

            return perimeter;
        }

        /// <summary>
        /// Resolves the direction through the filtered table, so a hard-locked, non-adjacent or
        /// null cell gives None even where GetPerimeter(int) would find a wall.
        /// </summary>
        public PerimeterType GetPerimeter(GridCell gridCell)
        {
            if (gridCell == null)
                return PerimeterType.None;

            int direction = DirectionTo(gridCell);

            if (direction < 0)
                return PerimeterType.None;

            return GetPerimeter(direction);
        }

        /// <summary>
        /// Returns slot 0 to 5 of neighbour in the chosen table, or -1. A null argument matches the
        /// first empty slot, which is why callers test for null before calling.
        /// </summary>
        public int DirectionTo(GridCell neighbour, bool includeHardCells = false)
        {
            for (int i = 0; i < 6; ++i)
            {
                if ((includeHardCells ? NeighboursIncludingHardLocked[i] : Neighbours[i]) == neighbour)
                    return i;
            }

            return -1;
        }

        public int DirectionFrom(GridCell neighbour)
        {
            return HexDirection.Opposite(DirectionTo(neighbour));
        }

        /// <summary>
        /// Needs a valid direction, this cell to be a connected non-base town whose castle still
        /// has walls left, a neighbour in the full table that is not a castle, and no existing
        /// perimeter on that side other than Slope.
        /// </summary>
        public bool CanBuildTownWall(int direction)
        {
            if (direction < 0)
                return false;

            // TownCastleCell is read only after IsConnectedTown has confirmed it is set.
            if (!IsTown || !IsConnectedTown || TownCastleCell.TownWallsRemaining <= 0)
                return false;

            GridCell neighbour = NeighboursIncludingHardLocked[direction];

            if (neighbour == null || !IsNonBaseTown || neighbour.IsCastle)
                return false;

            PerimeterType perimeter = HexGrid.GetPerimeter(this, neighbour);

            return perimeter == PerimeterType.None || perimeter == PerimeterType.Slope;
        }

        /// <summary>
        /// Requires clear ground or an existing path, plus at least one direction from
        /// CalculatePossiblePathDirections.
        /// </summary>
        public bool CanPlaceOrExtendPath()
        {
            return (IsClearType || IsPath) && CalculatePossiblePathDirections().Count > 0;
        }

        public bool CanConnectBridge()
        {
            return CalculatePossibleBridgeDirections().Count > 0;
        }

        /// <summary>
        /// A neighbour's direction qualifies when it is a finished, uninvaded, unruined non-harbour
        /// town (flooded ones only with includeFlooded) and this cell has no connection that way;
        /// when both cells are paths and are not already joined from both sides; when this cell is
        /// not a path and the neighbour is; or when this cell is not a path and the neighbour is a
        /// bridge connected back toward it.
        /// </summary>
        public List<int> CalculatePossiblePathDirections(bool includeFlooded = false)
        {
            List<int> result = new List<int>();

            foreach (GridCell cell in Neighbours)
            {
                int dir = DirectionTo(cell);

                if ((cell.IsTown && !cell.IsBeingConstructed && !cell.HasInvaderLock && (includeFlooded || !cell.IsFlooded) &&
                    !cell.IsHarbour && !cell.IsRuined && !HasExplicitConnection(dir)) ||
                    (IsPath && cell.IsPath && !cell.HasExplicitConnection(HexDirection.Opposite(dir))) ||
                    (IsPath && cell.IsPath && !HasExplicitConnection(dir)) || // Already has path
                    ((!IsPath && cell.IsPath) || (!IsPath && cell.IsBridge && cell.HasExplicitConnection(HexDirection.Opposite(dir)))))

                {
                    result.Add(DirectionTo(cell));
                }
            }

            return result;
        }

        /// <summary>
        /// Directions a bridge here could join: town buildings (not harbours or ruins), complete
        /// enemy towers and castles only at PathLevel, any path at any level, or a bridge whose
        /// PathDirection runs along the line between the two cells in either sense.
        /// </summary>
        public List<int> CalculatePossibleBridgeDirections()
        {
            List<int> result = new List<int>();

            foreach (GridCell cell in Neighbours)
            {
                if ((cell.IsTown && !cell.IsHarbour && !cell.IsRuined && cell.Level == PathLevel) ||
                    (cell.IsCompleteEnemyTower && cell.Level == PathLevel) || (cell.IsCastle && cell.Level == PathLevel) || (cell.IsPath || (cell.IsBridge && (cell.PathDirection == DirectionTo(cell) || cell.PathDirection == cell.DirectionTo(this)))))
                {
                    result.Add(DirectionTo(cell));
                }
            }

            return result;
        }

        /// <summary>
        /// Hex distance from offset coordinates: adding Y/2 to X gives an axial column, and the
        /// distance is the larger of |dx| and |dy| when both have the same sign, otherwise their
        /// sum. From (0,0) to (1,2): dy = 2, dx = 2, distance 2. From (2,0) to (0,2): dy = 2, dx =
        /// 1 - 2 = -1, distance 3.
        /// </summary>
        public int DistanceTo(GridCell targetCell)
        {
            int dy = targetCell.Y - Y;
            int dx = (targetCell.X + (targetCell.Y / 2)) - (X + (Y / 2));

            return ((dy >= 0 && dx >= 0) || (dy < 0 && dx < 0)) ? Math.Max(Math.Abs(dy), Math.Abs(dx)) : Math.Abs(dy) + Math.Abs(dx);
        }

        /// <summary>
        /// Filter for DistanceToCell: a neighbour is entered only when this returns true.
        /// </summary>
        public delegate bool DistanceToCellCanVisitCallback(GridCell toCell);

        /// <summary>
        /// No bounds check here; CanLower and CanRaise carry the 0 and HexGrid.MaxCellLevel limits.
        /// </summary>
        public void Lower()
        {
            Level--;
            Dirty = true;
        }

        public void Raise()
        {
            Level++;
            Dirty = true;
        }

        /// <summary>
        /// True when some non-hard-locked neighbour passes CanSupportHarbour for this cell: a
        /// castle or connected town at least as high that is not a harbour, ruined or burnt.
        /// </summary>
        public bool HasHarbourSupportNeighbour
        {
            get
            {
                foreach (GridCell harbourSupport in Neighbours)
                {
                    if (harbourSupport.CanSupportHarbour(this))
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Keeps connected, finished, unruined neighbours and leaves out harbours, matching
        /// IsTownThatCanPathToCastle.
        /// </summary>
        public List<GridCell> GetTownNeighboursThatCanPathBackToCastle()
        {
            List<GridCell> candidates = new List<GridCell>();

            foreach (GridCell neighbour in Neighbours)
            {
                if (!neighbour.IsConnectedTown || neighbour.IsBeingConstructed || neighbour.IsRuined)
                    continue;

                if (!neighbour.IsHarbour)
                    candidates.Add(neighbour);
            }

            return candidates;
        }

        /// <returns>The first expandable town that neighbours this cell</returns>
        public GridCell FindExpandableTownNeighbour()
        {
            foreach (GridCell neighbourCell in Neighbours)
            {
                if (!neighbourCell.IsTown)
                    continue;

                SharedStructure structure = neighbourCell.Structure;

                // Neighbours without a structure or still under construction are passed over; the
                // structure itself decides whether it may expand into this cell.
                if (structure != null && !neighbourCell.IsBeingConstructed && structure.CanExpandInto(this))
                {
                    return neighbourCell;
                }
            }
            return null;
        }

        /// <summary>
        /// Castle-only value; other cells read 0 and writes are ignored, as with
        /// CastleConnectionCountForTier.
        /// </summary>
        public int CastleConnectionCountTotal
        {
            get
            {
                return IsCastle ? Structure.TownCastle.ConnectionCountTotal : 0;
            }
            set
            {
                if (IsCastle)
                {
                    Structure.TownCastle.ConnectionCountTotal = value;
                    Dirty = true;
                }
            }
        }

        public int CastleConnectionCountForTier
        {
            get
            {
                return IsCastle ? Structure.TownCastle.ConnectionCountForTier : 0;
            }
            set
            {
                if (IsCastle)
                {
                    Structure.TownCastle.ConnectionCountForTier = value;
                    Dirty = true;
                }
            }
        }

        /// <summary>
        /// A wet cell with a wet neighbour on higher terrain; only terrain Level is compared, not
        /// water surfaces.
        /// </summary>
        public bool IsAdjacentToWaterfall
        {
            get
            {
                if (HasWater)
                {
                    foreach (GridCell cell in Neighbours)
                    {
                        if (cell.Level > Level && cell.HasWater)
                            return true;
                    }
                }
                return false;
            }
        }

        public bool HasExpandableTownNeighbour
        {
            get
            {
                return FindExpandableTownNeighbour() != null;
            }
        }

        #endregion

        /// <summary>
        /// Fills all six slots from HexGrid, leaving a slot empty only where GetCell finds no cell.
        /// Must run for every cell before UpdateLock, since locking and perimeter checks index this
        /// table.
        /// </summary>
        public void SetNeighboursIncludingHardLocked()
        {
            NeighboursIncludingHardLocked = new GridCellNeighbours();
            for (int i = 0; i < 6; ++i)
            {
                int cellX = X;
                int cellY = Y;
                GetNeighbourPosition(i, ref cellX, ref cellY);

                GridCell neighbour = HexGrid.GetCell(cellX, cellY);
                if (neighbour != null)
                {
                    NeighboursIncludingHardLocked[i] = neighbour;
                }
            }
        }

        /// <summary>
        /// Same as the full table but leaves a slot empty when that neighbour is hard-locked. It
        /// reads the neighbour's current LockType, so it must rerun whenever a neighbour flips to
        /// or from HardLocked, which UpdateLock does.
        /// </summary>
        public void SetNeighbours()
        {
            Neighbours = new GridCellNeighbours();
            for (int i = 0; i < 6; ++i)
            {
                int cellX = X;
                int cellY = Y;
                GetNeighbourPosition(i, ref cellX, ref cellY);

                GridCell neighbour = HexGrid.GetCell(cellX, cellY);

                if (neighbour != null && neighbour.LockType != GridCellLockingType.HardLocked)
                {
                    Neighbours[i] = neighbour;
                }
            }
        }

        public override string ToString()
        {
            return X + ", " + Y + " " + Level + " " + CellType;
        }

        /// <summary>
        /// Ring-by-ring flood mapping each reached cell to its step count, over the filtered table
        /// unless includeLocked. The first ring is always added, so range 0 and range 1 both return
        /// just the direct neighbours; each later ring adds unseen cells and the first distance
        /// recorded is kept. The start cell sits at 0 during the search to block revisits and is
        /// removed at the end.
        /// </summary>
        public Dictionary<GridCell, int> GetCellsInRange(int range, bool includeLocked = false)
        {

            // with distance
            Dictionary<GridCell, int> cellsInRange = new Dictionary<GridCell, int>();

            // add self
            cellsInRange.Add(this, 0);

            List<GridCell> lastIteration = new List<GridCell>(includeLocked ? NeighboursIncludingHardLocked : Neighbours);

            for (int i = 0; i < lastIteration.Count;)
            {
                if (lastIteration[i] == null)
                {
                    lastIteration.RemoveAt(i);
                    continue;
                }
                cellsInRange.Add(lastIteration[i], 1);
                i++;
            }

            for (int c = 1; c < range; ++c)
            {
                List<GridCell> nextIteration = new List<GridCell>();

                foreach (GridCell cell in lastIteration)
                {
                    List<GridCell> neighbours = new List<GridCell>(includeLocked ? cell.NeighboursIncludingHardLocked : cell.Neighbours);

                    for (int i = 0; i < neighbours.Count;)
                    {
                        GridCell nu = neighbours[i];

                        // Drops empty slots and cells already recorded; a cell reached from two
                        // ring members can still appear twice in nextIteration, which the
                        // ContainsKey check below absorbs.
                        if (nu != null && !cellsInRange.ContainsKey(nu))
                            i++;
                        else neighbours.RemoveAt(i);
                    }

                    nextIteration.AddRange(neighbours);
                }
                foreach (GridCell gridCell in nextIteration)
                {
                    if (!cellsInRange.ContainsKey(gridCell))
                        cellsInRange.Add(gridCell, c + 1);
                }

                lastIteration = nextIteration;
            }

            cellsInRange.Remove(this);

            return cellsInRange;
        }

        public Dictionary<GridCell, int> GetCellTypesInRange(int range, GridCellType cellType)
        {
            return GetCellTypesInRange(range, new List<GridCellType>() { cellType });
        }

        /// <summary>
        /// Same ring flood as GetCellsInRange over the filtered table only, then keeps cells whose
        /// CellType is listed; an empty list keeps everything.
        /// </summary>
        private Dictionary<GridCell, int> GetCellTypesInRange(int range, List<GridCellType> cellTypes)
        {

            // with distance
            Dictionary<GridCell, int> cellsInRange = new Dictionary<GridCell, int>();

            // add self
            cellsInRange.Add(this, 0);

            List<GridCell> lastIteration = new List<GridCell>(Neighbours);

            for (int i = 0; i < lastIteration.Count;)
            {
                if (lastIteration[i] == null)
                {
                    lastIteration.RemoveAt(i);
                    continue;
                }
                cellsInRange.Add(lastIteration[i], 1);
                i++;
            }

            for (int c = 1; c < range; ++c)
            {
                List<GridCell> nextIteration = new List<GridCell>();

                foreach (GridCell cell in lastIteration)
                {
                    List<GridCell> neighbours = new List<GridCell>(cell.Neighbours);

                    for (int i = 0; i < neighbours.Count;)
                    {
                        GridCell nu = neighbours[i];

                        if (nu != null && !cellsInRange.ContainsKey(nu))
                            i++;
                        else neighbours.RemoveAt(i);
                    }

                    nextIteration.AddRange(neighbours);
                }
                foreach (GridCell gridCell in nextIteration)
                {
                    if (!cellsInRange.ContainsKey(gridCell))
                        cellsInRange.Add(gridCell, c + 1);
                }

                lastIteration = nextIteration;
            }

            cellsInRange.Remove(this);

            if (cellTypes.Count > 0)
            {
                List<GridCell> cells = new List<GridCell>(cellsInRange.Keys);

                foreach (GridCell cell in cells)
                {
                    if (!cellTypes.Contains(cell.CellType))
                        cellsInRange.Remove(cell);
                }
            }

            return cellsInRange;
        }

        /// <summary>
        /// Depth-first walk with pruning: each cell keeps the shortest distance it was reached at,
        /// and a branch stops when it arrives no shorter, at the target, or beyond maxDistance.
        /// Returns that distance to targetCell, or 9999 when targetCell is null or not reached. The
        /// callback filters which neighbours are entered; the start cell is not tested.
        /// </summary>
        public int DistanceToCell(GridCell targetCell, int maxDistance, DistanceToCellCanVisitCallback callback = null)
        {
            if (targetCell == null)
                return 9999;

            Dictionary<GridCell, int> visitedCells = new Dictionary<GridCell, int>();
            DistanceToCellRecurse(targetCell, maxDistance, callback, visitedCells, 0);
            return visitedCells.ContainsKey(targetCell) ? visitedCells[targetCell] : 9999;
        }

        /// <summary>
        /// True when a castle or town building that is not a path and not ruined lies within
        /// maxDistance steps over the filtered table; the start cell itself counts at distance 0.
        /// </summary>
        public bool DistanceToTownCellCloserThan(int maxDistance)
        {
            Dictionary<GridCell, int> visitedCells = new Dictionary<GridCell, int>();
            List<GridCell> validCells = new List<GridCell>();

            DistanceToTownRecurse(maxDistance, visitedCells, validCells, 0);
            return validCells.Count > 0;
        }

        /// <summary>
        /// Breadth-first search from this cell that records each cell's predecessor and stops at
        /// targetCell. The list runs from targetCell back to this cell, both included; null means
        /// no route. overWater keeps the route on wet cells and sameWaterLevel on surfaces within 1
        /// unit of this cell's own. This cell is marked visited at the start, so passing it as
        /// targetCell gives null.
        /// </summary>
        public List<GridCell> GeneratePathFrom(GridCell targetCell, bool overWater, bool sameWaterLevel)
        {
            Dictionary<GridCell, GridCell> searchHistory = new Dictionary<GridCell, GridCell>
            {
                { this, null }
            };
            List<GridCell> iterationSet = new List<GridCell> { this };
            List<GridCell> nextIterationSet = new List<GridCell>();

            do
            {
                foreach (GridCell cell in iterationSet)
                {
                    foreach (GridCell neighbour in cell.Neighbours)
                    {
                        if (overWater && neighbour.WaterCount == 0)
                            continue;

                        // Safe to iterate since we loop through the set that we're about to modify and the set of cells we're looking at - without removing
                        GridCell t = neighbour;
                        if (t == null || searchHistory.ContainsKey(t))
                            continue;

                        if (sameWaterLevel && Math.Abs(t.GlobalWaterLevel - GlobalWaterLevel) > 1)
                            continue;

                        // The predecessor is stored before the target test so GeneratePathFromSet
                        // can walk back from the target.
                        searchHistory.Add(t, cell);
                        nextIterationSet.Add(t);

                        if (t == targetCell)
                        {
                            return GeneratePathFromSet(targetCell, searchHistory);
                        }
                    }
                }

                iterationSet.Clear();
                iterationSet.AddRange(nextIterationSet);
                nextIterationSet.Clear();

            } while (iterationSet.Count > 0);

            return null;
        }

        /// <summary>
        /// Precedence: a manual lock from HexGrid wins; sea and cells above HexGrid.MaxCellLevel
        /// are hard-locked; water sources are unlocked, or soft-locked when temporary; everything
        /// else takes the region-based lock, after which rows 0 and 1 are forced hard and an
        /// unlocked row 2 becomes soft.
        /// </summary>
        public void UpdateLock()
        {
            GridCellLockingType oldLockType = LockType;

            if (HexGrid.ManualLockType(this) != GridCellLockingType.None)
                LockType = HexGrid.ManualLockType(this);
            else if (IsSea || Level > HexGrid.MaxCellLevel)
                LockType = GridCellLockingType.HardLocked;
            else if (IsWaterSource)
                LockType = IsTemporaryWaterSource ? GridCellLockingType.SoftLocked : GridCellLockingType.Unlocked;
            else
            {
                LockType = GetLockTypeConsideringRegionCorners(this);
                if (Y < 2)
                    LockType = GridCellLockingType.HardLocked;
                else if (Y == 2 && LockType == GridCellLockingType.Unlocked)
                    LockType = GridCellLockingType.SoftLocked;
            }

            // Any change raises Dirty. A flip to or from HardLocked also rebuilds each neighbour's
            // filtered table, since SetNeighbours reads this cell's LockType; this cell's own
            // tables are left as they are.
            if (LockType != oldLockType)
            {
                if (LockType == GridCellLockingType.HardLocked || oldLockType == GridCellLockingType.HardLocked)
                {
                    // Update all neigbours' neighbours
                    foreach (GridCell neighbour in NeighboursIncludingHardLocked)
                    {
                        neighbour.SetNeighbours();
                    }
                }

                Dirty = true;
            }
        }

        /// <summary>
        /// Moves the coordinates one step, choosing the X table by the parity of the starting row.
        /// </summary>
        private static void GetNeighbourPosition(int direction, ref int cellX, ref int cellY)
        {
            cellX += (cellY % 2 == 0) ? EvenIncrementsX[direction] : OddIncrementsX[direction];
            cellY += IncrementsY[direction];
        }

        /// <summary>
        /// The shared map holds the best distance so far; arriving again at an equal or longer
        /// distance abandons the branch, while a shorter arrival overwrites it and explores onward
        /// again.
        /// </summary>
        private void DistanceToCellRecurse(GridCell targetCell, int maxDistance, DistanceToCellCanVisitCallback callback, Dictionary<GridCell, int> visitedCells, int distance)
        {
            //Min, if haven't already visited it
            if (!visitedCells.ContainsKey(this))
                visitedCells.Add(this, distance);
            else
            {
                // Prevents recursing to multiple directions in the same direction (e.g. outward radiating circles of roads) from working out the longest route
                if (distance < visitedCells[this])
                    visitedCells[this] = distance;
                else return;
            }

            if (targetCell == this)
                return;

            distance++;
            if (distance > maxDistance)
                return;

            // The table depends on the target: an unlocked target is searched over the filtered
            // table, any other over the full one, so locked targets stay reachable.
            GridCellNeighbours neighbours = targetCell.IsUnlocked ? Neighbours : NeighboursIncludingHardLocked;

            foreach (GridCell cell in neighbours)
            {
                if (callback == null || callback(cell))
                    cell.DistanceToCellRecurse(targetCell, maxDistance, callback, visitedCells, distance);
            }
        }

        /// <summary>
        /// Same pruned walk as DistanceToCellRecurse but with no target: a qualifying town is
        /// collected and not walked through, other cells expand until maxDistance.
        /// </summary>
        private void DistanceToTownRecurse(int maxDistance, Dictionary<GridCell, int> visitedCells, List<GridCell> validCells, int distance)
        {
            // Min, if haven't already visited it
            if (!visitedCells.ContainsKey(this))
                visitedCells.Add(this, distance);
            else
            {
                // Prevents recursing to multiple directions in the same direction (e.g. outward radiating circles of roads) from working out the longest route
                if (distance < visitedCells[this])
                    visitedCells[this] = distance;
                else return;
            }

            if (IsTown && !IsPathType && !IsRuined)
            {
                validCells.Add(this);
                return;
            }

            distance++;
            if (distance > maxDistance)
                return;

            foreach (GridCell cell in Neighbours)
            {
                cell.DistanceToTownRecurse(maxDistance, visitedCells, validCells, distance);
            }
        }

        /// <summary>
        /// Walks in one direction while the next cell is a bridge (finished, with constructedOnly),
        /// counting each step where either side holds an explicit connection along that direction.
        /// Unconnected bridge cells do not stop the walk, they are just not counted.
        /// </summary>
        private int CountBridgeSegments(int direction, bool constructedOnly = false)
        {
            int count = 0;
            GridCell cell = this;
            GridCell nextCell;
            do
            {
                nextCell = cell.Neighbours[direction];
                if (nextCell != null && nextCell.IsBridge && (!constructedOnly || !nextCell.IsBeingConstructed))
                {
                    if (cell.HasExplicitConnection(direction) || nextCell.HasExplicitConnection(HexDirection.Opposite(direction)))
                        count++;
                    cell = nextCell;
                }
                else cell = null;

            } while (cell != null);

            return count;
        }

        /// <summary>
        /// Set bits among the six direction bits of the mask; 0 for anything but a path or bridge,
        /// since HasPathConnection checks the type.
        /// </summary>
        private int PathConnectionCount
        {
            get
            {
                int count = 0;

                for (int i = 0; i < 6; ++i)
                {
                    if (HasPathConnection(i))
                        count++;
                }
                return count;
            }
        }

        /// <summary>
        /// Hard-locked when the cell's region is closed, when it lies on the outermost row or
        /// column of the grid, or when any cell in its full neighbour table belongs to a closed
        /// region; otherwise unlocked.
        /// </summary>
        private GridCellLockingType GetLockTypeConsideringRegionCorners(GridCell cell)
        {
            if (!cell.Region.IsOpen || cell.X <= 0 || cell.Y <= 0 || cell.X >= HexGrid.CellCountX - 1 || cell.Y >= HexGrid.CellCountY - 1)
                return GridCellLockingType.HardLocked;

            foreach (GridCell c in cell.NeighboursIncludingHardLocked)
            {
                if (!c.Region.IsOpen)
                    return GridCellLockingType.HardLocked;
            }

            return GridCellLockingType.Unlocked;
        }

        /// <summary>
        /// Follows predecessor links until the start cell's null entry, so the list is ordered
        /// target first.
        /// </summary>
        private static List<GridCell> GeneratePathFromSet(GridCell targetCell, Dictionary<GridCell, GridCell> searchHistory)
        {
            GridCell current = targetCell;
            List<GridCell> result = new List<GridCell>();

            do
            {
                result.Add(current);
                current = searchHistory[current];
            } while (current != null);

            return result;
        }
    }
}
