/*
 * Base class for structures that sit on a grid cell. It holds the realm and cell the structure
 * belongs to, plus optional role states (extractable, collector, constructable, producer,
 * propagator, town castle, town building, path) that derived code fills in. Most members answer
 * questions by combining flags on the owning GridCell with realm-wide data such as the season,
 * pending cell actions and the hunting prey. Collection runs through CanBeginCollecting, which
 * checks action slots and filters area cells with CanActOnCell, and then CapabilityActionCells,
 * which picks the target set for a capability. The class also maps realm powers to town-building
 * activities, derives tavern gold chance and felling and extraction value ranges, and classifies
 * bridge pieces.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace KingdomsRealm
{
    /// <summary>
    /// Subclasses supply the upgrade time and cost per tier and build their role states from a
    /// reader. The constructor only records the realm and cell, so every role state except the
    /// common one stays null until derived code assigns it.
    /// </summary>
    public abstract class SharedStructure
    {
        public abstract int UpgradeSeconds(int tier);
        public abstract ConstructionCost UpgradeCost(int tier);
        /// <summary>
        /// Returns a success flag. DeserializeStates calls it with this structure's own RealmState
        /// and GridCell.
        /// </summary>
        public abstract bool InitialiseStates(RealmState realmState, GridCell cell, TextReader reader);

        public const int MaxUpgradeRanks           = 3;
        public const int MaxWaterDistanceBonus     = 5;
        public const float CellNavigationTime      = 4f;
        public const int CathedralProgressionIndex = 999;

        /// <summary>
        /// These stay null unless derived code assigns them. The public accessors below return them
        /// unchanged, so Producer, Propagator and the others can be null for structures without
        /// that role.
        /// </summary>
        protected ExtractableState m_extractableState;
        protected CollectorState m_collectorState;
        protected ConstructableState m_constructableState;
        protected ProducerState m_producerState;
        protected PropagatorState m_propagatorState;
        protected TownCastleState m_townCastleState;
        protected TownBuildingState m_townBuildingState;
        protected PathState m_pathState;

        /// <summary>
        /// This is the only state created for every structure, which is why Common never returns
        /// null.
        /// </summary>
        protected readonly CommonState m_commonState = new CommonState();

        protected SharedStructure(RealmState realmState, GridCell gridCell)
        {
            RealmState = realmState;
            GridCell = gridCell;
        }

        /// <summary>
        /// Harbours are judged only on water, season and ruin flags. Raise/lower and deposit cells
        /// count as active regardless of fire, invaders or flooding. Every other cell needs no
        /// invader lock, demolition, fire or ruin, and may be flooded only if it is a bridge. The
        /// cattle farm check runs before the raise/lower shortcut, so it applies first.
        /// </summary>
        public virtual bool Active
        {
            get
            {
                if (GridCell.CellType == GridCellType.Harbour)
                {
                    return GridCell.HasWater && RealmState.Season != SeasonType.Winter && !GridCell.IsRuined && !GridCell.IsBeingRuined;
                }
                
                // A cattle farm with no connected path neighbours is inactive even when every
                // other condition holds.
                if (GridCell.CellType == GridCellType.CattleFarm && !GridCell.HasConnectedPathNeighbours)
                {
                    return false;
                }

                if (GridCell.IsRaiseLower || GridCell.IsDeposit)
                {
                    return true;
                }

                return !GridCell.HasInvaderLock && !GridCell.IsBeingDemolished && !GridCell.IsBeingBurnt && !GridCell.IsBurnt &&
                        !GridCell.IsRuined && !GridCell.IsBeingRuined && (!GridCell.IsFlooded || GridCell.IsBridge);
            }
        }

        /// <summary>
        /// True only for propagator cells that are active and outside winter.
        /// </summary>
        public bool CanPropagate { get { return GridCell.IsPropagator && Active && RealmState.Season != SeasonType.Winter; } }
        public virtual bool PropagationLimitedToSameLevel { get { return false; } }
        public virtual float ProductionTime { get { return 0f; } }

        public virtual float ExtractionTime(SeasonType season, GridCellType depositType = GridCellType.None) { return 0f; }
        public virtual float ProspectTime(SeasonType season) { return 0f; }

        public virtual void OnRaidersOrInvadersStartedAttacking() {}
        public virtual void OnRaidersOrInvadersStoppedAttacking() {}

        public virtual void OnMasterUnassigned(MasterType masterType) {}
        public virtual void OnMasterAssigned(MasterType masterType) {}

        /// <summary>
        /// The chance is the tavern connection count, capped at RealmState.MaxTavernConnections,
        /// multiplied by tier + 1, plus a truncated percentage bonus from an assigned master. For
        /// example, 5 connections with a cap of 4 at tier 1 give 4 × 2 = 8, and a master effect
        /// value of 50 adds (int)(8 × 0.5) = 4 for a total of 12. connectionCount reports the
        /// uncapped count, and non-tavern cells return 0 with a count of 0.
        /// </summary>
        public int TavernProductionGoldChancePercent(int tier, out int connectionCount)
        {
            if (GridCell.IsTavern)
            {
                connectionCount = RealmState.TownsTavernConnectionCount(GridCell.TownCastleCell);
                int chance = Math.Min(RealmState.MaxTavernConnections, connectionCount);
                chance *= (tier + 1);

                if (GridCell.AssignedMasterEffectType == MasterEffectType.IncreaseTavernGoldChance)
                {
                    // The cast truncates. With chance 8 and an effect value of 25 the bonus is 2,
                    // but with chance 3 it is (int)0.75 = 0.
                    chance += (int)(chance * (GridCell.AssignedMasterEffectValue / 100f));
                }

                return chance;
            }

            connectionCount = 0;
            return 0;
        }

        /// <summary>
        /// Returns the cells within range that can be dug. A cell must be above level 0, dry and
        /// not invader-locked, be of clear, forest or crop type, and have no neighbour that both
        /// has water and is not unlocked.
        /// </summary>
        public List<GridCell> GetDiggableCells(int range)
        {
            List<GridCell> cells = new List<GridCell>(GridCell.GetCellsInRange(range).Keys);

            // RemoveAt shifts the next cell into slot i, so i only advances when the current cell
            // is kept.
            int i = 0;
            while (i < cells.Count)
            {
                GridCell cell = cells[i];
                if (cell.Level == 0 || cell.HasWater || cell.HasInvaderLock || 
                    (!cell.IsClearType && !cell.IsForestType && !cell.IsCropType))
                {
                    cells.RemoveAt(i);
                }
                else
                {
                    bool nextToDeepWater = false;
                    foreach (GridCell neighbour in cell.Neighbours)
                    {
                        // Null neighbours are skipped. One qualifying neighbour is enough to
                        // reject the cell, so the scan stops at the first match.
                        if (neighbour != null && neighbour.HasWater && !neighbour.IsUnlocked)
                        {
                            nextToDeepWater = true;
                            break;
                        }
                    }

                    if (nextToDeepWater)
                    {
                        cells.RemoveAt(i);
                    }
                    else
                    {
                        i++;
                    }
                }
            }
        
            return cells;
        }

        // An indication of how many propagations can be created
        public int DumpSpace
        {
            get
            {
                int total = 0;
                if (RealmState.CanRaiseCell(GridCell.X, GridCell.Y))
                    total++;

                var cells = GridCell.GetCellsInRange(Propagator.PropagationRange);
                foreach (var cell in cells.Keys)
                {
                    // Only cells at or below this cell's level count, so higher ground in range is
                    // ignored.
                    if (cell.Level <= GridCell.Level && RealmState.CanRaiseCell(cell.X, cell.Y))
                    {
                        total++;
                    }
                }

                return total;
            }
        }

        /// <summary>
        /// Assigned only in the constructor, since the setters are private, so a structure stays
        /// tied to one cell and one realm.
        /// </summary>
        public GridCell GridCell { get; private set; }
        public RealmState RealmState { get; private set; }
        public CommonState Common { get { return m_commonState; } }
        public ExtractableState Extractable { get { return m_extractableState; } }
        public ConstructableState Constructable { get { return m_constructableState; } }
        public CollectorState Collector { get { return m_collectorState; } }
        public PropagatorState Propagator { get { return m_propagatorState; } }
        public ProducerState Producer { get { return m_producerState; } }
        public TownCastleState TownCastle { get { return m_townCastleState; } }
        public TownBuildingState TownBuilding { get { return m_townBuildingState; } }
        public PathState Path { get { return m_pathState; } }
        /// <summary>
        /// False for structures without a collector state and for collectors whose CollectedGrazer
        /// is None.
        /// </summary>
        public bool CollectsGrazers { get { return Collector != null && Collector.CollectedGrazer != GrazerType.None; } }

        /// <summary>
        /// Harbours get a tolerance of 10. Every other structure, and a null cell, gets 0.
        /// </summary>
        public int RuinWaterLevelTolerance
        {
            get { return (GridCell != null && GridCell.IsHarbour) ? 10 : 0; }
        }

        /// <summary>
        /// Sheep and cattle farms gather their Trading, Skinning, Shearing and Butchering actions,
        /// while every other structure gathers Collecting, Digging and Extracting. The list
        /// returned by the first query is extended in place with the others. Unless includeRushed
        /// is set, rushed actions are then dropped.
        /// </summary>
        public List<CellAction> GetCellActiveCapabilityActions(bool includeRushed = false)
        {
            List<CellAction> actionAudit;

            if (GridCell.IsSheepFarm || GridCell.IsCattleFarm)
            {
                actionAudit = RealmState.GetCellActionsInvolving(GridCell, CellActionType.Trading);
                actionAudit.AddRange(RealmState.GetCellActionsInvolving(GridCell, CellActionType.Skinning));
                actionAudit.AddRange(RealmState.GetCellActionsInvolving(GridCell, CellActionType.Shearing));
                actionAudit.AddRange(RealmState.GetCellActionsInvolving(GridCell, CellActionType.Butchering));
            }
            else
            {
                actionAudit = RealmState.GetCellActionsInvolving(GridCell, CellActionType.Collecting);
                actionAudit.AddRange(RealmState.GetCellActionsInvolving(GridCell, CellActionType.Digging));
                actionAudit.AddRange(RealmState.GetCellActionsInvolving(GridCell, CellActionType.Extracting));
            }

            if (!includeRushed)
            {
                // Removing from a list while enumerating it throws, so the loop runs over a copy
                // and removes from the original.
                List<CellAction> auditCopy = new List<CellAction>(actionAudit);

                foreach (CellAction action in auditCopy)
                {
                    if (action.Rushed)
                    {
                        actionAudit.Remove(action);
                    }
                }
            }

            return actionAudit;
        }

        /// <summary>
        /// Returns the free action slots: ActiveActionsLimit minus the non-rushed actions this cell
        /// is involved in. Inactive or non-collector cells give 0. If more actions exist than the
        /// limit, the result goes negative; for example, a limit of 2 with 3 actions gives -1.
        /// </summary>
        public int AvailableCollectionCount
        {
            get
            {
                if (!GridCell.Active || !GridCell.IsCollector)
                {
                    return 0;
                }

                List<CellAction> actionAudit = GetCellActiveCapabilityActions();

                // Counts the non-rushed actions. Because the list was built without rushed
                // actions, this equals its Count.
                int rushedCount = 0;
                foreach (CellAction action in actionAudit)
                {
                    if (!action.Rushed)
                    {
                        rushedCount++;
                    }
                }

                return GridCell.ActiveActionsLimit - rushedCount;
            }
        }

        /// <summary>
        /// Classifies a bridge cell by its neighbours along direction and its opposite. A neighbour
        /// counts as a middle when it is a bridge with a path state whose PathDirection lies on
        /// this axis in either sense. It counts as clear when it is not a middle and is either
        /// missing or at level 2. For path-type cells the method also sets PathDirection to point
        /// from a chosen neighbour toward this cell.
        /// </summary>
        protected static BridgePiece DetermineBridgePieceType(GridCell cell, int direction)
        {
            // Neighbours is indexed by direction: the back cell lies along direction and the front
            // cell along its opposite.
            GridCell backCell = cell.Neighbours[direction];
            GridCell frontCell = cell.Neighbours[HexDirection.Opposite(direction)];

            // Like the front check, this one tests backCell.Structure for null before
            // reading Path.
            bool backMiddle = backCell != null && backCell.CellType == GridCellType.Bridge && backCell.Structure != null &&
                              backCell.Structure.Path != null &&
                              (backCell.PathDirection == direction || backCell.PathDirection == HexDirection.Opposite(direction));
            bool frontMiddle = frontCell != null && frontCell.CellType == GridCellType.Bridge && frontCell.Structure != null &&
                               frontCell.Structure.Path != null &&
                               (frontCell.PathDirection == direction || frontCell.PathDirection == HexDirection.Opposite(direction));

            bool backClear = !backMiddle &&
                             (backCell == null || backCell.Level == 2);
            bool frontClear = !frontMiddle &&
                              (frontCell == null || frontCell.Level == 2);

            // The preference order is a clear front, then a clear back, then whichever side alone
            // is a middle. When neither side is a middle, the block below reassigns the direction
            // with the same outcome, a clear front winning over a clear back.
            if (cell.IsPathType)
            {
                if (frontCell != null && frontClear)
                {
                    cell.PathDirection = frontCell.DirectionTo(cell);
                }
                else if (backCell != null && backClear)
                {
                    cell.PathDirection = backCell.DirectionTo(cell);
                }
                else if (frontMiddle && !backMiddle)
                {
                    cell.PathDirection = frontCell.DirectionTo(cell);
                }
                else if (!frontMiddle && backMiddle)
                {
                    cell.PathDirection = backCell.DirectionTo(cell);
                }

                if (!frontMiddle && !backMiddle)
                {
                    if (backClear && backCell != null)
                    {
                        cell.PathDirection = backCell.DirectionTo(cell);
                    }

                    if (frontClear && frontCell != null)
                    {
                        cell.PathDirection = frontCell.DirectionTo(cell);
                    }
                }
            }

            // The checks run in order. A front middle with a clear back gives Start. A front
            // middle whose back is neither middle nor clear gives MiddleDisconnected. Neither side
            // middle nor clear gives DoubleDisconnected, and both sides middle gives Middle. Both
            // clear gives OnePiece, and exactly one clear side with no middle falls through to
            // StartDisconnected.
            if ((frontMiddle && !backMiddle && backClear) || (!frontMiddle && backMiddle && frontClear))
            {
                return BridgePiece.Start;
            }

            if ((frontMiddle && !backMiddle) || (!frontMiddle && backMiddle))
            {
                return BridgePiece.MiddleDisconnected;
            }

            if (!frontMiddle && !frontClear && !backClear)
            {
                return BridgePiece.DoubleDisconnected;
            }

            if (frontMiddle)
            {
                return BridgePiece.Middle;
            }

            if (backClear && frontClear)
            {
                return BridgePiece.OnePiece;
            }

            return BridgePiece.StartDisconnected;
        }

        /// <summary>
        /// Harbours never expand. Other structures use their own cell if it is a castle, otherwise
        /// their town's castle cell. The target must lie within MaxCityRange for that castle's
        /// tier, measured from the castle rather than from this structure, and the castle must have
        /// town buildings remaining.
        /// </summary>
        public virtual bool CanExpandInto(GridCell targetCell)
        {
            if (GridCell.IsHarbour)
                return false;

            GridCell townCastleCell = GridCell.IsCastle ? GridCell : GridCell.TownCastleCell;
            return townCastleCell != null && townCastleCell.TownBuildingsRemaining > 0 &&
                   targetCell.DistanceTo(townCastleCell) <= RealmState.MaxCityRange(townCastleCell.Tier);
        }

        /// <summary>
        /// Maps each cell within PropagationRange that this propagator could spread onto to the
        /// distance reported by GetCellsInRange. When sameLevel is set, only cells at this cell's
        /// level qualify. Non-propagators get an empty map.
        /// </summary>
        public Dictionary<GridCell, int> GetPropagationCellsAndDistances(bool sameLevel)
        {
            Dictionary<GridCell, int> cellsAndDistances = new Dictionary<GridCell, int>();

            if (GridCell.IsPropagator)
            {
                Dictionary<GridCell, int> cells = GridCell.GetCellsInRange(Propagator.PropagationRange);
                bool treatAllAsFertile = (GridCell.AssignedMasterEffectType == MasterEffectType.AllWheatFieldsConsideredFertile);

                foreach (GridCell cell in cells.Keys)
                {
                    // only deal with clear type cells
                    if (cell.HasGrazers || !cell.IsClearType || cell.IsSand)
                        continue;

                    // same level options only when requested
                    if (sameLevel && cell.Level != GridCell.Level)
                        continue;

                    // don't propagate if water, or it's about to burn, or it's has pickups on it
                    if (cell.HasWater || cell.IsBeingBurnt || cell.HasActivePickups)
                        continue;

                    // Without the master effect only fertile cells qualify. With it, fertility is
                    // ignored.
                    if (treatAllAsFertile == false && cell.IsFertile == false)
                        continue;

                    cellsAndDistances.Add(cell, cells[cell]);
                }
            }

            return cellsAndDistances;
        }

        /// <summary>
        /// Forwards the reader to InitialiseStates with this structure's own realm and cell and
        /// returns its result. Derived classes may override it.
        /// </summary>
        public virtual bool DeserializeStates(TextReader textReader)
        {
            return InitialiseStates(RealmState, GridCell, textReader);
        }

        /// <summary>
        /// True for the listed building, farm, dam, bridge, harbour and tower types. Paths and
        /// every unlisted type return false.
        /// </summary>
        public static bool MustDemolishBeforeAction(GridCellType type, bool terrainAction)
        {
            switch (type)
            {
                case GridCellType.Base:
                case GridCellType.Farm:
                case GridCellType.WoodCutter:
                case GridCellType.Quarry:
                case GridCellType.Ruins:
                case GridCellType.Market:
                case GridCellType.Blacksmith:
                case GridCellType.Slums:
                case GridCellType.Houses:
                case GridCellType.Mansions:
                case GridCellType.SheepFarm:
                case GridCellType.CattleFarm:
                case GridCellType.Dam:
                case GridCellType.Bridge:
                case GridCellType.Harbour:
                case GridCellType.EnemyTowerBase:
                case GridCellType.EnemyTower:
                    return true;

                case GridCellType.Path:
                    return false;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Maps a realm PowerType onto the BuildingPowerType of the same name in the town building
        /// state. It does nothing without a town building state, and any PowerType not listed
        /// leaves BuildingActivity unchanged.
        /// </summary>
        public void SetPower(PowerType power)
        {
            if (m_townBuildingState != null)
            {
                switch (power)
                {
                    case PowerType.None:
                        m_townBuildingState.BuildingActivity = BuildingPowerType.None;
                        break;
                    case PowerType.LastStand:
                        m_townBuildingState.BuildingActivity = BuildingPowerType.LastStand;
                        break;
                    case PowerType.Reinforce:
                        m_townBuildingState.BuildingActivity = BuildingPowerType.Reinforce;
                        break;
                    case PowerType.Scout:
                        m_townBuildingState.BuildingActivity = BuildingPowerType.Scout;
                        break;
                    case PowerType.ShieldWall:
                        m_townBuildingState.BuildingActivity = BuildingPowerType.ShieldWall;
                        break;
                    case PowerType.SlayThemAll:
                        m_townBuildingState.BuildingActivity = BuildingPowerType.SlayThemAll;
                        break;
                    case PowerType.TakeAim:
                        m_townBuildingState.BuildingActivity = BuildingPowerType.TakeAim;
                        break;
                    case PowerType.Overwhelm:
                        m_townBuildingState.BuildingActivity = BuildingPowerType.Overwhelm;
                        break;
                    case PowerType.Swarm:
                        m_townBuildingState.BuildingActivity = BuildingPowerType.Swarm;
                        break;
                    case PowerType.WarCry:
                        m_townBuildingState.BuildingActivity = BuildingPowerType.WarCry;
                        break;
                }
            }
        }

        /// <summary>
        /// Reverses SetPower: each listed building activity maps back to its PowerType. No town
        /// building state, None, or any unlisted activity gives PowerType.None.
        /// </summary>
        public PowerType GetPower()
        {
            if (m_townBuildingState != null)
            {
                switch (m_townBuildingState.BuildingActivity)
                {
                    case BuildingPowerType.LastStand:
                        return PowerType.LastStand;
                    case BuildingPowerType.Overwhelm:
                        return PowerType.Overwhelm;
                    case BuildingPowerType.Reinforce:
                        return PowerType.Reinforce;
                    case BuildingPowerType.Scout:
                        return PowerType.Scout;
                    case BuildingPowerType.ShieldWall:
                        return PowerType.ShieldWall;
                    case BuildingPowerType.SlayThemAll:
                        return PowerType.SlayThemAll;
                    case BuildingPowerType.Swarm:
                        return PowerType.Swarm;
                    case BuildingPowerType.TakeAim:
                        return PowerType.TakeAim;
                    case BuildingPowerType.WarCry:
                        return PowerType.WarCry;
                }
            }

            return PowerType.None;
        }

        /// <summary>
        /// Requires an active, connected and fully staffed building that is below Producer.MaxRank.
        /// It must not be under upgrade, construction or demolition, and must not be ruined,
        /// flooded or holding active pickups. It reads Producer directly, so it relies on a
        /// producer state being set.
        /// </summary>
        public virtual bool CanProduce
        {
            get
            {
                return (Active && !GridCell.IsBeingUpgraded && (Producer.Rank < Producer.MaxRank) && !GridCell.IsRuined && !GridCell.IsBeingConstructed &&
                    GridCell.IsFullyStaffed && !GridCell.IsFlooded && !GridCell.HasActivePickups && !GridCell.IsBeingDemolished && GridCell.IsConnectedTown);
            }
        }

        /// <summary>
        /// True when the activity is one of the nine listed powers, the same nine GetPower maps, so
        /// it agrees with GetPower() != PowerType.None.
        /// </summary>
        public bool HasPower()
        {
            if (m_townBuildingState != null)
            {
                switch (m_townBuildingState.BuildingActivity)
                {
                    case BuildingPowerType.WarCry:
                    case BuildingPowerType.ShieldWall:
                    case BuildingPowerType.SlayThemAll:
                    case BuildingPowerType.Scout:
                    case BuildingPowerType.TakeAim:
                    case BuildingPowerType.Reinforce:
                    case BuildingPowerType.Overwhelm:
                    case BuildingPowerType.Swarm:
                    case BuildingPowerType.LastStand:
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Rushed felling gets no bonus chance. Otherwise tier 0 gives 0.3, tier 1 gives 0.6 and
        /// tier 2 gives 0.9, as floating-point products.
        /// </summary>
        public static float GetFellingBonusChance(int tier, bool rushed) { return rushed ? 0f : (tier+1) * 0.3f; }

        /// <summary>
        /// Rushed felling always yields 1. Otherwise deciduous forest yields 2 to 3 and other tree
        /// types 1 to 2, together with GetFellingMaxResourceValue.
        /// </summary>
        public static int GetFellingMinResourceValue(GridCellType treeType, bool rushed)
        {
            return rushed ? 1 : treeType == GridCellType.DecidForest ? 2 : 
                                1;
        }

        public static int GetFellingMaxResourceValue(GridCellType treeType, bool rushed)
        {
            return rushed ? 1 : treeType == GridCellType.DecidForest ? 3 : 
                                2;
        }

        /// <summary>
        /// Hunting animals take their range from the realm's current hunting prey, so
        /// RealmState.HuntingPrey must be set for them. A tomb always gives its fixed
        /// ExtractableResourceValue, so its min and max match. Anything else ranges from 1 to 2,
        /// together with GetExtractionMaxResourceValue.
        /// </summary>
        protected int GetExtractionMinResourceValue(GridCellType cellType)
        {
            return GridCellTypeInfo.IsHuntingAnimal(cellType) ? RealmState.HuntingPrey.MinHuntingValue : 
                        cellType == GridCellType.Tomb ? Extractable.ExtractableResourceValue : 1;
        }

        protected int GetExtractionMaxResourceValue(GridCellType cellType)
        {
            return GridCellTypeInfo.IsHuntingAnimal(cellType) ? RealmState.HuntingPrey.MaxHuntingValue : 
                        cellType == GridCellType.Tomb ? Extractable.ExtractableResourceValue : 2;
        }

        /// <summary>
        /// Returns the cells within CollectionRange with their distances. With collectableOnly, it
        /// drops those that CanActOnCell rejects for this structure's type and the given grazer
        /// action. Removal runs over a copy of the keys because a Dictionary cannot be changed
        /// while it is being enumerated.
        /// </summary>
        public Dictionary<GridCell, int> GetCapabilityAreaCells(bool collectableOnly, GrazerActionType grazerActionType = GrazerActionType.None)
        {
            Dictionary<GridCell, int> cells = GridCell.GetCellsInRange(GridCell.CollectionRange);

            if (collectableOnly)
            {
                List<GridCell> cellsCopy = new List<GridCell>(cells.Keys);
                foreach (GridCell cell in cellsCopy)
                {
                    if (!CanActOnCell(cell, grazerActionType))
                    {
                        cells.Remove(cell);
                    }
                }
            }

            return cells;
        }

        /// <summary>
        /// Quarry variant. With collectableOnly it also keeps only extractable-type cells, on top
        /// of CanActOnCell's quarry rules with no grazer action.
        /// </summary>
        public Dictionary<GridCell, int> GetQuarrysCapabilityAreaCells(bool collectableOnly)
        {
            Dictionary<GridCell, int> cells = GridCell.GetCellsInRange(GridCell.CollectionRange);

            if (collectableOnly)
            {
                List<GridCell> cellsCopy = new List<GridCell>(cells.Keys);
                foreach (GridCell cell in cellsCopy)
                {
                    if (!cell.IsExtractableType || !CanActOnCell(cell, GrazerActionType.None))
                    {
                        cells.Remove(cell);
                    }
                }
            }

            return cells;
        }

        /// <summary>
        /// Tracking can start only in winter, while a hunting prey exists and is undiscovered, and
        /// only from an active farm or woodcutter that is not under construction.
        /// </summary>
        public bool CanBeginTracking()
        {
            if (RealmState.Season != SeasonType.Winter || RealmState.HuntingPrey == null || RealmState.HuntingPrey.IsDiscovered ||
                (!GridCell.IsFarm && !GridCell.IsWoodCutter) || GridCell.IsBeingConstructed || !GridCell.Active)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Collects the cells within TrackingDistance where tracking is allowed, is not already
        /// under way, and has not yet been done for this prey.
        /// </summary>
        public HashSet<GridCell> GetTrackingAreaCells(SharedHuntingPrey prey)
        {
            HashSet<GridCell> cells = new HashSet<GridCell>();
            Dictionary<GridCell, int> capabilityCells = GridCell.GetCellsInRange(GridCell.TrackingDistance);

            foreach (GridCell cell in capabilityCells.Keys)
            {
                if (cell.CanTrackHere && !cell.IsBeingTracked && !prey.HasTrackedCell(cell))
                {
                    cells.Add(cell);
                }
            }

            return cells;
        }

        /// <summary>
        /// Gates a new collection action. The cell must be an active collector, a non-rushed action
        /// needs a free slot below ActiveActionsLimit, and at least one area cell must be actable
        /// and not already targeted. Rushed actions ignore the slot limit but cannot target
        /// extractable cells. For example, with a limit of 2 and two pending actions, a normal
        /// request fails while a rushed one can still succeed.
        /// </summary>
        public bool CanBeginCollecting(bool rushed, GrazerActionType grazerCollectionType = GrazerActionType.None)
        {
            if (!GridCell.Active || !GridCell.IsCollector)
            {
                return false;
            }

            List<CellAction> actionAudit = GetCellActiveCapabilityActions();

            int rushedCount = 0;
            foreach (CellAction action in actionAudit)
            {
                if (!action.Rushed)
                {
                    rushedCount++;
                }
            }

            if (!rushed && rushedCount >= GridCell.ActiveActionsLimit)
            {
                return false;
            }

            Dictionary<GridCell, int> capabilityCells;
            
            // Quarries use the area that also requires extractable-type cells.
            if (GridCell.IsQuarry)
            {
                capabilityCells = GetQuarrysCapabilityAreaCells(true);
            }
            else
            {
                capabilityCells = GetCapabilityAreaCells(true, grazerCollectionType);
            }

            // Cells already targeted by a pending non-rushed action no longer count as free
            // targets.
            foreach (CellAction action in actionAudit)
            {
                if (capabilityCells.ContainsKey(action.TargetCell))
                {
                    capabilityCells.Remove(action.TargetCell);
                }
            }

            // Copy to list so we can modify dictionary within the loop below
            List<GridCell> cellsCopy = new List<GridCell>(capabilityCells.Keys);

            // Rushed actions can't extract resource
            if (rushed)
            {
                foreach (GridCell cell in cellsCopy)
                {
                    if (cell.IsExtractableType)
                    {
                        capabilityCells.Remove(cell);
                    }
                }
            }

            // A non-rushed request has already passed the slot check by this point, so the result
            // rests on whether any target remains.
            return capabilityCells.Count != 0 && (rushed || rushedCount < GridCell.ActiveActionsLimit);
        }

        /// <summary>
        /// Cells being tracked, cleared or burnt, or with pickups, water or an invader lock, are
        /// always rejected. The rest is decided by this structure's own cell type, and any type not
        /// listed rejects every cell.
        /// </summary>
        private bool CanActOnCell(GridCell cell, GrazerActionType grazerCollectionType = GrazerActionType.None)
        {
            if (cell.IsBeingTracked || cell.HasActivePickups || cell.IsBeingCleared || cell.HasWater || cell.IsBeingBurnt ||
                cell.IsBurnt || cell.HasInvaderLock)
            {
                return false;
            }

            switch (GridCell.CellType)
            {
                case GridCellType.Farm:
                    return cell.IsCropType && cell.IsCollectable && !cell.IsBeingCollected && !cell.IsBeingDecayed && !cell.HasGrazers;

                // Deposits only need to be free of a running extraction. Other quarry targets must
                // be lowerable and not already raising or lowering, being dug or being extracted.
                case GridCellType.Quarry:
                    if (cell.IsDeposit)
                    {
                        return !cell.IsBeingExtracted;
                    }
                    return cell.CanLower() && !cell.IsRaiseLower && !cell.IsBeingDug && !cell.IsBeingExtracted;

                case GridCellType.WoodCutter:
                    return cell.IsForestType && cell.IsCollectable && !cell.IsBeingCollected;

                // A freezing sheep can only be butchered. Both farm cases also need CanBeProcessed
                // to accept the grazer action and the animal not to be under processing already.
                case GridCellType.SheepFarm:
                    return cell.HasSheep && cell.Mobile.CanBeProcessed(grazerCollectionType) &&
                           (!cell.Mobile.IsFreezing || grazerCollectionType == GrazerActionType.Butcher) && !cell.Mobile.IsBeingProcessed;

                case GridCellType.CattleFarm:
                    return cell.HasCattle && cell.Mobile.CanBeProcessed(grazerCollectionType) && !cell.Mobile.IsBeingProcessed;
            }

            return false;
        }

        /// <summary>
        /// The four grazer capabilities map to their GrazerActionType. Like harvesting, felling,
        /// mining and digging, they first pass through CanBeginCollecting and return an empty set
        /// if it fails. Only RushedHarvest and RushedFell count as rushed. Walls, paths and
        /// tracking use their own finders, tracking needs an undiscovered prey, and any other
        /// capability gives an empty set.
        /// </summary>
        public HashSet<GridCell> CapabilityActionCells(StructureCapability capability)
        {
            GrazerActionType grazerActionType = capability == StructureCapability.ShearSheep  ? GrazerActionType.Shear : 
                                                capability == StructureCapability.ButcherSheep ? GrazerActionType.Butcher : 
                                                capability == StructureCapability.SkinCattle   ? GrazerActionType.Skin : 
                                                capability == StructureCapability.TradeCattle  ? GrazerActionType.Trade : GrazerActionType.None;

            if (grazerActionType != GrazerActionType.None || capability == StructureCapability.Harvest || capability == StructureCapability.RushedHarvest ||
                capability == StructureCapability.Fell || capability == StructureCapability.RushedFell ||
                capability == StructureCapability.Mine || capability == StructureCapability.Dig)
            {
                bool rushed = capability == StructureCapability.RushedHarvest || capability == StructureCapability.RushedFell;

                return CanBeginCollecting(rushed, grazerActionType) ? FindCapabilityActionCells(capability, grazerActionType) : new HashSet<GridCell>();
            }
            if (capability == StructureCapability.ModifyWalls)
            {
                return FindWallActionCells();
            }
            if (capability == StructureCapability.ConnectPath)
            {
                return FindPathActionCells(capability);
            }
            if (capability == StructureCapability.Track && RealmState.HuntingPrey != null && !RealmState.HuntingPrey.IsDiscovered)
            {
                return GetTrackingAreaCells(RealmState.HuntingPrey);
            }

            return new HashSet<GridCell>();
        }

        /// <summary>
        /// Keeps the cells of the full capability area that are also in the collectable subset and
        /// not invader-locked. Unlike CanBeginCollecting, it does not drop cells already targeted
        /// by pending actions.
        /// </summary>
        private HashSet<GridCell> FindCapabilityActionCells(StructureCapability capability, GrazerActionType grazerActionType = GrazerActionType.None)
        {
            HashSet<GridCell> cells = new HashSet<GridCell>();
            Dictionary<GridCell, int> capabilityCells = GetCapabilityAreaCells(false, grazerActionType);
            Dictionary<GridCell, int> collectableCells = GridCell.IsQuarry ? GetQuarrysCapabilityAreaCells(true) : GetCapabilityAreaCells(true, grazerActionType);

            foreach (var pair in capabilityCells)
            {
                GridCell cell = pair.Key;
                if (!cell.HasInvaderLock && collectableCells.ContainsKey(pair.Key))
                {
                    cells.Add(cell);
                }
            }

            return cells;
        }

        /// <summary>
        /// Checks all six sides, including hard-locked neighbours. A neighbour is kept where a town
        /// wall can be built on that side or where a town wall already stands on that perimeter.
        /// </summary>
        public HashSet<GridCell> FindWallActionCells()
        {
            HashSet<GridCell> cells = new HashSet<GridCell>();

            for (int i = 0; i < 6; i++)
            {
                GridCell cell = GridCell.NeighboursIncludingHardLocked[i];

                if (cell != null && (GridCell.CanBuildTownWall(i) || PerimeterTypeInfo.IsTownWall(GridCell.GetPerimeter(i))))
                {
                    cells.Add(cell);
                }
            }

            return cells;
        }

        /// <summary>
        /// Union of the neighbours reachable by bridge and those reachable by path. A cell found by
        /// both appears once.
        /// </summary>
        public HashSet<GridCell> FindBridgeAndPathActionCells(StructureCapability capability)
        {
            HashSet<GridCell> cells = FindBridgeActionCells(capability);
            cells.UnionWith(FindPathActionCells(capability));

            return cells;
        }

        /// <summary>
        /// Turns each direction from CalculatePossiblePathDirections into the neighbour in that
        /// direction, skipping null neighbours.
        /// </summary>
        private HashSet<GridCell> FindPathActionCells(StructureCapability capability)
        {
            HashSet<GridCell> cells = new HashSet<GridCell>();
            List<int> capabilityDirections = GridCell.CalculatePossiblePathDirections();

            foreach (int direction in capabilityDirections)
            {
                GridCell validCell = GridCell.Neighbours[direction];
                if (validCell != null)
                {
                    cells.Add(validCell);
                }
            }

            return cells;
        }

        /// <summary>
        /// Same as the path finder, but driven by CalculatePossibleBridgeDirections.
        /// </summary>
        private HashSet<GridCell> FindBridgeActionCells(StructureCapability capability)
        {
            HashSet<GridCell> cells = new HashSet<GridCell>();
            List<int> capabilityDirections = GridCell.CalculatePossibleBridgeDirections();

            foreach (int direction in capabilityDirections)
            {
                GridCell validCell = GridCell.Neighbours[direction];
                if (validCell != null)
                {
                    cells.Add(validCell);
                }
            }

            return cells;
        }

        /// <summary>
        /// Pairs a lower and an upper bound, both set by the constructor.
        /// </summary>
        protected class AwardChance
        {
            public int RangeMin;
            public int RangeMax;

            public AwardChance(int rangeMin, int rangeMax)
            {
                RangeMin = rangeMin;
                RangeMax = rangeMax;
            }
        }
    }
}
