/*
 * Adds the derived view of a cell that game logic and UI poll: type tests on CellType, status
 * tests that ask RealmState whether an action of some kind is on or involves the cell, and
 * accessors into the optional parts of Structure (Constructable, Producer, Collector, Extractable,
 * Path, TownCastle, TownBuilding, Propagator). Many accessors fall back to 0, -1, null,
 * ResourceType.Count, HexDirection.None or MasterType.None when the needed part is absent, while
 * others assume the part exists and only make sense after the matching Is test. Staffing, master
 * and town-limit values combine per-tier settings from RealmState with counts of worker-lifetime
 * actions. Setters write into Structure and raise Dirty only where shown.
 */
using System;
using System.Collections.Generic;
using System.IO;


namespace KingdomsRealm
{
    public abstract partial class GridCell
    {
        /// <summary>
        /// Base duration is ProductionTime hours in seconds, reduced by CraftsmanSpeedup percent
        /// for each assigned skilled worker and each military worker. With ProductionTime 2 (7200
        /// s), three such workers and a speedup of 10, the bonus is 0.3 and the result 7200 - 2160
        /// = 5040 seconds, truncated to int.
        /// </summary>
        public int CraftingSeconds
        {
            get
            {
                int baseSeconds = RealmState.BattleSystemSettings.CraftingSettings.ProductionTime * 3600;

                float speedupBonus = (float)(SkilledWorkersAssigned + MilitaryWorkerCount) * RealmState.BattleSystemSettings.CraftingSettings.CraftsmanSpeedup / 100f;

                return (int)(baseSeconds - (baseSeconds * speedupBonus));
            }
        }

        /// <summary>
        /// Either grazer purchase counts, each read as an active action on this cell.
        /// </summary>
        public bool IsBuyingGrazer
        {
            get
            {
                return IsBuyingSheep || IsBuyingCattle;
            }
        }

        public bool IsBuyingSheep
        {
            get
            {
                return RealmState.CellHasActiveAction(this, CellActionType.BuyingSheep);
            }
        }

        public bool IsBuyingCattle
        {
            get
            {
                return RealmState.CellHasActiveAction(this, CellActionType.BuyingCattle);
            }
        }

        /// <summary>
        /// Counts an Upgrading action whether active or not, and only on cells with a Constructable
        /// part.
        /// </summary>
        public bool IsBeingUpgraded
        {
            get
            {
                return IsConstructable && RealmState.CellHasActionActiveOrInactive(this, CellActionType.Upgrading);
            }
        }

        public bool CanBeginBurning
        {
            get
            {
                return !IsBeingBurnt && IsFlammable && !HasWater;
            }
        }

        public bool IsPropagator
        {
            get
            {
                return HasStructure && Structure.Propagator != null;
            }
        }

        /// <summary>
        /// IsPropagator only tests for a Propagator part; this also asks the structure whether it
        /// can propagate now.
        /// </summary>
        public bool CanPropagate
        {
            get
            {
                return IsPropagator && Structure.CanPropagate;
            }
        }

        public bool IsPropagating
        {
            get
            {
                return RealmState.CellHasActiveAction(this, CellActionType.Propagate);
            }
        }

        /// <summary>
        /// True when a Producing action exists and its timer is paused; with no action the result
        /// is false.
        /// </summary>
        public bool IsPausedProducer
        {
            get
            {
                CellAction action = RealmState.GetCellAction(this, CellActionType.Producing);
                return action != null && action.EventTimer.IsPaused;
            }
        }

        /// <summary>
        /// Requires a Dam cell, whereas IsDamBeingFilled further down checks only for the action.
        /// </summary>
        public bool IsFillingDam
        {
            get
            {
                return IsDam && RealmState.CellHasActiveAction(this, CellActionType.FillDam);
            }
        }

        /// <summary>
        /// These four farm checks read Structure.Collector without a null test, so they belong on
        /// collector cells only. Each pairs the kind of grazer being collected with the structure's
        /// permission to start that processing step.
        /// </summary>
        public bool CanCattleFarmStartSkinning
        {
            get
            {
                bool collectingCattle = Structure.Collector.CollectedGrazer == GrazerType.Cattle;
                bool canBeginSkin = Structure.CanBeginCollecting(false, GrazerActionType.Skin);

                return collectingCattle && canBeginSkin;
            }
        }

        public bool CanCattleFarmStartTrading
        {
            get
            {
                bool collectingCattle = Structure.Collector.CollectedGrazer == GrazerType.Cattle;
                bool canBeginTrade = Structure.CanBeginCollecting(false, GrazerActionType.Trade);

                return collectingCattle && canBeginTrade;
            }
        }

        public bool CanSheepFarmStartButchering
        {
            get
            {
                bool collectingSheep = Structure.Collector.CollectedGrazer == GrazerType.Sheep;
                bool canBeginButcher = Structure.CanBeginCollecting(false, GrazerActionType.Butcher);

                return collectingSheep && canBeginButcher;
            }
        }

        public bool CanSheepFarmStartShearing
        {
            get
            {
                bool collectingSheep = Structure.Collector.CollectedGrazer == GrazerType.Sheep;
                bool canBeginShear = Structure.CanBeginCollecting(false, GrazerActionType.Shear);

                return collectingSheep && canBeginShear;
            }
        }

        public bool IsProducing
        {
            get
            {
                return RealmState.CellHasActiveAction(this, CellActionType.Producing);
            }
        }

        public bool IsCrafting
        {
            get
            {
                return RealmState.CellHasActiveAction(this, CellActionType.Crafting);
            }
        }

        public bool IsPledging
        {
            get
            {
                return RealmState.CellHasActiveAction(this, CellActionType.Pledging);
            }
        }

        /// <summary>
        /// Progress of the decay action, active or not, or 0 when there is none; the out flag is
        /// discarded.
        /// </summary>
        public float DecayNormal
        {
            get
            {
                bool active;

                CellAction action = IsBeingDecayed ? RealmState.GetCellActionActiveOrInactive(this, CellActionType.Decay, out active) : null;
                return action != null ? action.Progress : 0f;
            }
        }

        /// <summary>
        /// Counts a Decay action whether active or not.
        /// </summary>
        public bool IsBeingDecayed
        {
            get
            {
                return RealmState.CellHasActionActiveOrInactive(this, CellActionType.Decay);
            }
        }

        /// <summary>
        /// Raising and lowering run as Construct actions and are told apart by the CellType of the
        /// action's TargetCell.
        /// </summary>
        public bool IsBeingRaised
        {
            get
            {
                CellAction action = RealmState.GetCellAction(this, CellActionType.Construct);
                return action != null && action.TargetCell.CellType == GridCellType.Raising;
            }
        }

        public bool IsBeingLowered
        {
            get
            {
                CellAction action = RealmState.GetCellAction(this, CellActionType.Construct);
                return action != null && action.TargetCell.CellType == GridCellType.Lowering;
            }
        }

        /// <summary>
        /// Only the Rushed flag of a Collecting action is consulted.
        /// </summary>
        public bool IsBeingRushed
        {
            get
            {
                CellAction action = RealmState.GetCellAction(this, CellActionType.Collecting);
                return action != null && action.Rushed;
            }
        }

        /// <summary>
        /// IsTracking below uses IsCellInvolvedInAction, a different query from the
        /// CellHasActiveAction used here.
        /// </summary>
        public bool IsBeingTracked
        {
            get
            {
                return RealmState.CellHasActiveAction(this, CellActionType.Tracking);
            }
        }

        /// <summary>
        /// Only DecidForest or PineForest cells with no active action reported for
        /// CellActionType.None.
        /// </summary>
        public bool CanTrackHere
        {
            get
            {
                return (CellType == GridCellType.DecidForest || CellType == GridCellType.PineForest) &&
                       !RealmState.CellHasActiveAction(this, CellActionType.None);
            }
        }

        public bool IsTracking
        {
            get
            {
                return RealmState.IsCellInvolvedInAction(this, CellActionType.Tracking);
            }
        }

        /// <summary>
        /// SourceCell of the Collecting action on this cell, or null; ExtractorCell does the same
        /// for Extracting.
        /// </summary>
        public GridCell CollectorCell
        {
            get
            {
                CellAction cellAction = RealmState.GetCellAction(this, CellActionType.Collecting);
                return cellAction != null ? cellAction.SourceCell : null;
            }
        }

        public GridCell ExtractorCell
        {
            get
            {
                CellAction cellAction = RealmState.GetCellAction(this, CellActionType.Extracting);
                return cellAction != null ? cellAction.SourceCell : null;
            }
        }

        public bool IsBeingNavigatedTo
        {
            get
            {
                return RealmState.CellHasActiveAction(this, CellActionType.Navigating);
            }
        }

        public bool IsBeingCollected
        {
            get
            {
                return RealmState.CellHasActiveAction(this, CellActionType.Collecting);
            }
        }

        /// <summary>
        /// A Fish cell with a non-rushed Extracting action; rushed extraction does not count.
        /// </summary>
        public bool IsBeingFished
        {
            get
            {
                CellAction cellAction = RealmState.GetCellAction(this, CellActionType.Extracting);
                bool isBeingNonRushedExtracted = cellAction != null && !cellAction.Rushed;

                return IsFish && isBeingNonRushedExtracted;
            }
        }

        public bool IsBeingDug
        {
            get
            {
                return RealmState.CellHasActiveAction(this, CellActionType.Digging);
            }
        }

        public bool IsBeingExtracted
        {
            get
            {
                return RealmState.CellHasActiveAction(this, CellActionType.Extracting);
            }
        }

        public bool IsProspecting
        {
            get
            {
                return RealmState.CellHasActiveAction(this, CellActionType.Prospecting);
            }
        }

        /// <summary>
        /// Hunting prey cells are hunted through the Extracting action.
        /// </summary>
        public bool IsBeingHunted
        {
            get
            {
                return IsHuntingPreyType && IsBeingExtracted;
            }
        }

        /// <summary>
        /// Either Clearing or ClearingGrazers counts.
        /// </summary>
        public bool IsBeingCleared
        {
            get
            {
                return RealmState.CellHasActiveAction(this, CellActionType.Clearing) || RealmState.CellHasActiveAction(this, CellActionType.ClearingGrazers);
            }
        }

        public bool IsBeingCursed
        {
            get
            {
                return IsCastle && RealmState.CellHasActiveAction(this, CellActionType.BeingCursed);
            }
        }

        /// <summary>
        /// Among the castle's BeingCursed actions, picks the one with the lowest Progress, keeping
        /// the first on ties; null for non-castles or when there are none.
        /// </summary>
        public CellAction MostRecentCurseAction
        {
            get
            {
                CellAction result = null;

                if (IsCastle)
                {
                    List<CellAction> curseActions = RealmState.GetCellActions(this, CellActionType.BeingCursed);
                    foreach (CellAction action in curseActions)
                    {
                        if (result == null || action.Progress < result.Progress)
                            result = action;
                    }
                }

                return result;
            }
        }

        public bool IsDamBeingFilled
        {
            get
            {
                return RealmState.CellHasActiveAction(this, CellActionType.FillDam);
            }
        }

        public bool IsCreatingWorker
        {
            get
            {
                return RealmState.CellHasActiveAction(this, CellActionType.CreatingWorker);
            }
        }

        /// <summary>
        /// Only tiers 0 and 1 can upgrade, and only when RealmState reports a non-null, non-zero
        /// upgrade cost.
        /// </summary>
        public bool IsUpgradableType
        {
            get
            {
                if (IsConstructable && Structure.Constructable.Tier < 2)
                {
                    ConstructionCost upgradeCost = RealmState.UpgradeCost(this);
                    return upgradeCost != null && !upgradeCost.IsZero;
                }
                return false;
            }
        }

        public bool IsConstructable
        {
            get
            {
                return Structure != null && Structure.Constructable != null;
            }
        }

        /// <summary>
        /// Construct actions also carry raising and lowering, so those cells count as being
        /// constructed.
        /// </summary>
        public bool IsBeingConstructed
        {
            get
            {
                return RealmState.CellHasActiveAction(this, CellActionType.Construct);
            }
        }

        /// <summary>
        /// Any water floods a cell except fish and dam cells; bridges and harbours flood only from
        /// LevelWaterCount units up, so a bridge with 3 units is not flooded and one with 5 is.
        /// </summary>
        public bool IsFlooded
        {
            get
            {
                return HasWater && !IsFish && !IsDam && (!IsBridge || WaterCount >= FloodBridgeWaterCount) && (!IsHarbour || WaterCount >= FloodHarbourWaterCount);
            }
        }

        public bool IsBeingDemolished
        {
            get
            {
                return RealmState.CellHasActiveAction(this, CellActionType.Demolish);
            }
        }

        public bool IsBeingDoused
        {
            get
            {
                return RealmState.CellHasActiveAction(this, CellActionType.Douse);
            }
        }

        public bool CanTrackPrey
        {
            get
            {
                return IsFarm || IsWoodCutter || IsSheepFarm || IsCattleFarm;
            }
        }

        /// <summary>
        /// Room for another wall exists when the building may have a perimeter and holds fewer
        /// walls than its open sides from MaximumTownWallCount.
        /// </summary>
        public bool CanBuildATownWall
        {
            get
            {
                return CanHavePerimeter && TownWallCount < MaximumTownWallCount;
            }
        }

        public bool CanDestroyATownWall
        {
            get
            {
                return CanHavePerimeter && TownWallCount > 0;
            }
        }

        /// <summary>
        /// TownBuilding is read only after IsNonBaseTown confirms it exists.
        /// </summary>
        public bool CanHavePerimeter
        {
            get
            {
                return !IsHarbour && IsNonBaseTown && Structure.TownBuilding.CanHavePerimeter;
            }
        }

        /// <summary>
        /// Any of the four grazer-processing actions; each of them also requires a grazer on the
        /// cell.
        /// </summary>
        public bool IsProcessedGrazer
        {
            get
            {
                return IsBeingSheared || IsBeingButchered || IsBeingSkinned || IsBeingTraded;
            }
        }

        public bool IsBeingSheared
        {
            get
            {
                return HasGrazers && RealmState.CellHasActiveAction(this, CellActionType.Shearing);
            }
        }

        public bool IsBeingButchered
        {
            get
            {
                return HasGrazers && RealmState.CellHasActiveAction(this, CellActionType.Butchering);
            }
        }

        public bool IsBeingSkinned
        {
            get
            {
                return HasGrazers && RealmState.CellHasActiveAction(this, CellActionType.Skinning);
            }
        }

        public bool IsBeingTraded
        {
            get
            {
                return HasGrazers && RealmState.CellHasActiveAction(this, CellActionType.Trading);
            }
        }

        /// <summary>
        /// IsIrrigated is false in winter, but IsWetted is unaffected by season.
        /// </summary>
        public bool IsFertile
        {
            get
            {
                return IsWetted || IsIrrigated;
            }
        }

        /// <summary>
        /// Winter turns irrigation off. Otherwise a cell within MaxPropagationWaterDistance of
        /// water qualifies, and failing that one inside the capability area of the structure
        /// holding the IrrigationMaster. That branch assumes the master's cell exists and has a
        /// structure.
        /// </summary>
        public bool IsIrrigated
        {
            get
            {
                if (RealmState.Season == SeasonType.Winter)
                    return false;

                bool result = WaterDistance <= MaxPropagationWaterDistance;

                if (!result && RealmState.AssignedMasters.ContainsKey(MasterType.IrrigationMaster))
                {
                    AssignedMasterDetails masterDetails = RealmState.AssignedMasters[MasterType.IrrigationMaster];

                    GridCell irrigationMasterCell = HexGrid.GetCell(masterDetails.CellX, masterDetails.CellY);

                    System.Collections.Generic.Dictionary<GridCell, int> effectedCells = irrigationMasterCell.Structure.GetCapabilityAreaCells(false, GrazerActionType.None);

                    if (effectedCells.ContainsKey(this))
                        result = true;
                }

                return result;
            }
        }

        /// <summary>
        /// Forest may start only on fertile, dry, non-sand ground that is clear or crop, with no
        /// grazers and no waiting pickups.
        /// </summary>
        public bool CanStartForest
        {
            get
            {
                return IsFertile && !HasGrazers && !HasWater && !IsSand && (IsClearType || IsCropType) && !HasActivePickups;
            }
        }

        /// <summary>
        /// None for anything but Blacksmith, Market or Tavern.
        /// </summary>
        public BuildingPowerType BuildingActivity
        {
            get
            {
                return IsTownVendor ? Structure.TownBuilding.BuildingActivity : BuildingPowerType.None;
            }
        }

        public bool HasMobile
        {
            get
            {
                return Mobile != null;
            }
        }

        /// <summary>
        /// Waiting pickups block extraction, collection, forest starts and natural-resource
        /// placement elsewhere in this class.
        /// </summary>
        public bool HasActivePickups
        {
            get
            {
                return RealmState.CellHasCollectablePickups(this);
            }
        }

        public ResourceType PickupsResourceType
        {
            get
            {
                return RealmState.CollectablePickupsType(this);
            }
        }

        /// <summary>
        /// Vendors with any worker requirement at their current tier need staff.
        /// </summary>
        public bool RequiresPopulating
        {
            get
            {
                return IsTownVendor && (WorkersRequired > 0 || SkilledWorkersRequired > 0);
            }
        }

        /// <summary>
        /// Castle-only headroom: tier maximum minus the castle's building count; TownWallsRemaining
        /// does the same for walls.
        /// </summary>
        public int TownBuildingsRemaining
        {
            get
            {
                return IsCastle ? MaxTownBuildings - TownBuildingCount : 0;
            }
        }

        public int TownWallsRemaining
        {
            get
            {
                return IsCastle ? MaxTownWalls - Structure.TownCastle.TownWallCount : 0;
            }
        }

        public int TotalTownWallsCount
        {
            get
            {
                return IsCastle ? Structure.TownCastle.TownWallCount : 0;
            }
        }

        public bool IsTreeType
        {
            get
            {
                return CellType == GridCellType.DecidForest || CellType == GridCellType.PineForest;
            }
        }

        /// <summary>
        /// Ground a natural resource could appear on: dry forest, grass or barren with no pickups
        /// and no mobile.
        /// </summary>
        public bool IsFreeForNaturalResource
        {
            get
            {
                return !HasActivePickups && !HasWater && (IsTreeType || IsGrass || CellType == GridCellType.Barren) && !HasMobile;
            }
        }

        /// <summary>
        /// The getter needs a connected path or bridge; the setter writes Connected on any path or
        /// bridge structure, is ignored elsewhere, and raises no Dirty.
        /// </summary>
        public bool IsActivePathType
        {
            get
            {
                return HasStructure && IsPathType && IsConnectedPathType;
            }
            set
            {
                if (HasStructure && IsPathType)
                {
                    Structure.Path.Connected = value;
                }
            }
        }

        /// <summary>
        /// Only finished constructable structures that are neither clearable nor already being
        /// demolished.
        /// </summary>
        public bool CanDemolish
        {
            get
            {
                return IsConstructable && !IsBeingConstructed && !IsClearable && !IsBeingDemolished;
            }
        }

        public bool IsProducer
        {
            get
            {
                return Structure != null && Structure.Producer != null;
            }
        }

        public bool IsCollector
        {
            get
            {
                return Structure != null && Structure.Collector != null;
            }
        }

        public bool CanBecomeIdle
        {
            get
            {
                return IsCollector;
            }
        }

        /// <summary>
        /// SoftLocked and HardLocked both count as not unlocked.
        /// </summary>
        public bool IsUnlocked
        {
            get
            {
                return LockType == GridCellLockingType.Unlocked;
            }
        }

        /// <returns>0 if not a producer</returns>
        public int ProductionRank
        {
            get
            {
                return Structure != null && Structure.Producer != null ? (int)Structure.Producer.Rank : 0;
            }
        }

        /// <returns>0 if not a producer</returns>
        public int MaxProductionRank
        {
            get
            {
                return Structure != null && Structure.Producer != null ? (int)Structure.Producer.MaxRank : 0;
            }
        }

        /// <summary>
        /// Extractable types count only while the structure is active and no pickups are waiting.
        /// </summary>
        public bool IsExtractable
        {
            get
            {
                return IsExtractableType && Active && !HasActivePickups;
            }
        }

        /// <summary>
        /// A producer becomes collectable once its rank reaches its maximum, while active and with
        /// no pickups waiting.
        /// </summary>
        public bool IsCollectable
        {
            get
            {
                return Structure != null && Structure.Producer != null && Structure.Producer.Rank >= Structure.Producer.MaxRank && Active && !HasActivePickups;
            }
        }

        /// <summary>
        /// Having a TownCastle part makes a cell a castle, whatever its CellType.
        /// </summary>
        public bool IsCastle
        {
            get
            {
                return Structure != null && Structure.TownCastle != null;
            }
        }

        public bool IsGrass
        {
            get
            {
                return CellType == GridCellType.Grass;
            }
        }

        /// <summary>
        /// Winter freezes standing water that is not connected to sea; IsConnectedToSea runs a
        /// breadth-first search over water on each read.
        /// </summary>
        public bool IsIce
        {
            get
            {
                return RealmState.Season == SeasonType.Winter && LocalWaterLevel > 0 && !IsConnectedToSea;
            }
        }

        /// <summary>
        /// Frozen cells with at most MaxIceChipWaterLevels units of water can be cleared; deeper
        /// ice cannot.
        /// </summary>
        public bool IsClearableIce
        {
            get
            {
                return LocalWaterLevel <= GridCell.MaxIceChipWaterLevels && IsIce;
            }
        }

        public bool IsClearType
        {
            get
            {
                return GridCellTypeInfo.IsClearType(CellType);
            }
        }

        public bool IsTomb
        {
            get
            {
                return CellType == GridCellType.Tomb;
            }
        }

        public bool IsTavern
        {
            get
            {
                return CellType == GridCellType.Tavern;
            }
        }

        public bool IsChurch
        {
            get
            {
                return CellType == GridCellType.Church;
            }
        }

        public bool IsWorkshop
        {
            get
            {
                return CellType == GridCellType.Workshop;
            }
        }

        /// <summary>
        /// Counts both EnemyTower and EnemyTowerBase.
        /// </summary>
        public bool IsWatchtower
        {
            get
            {
                return CellType == GridCellType.EnemyTower || CellType == GridCellType.EnemyTowerBase;
            }
        }

        /// <summary>
        /// ExtractableCount and the other Extractable getters read Structure.Extractable only when
        /// this holds and assume it exists then.
        /// </summary>
        public bool IsExtractableType
        {
            get
            {
                return IsTomb || IsDeposit || IsFish || IsNaturalResource || IsGoldDeposit || IsHuntingPreyType;
            }
        }

        /// <returns>0 if not extractable</returns>
        public int ExtractableCount
        {
            get
            {
                return IsExtractableType ? Structure.Extractable.ExtractableResourceValue : 0;
            }
            // Writes only on extractable types but raises Dirty in every case.
            set
            {
                if (IsExtractableType)
                {
                    Structure.Extractable.ExtractableResourceValue = value;
                }
                Dirty = true;
            }
        }

        public bool IsFlammable
        {
            get
            {
                return false;
            }
        }

        public bool IsRuinableType
        {
            get
            {
                return IsNonBaseTown;
            }
        }

        /// <summary>
        /// Idle display needs a collector structure not being demolished; the setter raises Dirty
        /// only on a real change.
        /// </summary>
        public bool ShowIdle
        {
            get
            {
                return HasStructure && !IsBeingDemolished && IsCollector && Structure.Collector.ShowIdle;
            }
            set
            {
                if (HasStructure && IsCollector && Structure.Collector.ShowIdle != value)
                {
                    Structure.Collector.ShowIdle = value;
                    Dirty = true;
                }
            }
        }

        /// <summary>
        /// Idle means a structure that cannot propagate or has nowhere to propagate, is a
        /// collector, is not being built, demolished or upgraded, has no active collections or
        /// extractions, and could start a collection (rushed or not) or a cattle skin or sheep
        /// shear or butcher.
        /// </summary>
        public bool IsIdle
        {
            get
            {
                return HasStructure && ((!IsPropagator || !CanPropagate || Structure.GetPropagationCellsAndDistances(Structure.PropagationLimitedToSameLevel).Count <= 0) &&

                    IsCollector && !IsBeingConstructed && !IsBeingDemolished && !IsBeingUpgraded && ActiveCollections.Count <= 0 && ActiveExtractions.Count <= 0 && (Structure.CanBeginCollecting(false, GrazerActionType.None) || Structure.CanBeginCollecting(true, GrazerActionType.None) || CanCattleFarmStartSkinning || CanSheepFarmStartShearing || CanSheepFarmStartButchering));
            }
        }

        /// <summary>
        /// Non-constructable cells never read as ruined and ignore the setter.
        /// </summary>
        public bool IsRuined
        {
            get
            {
                return IsConstructable && Structure.Constructable.IsRuined;
            }
            set
            {
                if (IsConstructable)
                {
                    Structure.Constructable.IsRuined = value;
                }
            }
        }

        /// <summary>
        /// Shares the structure's EnemyTowerInspected flag: on anything but a finished EnemyTower
        /// that flag reads as burnt. This setter writes it on any structure, while the
        /// EnemyTowerInspected setter further down writes it only on EnemyTower cells.
        /// </summary>
        public bool IsBurnt
        {
            get
            {
                return Structure != null && !IsCompleteEnemyTower && Structure.Common.EnemyTowerInspected;
            }
            set
            {
                if (Structure != null)
                {
                    Structure.Common.EnemyTowerInspected = value;
                }
            }
        }

        public bool HasWater
        {
            get
            {
                return WaterCount != 0;
            }
        }

        /// <summary>
        /// More than one level's worth, so 6 units or more.
        /// </summary>
        public bool IsDeepWater
        {
            get
            {
                return WaterCount > GridCell.LevelWaterCount;
            }
        }

        /// <returns>true if this cell is a church and has an active power</returns>
        public bool HasPower
        {
            get
            {
                return IsChurch && Structure != null && Structure.GetPower() != PowerType.None;
            }
        }

        public bool IsEnemyTower
        {
            get
            {
                return IsCompleteEnemyTower || IsIncompleteEnemyTower;
            }
        }

        public bool IsCompleteEnemyTower
        {
            get
            {
                return CellType == GridCellType.EnemyTower;
            }
        }

        public bool IsIncompleteEnemyTower
        {
            get
            {
                return CellType == GridCellType.EnemyTowerBase;
            }
        }

        public bool IsBanditCamp
        {
            get
            {
                return CellType == GridCellType.BanditCamp;
            }
        }

        public bool IsInvaderCamp
        {
            get
            {
                return CellType == GridCellType.InvaderCamp;
            }
        }

        public bool IsRaiderCamp
        {
            get
            {
                return CellType == GridCellType.RaiderCamp;
            }
        }

        /// <returns>-1 if not a camp</returns>
        public int RaiderInvaderID
        {
            get
            {
                return HasStructure && (IsInvaderCamp || IsRaiderCamp) ? Structure.Common.RaiderInvaderID : -1;
            }
        }

        /// <summary>
        /// Camp cells never report the lock even when Invader is set.
        /// </summary>
        public bool HasInvaderLock
        {
            get
            {
                return CellType != GridCellType.InvaderCamp && CellType != GridCellType.RaiderCamp && Invader != 0;
            }
        }

        public bool IsWoodCutter
        {
            get
            {
                return CellType == GridCellType.WoodCutter;
            }
        }

        public bool IsMarket
        {
            get
            {
                return CellType == GridCellType.Market;
            }
        }

        public bool IsBlacksmith
        {
            get
            {
                return CellType == GridCellType.Blacksmith;
            }
        }

        public bool IsTownThatCanPathToCastle
        {
            get
            {
                return !IsHarbour && IsTown;
            }
        }

        /// <summary>
        /// Castles and other town buildings both count; IsNonBaseTown below requires a TownBuilding
        /// part.
        /// </summary>
        public bool IsTown
        {
            get
            {
                return Structure != null && (Structure.TownBuilding != null || Structure.TownCastle != null);
            }
        }

        public bool IsNonBaseTown
        {
            get
            {
                return Structure != null && Structure.TownBuilding != null;
            }
        }

        public bool IsCropType
        {
            get
            {
                return CellType == GridCellType.Crop;
            }
        }

        public bool IsFish
        {
            get
            {
                return CellType == GridCellType.Fish;
            }
        }

        /// <summary>
        /// Fish are hidden in winter unless listed in RealmState.FishingHuts.
        /// </summary>
        public bool IsHiddenFish
        {
            get
            {
                return CellType == GridCellType.Fish && RealmState.Season == SeasonType.Winter && !IsFishingHut;
            }
        }

        public bool IsFishingHut
        {
            get
            {
                return CellType == GridCellType.Fish && RealmState.FishingHuts.Contains(this);
            }
        }

        public bool IsNaturalResource
        {
            get
            {
                return IsNaturalFood || IsNaturalWood || IsNaturalStone || IsNaturalSilver;
            }
        }

        public bool IsNaturalFood
        {
            get
            {
                return CellType == GridCellType.NaturalFood;
            }
        }

        public bool IsNaturalWood
        {
            get
            {
                return CellType == GridCellType.NaturalWood;
            }
        }

        public bool IsNaturalStone
        {
            get
            {
                return CellType == GridCellType.NaturalStone;
            }
        }

        public bool IsNaturalSilver
        {
            get
            {
                return CellType == GridCellType.NaturalSilver;
            }
        }

        public bool IsHuntingPreyType
        {
            get
            {
                return CellType == GridCellType.HuntingBears || CellType == GridCellType.HuntingBoars || CellType == GridCellType.HuntingWolves;
            }
        }

        public bool IsRaise
        {
            get
            {
                return CellType == GridCellType.Raising;
            }
        }

        public bool IsRaiseLower
        {
            get
            {
                return CellType == GridCellType.Raising || CellType == GridCellType.Lowering;
            }
        }

        public bool IsTownVendor
        {
            get
            {
                return CellType == GridCellType.Blacksmith ||
                    CellType == GridCellType.Market ||
                    CellType == GridCellType.Tavern;
            }
        }

        public bool IsTownResidence
        {
            get
            {
                return CellType == GridCellType.Slums ||
                    CellType == GridCellType.Houses ||
                    CellType == GridCellType.Mansions;
            }
        }

        public bool IsQuarry
        {
            get
            {
                return CellType == GridCellType.Quarry;
            }
        }

        public bool IsDigsite
        {
            get
            {
                return CellType == GridCellType.Digsite;
            }
        }

        /// <summary>
        /// Harbour with no water; IsFrozenHarbour below is a wet harbour in winter.
        /// </summary>
        public bool IsDryHarbour
        {
            get
            {
                return IsHarbour && !HasWater;
            }
        }

        public bool IsFrozenHarbour
        {
            get
            {
                return IsHarbour && HasWater && RealmState.Season == SeasonType.Winter;
            }
        }

        public bool IsStumpsType
        {
            get
            {
                return CellType == GridCellType.DecidStumps || CellType == GridCellType.PineStumps;
            }
        }

        public bool IsForestType
        {
            get
            {
                return CellType == GridCellType.PineForest || CellType == GridCellType.DecidForest;
            }
        }

        public bool IsDeposit
        {
            get
            {
                return CellType == GridCellType.StoneDeposit || CellType == GridCellType.CoalDeposit ||
                    CellType == GridCellType.SilverDeposit || CellType == GridCellType.GoldDeposit;
            }
        }

        public bool IsStoneDeposit
        {
            get
            {
                return CellType == GridCellType.StoneDeposit;
            }
        }

        public bool IsGoldDeposit
        {
            get
            {
                return CellType == GridCellType.GoldDeposit;
            }
        }

        public bool IsSilverDeposit
        {
            get
            {
                return CellType == GridCellType.SilverDeposit;
            }
        }

        public bool IsCoalDeposit
        {
            get
            {
                return CellType == GridCellType.CoalDeposit;
            }
        }

        public bool IsDam
        {
            get
            {
                return CellType == GridCellType.Dam;
            }
        }

        /// <summary>
        /// WaterBlockerCorrectedLevel adds a level only for dams that are finished and not ruined.
        /// </summary>
        public bool IsActiveDam
        {
            get
            {
                return IsDam && !IsBeingConstructed && !IsRuined;
            }
        }

        public bool IsPath
        {
            get
            {
                return CellType == GridCellType.Path;
            }
        }

        /// <summary>
        /// Paths and bridges share the connection mask and PathDirection logic; IsBridge
        /// additionally requires a Path part.
        /// </summary>
        public bool IsPathType
        {
            get
            {
                return CellType == GridCellType.Path || CellType == GridCellType.Bridge;
            }
        }

        public bool IsBridge
        {
            get
            {
                return Structure != null && Structure.Path != null && CellType == GridCellType.Bridge;
            }
        }

        public bool IsFarm
        {
            get
            {
                return CellType == GridCellType.Farm;
            }
        }

        public bool IsArcheryRange
        {
            get
            {
                return CellType == GridCellType.ArcheryRange;
            }
        }

        public bool IsSheepFarm
        {
            get
            {
                return CellType == GridCellType.SheepFarm;
            }
        }

        public bool IsCattleFarm
        {
            get
            {
                return CellType == GridCellType.CattleFarm;
            }
        }

        public bool IsHarbour
        {
            get
            {
                return CellType == GridCellType.Harbour;
            }
        }

        /// <summary>
        /// Harbours link towns over water only while wet and neither ruined nor being ruined.
        /// </summary>
        public bool CanConnectTownsOverWater
        {
            get
            {
                return IsHarbour && HasWater && !IsRuined && !IsBeingRuined;
            }
        }

        public bool IsSand
        {
            get
            {
                return CellType == GridCellType.Sand;
            }
        }

        public bool IsSea
        {
            get
            {
                return CellType == GridCellType.Sea;
            }
        }

        /// <returns>ResourceType.Count if not a resource producer</returns>
        public ResourceType ProducedResource
        {
            get
            {
                return IsProducer ? Structure.Producer.ProducedResource : ResourceType.Count;
            }
        }

        /// <returns>ResourceType.Count if not a collector</returns>
        public ResourceType CollectedResource
        {
            get
            {
                return IsCollector ? Structure.Collector.CollectedResource : ResourceType.Count;
            }
        }

        /// <returns>ResourceType.Count if not extractable</returns>
        public ResourceType ExtractableResource
        {
            get
            {
                return IsExtractableType ? Structure.Extractable.ExtractableResource : ResourceType.Count;
            }
        }

        /// <returns>0 if not extractable</returns>
        public int ExtractableResourceValue
        {
            get
            {
                return IsExtractableType ? Structure.Extractable.ExtractableResourceValue : 0;
            }
        }

        /// <returns>0 if not extractable</returns>
        public int MaxExtractableResourceValue
        {
            get
            {
                return IsExtractableType ? Structure.Extractable.MaxExtractableResourceValue : 0;
            }
        }

        public bool IsMilitaryBuilding
        {
            get
            {
                return GridCellTypeInfo.IsMilitaryBuilding(CellType);
            }
        }

        /// <summary>
        /// Stores the linked quarry's coordinates inside the digsite's PropagationRange: X in bits
        /// 24-31 and Y in bits 16-23, with the low 16 bits left alone. A quarry at (12,7) sets the
        /// top two bytes to 12 and 7, and reading masks each back to 0-255. The getter returns null
        /// unless that cell exists and is still a quarry.
        /// </summary>
        public GridCell DigsitesQuarry
        {
            get
            {
                if (IsDigsite)
                {
                    int quarryX = (Structure.Propagator.PropagationRange >> 24) & 0xFF;
                    int quarryY = (Structure.Propagator.PropagationRange >> 16) & 0xFF;
                    GridCell quarryCell = RealmState.HexGrid.GetCell(quarryX, quarryY);
                    return quarryCell != null && quarryCell.IsQuarry ? quarryCell : null;
                }
                return null;
            }
            set
            {
                if (IsDigsite)
                {
                    // Clearing the old coordinates first keeps the OR below from mixing bits;
                    // value must be non-null.
                    Structure.Propagator.PropagationRange &= 0xFFFF;
                    Structure.Propagator.PropagationRange |= value.X << 24;
                    Structure.Propagator.PropagationRange |= (value.Y << 16) & 0xFF0000;
                }
            }
        }

        /// <summary>
        /// Order matters: water always blocks, stumps always allow even when wetted, other wetted
        /// ground blocks, and otherwise grass grows on cells under construction or on Grass,
        /// Riverbed or Barren.
        /// </summary>
        public bool CanGrowGrass
        {
            get
            {
                if (HasWater)
                    return false;

                if (CellType == GridCellType.PineStumps || CellType == GridCellType.DecidStumps)
                    return true;

                if (IsWetted)
                    return false;

                return IsBeingConstructed || CellType == GridCellType.Grass || CellType == GridCellType.Riverbed || CellType == GridCellType.Barren;
            }
        }

        /// <summary>
        /// Tier lives on the Constructable part; other cells report 0 and ignore writes.
        /// </summary>
        public int Tier
        {
            get
            {
                return IsConstructable ? Structure.Constructable.Tier : 0;
            }
            set
            {
                if (IsConstructable)
                {
                    Structure.Constructable.Tier = value;
                    Dirty = true;
                }
            }
        }

        /// <summary>
        /// Compares skilled plus military workers against the whole requirement, so ordinary
        /// workers do not count here.
        /// </summary>
        public bool IsFullySkilled
        {
            get
            {
                return SkilledWorkerCount + MilitaryWorkerCount >= SkilledWorkersRequired + WorkersRequired;
            }
        }

        /// <summary>
        /// Military help is the neighbour bonus count when NeighboursBonus reports
        /// MilitaryWorkerBonus, capped by the number of military buildings among non-hard-locked
        /// neighbours; a bonus of 3 with 2 such neighbours gives 2.
        /// </summary>
        public int MilitaryWorkerCount
        {
            get
            {
                if (!RequiresPopulating)
                    return 0;

                int bonusCount;
                NeighboursBonusType neighboursBonus = NeighboursBonus.Calculate(this, out bonusCount);
                int militaryBonus = neighboursBonus == NeighboursBonusType.MilitaryWorkerBonus ? bonusCount : 0;

                int neighbourCount = 0;
                foreach (GridCell neighbourCell in Neighbours)
                {
                    if (neighbourCell.IsMilitaryBuilding)
                        neighbourCount++;
                }

                return Math.Min(militaryBonus, neighbourCount);
            }
        }

        /// <summary>
        /// The getter works on any constructable cell; the setter only on churches and assumes a
        /// Constructable part.
        /// </summary>
        public int PledgeCount
        {
            get
            {
                return IsConstructable ? Structure.Constructable.PledgeCount : 0;
            }
            set
            {
                if (IsChurch)
                {
                    Structure.Constructable.PledgeCount = value;
                    Dirty = true;
                }
            }
        }

        /// <summary>
        /// Ordinary slots left after reserving the still-missing skilled slots. With 2 skilled and
        /// 3 ordinary required (5), and 1 skilled and 2 ordinary assigned (3), 1 skilled slot is
        /// reserved: 5 - 3 - 1 = 1, so an ordinary worker fits.
        /// </summary>
        public bool CanAssignWorker
        {
            get
            {
                int requiredTotal = SkilledWorkersRequired + WorkersRequired;
                int assignedTotal = SkilledWorkersAssigned + WorkersAssigned;
                int skilledWorkersNeeded = Math.Max(0, SkilledWorkersRequired - SkilledWorkersAssigned);
                int deficitCount = requiredTotal - assignedTotal - skilledWorkersNeeded;
                return deficitCount > 0;
            }
        }

        /// <summary>
        /// Skilled workers may fill any open slot, so only the totals are compared.
        /// </summary>
        public bool CanAssignSkilledWorker
        {
            get
            {
                int requiredTotal = SkilledWorkersRequired + WorkersRequired;
                int assignedTotal = SkilledWorkersAssigned + WorkersAssigned;
                return requiredTotal > assignedTotal;
            }
        }

        /// <summary>
        /// Vendors have five slots; the tier's SkilledWorkersRequired entry takes that many and the
        /// rest are ordinary. The array is indexed by Tier, so it needs an entry for every
        /// reachable tier.
        /// </summary>
        public int WorkersRequired
        {
            get
            {
                return IsTownVendor ? 5 - Structure.TownBuilding.SkilledWorkersRequired[Tier] : 0;
            }
        }

        public int SkilledWorkersRequired
        {
            get
            {
                return IsTownVendor ? Structure.TownBuilding.SkilledWorkersRequired[Tier] : 0;
            }
        }

        /// <summary>
        /// Counts WorkerLifetime actions involving this cell; SkilledWorkerCount does the same for
        /// skilled lifetimes.
        /// </summary>
        public int WorkerCount
        {
            get
            {
                return WorkerLifetimes.Count;
            }
        }

        public int SkilledWorkerCount
        {
            get
            {
                return SkilledWorkerLifetimes.Count;
            }
        }

        public bool EnemyTowerInspected
        {
            set
            {
                if (CellType == GridCellType.EnemyTower)
                {
                    Structure.Common.EnemyTowerInspected = value;
                }
            }
        }

        /// <summary>
        /// Castles use themselves, other town buildings their castle, everything else gives 0.
        /// </summary>
        public int TownTavernConnectionCount
        {
            get
            {
                GridCell castleCell = IsCastle ? this : (IsNonBaseTown ? TownCastleCell : null);
                return castleCell != null ? RealmState.TownsTavernConnectionCount(castleCell) : 0;
            }
        }

        /// <summary>
        /// Same bit test as HasExplicitConnection(int) but without its check for a negative
        /// direction.
        /// </summary>
        public bool HasPathConnection(int direction)
        {
            return IsPathType && Structure != null && Structure.Path != null && (Structure.Path.ExplicitConnectionMask & (1 << direction)) != 0;
        }

        /// <summary>
        /// True when a path or enemy tower has a connected path or bridge neighbour whose explicit
        /// connection points at it. Only that one step is checked; the neighbour's own Connected
        /// flag is read as it stands.
        /// </summary>
        public bool IsPathOrEnemyTowerConnectedToCastle
        {
            get
            {
                if (IsPathType || IsEnemyTower)
                {
                    foreach (GridCell neighbour in Neighbours)
                    {
                        if (neighbour.HasStructure && neighbour.IsPathType &&
                            neighbour.HasExplicitConnection(neighbour.DirectionTo(this)) &&
                            neighbour.IsConnectedPathType)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// For three bridges in a straight connected row, the middle one gives 1 + 1 + 1 = 3 and an
        /// end one 1 + 2 + 0 = 3; only finished segments are counted.
        /// </summary>
        public int BridgeLength
        {
            get
            {
                // 1 (centre cell) + length equal to number of explicit neighbouring connections going away from each centre cell (multiple branches though is hard to calculate...)
                return IsBridge ? 1 + CountBridgeSegments(PathDirection, true) + CountBridgeSegments(HexDirection.Opposite(PathDirection), true) : 0;
            }
        }

        /// <summary>
        /// Prey needs an unlocked, unflooded forest cell whose non-hard-locked neighbours are all
        /// Unlocked; one SoftLocked neighbour is enough to refuse.
        /// </summary>
        public bool CanSupportHuntingPrey
        {
            get
            {
                if (IsUnlocked && IsForestType && !IsFlooded)
                {
                    bool hasLockedNeigbour = false;
                    foreach (GridCell neighbour in Neighbours)
                    {
                        if (neighbour.LockType != GridCellLockingType.Unlocked)
                        {
                            hasLockedNeigbour = true;
                            break;
                        }
                    }

                    return !hasLockedNeigbour;
                }

                return false;
            }
        }

        public bool HasHuntingPrey
        {
            get
            {
                return RealmState.CellHasHuntingPrey(this);
            }
        }

        /// <summary>
        /// City range for the castle's tier; 0 on other cells.
        /// </summary>
        public int CityRange
        {
            get
            {
                return IsCastle ? RealmState.MaxCityRange(Tier) : 0;
            }
        }

        public bool IsCursing
        {
            get
            {
                return RealmState.GetCellAction(this, CellActionType.Cursing) != null;
            }
        }

        /// <summary>
        /// Base collection range plus the assigned master's effect value when that effect is
        /// IncreasedGrazerFarmRange, truncated to int.
        /// </summary>
        public int CollectionRange
        {
            get
            {
                if (!IsCollector)
                    return 0;

                int range = Structure.Collector.CollectionRange;
                if (AssignedMasterEffectType == MasterEffectType.IncreasedGrazerFarmRange)
                    range += (int)AssignedMasterEffectValue;
                return range;
            }
        }

        public PowerType ActivePower()
        {
            int rank;
            return ActivePower(out rank);
        }

        /// <summary>
        /// Only churches have a power, with its rank from the military config; other cells give
        /// None and rank 0.
        /// </summary>
        public PowerType ActivePower(out int rank)
        {
            if (IsChurch)
            {
                PowerType power = Structure.GetPower();
                rank = RealmState.MilitaryConfig.GetPowerRank(power);
                return power;
            }

            rank = 0;
            return PowerType.None;
        }

        /// <returns>null if no unit resides in this cell</returns>
        public MilitaryConfig.Unit ResidentUnit
        {
            // Matches units by stored grid coordinates and returns the config's unit fetched by ID
            // rather than the list entry.
            get
            {
                List<MilitaryConfig.Unit> availableUnits = RealmState.MilitaryConfig.GetAvailableUnits();
                foreach (MilitaryConfig.Unit unit in availableUnits)
                {
                    if (unit.GridCellX == X && unit.GridCellY == Y)
                        return RealmState.MilitaryConfig.GetUnit(unit.ID);
                }
                return null;
            }
        }

        /// <summary>
        /// Effect type and value both come from the master type assigned here, falling back to None
        /// and 0.
        /// </summary>
        public MasterEffectType AssignedMasterEffectType
        {
            get
            {
                MasterType masterType = AssignedMasterType;
                return masterType != MasterType.None ? RealmState.MasterTypeDetails(masterType).EffectType : MasterEffectType.None;
            }
        }

        public float AssignedMasterEffectValue
        {
            get
            {
                MasterType masterType = AssignedMasterType;
                return masterType != MasterType.None ? RealmState.MasterTypeDetails(masterType).EffectValue : 0;
            }
        }

        /// <summary>
        /// Found by scanning RealmState.AssignedMasters for an entry at this cell's coordinates, so
        /// that dictionary is the only record. Setting None removes the old type's entry and
        /// notifies the structure; setting another type adds an entry keyed by it, and
        /// Dictionary.Add throws if that type is already assigned elsewhere. Disallowed and
        /// unchanged values are ignored.
        /// </summary>
        public virtual MasterType AssignedMasterType
        {
            get
            {
                foreach (AssignedMasterDetails masterDetails in RealmState.AssignedMasters.Values)
                {
                    if (X == masterDetails.CellX && Y == masterDetails.CellY)
                        return masterDetails.MasterType;
                }
                return MasterType.None;
            }
            set
            {
                bool changeAllowed = CanAssignMasterType(value);

                if (changeAllowed)
                {
                    MasterType oldMasterType = AssignedMasterType;

                    if (value != oldMasterType)
                    {
                        Dirty = true;

                        if (value == MasterType.None)
                        {
                            RealmState.AssignedMasters.Remove(oldMasterType);

                            if (Structure != null)
                            {
                                Structure.OnMasterUnassigned(oldMasterType);
                            }
                        }
                        else
                        {
                            RealmState.AssignedMasters.Add(value, new AssignedMasterDetails(this, value));

                            if (Structure != null)
                            {
                                Structure.OnMasterAssigned(value);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A cell with no master can take one when some assignable master is off cooldown, allowed
        /// here, and not assigned anywhere yet.
        /// </summary>
        public bool CanAssignMaster
        {
            get
            {
                if (AssignedMasterType == MasterType.None)
                {
                    foreach (KeyValuePair<MasterType, AssignableMasterDetails> masterDetails in RealmState.AssignableMasters)
                    {
                        if (masterDetails.Value.OnCooldown)
                            continue;

                        MasterType masterType = masterDetails.Key;

                        if (CanAssignMasterType(masterType) && !RealmState.AssignedMasters.ContainsKey(masterType))
                            return true;
                    }
                }
                return false;
            }
        }

        public bool HasAssignedMaster
        {
            get
            {
                return AssignedMasterType != MasterType.None;
            }
        }

        /// <summary>
        /// None is always allowed; any other type needs a building it can occupy on an unruined
        /// cell, and Overseer additionally needs Tier below 2.
        /// </summary>
        public bool CanAssignMasterType(MasterType masterType)
        {
            bool changeAllowed = masterType == MasterType.None || (RealmState.MasterTypeDetails(masterType).CanOccupyBuilding(CellType) &&
                !IsRuined);

            if (!changeAllowed)
                return false;

            // Overseers cannot in Tier3
            if (masterType == MasterType.Overseer)
            {
                return Tier < 2;
            }

            return true;
        }

        /// <summary>
        /// True when the master sits on this cell or within range by hex distance.
        /// </summary>
        public bool HasAssignedMasterInRange(MasterType masterType, int range)
        {
            if (RealmState.AssignedMasters.ContainsKey(masterType))
            {
                AssignedMasterDetails details = RealmState.AssignedMasters[masterType];
                GridCell cell = HexGrid.GetCell(details.CellX, details.CellY);
                return this == cell || DistanceTo(cell) <= range;
            }

            return false;
        }

        /// <summary>
        /// Always inactive without a structure.
        /// </summary>
        public bool Active
        {
            get
            {
                return HasStructure && Structure.Active;
            }
        }

        /// <summary>
        /// Castle pool sizes; 0 on other cells.
        /// </summary>
        public int TownWorkerCount
        {
            get
            {
                return IsCastle ? Structure.TownCastle.WorkerPool + Structure.TownCastle.SkilledWorkerPool : 0;
            }
        }

        public GridCell MobilesPreviousCell
        {
            get
            {
                return Mobile != null ? Mobile.Common.PreviousCell : null;
            }
        }

        /// <summary>
        /// Grazers can be cleared unless being processed. Without grazers, clearable cells are
        /// tombs that are not cursing, bridges, dams, visible fish or fish under clearable ice,
        /// prey, deposits, forest, crops, ruins, burnt structures, paths, clearable ice and
        /// digsites.
        /// </summary>
        public bool IsClearable
        {
            get
            {
                return HasGrazers && !Mobile.IsBeingProcessed ||
                    !HasGrazers &&
                    (
                    (IsTomb && !IsCursing) ||
                    IsBridge || IsDam ||
                    (IsFish && (!IsHiddenFish || IsClearableIce)) ||
                    (IsHuntingPreyType || IsDeposit || IsForestType || IsCropType || IsRuined || IsBurnt || IsPath || IsClearableIce || IsGoldDeposit) ||
                    IsDigsite
                    );
            }
        }

        public bool CanHaveCompletableProductionAction
        {
            get
            {
                return IsTown && IsProducer && !IsMarket;
            }
        }

        public bool IsConnectedPathType
        {
            get
            {
                return HasStructure && (IsPathType && Structure.Path.Connected);
            }
        }

        /// <summary>
        /// Needs a TownBuilding linked to a castle; cells without a TownBuilding part never count.
        /// </summary>
        public bool IsConnectedTown
        {
            get
            {
                return HasStructure && TownCastleCell != null;
            }
        }

        /// <summary>
        /// First unruined tavern among the castle's town buildings in range, connected or not.
        /// </summary>
        public GridCell CastlesTownTavern
        {
            get
            {
                if (IsCastle)
                {
                    List<GridCell> townCells = FindCastlesTownBuildingCells(false);

                    foreach (GridCell cell in townCells)
                    {
                        if (cell.IsTavern && !cell.IsRuined)
                            return cell;
                    }
                }
                return null;
            }
        }

        public bool CastlesTownHasTavern
        {
            get
            {
                return CastlesTownTavern != null;
            }
        }

        /// <summary>
        /// Non-base town buildings within the castle's MaxCityRange for its tier, excluding ruins
        /// and, with connectedOnly, unlinked ones. Range is counted in steps over non-hard-locked
        /// neighbours, and buildings linked to another castle in range are not filtered out.
        /// </summary>
        public List<GridCell> FindCastlesTownBuildingCells(bool connectedOnly)
        {
            List<GridCell> result = new List<GridCell>();

            if (IsCastle)
            {
                Dictionary<GridCell, int> cellsAndDistances = GetCellsInRange(RealmState.MaxCityRange(Tier));

                foreach (GridCell cell in cellsAndDistances.Keys)
                {
                    if (cell.IsNonBaseTown && !cell.IsRuined && (!connectedOnly || cell.IsConnectedTown))
                        result.Add(cell);
                }
            }

            return result;
        }

        /// <returns>999 if !IsPathType || !HasStructure</returns>
        public int PathDirection
        {
            // PathDirection and StructureOrientation share Structure.Common.Direction; each getter
            // filters on whether the cell is a path type, but both setters write on any structure.
            get
            {
                return HasStructure && IsPathType ? Structure.Common.Direction : HexDirection.None;
            }
            set
            {
                if (HasStructure)
                {
                    Structure.Common.Direction = value;
                }
            }
        }

        /// <returns>999 if IsPathType || !HasStructure</returns>
        public int StructureOrientation
        {
            get
            {
                return HasStructure && !IsPathType ? Structure.Common.Direction : HexDirection.None;
            }
            set
            {
                if (HasStructure)
                {
                    Structure.Common.Direction = value;
                }
            }
        }

        /// <summary>
        /// Warns only on structured cells under an invader lock that are not forest, ruins or
        /// camps.
        /// </summary>
        public bool ShowRaidedOrInvadedWarning
        {
            get
            {
                return HasStructure && HasInvaderLock && !IsForestType && !IsRuined && !IsRaiderCamp && !IsInvaderCamp;
            }
        }

        /// <summary>
        /// Applies to finished, standing structures other than forest, camps, fish without a hut
        /// and connected frozen harbours, when the structure is inactive (frozen harbours
        /// excepted), a town building has lost its castle link, or a harbour is dry.
        /// </summary>
        public bool ShowDisabledWarning
        {
            get
            {
                if (HasStructure && !IsForestType && !IsRuined && !IsBeingDemolished && !IsBeingConstructed && (!IsFish || IsFishingHut) && !IsRaiderCamp && !IsInvaderCamp && (!IsFrozenHarbour || !IsConnectedTown))
                {
                    if (!Active && !IsFrozenHarbour)
                        return true;
                    if (IsNonBaseTown && !IsConnectedTown)
                        return true;
                    if (IsDryHarbour)
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Suppressed while the disabled warning shows; otherwise any finished, standing town
        /// building short of staff.
        /// </summary>
        public bool ShowWorkersWarning
        {
            get
            {
                return !ShowDisabledWarning && HasStructure && IsNonBaseTown && !IsBeingConstructed && !IsFullyStaffed && !IsRuined && !IsBeingDemolished;
            }
        }

        /// <summary>
        /// Both water-neighbour checks use the filtered table, so hard-locked neighbours are
        /// ignored.
        /// </summary>
        public bool HasDryNeighbour
        {
            get
            {
                foreach (GridCell c in Neighbours)
                {
                    if (c.WaterCount == 0)
                        return true;
                }
                return false;
            }
        }

        public bool HasWaterNeighbour
        {
            get
            {
                foreach (GridCell c in Neighbours)
                {
                    if (c.WaterCount > 0)
                        return true;
                }
                return false;
            }
        }


        /// <summary>
        /// Returns whether or not this cell can be lowered by the player
        /// </summary>
        public bool CanLower()
        {
            // Level 0 and wet cells cannot go lower; beyond that the cell must be unlocked, free
            // of grazers, bare or a digsite or raise/lower site, with no higher neighbour counting
            // ones being raised.
            if (Level == 0 || WaterCount > 0)
                return false;

            return IsUnlocked && (!HasStructure || IsDigsite || IsRaiseLower) && !HasGrazers && GetHigherNeighbourCount(true) == 0;
        }

        /// <summary>
        /// Returns whether or not this cell can be raised by the player
        /// </summary>
        public bool CanRaise()
        {
            // Mirror of CanLower: below the maximum, dry, unlocked, no grazers, bare or a
            // raise/lower site, and no lower neighbour counting ones being lowered.
            if (Level >= HexGrid.MaxCellLevel || WaterCount > 0)
                return false;

            return IsUnlocked && !HasGrazers && (!HasStructure || IsRaiseLower) && GetLowerNeighbourCount(true) == 0;
        }

        /// <summary>
        /// Returns whether or not a dam on this cell can be filled
        /// </summary>
        public bool CanFillDam()
        {
            // Same level and neighbour limits as CanRaise, without the lock, grazer and structure
            // checks.
            if (Level >= HexGrid.MaxCellLevel || WaterCount > 0)
                return false;

            return GetLowerNeighbourCount(true) == 0;
        }

        /// <summary>
        /// Counts neighbours in the full table standing higher or, with includeTransitions, one
        /// level higher once their raise finishes; at Level 2 a level-2 neighbour being raised
        /// counts only with includeTransitions.
        /// </summary>
        public int GetHigherNeighbourCount(bool includeTransitions)
        {
            int count = 0;

            foreach (GridCell cell in NeighboursIncludingHardLocked)
            {
                int nLevel = cell.Level;

                if (includeTransitions)
                {
                    if (cell.IsBeingRaised)
                        nLevel++;
                }

                if (cell.Level > Level || (includeTransitions && (nLevel) > Level))
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Uses the full table, so hard-locked dry neighbours at the same level count.
        /// </summary>
        public int DryEqualLevelNeighbourCount
        {
            get
            {
                int count = 0;

                foreach (GridCell neighbourCell in NeighboursIncludingHardLocked)
                {
                    if (!neighbourCell.HasWater && neighbourCell.Level == Level)
                        count++;
                }

                return count;
            }
        }

        /// <summary>
        /// Sheep and cattle farms count processing actions instead of Collecting: shearing and
        /// butchering for sheep, trading and skinning for cattle.
        /// </summary>
        public List<CellAction> ActiveCollections
        {
            get
            {
                return IsSheepFarm ? ActiveSheepFarmCollections : IsCattleFarm ? ActiveCattleFarmCollections : RealmState.GetCellActionsInvolving(this, CellActionType.Collecting);
            }
        }

        public List<CellAction> ActiveExtractions
        {
            get
            {
                return RealmState.GetCellActionsInvolving(this, CellActionType.Extracting);
            }
        }

        public List<CellAction> ActiveSheepFarmCollections
        {
            get
            {
                List<CellAction> collections = RealmState.GetCellActionsInvolving(this, CellActionType.Shearing);
                collections.AddRange(RealmState.GetCellActionsInvolving(this, CellActionType.Butchering));

                return collections;
            }
        }

        public List<CellAction> ActiveCattleFarmCollections
        {
            get
            {
                List<CellAction> collections = RealmState.GetCellActionsInvolving(this, CellActionType.Trading);
                collections.AddRange(RealmState.GetCellActionsInvolving(this, CellActionType.Skinning));

                return collections;
            }
        }

        /// <summary>
        /// Counts Extracting actions involving this cell whose Rushed flag equals the argument;
        /// GetActiveCollectionCount does the same for Collecting.
        /// </summary>
        public int GetActiveMiningCount(bool rushed)
        {
            int result = 0;
            foreach (CellAction extraction in RealmState.GetCellActionsInvolving(this, CellActionType.Extracting))
            {
                if (rushed && extraction.Rushed)
                    result++;
                else if (!rushed && !extraction.Rushed)
                    result++;
            }
            return result;
        }

        public int GetActiveCollectionCount(bool rushed)
        {
            int result = 0;
            List<CellAction> collections = RealmState.GetCellActionsInvolving(this, CellActionType.Collecting);
            foreach (CellAction collection in collections)
            {
                if (rushed && collection.Rushed)
                    result++;
                else if (!rushed && !collection.Rushed)
                    result++;
            }
            return result;
        }

        /// <summary>
        /// Index in WorkerLifetimes of the timer with the fewest Seconds, first on ties, or -1 when
        /// there are none; the skilled version below works the same way.
        /// </summary>
        public int NextRetiringWorkerTimerIndex
        {
            get
            {
                int index = -1;
                float smallestTime = float.MaxValue;

                List<CellAction> workerLifetimes = WorkerLifetimes;

                for (int i = 0; i < workerLifetimes.Count; ++i)
                {
                    if (workerLifetimes[i].EventTimer.Seconds < smallestTime)
                    {
                        index = i;
                        smallestTime = workerLifetimes[i].EventTimer.Seconds;
                    }
                }

                return index;
            }
        }

        public int NextRetiringSkilledWorkerTimerIndex
        {
            get
            {
                int index = -1;
                float smallestTime = float.MaxValue;

                List<CellAction> workerLifetimes = SkilledWorkerLifetimes;

                for (int i = 0; i < workerLifetimes.Count; ++i)
                {
                    if (workerLifetimes[i].EventTimer.Seconds < smallestTime)
                    {
                        index = i;
                        smallestTime = workerLifetimes[i].EventTimer.Seconds;
                    }
                }

                return index;
            }
        }

        public List<CellAction> WorkerLifetimes
        {
            get
            {
                return RealmState.GetCellActionsInvolving(this, CellActionType.WorkerLifetime);
            }
        }

        public List<CellAction> SkilledWorkerLifetimes
        {
            get
            {
                return RealmState.GetCellActionsInvolving(this, CellActionType.SkilledWorkerLifetime);
            }
        }

        /// <summary>
        /// Unlike HasInvaderLock, camp cells count here too.
        /// </summary>
        public bool IsBeingRaidedOrInvaded
        {
            get
            {
                return Invader != 0;
            }
        }

        /// <summary>
        /// Ruin actions count whether active or not.
        /// </summary>
        public bool IsBeingRuined
        {
            get
            {
                return RealmState.CellHasActionActiveOrInactive(this, CellActionType.Ruin);
            }
        }

        public bool IsBeingBurnt
        {
            get
            {
                return RealmState.CellHasActiveAction(this, CellActionType.Burning);
            }
        }

        /// <summary>
        /// Offered only for a fully staffed building that needs staff, once some worker lifetime
        /// has reached a quarter of its progress; the skilled version checks skilled lifetimes.
        /// </summary>
        public bool HasReplaceableWorkers
        {
            get
            {
                if (RequiresPopulating && IsFullyStaffed)
                {
                    List<CellAction> workerLifetimes = RealmState.GetCellActions(this, CellActionType.WorkerLifetime);

                    foreach (CellAction workerLifetime in workerLifetimes)
                    {
                        if (workerLifetime.Progress >= 0.25f)
                            return true;
                    }
                }

                return false;
            }
        }

        public bool HasReplaceableSkilledWorkers
        {
            get
            {
                if (RequiresPopulating && IsFullyStaffed)
                {
                    List<CellAction> workerLifetimes = RealmState.GetCellActions(this, CellActionType.SkilledWorkerLifetime);

                    foreach (CellAction workerLifetime in workerLifetimes)
                    {
                        if (workerLifetime.Progress >= 0.25f)
                            return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Castles report their pools; other cells count lifetime actions on them.
        /// </summary>
        public int WorkersAssigned
        {
            get
            {
                return IsCastle ? Structure.TownCastle.WorkerPool : RealmState.CellActionCount(this, CellActionType.WorkerLifetime);
            }
        }

        public int SkilledWorkersAssigned
        {
            get
            {
                return IsCastle ? Structure.TownCastle.SkilledWorkerPool : RealmState.CellActionCount(this, CellActionType.SkilledWorkerLifetime);
            }
        }

        public bool HasStructure
        {
            get
            {
                return Structure != null;
            }
        }

        /// <summary>
        /// Needs a path or bridge with a Path part; negative directions, including -1 from
        /// DirectionTo, give false.
        /// </summary>
        public bool HasExplicitConnection(int direction)
        {
            return Structure != null && Structure.Path != null && IsPathType && direction >= 0 && ((Structure.Path.ExplicitConnectionMask & (1 << direction)) != 0);
        }

        public bool HasExplicitConnection(GridCell cell)
        {
            if (cell == null)
                return false;

            int dir = DirectionTo(cell);
            return dir >= 0 && HasExplicitConnection(dir);
        }

        /// <summary>
        /// Implicit links go to castles and connected town buildings and need no mask bit.
        /// </summary>
        public bool HasImplicitConnection(int direction)
        {
            // HexDirection.None is the PathDirection value meaning "no path".
            if (direction < 0 || direction == HexDirection.None)
                return false;

            GridCell targetCell = Neighbours[direction];
            if (targetCell == null)
                return false;

            return targetCell.IsCastle || targetCell.IsConnectedTown;
        }

        public bool HasImplicitConnection(GridCell targetCell)
        {
            return targetCell != null && HasImplicitConnection(DirectionTo(targetCell));
        }

        public int TownBuildingCount
        {
            get
            {
                return IsCastle ? Structure.TownCastle.TownBuildingCount : 0;
            }
        }

        /// <summary>
        /// Tier limits from RealmState apply only to castles; the getters without a tier pass the
        /// castle's current Tier.
        /// </summary>
        public int GetMaxTownWalls(int tier)
        {
            return IsCastle ? RealmState.MaxCityWalls(tier) : 0;
        }

        public int MaxTownWalls
        {
            get
            {
                return GetMaxTownWalls(Tier);
            }
        }

        public int GetMaxTownBuildings(int tier)
        {
            return IsCastle ? RealmState.MaxCitySize(tier) : 0;
        }

        public int MaxTownBuildings
        {
            get
            {
                return GetMaxTownBuildings(Tier);
            }
        }

        public int MaxTownRange
        {
            get
            {
                return IsCastle ? RealmState.MaxCityRange(Tier) : 0;
            }
        }

        public int MaxTownWorkers
        {
            get
            {
                return IsCastle ? RealmState.MaxCityWorkers(Tier) : 0;
            }
        }

        /// <summary>
        /// Only taverns have a chance; connectionCount stays 0 unless the structure sets it.
        /// </summary>
        public int TavernProductionTimeGoldChancePercent(out int connectionCount)
        {
            connectionCount = 0;
            return IsTavern ? Structure.TavernProductionGoldChancePercent(Tier, out connectionCount) : 0;
        }

        public GridCell TownCastleCell
        {
            get
            {
                return IsNonBaseTown ? Structure.TownBuilding.TownCastleCell : null;
            }
            set
            {
                if (IsNonBaseTown)
                {
                    Structure.TownBuilding.TownCastleCell = value;
                }
            }
        }

        /// <summary>
        /// Two tests: skilled plus military workers cover the skilled requirement, and all workers
        /// together cover the total. With 2 skilled and 3 ordinary required, 1 skilled, 1 military
        /// and 3 ordinary assigned passes both (2 &gt;= 2, 5 &gt;= 5).
        /// </summary>
        public bool IsFullyStaffed
        {
            get
            {
                return SkilledWorkersAssigned + MilitaryWorkerCount >= SkilledWorkersRequired && (WorkersAssigned + SkilledWorkersAssigned + MilitaryWorkerCount) >= (WorkersRequired + SkilledWorkersRequired);
            }
        }

        public float ProductionProgress
        {
            get
            {
                return IsProducer ? Structure.Producer.Rank / Structure.Producer.MaxRank : 0f;
            }
        }

        public bool HasExclusiveCellAction
        {
            get
            {
                return RealmState.GetExclusiveCellAction(this, CellActionType.None) != null;
            }
        }

        protected bool HasNonExclusiveCellActions
        {
            get
            {
                return RealmState.GetNonExclusiveCellActions(this, CellActionType.None).Count > 0;
            }
        }

        /// <summary>
        /// A supporter must stand at least as high as the harbour and be a castle or connected town
        /// that is not itself a harbour, ruined or burnt.
        /// </summary>
        public bool CanSupportHarbour(GridCell harbourCell)
        {
            return Level >= harbourCell.Level && !IsHarbour && (IsCastle || IsConnectedTown) && !IsRuined && !IsBurnt;
        }

        /// <summary>
        /// One more than the tier: tier 0 allows 1 action, tier 2 allows 3; non-constructable cells
        /// allow none.
        /// </summary>
        public int GetActiveActionsLimit(int tier)
        {
            if (!IsConstructable)
                return 0;

            return tier + 1;
        }

        /// <summary>
        /// Same rule as GetActiveActionsLimit for the current tier.
        /// </summary>
        public int ActiveActionsLimit
        {
            get
            {
                if (!IsConstructable)
                    return 0;

                return Structure.Constructable.Tier + 1;
            }
        }

        public bool HasPathNeighbour
        {
            get
            {
                foreach (GridCell c in Neighbours)
                {
                    if (c.IsPath)
                        return true;
                }

                return false;
            }
        }

        public bool HasConnectedPathNeighbours
        {
            get
            {
                foreach (GridCell c in Neighbours)
                {
                    if (c.IsConnectedPathType)
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Finished castles or town buildings linked to a castle.
        /// </summary>
        public bool HasConnectedTownNeighbour
        {
            get
            {
                foreach (GridCell c in Neighbours)
                {
                    if ((c.IsCastle && !c.IsBeingConstructed) || c.IsConnectedTown)
                        return true;
                }

                return false;
            }
        }

        public int ForestNeighbourCount
        {
            get
            {
                int count = 0;

                foreach (GridCell neighbour in Neighbours)
                {
                    if (neighbour.IsTreeType)
                        count++;
                }

                return count;
            }
        }

        /// <summary>
        /// Looks for water here or, up to nDeep steps, in the SW and SE neighbours recursively;
        /// with the default of 1, this cell or either of those two must be wet.
        /// </summary>
        public bool CanReflection(int nDeep = 1)
        {
            return HasWater || (nDeep > 0 && Neighbours[HexDirection.SW] != null && Neighbours[HexDirection.SW].CanReflection(nDeep - 1)) || (nDeep > 0 && Neighbours[HexDirection.SE] != null && Neighbours[HexDirection.SE].CanReflection(nDeep - 1));
        }

        /// <summary>
        /// Values come from the setup for this CellType; the grazer overload below uses the sheep
        /// or cattle mobile setup and needs a grazer on the mobile.
        /// </summary>
        public int TierExtractionValue(int extractorTier)
        {
            return RealmState.GetStructureSetup(CellType).TierExtractionValue(extractorTier);
        }

        public int TierCollectionValue(int collectorTier, bool rushed)
        {
            return RealmState.GetStructureSetup(CellType).TierCollectionValue(collectorTier, rushed);
        }

        public int TierCollectionValue(GrazerActionType actionType, int collectorTier)
        {
            return Mobile != null ? RealmState.GetMobileSetup(Mobile.Grazer.GrazerType == GrazerType.Sheep ? MobileType.Sheep : MobileType.Cattle).TierCollectionValue(actionType, collectorTier) : 0;
        }

        /// <summary>
        /// Only wet cells at terrain level 0 can connect, and the search for Sea moves over wet
        /// non-dam cells within 1 unit of this cell's surface.
        /// </summary>
        public bool IsConnectedToSea
        {
            get
            {
                if (!HasWater || Level > 0)
                    return false;

                GridCell closestSea = FindClosestCellType(GridCellType.Sea, null, true, true);
                return closestSea != null;
            }
        }

        /// <summary>
        /// Depth-first over water from this cell; the visited list is searched linearly, so each
        /// call costs more on large bodies of water.
        /// </summary>
        public bool IsConnectedToWaterSource
        {
            get
            {
                List<GridCell> visited = new List<GridCell>();
                return IsConnectedToWatersourceRecurse(this, visited);
            }
        }

        /// <summary>
        /// Free boats at a finished, active harbour: ActiveActionsLimit minus its extracting and
        /// navigating actions, never below 0. A tier-1 harbour (limit 2) with one boat out has 1
        /// left.
        /// </summary>
        private int AvailableBoats
        {
            get
            {
                if (IsHarbour && !IsBeingConstructed && Active)
                {
                    int harboursBoats = RealmState.GetCellActionsInvolving(this, CellActionType.Extracting).Count;
                    int navigatingBoats = RealmState.GetCellActionsInvolving(this, CellActionType.Navigating).Count;
                    return Math.Max(0, ActiveActionsLimit - harboursBoats - navigatingBoats);
                }

                return 0;
            }
        }

        private bool HasNeighbourMilitaryBuilding
        {
            get
            {
                foreach (GridCell neighbour in Neighbours)
                {
                    if (neighbour.IsMilitaryBuilding && !neighbour.IsBeingConstructed)
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Mirror of GetHigherNeighbourCount: neighbours lower now or, with includeTransitions, one
        /// level lower once their lowering finishes.
        /// </summary>
        private int GetLowerNeighbourCount(bool includeTransitions)
        {
            int count = 0;

            foreach (GridCell cell in NeighboursIncludingHardLocked)
            {
                int nLevel = cell.Level;

                if (includeTransitions)
                {
                    if (cell.IsBeingLowered)
                        nLevel--;
                }

                if (cell.Level < Level || (includeTransitions && (nLevel) < Level))
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// A neighbour that is a water source ends the search with true even if already visited.
        /// Otherwise water is followed into unvisited neighbours whose water overlaps this cell's,
        /// or that hold water on higher terrain with no wall or castle between.
        /// </summary>
        private static bool IsConnectedToWatersourceRecurse(GridCell cell, List<GridCell> visitedCells)
        {
            visitedCells.Add(cell);

            foreach (GridCell neighbour in cell.Neighbours)
            {
                if (neighbour.IsWaterSource)
                    return true;

                if (visitedCells.Contains(neighbour))
                    continue;

                if (cell.HasWaterOverlapWith(neighbour) || (neighbour.HasWater && neighbour.Level > cell.Level && !AreCellsSeperatedByTownWall(cell, neighbour)))
                {

                    if (IsConnectedToWatersourceRecurse(neighbour, visitedCells))
                        return true;
                }
            }

            return false;
        }
    }
}
