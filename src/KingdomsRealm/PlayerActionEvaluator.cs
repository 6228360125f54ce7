/*
 * Decides whether a player may perform an action on a grid cell and, when not, produces the
 * message explaining why. Each static entry point stores the given realm state in a shared static
 * property, builds a construction, structure or grazer evaluator for the cell, and passes it with
 * the includeAllErrors flag to PlayerActionEvaluatorResult. Evaluators settle Capable in their
 * constructors, and those constructors already read the realm state, so it must be stored first.
 * Evaluate then runs ordered checks. The first failing check writes FirstError, sometimes also
 * BlockingCells, BlockingLower or PanToOnFail, and returns Fail.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace KingdomsRealm
{
    //  Container for things that can be decided before undertaking an action
    public abstract class PlayerActionEvaluator
    {
        /// <summary>
        /// Shared by every evaluator instance and every nested subclass. Each factory overwrites it
        /// before constructing, so an evaluator reads whichever realm state was stored last,
        /// including during a later Evaluate call. The construction evaluator's constructor queries
        /// it for the cell type limit, which is why the assignment comes before the constructor
        /// call.
        /// </summary>
        private static RealmState RealmState { get; set; }

        //  Condition texts that the upgrade panel displays to the player, so they don't block opening the upgrade menu.
        public static readonly List<LocalizedStringID> UpgradePanelDisplayedRequirements =
            new List<LocalizedStringID>
            {
                LocalizedStringID.Cost_Message_ResourcesRequired,
                LocalizedStringID.TownBuildings_UpgradeCondition_CastleRank,
                LocalizedStringID.Castle_UpgradeCondition_Connections,
                LocalizedStringID.Castle_UpgradeCondition_Walls
            };

        /// <summary>
        /// Set once in each subclass constructor and not changed afterwards. False means the action
        /// does not apply to this cell at all: Evaluate then sets FirstError to the literal
        /// "Incapable" and fails before any other check. True only means the detailed checks may
        /// run.
        /// </summary>
        public bool Capable { get; private set; }

        //	Reasons why the action cannot be done
        public string FirstError { get; private set; }
        public List<string> Errors { get { return m_errors; } }
        private readonly List<string> m_errors = new List<string>();

        /// <summary>
        /// Only meaningful together with BlockingCells. It is true when the blocking cells came
        /// from a failed lowering or dig check, and false when they came from a failed raise or
        /// dam-fill check.
        /// </summary>
        public bool BlockingLower { get; private set; }
        /// <summary>
        /// Set only by the prospecting check, to the digsite already linked to this quarry, so the
        /// caller has a cell to show when prospecting is refused for that reason. It stays null for
        /// every other failure.
        /// </summary>
        public GridCell PanToOnFail { get; private set; }
        /// <summary>
        /// Filled from GetRaiseLowerBlockingCells when the terrain level of the cell cannot change
        /// because of its neighbours. True is passed for raising and dam filling, false for
        /// lowering. It stays null when no such check failed.
        /// </summary>
        public HashSet<GridCell> BlockingCells { get; private set; }

        /// <summary>
        /// Protected so that instances come only from subclasses, each of which sets Capable in its
        /// own constructor.
        /// </summary>
        protected PlayerActionEvaluator() {}

        //  Evaluate the action
        public abstract EvaluationResult Evaluate( List<EvaluatorConditionResult> conditionResults = null );

        //  Overridden to return a real value for the evaluator subclasses that have a cell
        public virtual GridCell Cell { get { return null; } }

        /// <summary>
        /// Builds a construction evaluator for placing constructionType on cell. The direction is
        /// used only by the town wall check. With the default None type, Evaluate fails at once and
        /// leaves FirstError empty when the cell is capable.
        /// </summary>
        public static PlayerActionEvaluatorResult EvaluateConstructionAction( RealmState realmState, GridCell cell, GridCellType constructionType = GridCellType.None, int direction = 0, bool includeAllErrors = false )
        {
            RealmState = realmState;
            var evaluator = new ConstructionActionEvaluator( cell, constructionType, direction );
            return new PlayerActionEvaluatorResult( evaluator, includeAllErrors );
        }

        /// <summary>
        /// Builds a structure evaluator for an action on the building or clearable ice in cell.
        /// With the default None capability, Capable is true whenever the cell has a structure or
        /// clearable ice, no grazers and no invader lock, so an info panel can open while Evaluate
        /// still returns Fail.
        /// </summary>
        public static PlayerActionEvaluatorResult EvaluateStructureAction( RealmState realmState, GridCell cell, StructureCapability capability = StructureCapability.None, bool includeAllErrors = false )
        {
            RealmState = realmState;
            var evaluator = new StructureActionEvaluator( cell, capability );
            return new PlayerActionEvaluatorResult( evaluator, includeAllErrors );
        }

        /// <summary>
        /// Builds a grazer evaluator for an action on the animals in cell. The default None
        /// capability works as in the structure case: Capable is true for any cell with grazers and
        /// no invader lock, and Evaluate returns Fail.
        /// </summary>
        public static PlayerActionEvaluatorResult EvaluateGrazerAction( RealmState realmState, GridCell cell, GrazerCapability capability = GrazerCapability.None, bool includeAllErrors = false )
        {
            RealmState = realmState;
            var evaluator = new GrazerActionEvaluator( cell, capability );
            return new PlayerActionEvaluatorResult( evaluator, includeAllErrors );
        }


        //  Used by multiple places
        private EvaluationResult EvaluateLoweringConstruction()
        {
            // Shared by the construction Lowering case and the structure Dig action, so it reads
            // the virtual Cell rather than a subclass field. The checks run in order: a level of
            // zero or below cannot go lower, water cannot be lowered, and then CanLower decides
            // whether the neighbours allow it. Example: a cell at level 0 fails the first check
            // and never reaches CanLower.
            if ( Cell.Level <= 0 )
            {
                FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.LowerTerrain_Condition_Lower );
                return EvaluationResult.Fail;
            }

            // Water is tested before the neighbour check, so a flooded cell reports the water
            // message even if its neighbours would also block.
            if ( Cell.HasWater )
            {
                FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.LowerTerrain_Message_CantLowerWater );
                return EvaluationResult.Fail;
            }

            // When the neighbours block the change, the cells responsible are stored with
            // BlockingLower set to true, so a caller can mark them. The raise and dam-fill checks
            // store false instead.
            if ( !Cell.CanLower() )
            {
                BlockingLower = true;
                BlockingCells = Cell.GetRaiseLowerBlockingCells( false );
                FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.LowerTerrain_Condition_AdjacentLevel );
                return EvaluationResult.Fail;
            }

            return EvaluationResult.Pass;
        }

        /// <summary>
        /// Membership test against UpgradePanelDisplayedRequirements. List.Contains scans its four
        /// entries linearly.
        /// </summary>
        private static bool UpgradePanelDisplaysRequirement( LocalizedStringID requirementID )
        {
            return UpgradePanelDisplayedRequirements.Contains( requirementID );
        }

        //	=============================================================================================================================
        //	Custom Evaluators
        //	=============================================================================================================================

        private class ConstructionActionEvaluator : PlayerActionEvaluator
        {
            /// <summary>
            /// The target cell. It may be null, in which case Capable is false and Evaluate fails
            /// before touching it.
            /// </summary>
            private readonly GridCell m_cell;
            /// <summary>
            /// Passed only to CanBuildTownWall. Every other construction type ignores it.
            /// </summary>
            private readonly int m_direction;
            /// <summary>
            /// The cell type being placed. It selects the limit lookup, the gate, the cost and the
            /// case taken in Evaluate.
            /// </summary>
            private readonly GridCellType m_changeType;

            public ConstructionActionEvaluator( GridCell cell, GridCellType changeType, int direction = 0 )
            {
                m_cell = cell;
                m_direction = direction;
                m_changeType = changeType;

                //  Testing capabilitie                
                var localCapability = false;
                // Decides whether construction applies to this cell at all. The cell must exist
                // and carry no structure, ice, water source, grazers or invader lock. It must be a
                // clear type, and an existing path counts only when the new type is also Path. The
                // cell must also be unlocked and not sea.
                Capable = m_cell != null
                    && !cell.HasStructure
                    && !cell.IsIce
                    && (m_cell.IsClearType
                        || ( m_cell.IsPath && changeType == GridCellType.Path ) )
                    && !m_cell.IsWaterSource
                    && !m_cell.HasGrazers
                    && !m_cell.HasInvaderLock
                    && ( localCapability
                        || m_cell.LockType == GridCellLockingType.Unlocked && !m_cell.IsSea );

                // The per-type limit is fetched only for capable cells, because Evaluate stops at
                // the Capable test before the limit check otherwise. A value of int.MaxValue marks
                // an unlimited type, as CellCountLimited shows.
                if ( Capable )
                {
                    CellTypeLimit = RealmState.GetCellTypeLimit( m_changeType );
                }
            }

            public override GridCell Cell { get { return m_cell; } }

            /// <summary>
            /// FirstError is reset first, so repeated calls start from a clean message. The
            /// blocking checks are chained with short-circuit ||, so they run in the listed order,
            /// and the first failure, which has already written FirstError, ends evaluation.
            /// Example: when both the sand and the water checks would fail, only the sand message
            /// appears, because the sand check comes first.
            /// </summary>
            public override EvaluationResult Evaluate( List<EvaluatorConditionResult> conditionResults = null )
            {
                var result = EvaluationResult.Fail;
                FirstError = Capable ? string.Empty : "Incapable";

                // None has no case in the switch below, so it is turned away here, before the
                // blocking checks, instead of reaching the throwing default. FirstError stays
                // empty in that case.
                if ( !Capable || m_changeType == GridCellType.None ) return EvaluationResult.Fail;

                //  Stop on blocking condition
                if ( BlockingCellTypeLimitCheck() == EvaluationResult.Fail
                     || BlockingGatedContentCheck() == EvaluationResult.Fail
                     || BlockingPickupsCheck() == EvaluationResult.Fail
                     || BlockingSandCheck() == EvaluationResult.Fail
                     || BlockingCostCheck() == EvaluationResult.Fail
                     || BlockingWaterCheck() == EvaluationResult.Fail
                     || BlockingInvadersCheck() == EvaluationResult.Fail )
                    return EvaluationResult.Fail;

                //	=================================================
                //  Other error conditions
                //	=================================================				
                switch ( m_changeType )
                {
                // Grass and Ruins need nothing beyond the blocking checks. They pass, and the text
                // at the end turns the empty FirstError into "No error".
                case GridCellType.Grass:
                case GridCellType.Ruins:
                    result = EvaluationResult.Pass;
                    break;

                // Forest types fail without a message on sand, grazers or pickups, so the text at
                // the end reports "Unknown error".
                case GridCellType.PineForest:
                case GridCellType.DecidForest:
                    result = EvaluateForestConstruction();
                    break;

                // Only cattle farms add a rule of their own. Plain and sheep farms pass after the
                // blocking checks.
                case GridCellType.Farm:
                case GridCellType.SheepFarm:
                case GridCellType.CattleFarm:
                    result = EvaluateFarmConstruction();
                    break;

                // These town buildings have no rule of their own beyond the shared town placement
                // checks.
                case GridCellType.Blacksmith:
                case GridCellType.Barracks:
                case GridCellType.ArcheryRange:
                case GridCellType.Stables:
                case GridCellType.Workshop:
                    result = EvaluateTownBuildingConstruction();
                    break;

                // Slums, Houses, Mansions, Market, Tavern, Church and KnightsQuarters each run the
                // shared town placement checks together with one rule of their own. That rule runs
                // either before or after the shared checks, which decides which message wins when
                // both fail.
                case GridCellType.Slums:
                    result = EvaluateSlumsConstruction();
                    break;

                case GridCellType.Houses:
                    result = EvaluateHousesConstruction();
                    break;

                case GridCellType.Mansions:
                    result = EvaluateMansionsConstruction();
                    break;

                case GridCellType.Market:
                    result = EvaluateMarketConstruction();
                    break;

                case GridCellType.Tavern:
                    result = EvaluateTavernConstruction();
                    break;

                case GridCellType.Church:
                    result = EvaluateChurchConstruction();
                    break;

                case GridCellType.KnightsQuarters:
                    result = EvaluateKnightsQuartersConstruction();
                    break;

                case GridCellType.WoodCutter:
                    result = EvaluateWoodCutterConstruction();
                    break;

                case GridCellType.Quarry:
                    result = EvaluateQuarryConstruction();
                    break;

                case GridCellType.Dam:
                    result = EvaluateDamConstruction();
                    break;

                case GridCellType.Path:
                    result = EvaluatePathConstruction();
                    break;

                case GridCellType.Bridge:
                    result = EvaluateBridgeConstruction();
                    break;

                case GridCellType.Harbour:
                    result = EvaluateHarbourConstruction();
                    break;

                case GridCellType.Base:
                    result = EvaluateCastleConstruction();
                    break;

                // Raising and the dam fill action store their blocking cells with BlockingLower
                // false. Lowering uses the base-class method shared with the structure Dig action,
                // which stores true.
                case GridCellType.Raising:
                    result = EvaluateRaisingConstruction();
                    break;

                case GridCellType.Lowering:
                    result = EvaluateLoweringConstruction();
                    break;

                case GridCellType.TownWall:
                    result = EvaluateTownWallConstruction();
                    break;

                // Edit-mode types always fail here. That method writes no message, so the text at
                // the end reports "Unknown error".
                case GridCellType.EnemyTowerBase:
                case GridCellType.EnemyTower:
                case GridCellType.Sand:
                case GridCellType.Sea:
                    result = EvaluateEditModeItems();
                    break;

                // Any other cell type throws, so a GridCellType that players can build needs a
                // case here.
                default:
                    throw new ArgumentOutOfRangeException( "PlayerConstructionActionEvaluator did not handle " + m_changeType );
                }

                // At this point FirstError is empty only after a pass, or after a check that
                // failed without writing a message. This step keeps callers from showing a blank
                // reason.
                if ( string.IsNullOrEmpty( FirstError ) )
                    FirstError = result == EvaluationResult.Pass ? "No error" : "Unknown error";

                return result;
            }

            private EvaluationResult EvaluateEditModeItems()
            {
                return EvaluationResult.Fail;
            }

            /// <summary>
            /// Set in the constructor from RealmState.GetCellTypeLimit only when Capable. Otherwise
            /// it keeps its default of 0, which is not read because Evaluate stops at the Capable
            /// test.
            /// </summary>
            private int CellTypeLimit { get; set; }
            /// <summary>
            /// int.MaxValue is the value for no limit. Example: a limit of 3 makes this true, and
            /// three existing cells of the type then fail the check below.
            /// </summary>
            private bool CellCountLimited { get { return CellTypeLimit < int.MaxValue; } }

            private EvaluationResult BlockingCellTypeLimitCheck()
            {
                // Fails once the existing count reaches the limit, so with a limit of 2 the third
                // placement is refused. Only KnightsQuarters, Church and Market have a message
                // here. A limited type outside these three throws instead of failing, so any new
                // limited type needs its own message case.
                if ( CellCountLimited && RealmState.GetCellTypeCount( m_changeType, false ) >= CellTypeLimit )
                {
                    var limitStringID = LocalizedStringID.None;

                    switch ( m_changeType )
                    {
                    case GridCellType.KnightsQuarters:
                        limitStringID = LocalizedStringID.KnightsQuarters_Condition_Limit;
                        break;

                    case GridCellType.Church:
                        limitStringID = LocalizedStringID.Church_Condition_Limit;
                        break;

                    case GridCellType.Market:
                        limitStringID = LocalizedStringID.Market_Condition_Limit;
                        break;

                    default:
                        throw new ArgumentOutOfRangeException( "CellTypeLimitCheck did not handle " + m_changeType );
                    }

                    FirstError = RealmState.FormatPlayerActionError( this, limitStringID );
                    return EvaluationResult.Fail;
                }

                return EvaluationResult.Pass;
            }

            private EvaluationResult BlockingGatedContentCheck()
            {
                // Content that is not yet unlocked is refused with the unlock requirements text
                // from GatedContent, after converting the cell type to its content type. This
                // message is not built through FormatPlayerActionError.
                if ( !RealmState.GatedContent.IsUnlocked( m_changeType ) )
                {
                    var gatedContent = RealmState.GatedContent;
                    FirstError = gatedContent.UnlockRequirementsText( gatedContent.CellToContentType( m_changeType ) );
                    return EvaluationResult.Fail;
                }

                return EvaluationResult.Pass;
            }

            private EvaluationResult BlockingPickupsCheck()
            {
                // Active pickups on the target cell block only the types that GridCellTypeInfo
                // says cannot be built over them.
                if ( m_cell.HasActivePickups && !GridCellTypeInfo.CanBuildOnPickups( m_changeType ) )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Collection_Message_PickUp );
                    return EvaluationResult.Fail;
                }

                return EvaluationResult.Pass;
            }

            private EvaluationResult BlockingSandCheck()
            {
                // Tests the current cell type rather than IsSand. Building on sand is allowed only
                // for the types GridCellTypeInfo permits.
                if ( m_cell.CellType == GridCellType.Sand && !GridCellTypeInfo.CanBuildOnSand( m_changeType ) )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Sand_Message_UnableToBuild );
                    return EvaluationResult.Fail;
                }

                return EvaluationResult.Pass;
            }

            private EvaluationResult BlockingCostCheck()
            {
                // Town buildings other than Harbour skip this test, because
                // EvaluateTownBuildingConstruction tests their affordability after checking the
                // remaining town slots. Harbour is checked here because its own evaluation never
                // reaches that town building cost check. Every type that IsNonBaseTown rejects is
                // checked here too, with the cost string from GetConstructionCost in the message.
                if ( !GridCellTypeInfo.IsNonBaseTown( m_changeType ) || m_changeType == GridCellType.Harbour )
                    if ( !RealmState.CanAfford( m_changeType ) )
                    {
                        FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Cost_Message_InsufficientFunds_extended, RealmState.CreateCostString( RealmState.GetConstructionCost( m_changeType ) ) );
                        return EvaluationResult.Fail;
                    }

                return EvaluationResult.Pass;
            }

            private EvaluationResult BlockingWaterCheck()
            {
                // Whether a type can go in water depends on the current season. The message tells
                // sea from river by whether the cell connects to the sea.
                if ( m_cell.HasWater && !GridCellTypeInfo.CanBuildInWater( m_changeType, RealmState.Season ) )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, m_cell.IsConnectedToSea ? LocalizedStringID.Can_Not_Build_In_Sea : LocalizedStringID.Can_Not_Build_In_River );
                    return EvaluationResult.Fail;
                }

                return EvaluationResult.Pass;
            }

            private EvaluationResult BlockingInvadersCheck()
            {
                // A neighbour under invader lock blocks building unless one of that neighbour's
                // own neighbours is a raider camp. Example: neighbour N is locked and no cell
                // around N is a camp, so the check fails. If any cell around N is a camp, N is
                // skipped and the scan moves on.
                foreach ( var neighbour in m_cell.Neighbours )
                {
                    if ( neighbour.HasInvaderLock )
                    {
                        var isLockedByCamp = false;
                        foreach ( var secondaryNeighbour in neighbour.Neighbours )
                            if ( secondaryNeighbour.IsRaiderCamp )
                            {
                                isLockedByCamp = true;
                                break;
                            }

                        if ( !isLockedByCamp )
                        {
                            FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Invader_Message_InvaderControlledTerritory );
                            return EvaluationResult.Fail;
                        }
                    }
                }

                return EvaluationResult.Pass;
            }

            private EvaluationResult EvaluateBridgeConstruction()
            {
                // Bridges over water fail in winter with the clear-hex message, before the level
                // and connection checks run.
                var waterFrozenOver = m_cell.HasWater && RealmState.Season == SeasonType.Winter;
                if ( waterFrozenOver )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Structure_Condition_ClearHex );
                    return EvaluationResult.Fail;
                }

                // Only a level of exactly 1 counts as low terrain; levels 0 and 2 both fail.
                var isLowTerrain = m_cell.Level == 1;
                if ( !isLowTerrain )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Bridge_Condition_LowTerrain );
                    return EvaluationResult.Fail;
                }

                // The last bridge rule defers to the cell's own test of whether a bridge can join
                // what lies around it.
                var canConnect = m_cell.CanConnectBridge();
                if ( !canConnect )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Bridge_Condition_Connection );
                    return EvaluationResult.Fail;
                }

                return EvaluationResult.Pass;
            }

            private EvaluationResult EvaluateRaisingConstruction()
            {
                // Raising is refused on flooded cells, at the maximum level, and when the
                // neighbours block. In the last case BlockingLower is false, so the stored cells
                // read as raise blockers.
                if ( m_cell.HasWater )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Raise_Message_FloodedTerrain );
                    return EvaluationResult.Fail;
                }

                // HexGrid.MaxCellLevel is the highest allowed level, so a cell already at it
                // cannot rise further.
                if ( m_cell.Level >= HexGrid.MaxCellLevel )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.RaiseTerrain_Condition_Raise );
                    return EvaluationResult.Fail;
                }

                if ( !m_cell.CanRaise() )
                {
                    BlockingLower = false;
                    BlockingCells = m_cell.GetRaiseLowerBlockingCells( true );
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.RaiseTerrain_Condition_AdjacentLevel );
                    return EvaluationResult.Fail;
                }

                return EvaluationResult.Pass;
            }

            private EvaluationResult EvaluateTownWallConstruction()
            {
                // Town walls fail without a message, so the text at the end reports "Unknown
                // error". m_direction is passed on to the cell's own test.
                return m_cell.CanBuildTownWall( m_direction ) ? EvaluationResult.Pass : EvaluationResult.Fail;
            }

            private EvaluationResult EvaluateWoodCutterConstruction()
            {
                // Woodcutters need only the blocking checks.
                return EvaluationResult.Pass;
            }

            private EvaluationResult EvaluateQuarryConstruction()
            {
                var quarrySetup = RealmState.GetStructureSetup( GridCellType.Quarry );
                // The spacing range is twice the quarry collection range plus one. Example: a
                // collection range of 2 gives 5, and any unlocked quarry closer than 5 to this
                // cell blocks the new one.
                var range = quarrySetup.CollectionRange * 2 + 1;
                var cells = m_cell.HexGrid.Cells;
                // Scans every cell of the grid, so the cost of this check grows with the map size.
                foreach ( var otherCell in cells )
                {
                    if ( otherCell.IsUnlocked && otherCell.IsQuarry && otherCell.DistanceToCell( m_cell, range ) < range )
                    {
                        FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Quarry_Message_WithinProspectingRange );
                        return EvaluationResult.Fail;
                    }
                }

                return EvaluationResult.Pass;
            }

            private EvaluationResult EvaluateDamConstruction()
            {
                if ( !m_cell.IsConnectedToSea && !m_cell.HasStructure && m_cell.IsIce )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Dam_Message_Ice );
                    return EvaluationResult.Fail;
                }

                // A WaterCount of 4 or more counts as deep water and blocks a dam; 3 still passes.
                if ( m_cell.WaterCount >= 4 )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Dam_Condition_DeepWater );
                    return EvaluationResult.Fail;
                }

                return EvaluationResult.Pass;
            }

            private EvaluationResult EvaluatePathConstruction()
            {
                // Paths need a level of exactly 2.
                if ( m_cell.Level != 2 )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Path_Condition_TerrainHeight );
                    return EvaluationResult.Fail;
                }

                // An existing path cell can be built on again only while RealmState reports at
                // least one extension for it. A count of 0 fails.
                if ( m_cell.IsPathType && RealmState.PathExtensionsCount( m_cell ) <= 0 )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Path_Condition_Extend );
                    return EvaluationResult.Fail;
                }

                // The last path rule is the cell's own test that a new or extended path joins an
                // existing network.
                if ( !m_cell.CanPlaceOrExtendPath() )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Path_Condition_NotConnected );
                    return EvaluationResult.Fail;
                }

                return EvaluationResult.Pass;
            }

            private EvaluationResult EvaluateCastleConstruction()
            {
                // A castle is refused when any castle lies within MinCitySpacing. The spacing
                // value is inserted into the message.
                if ( RealmState.AnyCastleInRange( m_cell, RealmState.MinCitySpacing ) )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Castle_Condition_TooClose, RealmState.MinCitySpacing );
                    return EvaluationResult.Fail;
                }

                return EvaluationResult.Pass;
            }

            private EvaluationResult EvaluateForestConstruction()
            {
                return !m_cell.IsSand && !m_cell.HasGrazers && !m_cell.HasActivePickups ? EvaluationResult.Pass : EvaluationResult.Fail;
            }

            private EvaluationResult EvaluateFarmConstruction()
            {
                // Only cattle farms need a connected path neighbour. Plain and sheep farms return
                // Pass at once.
                if ( m_changeType != GridCellType.CattleFarm || m_cell.HasConnectedPathNeighbours )
                    return EvaluationResult.Pass;

                FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.CattleFarm_Condition_ConnectedRoad );
                return EvaluationResult.Fail;
            }

            private EvaluationResult EvaluateHarbourConstruction()
            {
                // The harbour checks run in a fixed order and the first failure wins: sea
                // connection, a level of 0 or below, no water, no supporting neighbour, a
                // WaterCount of 6 or more, a waterfall nearby, and finally no expandable town
                // neighbour.
                var harbourConnectedToSea = m_cell.IsConnectedToSea;
                if ( harbourConnectedToSea )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Can_Not_Build_In_Sea );
                    return EvaluationResult.Fail;
                }

                var lowLevel = m_cell.Level <= 0;
                if ( lowLevel )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Harbour_Condition_VeryLow );
                    return EvaluationResult.Fail;
                }

                var requiresWater = m_cell.HasWater;
                if ( !requiresWater )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Harbour_Condition_OnWater );
                    return EvaluationResult.Fail;
                }

                var hasHarbourSupport = m_cell.HasHarbourSupportNeighbour;
                if ( !hasHarbourSupport )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Town_Condition_NextTo );
                    return EvaluationResult.Fail;
                }

                // Example: a WaterCount of 5 passes, while 6 fails as too deep.
                var isNearSea = m_cell.WaterCount >= 6;
                if ( isNearSea )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Harbour_Condition_TooDeep );
                    return EvaluationResult.Fail;
                }

                var isNearWaterfall = m_cell.IsAdjacentToWaterfall;
                if ( isNearWaterfall )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Harbour_Condition_Waterfall );
                    return EvaluationResult.Fail;
                }

                // Only this last failure delegates to SetHarbourConnectionError, which chooses
                // among the height, slot and range messages.
                var neighbouringTown = m_cell.HasExpandableTownNeighbour;
                if ( !neighbouringTown )
                {
                    SetHarbourConnectionError();
                    return EvaluationResult.Fail;
                }

                return EvaluationResult.Pass;
            }

            private EvaluationResult EvaluateTavernConstruction()
            {
                // The tavern limit is per castle town. The expandable town neighbour is either the
                // castle itself or a town cell pointing to its castle, and that castle's
                // CastlesTownHasTavern decides. With no such neighbour the limit is not checked,
                // and the town placement checks report the problem.
                var castleCell = m_cell.FindExpandableTownNeighbour();
                if ( castleCell != null && ( castleCell.IsCastle || castleCell.TownCastleCell != null ) )
                {
                    var tavernExists = castleCell.IsCastle ? castleCell.CastlesTownHasTavern : castleCell.TownCastleCell.CastlesTownHasTavern;
                    if ( tavernExists )
                    {
                        FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Tavern_Condition_Limit );
                        return EvaluationResult.Fail;
                    }
                }
                return EvaluateTownBuildingConstruction();
            }

            private EvaluationResult EvaluateKnightsQuartersConstruction()
            {
                // Three existing knights quarters block here, with the same message the cell type
                // limit check uses, before the town placement checks run. Example: a count of 2
                // passes on to those checks.
                if ( RealmState.GetCellTypeCount( m_changeType, false ) >= 3 )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.KnightsQuarters_Condition_Limit );
                    return EvaluationResult.Fail;
                }

                return EvaluateTownBuildingConstruction();
            }

            private EvaluationResult EvaluateSlumsConstruction()
            {
                // Slums check the town rules first and the height afterwards, so a slot or range
                // failure is reported ahead of the height rule. Levels above 1 fail.
                var evaluationResult = EvaluateTownBuildingConstruction();
                if ( evaluationResult == EvaluationResult.Pass && m_cell.Level > 1 )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Slum_Condition_TerrainLevel );
                    evaluationResult = EvaluationResult.Fail;
                }

                return evaluationResult;
            }

            private EvaluationResult EvaluateHousesConstruction()
            {
                // Houses need a level from 1 to 3 inclusive. Example: levels 0 and 4 fail, level 2
                // passes.
                var evaluationResult = EvaluateTownBuildingConstruction();
                if ( evaluationResult == EvaluationResult.Pass && ( m_cell.Level < 1 || m_cell.Level > 3 ) )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.House_Condition_TerrainLevel );
                    evaluationResult = EvaluationResult.Fail;
                }

                return evaluationResult;
            }

            private EvaluationResult EvaluateMansionsConstruction()
            {
                // Mansions need level 3 or higher, checked after the town rules.
                var evaluationResult = EvaluateTownBuildingConstruction();
                if ( evaluationResult == EvaluationResult.Pass && m_cell.Level < 3 )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Mansion_Condition_TerrainLevel );
                    evaluationResult = EvaluationResult.Fail;
                }

                return evaluationResult;
            }

            private EvaluationResult EvaluateChurchConstruction()
            {
                var evaluationResult = EvaluateTownBuildingConstruction();
                // The number of churches across the realm may not reach the number of power types
                // in the military config. Example: with 4 power types, a fifth church is refused.
                if ( evaluationResult == EvaluationResult.Pass && RealmState.TotalChurchCount() >= RealmState.MilitaryConfig.PowerTypeCount() )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Church_Condition_Limit );
                    evaluationResult = EvaluationResult.Fail;
                }

                return evaluationResult;
            }

            private EvaluationResult EvaluateMarketConstruction()
            {
                var evaluationResult = EvaluateTownBuildingConstruction();
                // Markets are also capped by MaxCityMarkets, in addition to any cell type limit
                // checked earlier.
                if ( evaluationResult == EvaluationResult.Pass && RealmState.MarketCount >= RealmState.MaxCityMarkets )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Market_Condition_Limit );
                    evaluationResult = EvaluationResult.Fail;
                }
                return evaluationResult;
            }

            private EvaluationResult EvaluateTownBuildingConstruction()
            {
                // Finds the castle whose town will receive the building. A finished castle
                // directly adjacent settles it at once. Otherwise the castle comes from the first
                // town neighbour that can path back to a castle, and the range and slot rules
                // apply.
                GridCell castleCell = null;

                var givenLegalDirection = false;
                foreach ( var neighbour in m_cell.Neighbours )
                {
                    // A castle still under construction does not count as a direct neighbour, so
                    // building beside it goes through the town-neighbour path.
                    if ( neighbour.IsCastle && !neighbour.IsBeingConstructed )
                    {
                        givenLegalDirection = true;
                        castleCell = neighbour;
                        break;
                    }
                }

                if ( !givenLegalDirection )
                {
                    var townNeighbourCells = m_cell.GetTownNeighboursThatCanPathBackToCastle();
                    // Count is tested first, so an empty list never reaches the index. The slot
                    // check runs before the affordability and not-next-to-town checks, so a full
                    // town reports its slot message even when funds are short. The message
                    // receives the castle tier plus one, for example 2 for a tier 1 castle.
                    if ( townNeighbourCells.Count > 0 && townNeighbourCells[0].TownCastleCell.TownBuildingsRemaining <= 0 )
                    {
                        FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Town_Condition_Townhexes, townNeighbourCells[0].TownCastleCell.Tier + 1 );
                        return EvaluationResult.Fail;
                    }
                    // Affordability comes before the not-next-to-town message, so a player short
                    // of funds sees the cost even where there is no town to join.
                    if ( !RealmState.CanAfford( m_changeType ) )
                    {
                        FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Cost_Message_InsufficientFunds_extended, RealmState.CreateCostString( RealmState.GetConstructionCost( m_changeType ) ) );
                        return EvaluationResult.Fail;
                    }

                    if ( townNeighbourCells.Count == 0 )
                    {
                        FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Town_Condition_NextTo );
                        return EvaluationResult.Fail;
                    }

                    // From here the first town neighbour's castle is the target, and its tier sets
                    // the greatest distance a building may have from it.
                    castleCell = townNeighbourCells[0].TownCastleCell;
                    var castleMaxRange = RealmState.MaxCityRange( castleCell.Tier );
                    
                    var distanceToCastle = m_cell.DistanceTo( castleCell );
                    // Example: if MaxCityRange returns 3 for the castle tier, a cell at distance 3
                    // is in range and a cell at distance 4 is far.
                    var farFromCastle = distanceToCastle > castleMaxRange;
                    
                    // A cell within range but with no expandable town neighbour gets the slot
                    // message instead of the range message.
                    if ( !farFromCastle && !m_cell.HasExpandableTownNeighbour )
                    {
                        FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Town_Condition_Townhexes, castleCell.Tier + 1 );
                        return EvaluationResult.Fail;
                    }
                    
                    if ( farFromCastle )
                    {
                        FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Town_Condition_TownRange, castleMaxRange );
                        return EvaluationResult.Fail;
                    }
                }

                // Reached both from a direct castle neighbour and from the town-neighbour path, so
                // castleCell has been assigned by one of them. For a direct neighbour these slot
                // and cost checks are the only ones. For the other path they repeat the earlier
                // tests against the chosen castle.
                if ( castleCell.TownBuildingsRemaining <= 0 )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Town_Condition_Townhexes, castleCell.Tier + 1 );
                    return EvaluationResult.Fail;
                }
                
                if ( !RealmState.CanAfford( m_changeType ) )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Cost_Message_InsufficientFunds_extended, RealmState.CreateCostString( RealmState.GetConstructionCost( m_changeType ) ) );
                    return EvaluationResult.Fail;
                }

                return EvaluationResult.Pass;
            }

            private void SetHarbourConnectionError()
            {
                // Called only after a harbour failed for lack of an expandable town neighbour. It
                // chooses which message explains that failure.
                var townNeighbourCells = m_cell.GetTownNeighboursThatCanPathBackToCastle();
                var allSameHeight = true;
                foreach ( var structure in townNeighbourCells )
                {
                    // allSameHeight stays true only when the harbour cell is strictly higher than
                    // every town neighbour; any neighbour at the same or a greater level clears
                    // it. An empty neighbour list leaves it true, so the TooHigh message is used
                    // and the index below is not reached with an empty list.
                    if ( m_cell.Level <= structure.Level )
                    {
                        allSameHeight = false;
                        break;
                    }
                }

                if ( allSameHeight )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Harbour_Condition_TooHigh );
                    return;
                }

                // Same range rule as the town building check. A distance beyond MaxCityRange for
                // the first neighbour's castle tier reports the range. Otherwise the slot message
                // is used, since the caller already found HasExpandableTownNeighbour false.
                var castleMaxRange = RealmState.MaxCityRange( townNeighbourCells[0].TownCastleCell.Tier );
                var castleCell = townNeighbourCells[0].TownCastleCell;

                var distanceToCastle = m_cell.DistanceTo( castleCell );
                var farFromCastle = distanceToCastle > castleMaxRange;
                
                if ( !farFromCastle && !m_cell.HasExpandableTownNeighbour )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Town_Condition_Townhexes, castleCell.Tier + 1 );
                    return;
                }
                
                if ( farFromCastle )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Town_Condition_TownRange, castleMaxRange );
                }


            }
        }

        //.. Grazer Action Evaluator ...................................................................
        private class GrazerActionEvaluator : PlayerActionEvaluator
        {
            private readonly GridCell m_cell;
            private readonly GrazerCapability m_capability;

            public GrazerActionEvaluator( GridCell cell, GrazerCapability capability )
            {
                m_cell = cell;
                m_capability = capability;
                // Capable is computed once here from the cell and the capability.
                Capable = EvaluateCapability();
            }

            public override GridCell Cell { get { return m_cell; } }

            public override EvaluationResult Evaluate( List<EvaluatorConditionResult> conditionResults = null )
            {
                // Every handled capability passes once Capable is true, so the real filtering
                // happens in EvaluateCapability. This method only turns away incapable evaluators
                // and None.
                var result = EvaluationResult.Fail;
                FirstError = Capable ? string.Empty : "Incapable";

                if ( !Capable ) return EvaluationResult.Fail;

                //	None
                if ( m_capability == GrazerCapability.None ) return EvaluationResult.Fail;

                switch ( m_capability )
                {
                case GrazerCapability.Complete:
                    result = EvaluationResult.Pass;
                    break;

                case GrazerCapability.Clear:
                    result = EvaluationResult.Pass;
                    break;

                case GrazerCapability.CancelClear:
                    result = EvaluationResult.Pass;
                    break;

                case GrazerCapability.CancelShearing:
                    result = EvaluationResult.Pass;
                    break;               

                case GrazerCapability.CancelButchering:
                    result = EvaluationResult.Pass;
                    break;               

                case GrazerCapability.CancelSkinning:
                    result = EvaluationResult.Pass;
                    break;               

                case GrazerCapability.CancelTrading:
                    result = EvaluationResult.Pass;
                    break;

                // An unknown capability throws, so a new grazer capability needs a case here and
                // in EvaluateCapability.
                default:
                    throw new ArgumentOutOfRangeException( "GrazerActionEvaluator did not handle " + m_capability );
                }

                if ( string.IsNullOrEmpty( FirstError ) )
                    FirstError = string.Empty;

                return result;
            }
            
            private bool IsFilteredByExclusiveCapability()
            {
                // Returns true when an ongoing grazer activity rules out the requested capability.
                // Complete is exempt whenever the cell has a speed-up cost above zero, and it is
                // tested first, so it wins over any ongoing activity. Otherwise each activity
                // allows only its own cancel. Example: sheep being sheared with capability Clear
                // returns true, while CancelShearing moves on to the butchering test.
                if ( m_cell.SpeedupCost > 0 && m_capability == GrazerCapability.Complete )
                {
                    return false;
                }

                var isFilteredByClearCapability = m_cell.IsBeingCleared && m_capability != GrazerCapability.CancelClear;
                if ( isFilteredByClearCapability )
                {
                    return true;
                }

                var isFilteredByShearCapability = m_cell.IsBeingSheared && m_capability != GrazerCapability.CancelShearing;
                if ( isFilteredByShearCapability )
                {
                    return true;
                }

                var isFilteredByButcherCapability = m_cell.IsBeingButchered && m_capability != GrazerCapability.CancelButchering;
                if ( isFilteredByButcherCapability )
                {
                    return true;
                }

                var isFilteredBySkinCapability = m_cell.IsBeingSkinned && m_capability != GrazerCapability.CancelSkinning;
                if ( isFilteredBySkinCapability )
                {
                    return true;
                }

                var isFilteredByTradeCapability = m_cell.IsBeingTraded && m_capability != GrazerCapability.CancelTrading;
                if ( isFilteredByTradeCapability )
                {
                    return true;
                }

                return false;
            }

            private bool EvaluateCapability()
            {
                // No grazer action applies to a missing cell, a cell without grazers, or a cell
                // under invader lock.
                var noActionPossible = m_cell == null || !m_cell.HasGrazers || m_cell.HasInvaderLock;
                if ( noActionPossible )
                    return false;

                // This is for showing just the info panel

                if ( m_capability == GrazerCapability.None && m_cell.HasGrazers )
                    return true;

                // Filtering runs after the None case, so the info panel stays available during any
                // activity.
                if ( IsFilteredByExclusiveCapability() )
                {
                    return false;
                }

                switch ( m_capability )
                {
                case GrazerCapability.Clear:
                    // Clear needs grazers that are neither being cleared nor already processed.
                    // Complete is its counterpart and needs a processed grazer.
                    return !m_cell.IsBeingCleared && !m_cell.IsProcessedGrazer;

                case GrazerCapability.CancelClear:
                    return m_cell.IsBeingCleared;

                case GrazerCapability.CancelShearing:
                    return m_cell.IsBeingSheared;

                case GrazerCapability.CancelButchering:
                    return m_cell.IsBeingButchered;

                case GrazerCapability.CancelSkinning:
                    return m_cell.IsBeingSkinned;

                case GrazerCapability.CancelTrading:
                    return m_cell.IsBeingTraded;

                case GrazerCapability.Complete:
                    return m_cell.IsProcessedGrazer;

                default:
                    throw new ArgumentOutOfRangeException( "GrazerActionEvaluator::EvaluateCapability did not handle " + m_capability ); 
                }
            }
        }

        //.. Structure Action Evaluator ...................................................................
        private class StructureActionEvaluator : PlayerActionEvaluator
        {
            /// <summary>
            /// Names for the rushed flag passed to the harvest and fell checks.
            /// </summary>
            private const bool Rushed = true;
            private const bool NotRushed = false;
            private readonly GridCell m_cell;
            private readonly StructureCapability m_capability;

            public StructureActionEvaluator( GridCell cell, StructureCapability capability )
            {
                m_cell = cell;
                m_capability = capability;
                // Capable is fixed here, so a cell's state changing later does not affect an
                // evaluator that already exists.
                Capable = EvaluateCapability();
            }

            public override GridCell Cell { get { return m_cell; } }

            public override EvaluationResult Evaluate( List<EvaluatorConditionResult> conditionResults = null )
            {
                // No text is written at the end of this method, unlike the construction evaluator.
                // Checks that fail silently, such as extraction on a cell that is not extractable,
                // leave FirstError empty.
                var result = EvaluationResult.Fail;
                FirstError = Capable ? string.Empty : "Incapable";

                if ( !Capable ) return EvaluationResult.Fail;
                                
                //	None
                if ( m_capability == StructureCapability.None ) return EvaluationResult.Fail;

                switch ( m_capability )
                {
                case StructureCapability.Upgrade:
                    // Only Upgrade forwards the caller's condition list.
                    result = EvaluateUpgradeAction( conditionResults );
                    break;

                case StructureCapability.AdvisorsMenu:
                    result = EvaluationResult.Pass;
                    break;

                case StructureCapability.TrainWorkersMenu:
                    result = EvaluationResult.Pass;
                    break;
                    
                case StructureCapability.UpgradeBuildingMenu:
                    result = EvaluateBuildingUpgradeMenuAction();
                    break;

                case StructureCapability.CraftMenu:
                    result = EvaluateCraftingMenuAction();
                    break;

                case StructureCapability.PledgeMenu:
                    result = EvaluatePledgingMenuAction();
                    break;

                case StructureCapability.AssignMasterMenu:
                    result = EvaluateAssignMasterMenuAction();
                    break;

                case StructureCapability.ExchangeMenu:
                    result = EvaluateExchangeMenuAction();
                    break;

                case StructureCapability.CustomiseUnitMenu:
                    result = EvaluateCustomiseUnitMenuAction();
                    break;

                case StructureCapability.PowersSetupMenu:
                    result = EvaluatePowersSetupAction();
                    break;

                case StructureCapability.UnassignMaster:
                    result = EvaluateUnassignMasterAction();
                    break;

                case StructureCapability.Demolish:
                    result = EvaluateDemolishAction();
                    break;

                case StructureCapability.CancelAllHarvesting:
                    result = EvaluateCancelAllHarvesting();
                    break;

                case StructureCapability.CancelAllFelling:
                    result = EvaluateCancelAllFelling();
                    break;
                // Clear and the cancel actions down to CancelHunting pass once Capable, since
                // EvaluateCapability already required the matching state, for example
                // IsBeingDemolished for CancelDemolish.
                case StructureCapability.Clear:
                    result = EvaluationResult.Pass;
                    break;

                case StructureCapability.CancelProspecting:
                    result = EvaluationResult.Pass;
                    break;

                case StructureCapability.CancelClear:
                    result = EvaluationResult.Pass;
                    break;

                case StructureCapability.CancelDemolish:
                    result = EvaluationResult.Pass;
                    break;

                case StructureCapability.Battle:
                    result = EvaluationResult.Pass;
                    break;

                case StructureCapability.CancelBuySheep:
                    result = EvaluationResult.Pass;
                    break;

                case StructureCapability.CancelBuyCattle:
                    result = EvaluationResult.Pass;
                    break;

                case StructureCapability.CancelFillDam:
                    result = EvaluationResult.Pass;
                    break;

                case StructureCapability.CancelUpgrade:
                    result = EvaluationResult.Pass;
                    break;

                case StructureCapability.CancelDigging:
                    result = EvaluationResult.Pass;
                    break;                

                case StructureCapability.CancelConstruction:
                    result = EvaluationResult.Pass;
                    break;

                case StructureCapability.CancelExtract:
                    result = EvaluationResult.Pass;
                    break;

                case StructureCapability.CancelCollect:
                    result = EvaluationResult.Pass;
                    break;

                case StructureCapability.CancelTracking:
                    result = EvaluationResult.Pass;
                    break;

                case StructureCapability.CancelHunting:
                    result = EvaluationResult.Pass;
                    break;

                // Harvest and Fell each share one method for the normal and rushed forms. The flag
                // changes which gate and which limit apply.
                case StructureCapability.Harvest:
                    result = EvaluateHarvestAction( NotRushed );
                    break;

                case StructureCapability.RushedHarvest:
                    result = EvaluateHarvestAction( Rushed );
                    break;

                case StructureCapability.Fell:
                    result = EvaluateFellAction( NotRushed );
                    break;

                case StructureCapability.RushedFell:
                    result = EvaluateFellAction( Rushed );
                    break;

                case StructureCapability.Mine:
                    result = EvaluateMineAction();
                    break;

                case StructureCapability.Dig:
                    result = EvaluateDigAction();
                    break;

                case StructureCapability.Prospect:
                    result = EvaluateProspectingAction();
                    break;

                case StructureCapability.Complete:
                    result = EvaluateCompleteAction();
                    break;

                case StructureCapability.BuySheep:
                    result = EvaluateBuySheepAction();
                    break;

                case StructureCapability.BuyCattle:
                    result = EvaluateBuyCattleAction();
                    break;

                case StructureCapability.ConnectPath:
                    result = EvaluateConnectPathAction();
                    break;

                case StructureCapability.ModifyWalls:
                    result = EvaluateModifyWallsAction();
                    break;

                case StructureCapability.BuildWall:
                    result = EvaluateBuildWallAction();
                    break;

                case StructureCapability.DestroyWall:
                    result = EvaluateDestroyWallAction();
                    break;

                case StructureCapability.ShearSheep:
                    result = EvaluateShearSheepAction();
                    break;

                case StructureCapability.ButcherSheep:
                    result = EvaluateButcherSheepAction();
                    break;

                case StructureCapability.TradeCattle:
                    result = EvaluateTradeCattleAction();
                    break;

                case StructureCapability.SkinCattle:
                    result = EvaluateSkinCattleAction();
                    break;

                case StructureCapability.FillDam:
                    result = EvaluateFillDamAction();
                    break;

                case StructureCapability.ExtractFish:
                    result = EvaluateExtractFishAction();
                    break;

                case StructureCapability.ExtractTombTreasure:
                    result = EvaluateExtractTombTreasureAction();
                    break;

                case StructureCapability.ExtractNaturalFood:
                    result = EvaluateExtractNaturalFoodAction();
                    break;

                case StructureCapability.ExtractNaturalStone:
                    result = EvaluateExtractNaturalStoneAction();
                    break;

                case StructureCapability.ExtractNaturalWood:
                    result = EvaluateExtractNaturalWoodAction();
                    break;

                case StructureCapability.ExtractNaturalSilver:
                    result = EvaluateExtractNaturalSilverAction();
                    break;

                case StructureCapability.AssignWorker:
                    result = EvaluateAssignWorkerAction();
                    break;

                case StructureCapability.ReplaceWorker:
                    result = EvaluateReplaceWorkerAction();
                    break;

                case StructureCapability.AssignSkilledWorker:
                    result = EvaluateAssignSkilledWorkerAction();
                    break;

                case StructureCapability.ReplaceSkilledWorker:
                    result = EvaluateReplaceSkilledWorkerAction();
                    break;

                case StructureCapability.Track:
                    result = EvaluateTrackPreyAction();
                    break;

                case StructureCapability.Hunt:
                    result = EvaluateHuntAction();
                    break;

                // An unknown capability throws, so a new structure capability needs a case here
                // and in EvaluateCapability.
                default:
                    throw new ArgumentOutOfRangeException( "StructureActionEvaluator did not handle " + m_capability );
                }

                return result;
            }

            private bool IsFilteredByExclusiveCapability()
            {
                // Complete skips every filter below whenever the cell has a completable production
                // action or a speed-up cost, because it returns early here. Otherwise Complete is
                // filtered like any other capability.
                if ( m_cell.CanHaveCompletableProductionAction || m_cell.SpeedupCost > 0 )
                {
                    if ( m_capability == StructureCapability.Complete ) return false;
                }

                // Each following test lets only the matching cancel capability through while that
                // activity is in progress, and the first match filters. Example: a building under
                // construction offers only CancelConstruction.
                var isFilteredByProspectingCapability = m_cell.IsProspecting && m_capability != StructureCapability.CancelProspecting;
                if ( isFilteredByProspectingCapability )
                {
                    return true;
                }

                var isFilteredByConstructionCapability = m_cell.IsBeingConstructed && m_capability != StructureCapability.CancelConstruction;
                if ( isFilteredByConstructionCapability )
                {
                    return true;
                }
                
                // Clearable ice that is not yet being cleared offers only Clear. Once clearing
                // starts, the next test allows only CancelClear.
                var isFilteredByClearCapability = m_cell.IsClearableIce && !m_cell.IsBeingCleared && m_capability != StructureCapability.Clear;
                if ( isFilteredByClearCapability )
                {
                    return true;
                }

                var isFilteredByCancelClearCapability = m_cell.IsBeingCleared && m_capability != StructureCapability.CancelClear;
                if ( isFilteredByCancelClearCapability )
                {
                    return true;
                }

                var isFilteredByDemolishCapability = m_cell.IsBeingDemolished && m_capability != StructureCapability.CancelDemolish;
                if ( isFilteredByDemolishCapability )
                {
                    return true;
                }

                var isFilteredByUpgradeCapability = m_cell.IsBeingUpgraded && m_capability != StructureCapability.CancelUpgrade;
                if ( isFilteredByUpgradeCapability )
                {
                    return true;
                }

                // Covers extraction, hunting and navigation together. While the cell is hunted,
                // only CancelHunting passes; otherwise only CancelExtract passes. Example: a cell
                // being navigated to but not hunted allows CancelExtract and filters
                // CancelHunting.
                var isFilteredByExtractionCapability = (m_cell.IsBeingExtracted || m_cell.IsBeingHunted || m_cell.IsBeingNavigatedTo )
                    && ( !m_cell.IsBeingHunted && m_capability != StructureCapability.CancelExtract || m_cell.IsBeingHunted && m_capability != StructureCapability.CancelHunting );
                if ( isFilteredByExtractionCapability )
                {
                    return true;
                }

                var isFilteredByFillDamCapability = m_cell.IsDamBeingFilled && m_capability != StructureCapability.CancelFillDam;
                if ( isFilteredByFillDamCapability )
                {
                    return true;
                }

                var isFilteredByBuySheepCapability = m_cell.IsBuyingSheep && m_capability != StructureCapability.CancelBuySheep;
                if ( isFilteredByBuySheepCapability )
                {
                    return true;
                }

                var isFilteredByBuyCattleCapability = m_cell.IsBuyingCattle && m_capability != StructureCapability.CancelBuyCattle;
                if ( isFilteredByBuyCattleCapability )
                {
                    return true;
                }

                var isFilteredByTrackingCapability = m_cell.IsBeingTracked && m_capability != StructureCapability.CancelTracking;
                if ( isFilteredByTrackingCapability )
                {
                    return true;
                }

                // A ruined structure offers nothing but Clear and CancelClear.
                if ( m_cell.IsRuined && m_capability != StructureCapability.Clear && m_capability != StructureCapability.CancelClear )
                    return true;

                return false;
            }

            private bool EvaluateCapability()
            {
                // Structure actions need a cell with a structure or clearable ice, no grazers and
                // no invader lock. Cells with grazers are handled only by the grazer evaluator's
                // rules.
                var noActionPossible = m_cell == null || ( !m_cell.HasStructure && !Cell.IsClearableIce ) || m_cell.HasGrazers || m_cell.HasInvaderLock;
                if ( noActionPossible )
                    return false;

                // This is for showing just the info panel
                if ( m_capability == StructureCapability.None && ( m_cell.HasStructure || Cell.IsClearableIce ) )
                    return true;

                // Filtering comes after the None case, so the info panel opens even during ongoing
                // work.
                if ( IsFilteredByExclusiveCapability() )
                {
                    return false;
                }

                switch ( m_capability )
                {
                case StructureCapability.UnassignMaster:
                    return m_cell.HasAssignedMaster;

                case StructureCapability.AssignMasterMenu:
                    return m_cell.CanHaveMasterAssigned && !m_cell.HasAssignedMaster;

                case StructureCapability.CustomiseUnitMenu:
                    return m_cell.IsMilitaryBuilding && !m_cell.IsWorkshop && !m_cell.IsChurch;

                case StructureCapability.PowersSetupMenu:
                    return m_cell.IsChurch;

                case StructureCapability.AdvisorsMenu:
                    return m_cell.IsCastle;

                case StructureCapability.ExchangeMenu:
                    return m_cell.IsMarket;

                case StructureCapability.CraftMenu:
                    return m_cell.IsBlacksmith;

                case StructureCapability.PledgeMenu:
                    return m_cell.IsChurch;

                case StructureCapability.TrainWorkersMenu:
                    return m_cell.IsCastle;
                    
                case StructureCapability.UpgradeBuildingMenu:
                case StructureCapability.Upgrade:
                    // Upgrades are offered while Tier is below 2, that is for tiers 0 and 1. The
                    // upgrade menu uses the same rule.
                    return m_cell.IsUpgradableType && m_cell.Tier < 2;

                case StructureCapability.Complete:
                    // Complete is refused for a digsite while the tutorial is active, for
                    // non-castle buildings still under construction and for ruins. Otherwise it
                    // needs a completable production action or a speed-up cost above zero.
                    return !(RealmState.TutorialActive && m_cell.IsDigsite)
                     && !(m_cell.IsBeingConstructed && !m_cell.IsCastle)
                     && !m_cell.IsRuined
                     && (m_cell.CanHaveCompletableProductionAction || m_cell.SpeedupCost > 0);

                case StructureCapability.Clear:
                    // Clear is offered only when nothing else is happening on the cell: no
                    // clearing, extraction, collection, navigation or digging, and no pickups
                    // waiting.
                    return m_cell.IsClearable && !m_cell.IsBeingCleared && !m_cell.IsBeingExtracted && !m_cell.IsBeingCollected
                     && !m_cell.IsBeingNavigatedTo && !m_cell.IsBeingDug && !m_cell.HasActivePickups;

                case StructureCapability.Demolish:
                    // Demolish excludes clearable cells, which use Clear instead, and paths.
                    return m_cell.IsConstructable && !m_cell.IsClearable && !m_cell.IsPath;

                case StructureCapability.Battle:
                    return m_cell.IsBanditCamp;

                case StructureCapability.Harvest:
                case StructureCapability.RushedHarvest:
                    return m_cell.IsFarm;

                case StructureCapability.Fell:
                case StructureCapability.RushedFell:
                    return m_cell.IsWoodCutter;

                case StructureCapability.Mine:
                case StructureCapability.Prospect:
                    return m_cell.IsQuarry;

                case StructureCapability.CancelProspecting:
                    return m_cell.IsProspecting;

                case StructureCapability.Dig:
                    return m_cell.IsDigsite && !m_cell.IsBeingDug;

                case StructureCapability.BuySheep:
                    return m_cell.IsSheepFarm;

                case StructureCapability.CancelBuySheep:
                    return m_cell.IsBuyingSheep;

                case StructureCapability.BuyCattle:
                    return m_cell.IsCattleFarm;

                case StructureCapability.CancelBuyCattle:
                    return m_cell.IsBuyingCattle;

                case StructureCapability.ConnectPath:
                    return m_cell.IsPath;

                case StructureCapability.CancelDemolish:
                    return m_cell.IsBeingDemolished;

                case StructureCapability.CancelConstruction:
                    return m_cell.IsBeingConstructed;

                case StructureCapability.CancelAllHarvesting:
                    return m_cell.IsFarm;

                case StructureCapability.CancelAllFelling:
                    return m_cell.IsWoodCutter;

                case StructureCapability.BuildWall:
                case StructureCapability.DestroyWall:
                case StructureCapability.ModifyWalls:
                    return m_cell.CanHavePerimeter;

                case StructureCapability.ShearSheep:
                case StructureCapability.ButcherSheep:
                    return m_cell.IsSheepFarm;

                case StructureCapability.TradeCattle:
                case StructureCapability.SkinCattle:
                    return m_cell.IsCattleFarm;

                case StructureCapability.FillDam:
                    return m_cell.IsDam;

                case StructureCapability.CancelFillDam:
                    return m_cell.IsFillingDam;

                case StructureCapability.CancelClear:
                    return m_cell.IsBeingCleared;

                case StructureCapability.CancelUpgrade:
                    return m_cell.IsBeingUpgraded;
                
                case StructureCapability.CancelCollect:
                    return m_cell.IsBeingCollected;

                case StructureCapability.ExtractFish:
                    // Fishing can start from a fishing hut or from a visible fish cell; hidden
                    // fish are excluded.
                    return m_cell.IsFishingHut || ( m_cell.IsFish && !m_cell.IsHiddenFish );

                case StructureCapability.ExtractTombTreasure:
                    return m_cell.IsTomb && !m_cell.IsCursing;

                case StructureCapability.ExtractNaturalFood:
                    return m_cell.IsNaturalFood;

                case StructureCapability.ExtractNaturalWood:
                    return m_cell.IsNaturalWood;

                case StructureCapability.ExtractNaturalStone:
                    return m_cell.IsNaturalStone;

                case StructureCapability.ExtractNaturalSilver:
                    return m_cell.IsNaturalSilver;

                case StructureCapability.CancelExtract:
                    return m_cell.IsBeingExtracted || m_cell.IsBeingNavigatedTo;

                case StructureCapability.CancelDigging:
                    // Digging cannot be cancelled while the tutorial is active.
                    return !RealmState.TutorialActive && m_cell.IsBeingDug;

                case StructureCapability.AssignSkilledWorker:
                case StructureCapability.AssignWorker:
                    // Assign is offered while a building that needs staff is short of workers, and
                    // Replace only once it is fully staffed, so a building never offers both at
                    // once.
                    return m_cell.RequiresPopulating && !m_cell.IsFullyStaffed;

                case StructureCapability.ReplaceSkilledWorker:
                case StructureCapability.ReplaceWorker:
                    return m_cell.RequiresPopulating && m_cell.IsFullyStaffed;

                case StructureCapability.Track:
                    return m_cell.CanTrackPrey;

                case StructureCapability.CancelTracking:
                    return m_cell.IsBeingTracked;

                case StructureCapability.Hunt:
                    // Hunting needs a prey-type cell that is not already hunted, and a realm-wide
                    // hunting prey that exists and has been discovered.
                    return m_cell.IsHuntingPreyType && !m_cell.IsBeingHunted && RealmState.HuntingPrey != null && RealmState.HuntingPrey.IsDiscovered;

                case StructureCapability.CancelHunting:
                    return m_cell.IsBeingHunted;

                default:
                    throw new ArgumentOutOfRangeException( "StructureActionEvaluator::EvaluateCapability did not handle " + m_capability );
                }
            }
            
            private EvaluationResult EvaluateProspectingAction()
            {
                var cells = m_cell.HexGrid.Cells;
                foreach ( var otherCell in cells )
                {
                    // A digsite already tied to this quarry blocks prospecting, and PanToOnFail
                    // points at it so the player can be shown where to dig. The (object) cast
                    // makes this a plain reference comparison that ignores any == overload on the
                    // cell type.
                    if ( otherCell.IsDigsite && (object)otherCell.DigsitesQuarry == m_cell )
                    {
                        PanToOnFail = otherCell;
                        FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Quarry_Message_MustUseDigsite );
                        return EvaluationResult.Fail;
                    }
                }

                if ( m_cell.IsFlooded )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Building_Message_Flooded );
                    return EvaluationResult.Fail;
                }

                // Any digsite within the quarry's collection range also blocks, with the same
                // message but no pan target. After that, the structure must report at least one
                // diggable cell in that range.
                var range = m_cell.CollectionRange;

                if ( m_cell.GetCellTypesInRange( range, GridCellType.Digsite ).Keys.Count > 0 )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Quarry_Message_MustUseDigsite );
                    return EvaluationResult.Fail;
                }

                var diggableCells = m_cell.Structure.GetDiggableCells( range );
                if ( diggableCells.Count <= 0 )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Quarry_Message_CantProspect );
                    return EvaluationResult.Fail;
                }

                return EvaluationResult.Pass;
            }

            private EvaluationResult EvaluateMineAction()
            {
                if ( m_cell.IsFlooded )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Building_Message_Flooded );
                    return EvaluationResult.Fail;
                }

                var structure = m_cell.Structure;
                // The true-flag area query gives the candidate cells for mining, and actionCount
                // counts the quarry's running actions.
                var cells = structure.GetQuarrysCapabilityAreaCells( true );
                var actionCount = structure.GetCellActiveCapabilityActions( false ).Count;
                // cellsCount is zero whenever the action limit is reached, but the limit test
                // below returns first, so beyond it cellsCount always equals cells.Count. Example:
                // a limit of 2 with 2 running actions reports the mining limit. With 1 running and
                // no candidate cells, the deposit scan decides the message.
                var cellsCount = actionCount < m_cell.ActiveActionsLimit ? cells.Count : 0;

                if ( actionCount >= m_cell.ActiveActionsLimit )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Quarry_Condition_MiningLimit );
                    return EvaluationResult.Fail;
                }

                if ( cellsCount <= 0 )
                {
                    var hasMineableDeposit = false;
                    var allCells = structure.GetQuarrysCapabilityAreaCells( false );
                    // A deposit in the full area that still holds pickups means the player must
                    // collect before mining. Without one, mining is simply not possible here.
                    foreach ( var item in allCells.Keys )
                    {
                        if ( item.IsDeposit && item.HasActivePickups )
                        {
                            hasMineableDeposit = true;
                            break;
                        }
                    }

                    if ( hasMineableDeposit )
                    {
                        FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Collector_Message_MustCollectPickup );
                        return EvaluationResult.Fail;
                    }

                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Quarry_Message_CannotMine );
                    return EvaluationResult.Fail;
                }

                return EvaluationResult.Pass;
            }

            private EvaluationResult EvaluateDigAction()
            {
                // Digging at a quarry uses the lowering rules, applied to the quarry's own cell,
                // and sets BlockingLower and BlockingCells in the same way.
                return EvaluateLoweringConstruction();
            }

            private EvaluationResult EvaluateShearSheepAction()
            {
                // Shearing checks run in order: flooding, then the farm's running-action limit.
                // Then the false-flag area query must contain a sheep, and the true-flag query
                // must be non-empty; these two results produce the CantShear and ShearNotReady
                // messages.
                if ( m_cell.IsFlooded )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Building_Message_Flooded );
                    return EvaluationResult.Fail;
                }

                var structure = m_cell.Structure;
                var actionCount = structure.GetCellActiveCapabilityActions( false ).Count;
                if ( actionCount >= m_cell.ActiveActionsLimit )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Sheep_Farm_Message_ShearLimit );
                    return EvaluationResult.Fail;
                }
                
                var hasMobileToShear = false;
                var mobilesWithCapability = structure.GetCapabilityAreaCells( false, GrazerActionType.Shear ).Keys;
                foreach ( var item in mobilesWithCapability )
                {
                    if ( item.HasSheep )
                    {
                        hasMobileToShear = true;
                        break;
                    }
                }

                if ( !hasMobileToShear )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Sheep_Farm_Message_CantShear );
                    return EvaluationResult.Fail;
                }

                var hasMobilesToShear = structure.GetCapabilityAreaCells( true, GrazerActionType.Shear ).Count > 0;
                if ( !hasMobilesToShear )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Sheep_Farm_Message_ShearNotReady );
                    return EvaluationResult.Fail;
                }

                return EvaluationResult.Pass;
            }

            private EvaluationResult EvaluateButcherSheepAction()
            {
                // Same sequence as shearing, using the butcher grazer action and the butcher
                // messages.
                if ( m_cell.IsFlooded )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Building_Message_Flooded );
                    return EvaluationResult.Fail;
                }

                var structure = m_cell.Structure;
                var actionCount = structure.GetCellActiveCapabilityActions( false ).Count;
                if ( actionCount >= m_cell.ActiveActionsLimit )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Sheep_Farm_Message_ButcherLimit );
                    return EvaluationResult.Fail;
                }

                var hasMobilesToButcher = false;
                var mobilesWithCapability = structure.GetCapabilityAreaCells( false, GrazerActionType.Butcher).Keys;
                foreach ( var item in mobilesWithCapability )
                {
                    if ( item.HasSheep )
                    {
                        hasMobilesToButcher = true;
                        break;
                    }
                }

                if ( !hasMobilesToButcher )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Sheep_Farm_Message_CantButcher );
                    return EvaluationResult.Fail;
                }

                var hasMobilesToButcher2 = structure.GetCapabilityAreaCells( true, GrazerActionType.Butcher ).Count > 0;
                if ( !hasMobilesToButcher2 )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Sheep_Farm_Message_ButcherNotReady );
                    return EvaluationResult.Fail;
                }

                return EvaluationResult.Pass;
            }

            private EvaluationResult EvaluateTradeCattleAction()
            {
                // Cattle actions add a path connection test after the action limit, so an
                // unconnected farm that is also at its limit reports the limit first.
                if ( m_cell.IsFlooded )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Building_Message_Flooded );
                    return EvaluationResult.Fail;
                }

                var structure = m_cell.Structure;
                var actionCount = structure.GetCellActiveCapabilityActions( false ).Count;
                if ( actionCount >= m_cell.ActiveActionsLimit )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Cattle_Farm_Message_TradeLimit );
                    return EvaluationResult.Fail;
                }

                if ( !m_cell.HasConnectedPathNeighbours )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.CattleFarm_Condition_NotConnected );
                    return EvaluationResult.Fail;
                }

                var hasMobileToTrade = false;
                var mobilesWithCapability = structure.GetCapabilityAreaCells( false, GrazerActionType.Trade ).Keys;
                foreach ( var item in mobilesWithCapability )
                {
                    if ( item.HasCattle )
                    {
                        hasMobileToTrade = true;
                        break;
                    }
                }

                if ( !hasMobileToTrade )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Cattle_Farm_Message_CantTrade );
                    return EvaluationResult.Fail;
                }

                var hasMobilesToTrade = structure.GetCapabilityAreaCells( true, GrazerActionType.Trade ).Count > 0;
                if ( !hasMobilesToTrade )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Cattle_Farm_Message_TradeNotReady );
                    return EvaluationResult.Fail;
                }

                return EvaluationResult.Pass;
            }

            private EvaluationResult EvaluateSkinCattleAction()
            {
                // Same sequence as trading, using the skin grazer action and the skin messages.
                if ( m_cell.IsFlooded )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Building_Message_Flooded );
                    return EvaluationResult.Fail;
                }

                var structure = m_cell.Structure;
                var actionCount = structure.GetCellActiveCapabilityActions( false ).Count;
                if ( actionCount >= m_cell.ActiveActionsLimit )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Cattle_Farm_Message_SkinLimit );
                    return EvaluationResult.Fail;
                }

                if ( !m_cell.HasConnectedPathNeighbours )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.CattleFarm_Condition_NotConnected );
                    return EvaluationResult.Fail;
                }

                var hasMobileToSkin = false;
                var mobilesWithCapability = structure.GetCapabilityAreaCells( false, GrazerActionType.Skin ).Keys;
                foreach ( var item in mobilesWithCapability )
                {
                    if ( item.HasCattle )
                    {
                        hasMobileToSkin = true;
                        break;
                    }
                }

                if ( !hasMobileToSkin )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Cattle_Farm_Message_CantSkin );
                    return EvaluationResult.Fail;
                }

                var hasMobilesToSkin = structure.GetCapabilityAreaCells( true, GrazerActionType.Skin ).Count > 0;
                if ( !hasMobilesToSkin )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Cattle_Farm_Message_SkinNotReady );
                    return EvaluationResult.Fail;
                }

                return EvaluationResult.Pass;
            }

            private EvaluationResult EvaluateModifyWallsAction()
            {
                // The walls menu needs the building to be connected to its town before any wall
                // cells are looked up.
                if ( !m_cell.IsConnectedTown )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.BuildWall_Message_Disconnected );
                    return EvaluationResult.Fail;
                }

                var structure = m_cell.Structure;
                var cells = structure.FindWallActionCells();
                // With no wall action cells, the message depends on whether the town's castle has
                // walls left: none gives the town message, and some give the general one.
                if ( cells.Count <= 0 )
                {
                    var hasWalls = RealmState.TownCastlesRemainingWallCount(m_cell) > 0;

                    if ( !hasWalls )
                    {
                        FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Wall_Condition_NoMoreWallsTown );
                    }
                    else
                    {
                        FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Wall_Condition_NoMoreWalls );
                    }

                    return EvaluationResult.Fail;
                }

                return EvaluationResult.Pass;
            }

            private EvaluationResult EvaluateBuildWallAction()
            {
                // The order is the cost of a town wall, the town connection, flooding, the
                // castle's remaining wall count, and then the cell's own CanBuildATownWall. The
                // first failure is reported.
                if ( !RealmState.CanAfford( GridCellType.TownWall ) )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Cost_Message_InsufficientFunds_extended, RealmState.CreateCostString( RealmState.GetConstructionCost( GridCellType.TownWall ) ) );
                    return EvaluationResult.Fail;
                }

                if ( !m_cell.IsConnectedTown )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.BuildWall_Message_Disconnected );
                    return EvaluationResult.Fail;
                }

                if ( m_cell.IsFlooded )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.BuildWall_Message_Flooded );
                    return EvaluationResult.Fail;
                }

                var hasWalls = RealmState.TownCastlesRemainingWallCount(m_cell) > 0;
                if ( !hasWalls )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Wall_Condition_NoMoreWallsTown );
                    return EvaluationResult.Fail;
                }

                if ( !m_cell.CanBuildATownWall )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Wall_Condition_NoMoreWalls );
                    return EvaluationResult.Fail;
                }

                return EvaluationResult.Pass;
            }

            private EvaluationResult EvaluateDestroyWallAction()
            {
                if ( !m_cell.CanDestroyATownWall )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.DemolishWall_Condition_NoWalls );
                    return EvaluationResult.Fail;
                }

                return EvaluationResult.Pass;
            }

            private EvaluationResult EvaluateBuildingUpgradeMenuAction()
            {
                // Runs the full upgrade evaluation into a fresh list only to inspect each
                // condition, and the return value of EvaluateUpgradeAction is discarded. That call
                // may already have written FirstError from its first failed condition; a failure
                // found here replaces it.
                var conditionResults = new List<EvaluatorConditionResult>();
                EvaluateUpgradeAction( conditionResults );

                // Fail out of this menu only on failed conditions that the upgrade panel doesn't display
                foreach ( var result in conditionResults )
                {
                    // A failed condition that the upgrade panel displays, such as missing
                    // resources, does not block the menu. The first failed condition outside that
                    // set becomes FirstError. Example: a flooded building fails here because
                    // flooding is not in the displayed set, while an unaffordable one still opens
                    // the menu.
                    if ( !result.Passed && UpgradePanelDisplaysRequirement( result.ErrorID ) )
                        continue;

                    if ( result.Passed )
                        continue;

                    FirstError = result.FormattedError;
                    return EvaluationResult.Fail;
                }

                return EvaluationResult.Pass;
            }

            private EvaluationResult EvaluateUpgradeAction( List<EvaluatorConditionResult> conditionResults )
            {
                // Builds one condition per requirement, each with its localized ID, formatted
                // message and pass flag, then reports the first failed one in list order. The cost
                // condition is always added first, so it is the reported error whenever resources
                // are short.
                var conditionResultList = new List<EvaluatorConditionResult>();
                var cost = RealmState.GetUpgradeCost( m_cell.CellType, m_cell.Tier );
                conditionResultList.Add( new EvaluatorConditionResult( LocalizedStringID.Cost_Message_ResourcesRequired, RealmState.FormatPlayerActionError( this, LocalizedStringID.Cost_Message_ResourcesRequired, RealmState.CreateCostString( cost ) ), RealmState.CanAfford( cost ) ) );

                switch ( m_cell.CellType )
                {
                case GridCellType.Base:
                {
                    // Castle upgrades compare connections with the tier plus two, and walls with
                    // ten times the tier plus one. Example: tier 0 needs 2 connections and 10 town
                    // walls, tier 1 needs 3 connections and 20 walls.
                    var nextTier = m_cell.Tier + 2;
                    conditionResultList.Add( new EvaluatorConditionResult( LocalizedStringID.Castle_UpgradeCondition_Connections, RealmState.FormatPlayerActionError( this, LocalizedStringID.Castle_UpgradeCondition_Connections, nextTier, m_cell.Tier + 1 ), m_cell.CastleConnectionCountForTier >= nextTier ) );

                    var townWallsForTier = ( m_cell.Tier + 1 ) * 10;
                    conditionResultList.Add( new EvaluatorConditionResult( LocalizedStringID.Castle_UpgradeCondition_Walls, RealmState.FormatPlayerActionError( this, LocalizedStringID.Castle_UpgradeCondition_Walls, townWallsForTier ), m_cell.TotalTownWallsCount >= townWallsForTier ) );
                    break;
                }
                    
                case GridCellType.Barracks:
                case GridCellType.ArcheryRange:
                case GridCellType.Stables:
                case GridCellType.KnightsQuarters:
                case GridCellType.Workshop:
                case GridCellType.Harbour:
                case GridCellType.Tavern:
                case GridCellType.Church:
                case GridCellType.Blacksmith:
                    conditionResultList.Add( new EvaluatorConditionResult( LocalizedStringID.BuildWall_Message_Disconnected, RealmState.FormatPlayerActionError( this, LocalizedStringID.BuildWall_Message_Disconnected ), m_cell.IsConnectedTown ) );
                    // Town buildings need a connection to their town and a castle tier above their
                    // own tier; the message shows the building tier plus two. Example: a tier 0
                    // barracks needs a castle of tier 1 or more. The && keeps TownCastleCell from
                    // being read when the building is not connected.
                    conditionResultList.Add( new EvaluatorConditionResult( LocalizedStringID.TownBuildings_UpgradeCondition_CastleRank, RealmState.FormatPlayerActionError( this, LocalizedStringID.TownBuildings_UpgradeCondition_CastleRank, m_cell.Tier + 2 ), m_cell.IsConnectedTown && m_cell.TownCastleCell.Tier > m_cell.Tier ) );
                    break;
                }

                conditionResultList.Add( new EvaluatorConditionResult( LocalizedStringID.Building_Message_Flooded, RealmState.FormatPlayerActionError( this, LocalizedStringID.Building_Message_Flooded ), !m_cell.IsFlooded ) );
                // This condition passes for non-military buildings, and for military ones that
                // have a resident unit or a power.
                conditionResultList.Add( new EvaluatorConditionResult( LocalizedStringID.Collection_Message_PickUp, RealmState.FormatPlayerActionError( this, LocalizedStringID.Collection_Message_PickUp ),
                    !m_cell.IsMilitaryBuilding || m_cell.ResidentUnit != null || m_cell.HasPower ) );


                


                var result = EvaluationResult.Pass;
                foreach ( var conditionResult in conditionResultList )
                {
                    if ( !conditionResult.Passed )
                    {
                        result = EvaluationResult.Fail;
                        FirstError = conditionResult.FormattedError;
                        break;
                    }
                }

                // All conditions, passed or not, are appended to the caller's list when one is
                // given, after FirstError has been chosen.
                if ( conditionResults != null )
                    conditionResults.AddRange( conditionResultList );

                return result;
            }

            private EvaluationResult EvaluateExtractFishAction()
            {
                // Fish cells and fishing huts take different paths. A fish cell fails if it is
                // already fished or targeted, if pickups wait, if no harbour extractor is found
                // with false, or if none is found with true. A fishing hut fails only when pickups
                // wait.
                if ( !m_cell.IsFishingHut )
                {
                    if ( m_cell.IsBeingFished || m_cell.IsBeingNavigatedTo )
                    {
                        FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Harbour_Message_CatchMoreFish );
                        return EvaluationResult.Fail;
                    }

                    if ( m_cell.HasActivePickups )
                    {
                        FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Collection_Message_PickUp );
                        return EvaluationResult.Fail;
                    }

                    var nearHarbour = m_cell.ClosestHarbourExtractor(false);
                    if ( nearHarbour == null )
                    {
                        FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Harbour_Message_ClearRoute );
                        return EvaluationResult.Fail;
                    }

                    var closerHarbour = m_cell.ClosestHarbourExtractor(true);
                    if ( closerHarbour == null )
                    {
                        FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Harbour_Message_CatchMoreFish );
                        return EvaluationResult.Fail;
                    }
                } 
                else if ( m_cell.HasActivePickups )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Collection_Message_PickUp );
                    return EvaluationResult.Fail;
                }

                return EvaluationResult.Pass;
            }

            private EvaluationResult EvaluateExtractTombTreasureAction()
            {
                // Pickups are checked before flooding, the reverse of the order in the natural
                // extraction checks below.
                if ( m_cell.HasActivePickups )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Collection_Message_PickUp );
                    return EvaluationResult.Fail;
                }

                if ( m_cell.IsFlooded )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Tomb_Message_Flooded );
                    return EvaluationResult.Fail;
                }

                return EvaluationResult.Pass;
            }

            private EvaluationResult EvaluateExtractNaturalFoodAction()
            {
                if ( m_cell.IsFlooded )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Building_Message_Flooded );
                    return EvaluationResult.Fail;
                }

                // A cell that is not extractable fails without a message. The structure evaluator
                // writes no text of its own, so FirstError stays empty.
                if ( !m_cell.IsExtractable )
                    return EvaluationResult.Fail;

                return EvaluationResult.Pass;
            }

            private EvaluationResult EvaluateExtractNaturalStoneAction()
            {
                if ( m_cell.IsFlooded )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Building_Message_Flooded );
                    return EvaluationResult.Fail;
                }

                if ( !m_cell.IsExtractable )
                    return EvaluationResult.Fail;

                return EvaluationResult.Pass;
            }

            private EvaluationResult EvaluateExtractNaturalWoodAction()
            {
                if ( m_cell.IsFlooded )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Building_Message_Flooded );
                    return EvaluationResult.Fail;
                }

                if ( !m_cell.IsExtractable )
                    return EvaluationResult.Fail;

                return EvaluationResult.Pass;
            }

            private EvaluationResult EvaluateExtractNaturalSilverAction()
            {
                if ( m_cell.IsFlooded )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Building_Message_Flooded );
                    return EvaluationResult.Fail;
                }

                if ( !m_cell.IsExtractable )
                    return EvaluationResult.Fail;

                return EvaluationResult.Pass;
            }

            private EvaluationResult EvaluateCompleteAction()
            {
                // Fast pass: a cell under construction, under demolition, being cleared, or being
                // upgraded while neither being ruined nor flooded passes as soon as the gold
                // speed-up cost is affordable. Each later test only explains why that did not
                // happen, or handles the completion of production.
                if ( ( m_cell.IsBeingConstructed
                       || ( m_cell.IsBeingUpgraded && !m_cell.IsBeingRuined && !m_cell.IsFlooded )
                       || m_cell.IsBeingDemolished
                       || m_cell.IsBeingCleared ) && RealmState.CanAfford( new ConstructionCost( ResourceType.Gold, m_cell.SpeedupCost ) ) )
                    return EvaluationResult.Pass;

                // An upgrade that is turning the building into a ruin cannot be completed.
                if ( m_cell.IsBeingUpgraded && m_cell.IsBeingRuined)
                {
                    FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.InfoPanel_TurnToRuin);
                    return EvaluationResult.Fail;
                }

                // Example: a SpeedupCost of 50 with 40 gold fails here, and the cost string is
                // built from a gold-only ConstructionCost.
                if ( !RealmState.CanAfford( new ConstructionCost( ResourceType.Gold, m_cell.SpeedupCost )) )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Cost_Message_InsufficientFunds_extended, RealmState.CreateCostString( new ConstructionCost( ResourceType.Gold, m_cell.SpeedupCost ) ) );
                    return EvaluationResult.Fail;
                }

                // Completing production needs a fully staffed building.
                if ( m_cell.RequiresPopulating && !m_cell.IsFullyStaffed )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Workforce_Message_FullWorkforce );
                    return EvaluationResult.Fail;
                }

                if ( m_cell.IsFlooded )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Building_Message_Flooded );
                    return EvaluationResult.Fail;
                }

                // A completable production action with no speed-up cost has nothing to complete.
                if ( m_cell.CanHaveCompletableProductionAction && m_cell.SpeedupCost <= 0 )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Complete_Message_NoAction );
                    return EvaluationResult.Fail;
                }

                // Waiting pickups block completion unless they are Soldier or Church resources.
                if ( m_cell.HasActivePickups && m_cell.PickupsResourceType != ResourceType.Soldier && m_cell.PickupsResourceType != ResourceType.Church )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Collection_Message_PickUp );
                    return EvaluationResult.Fail;
                }

                return EvaluationResult.Pass;
            }

            private EvaluationResult EvaluateHarvestAction( bool rushed )
            {
                // The rushed form is gated behind the HarvestAll content, and the message carries
                // the prestige value returned by UnlockRequirementsInfo.
                if ( rushed && !RealmState.GatedContent.IsUnlocked( GatedContentType.HarvestAll ) )
                {
                    int prestigeReq;
                    var unlockRequirementsID = RealmState.GatedContent.UnlockRequirementsInfo( GatedContentType.HarvestAll, out prestigeReq );
                    FirstError = RealmState.FormatPlayerActionError( this, unlockRequirementsID, prestigeReq );
                    return EvaluationResult.Fail;
                }

                if ( m_cell.IsFlooded )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Building_Message_Flooded );
                    return EvaluationResult.Fail;
                }

                // Only the normal form counts against the farm's running-action limit; the rushed
                // form skips it.
                if ( !rushed )
                {
                    var actionCount = m_cell.Structure.GetCellActiveCapabilityActions( false ).Count;
                    if ( actionCount >= m_cell.ActiveActionsLimit )
                    {
                        FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Farm_Condition_HarvestLimit );
                        return EvaluationResult.Fail;
                    }
                }

                // With no cells in the true-flag area, the full area is scanned for the first crop
                // at its maximum production rank. If that crop holds pickups the player must
                // collect them; if it holds none the farm cannot harvest; with no such crop there
                // are no crops. The loop stops at the first maxed crop, so later crops' pickups
                // are not looked at.
                var cells = m_cell.Structure.GetCapabilityAreaCells( true, GrazerActionType.None );
                if ( cells.Count <= 0 )
                {
                    var hasCollectibles = false;
                    var hasMaxedCollectibles = false;
                    var allCells = m_cell.Structure.GetCapabilityAreaCells( false, GrazerActionType.None );
                    foreach ( var item in allCells.Keys )
                    {
                        if ( item.IsCropType && item.ProductionRank >= item.MaxProductionRank )
                        {
                            hasMaxedCollectibles = true;
                            if ( item.HasActivePickups ) hasCollectibles = true;
                            break;
                        }
                    }

                    if ( hasCollectibles )
                    {
                        FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Collector_Message_MustCollectPickup );
                        return EvaluationResult.Fail;
                    }

                    if ( hasMaxedCollectibles )
                    {
                        FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Farm_Message_UnableToHarvest );
                        return EvaluationResult.Fail;
                    }

                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Farm_Message_NoCrops );
                    return EvaluationResult.Fail;
                }

                return EvaluationResult.Pass;
            }

            private EvaluationResult EvaluateCancelAllHarvesting()
            {
                // Counts collecting actions that involve this farm; with none there is nothing to
                // cancel.
                var actions = RealmState.GetCellActionsInvolving( m_cell, CellActionType.Collecting );
                if ( actions.Count <= 0 )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Farm_Message_CantCancel );
                    return EvaluationResult.Fail;
                }

                return EvaluationResult.Pass;
            }

            private EvaluationResult EvaluateCancelAllFelling()
            {
                // Felling is cancelled through the same Collecting action type as harvesting; only
                // the message differs.
                var actions = RealmState.GetCellActionsInvolving( m_cell, CellActionType.Collecting );
                if ( actions.Count <= 0 )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Woodcutter_Message_CantCancel );
                    return EvaluationResult.Fail;
                }

                return EvaluationResult.Pass;
            }

            private EvaluationResult EvaluateFellAction( bool rushed )
            {
                // Mirrors the harvest check with tree cells, the chopping limit and the woodcutter
                // messages. The rushed form uses the same HarvestAll gate as rushed harvesting.
                if ( rushed && !RealmState.GatedContent.IsUnlocked( GatedContentType.HarvestAll ) )
                {
                    int prestigeReq;
                    var unlockRequirementsID = RealmState.GatedContent.UnlockRequirementsInfo( GatedContentType.HarvestAll, out prestigeReq );
                    FirstError = RealmState.FormatPlayerActionError( this, unlockRequirementsID, prestigeReq );
                    return EvaluationResult.Fail;
                }

                if ( m_cell.IsFlooded )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Building_Message_Flooded );
                    return EvaluationResult.Fail;
                }

                if ( !rushed )
                {
                    var actionCount = m_cell.Structure.GetCellActiveCapabilityActions( false ).Count;
                    if ( actionCount >= m_cell.ActiveActionsLimit )
                    {
                        FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.WoodCutter_Condition_ChoppingLimit );
                        return EvaluationResult.Fail;
                    }
                }
                
                var cells = m_cell.Structure.GetCapabilityAreaCells( true, GrazerActionType.None );
                if (cells.Count <= 0 )
                {
                    var hasCollectibles = false;
                    var hasMaxedCollectibles = false;
                    var allCells = m_cell.Structure.GetCapabilityAreaCells( false, GrazerActionType.None );
                    foreach ( var item in allCells.Keys )
                    {
                        if ( item.IsTreeType && item.ProductionRank >= item.MaxProductionRank )
                        {
                            hasMaxedCollectibles = true;
                            if ( item.HasActivePickups ) hasCollectibles = true;
                            break;
                        }
                    }

                    if ( hasCollectibles )
                    {
                        FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Collector_Message_MustCollectPickup );
                        return EvaluationResult.Fail;
                    }

                    if ( hasMaxedCollectibles )
                    {
                        FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Woodcutter_Message_UnableToFell );
                        return EvaluationResult.Fail;
                    }

                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Woodcutter_Message_NoTrees );
                    return EvaluationResult.Fail;
                }

                return EvaluationResult.Pass;
            }

            private EvaluationResult EvaluateAssignWorkerAction()
            {
                // The town castle is used only when this building is connected; otherwise townCell
                // is null.
                var townCell = m_cell.IsConnectedTown ? m_cell.TownCastleCell : null;

                // Checks in order: whether this building accepts another worker, whether it
                // belongs to a connected town, and whether the castle's WorkersAssigned count is
                // above zero.
                if ( !m_cell.CanAssignWorker )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Workers_Message_CantAdd );
                    return EvaluationResult.Fail;
                }

                if ( townCell == null )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.BuildWall_Message_Disconnected );
                    return EvaluationResult.Fail;
                }

                if ( townCell.WorkersAssigned == 0 )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.ReplaceWorker_Message_InsufficientPeasants );
                    return EvaluationResult.Fail;
                }

                return EvaluationResult.Pass;
            }

            private EvaluationResult EvaluateAssignSkilledWorkerAction()
            {
                // Same order as assigning workers, using the skilled counts and messages.
                var townCell = m_cell.IsConnectedTown ? m_cell.TownCastleCell : null;

                if ( !m_cell.CanAssignSkilledWorker )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.SkilledWorkers_Message_CantAdd);
                    return EvaluationResult.Fail;
                }

                if ( townCell == null )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.BuildWall_Message_Disconnected );
                    return EvaluationResult.Fail;
                }

                if ( townCell.SkilledWorkersAssigned == 0 )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.SkilledWorkers_Message_NotEnough );
                    return EvaluationResult.Fail;
                }

                return EvaluationResult.Pass;
            }

            private EvaluationResult EvaluateReplaceSkilledWorkerAction()
            {
                // Replacement needs at least one skilled worker here, and they must be
                // replaceable. When the town castle is known its skilled count must be above zero;
                // with no town castle that count is not checked and the action passes.
                if ( m_cell.SkilledWorkersAssigned <= 0 )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.ReplaceWorker_Message_NoCraftsmenToReplace );
                    return EvaluationResult.Fail;
                }

                if ( m_cell.HasReplaceableSkilledWorkers )
                {
                    if ( m_cell.TownCastleCell != null && m_cell.TownCastleCell.SkilledWorkersAssigned <= 0 )
                    {
                        FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.ReplaceWorker_Message_InsufficientCraftsmen );
                        return EvaluationResult.Fail;
                    }

                    return EvaluationResult.Pass;
                }

                FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.ReplaceWorker_Message_CraftsmenNotReplaceable );
                return EvaluationResult.Fail;
            }

            private EvaluationResult EvaluateReplaceWorkerAction()
            {
                // Same rules as skilled replacement, using ordinary worker counts and peasant
                // messages.
                if ( m_cell.WorkersAssigned <= 0 )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.ReplaceWorker_Message_NoPeasantsToReplace );
                    return EvaluationResult.Fail;
                }

                if ( m_cell.HasReplaceableWorkers )
                {
                    if ( m_cell.TownCastleCell != null && m_cell.TownCastleCell.WorkersAssigned <= 0 )
                    {
                        FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.ReplaceWorker_Message_InsufficientPeasants );
                        return EvaluationResult.Fail;
                    }

                    return EvaluationResult.Pass;
                }

                FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.ReplaceWorker_Message_PeasantsNotReplaceable );
                return EvaluationResult.Fail;
            }

            private EvaluationResult EvaluateBuySheepAction()
            {
                if ( m_cell.IsFlooded )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Building_Message_Flooded );
                    return EvaluationResult.Fail;
                }

                if ( !RealmState.CanAfford( MobileType.Sheep ) )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Cost_Message_InsufficientFunds_extended, RealmState.CreateCostString( RealmState.GetConstructionCost( MobileType.Sheep ) ) );
                    return EvaluationResult.Fail;
                }

                // A new sheep needs a neighbouring cell that is clear, has no grazers, and has
                // grass at least at the sheep minimum from SharedMobile.
                var hasNeighbouringGrass = false;

                var neighbourCells = m_cell.Neighbours;
                foreach ( var cell in neighbourCells )
                {
                    if ( !cell.HasGrazers && cell.IsClearType && cell.GrassLevel >= SharedMobile.MinGrassLevel( GrazerType.Sheep ) )
                    {
                        hasNeighbouringGrass = true;
                        break;
                    }
                }

                if ( !hasNeighbouringGrass )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.SheepFarm_Condition_NoGrass );
                    return EvaluationResult.Fail;
                }

                return EvaluationResult.Pass;
            }

            private EvaluationResult EvaluateBuyCattleAction()
            {
                if ( m_cell.IsFlooded )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Building_Message_Flooded );
                    return EvaluationResult.Fail;
                }

                if ( !RealmState.CanAfford( MobileType.Cattle ) )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Cost_Message_InsufficientFunds_extended, RealmState.CreateCostString( RealmState.GetConstructionCost( MobileType.Cattle ) ) );
                    return EvaluationResult.Fail;
                }

                // Cattle also need at least one available from the realm. Zero gives the
                // build-market message, and this is checked before the grass test.
                var availableCattle = RealmState.AvailableCattleCount();
                if ( availableCattle <= 0 )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.CattleFarm_BuyCattle_Condition_BuildMarket );
                    return EvaluationResult.Fail;
                }

                var hasNeighbouringGrass = false;

                var neighbourCells = m_cell.Neighbours;
                foreach ( var cell in neighbourCells )
                {
                    if ( !cell.HasGrazers && cell.IsClearType && cell.GrassLevel >= SharedMobile.MinGrassLevel( GrazerType.Cattle ) )
                    {
                        hasNeighbouringGrass = true;
                        break;
                    }
                }

                if ( !hasNeighbouringGrass )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.CattleFarm_Condition_NoGrass );
                    return EvaluationResult.Fail;
                }

                return EvaluationResult.Pass;
            }

            private EvaluationResult EvaluateConnectPathAction()
            {
                // Connecting a path needs at least one possible direction, the connection cost,
                // and at least one of those directions leading to an unflooded neighbour. The
                // direction values index the cell's Neighbours.
                var possibleDirections = m_cell.CalculatePossiblePathDirections( true );
                if ( possibleDirections.Count <= 0 )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Path_Condition_Extend );
                    return EvaluationResult.Fail;
                }

                if ( !RealmState.CanAfford( RealmState.GetStructureSetup( GridCellType.Path ).PathConnectionCost ) )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Cost_Message_InsufficientFunds_extended, RealmState.CreateCostString( RealmState.GetStructureSetup( GridCellType.Path ).PathConnectionCost ) );
                    return EvaluationResult.Fail;
                }
                var floodedAmount = 0;
                foreach ( var directionIndex in possibleDirections )
                {
                    if (m_cell.Neighbours[directionIndex].IsFlooded)
                    {
                        floodedAmount++;
                    }
                }
                // Example: with three possible directions, all three neighbours flooded fails;
                // with two flooded, one remains usable, so the check passes.
                if (floodedAmount >= possibleDirections.Count )
                {
                    FirstError = RealmState.FormatPlayerActionError(this, LocalizedStringID.Road_Message_FloodedConnection);
                    return EvaluationResult.Fail;
                }

                return EvaluationResult.Pass;
            }



            private EvaluationResult EvaluatePledgingMenuAction()
            {
                // A church that already has pledges but is not the pledging church reports that
                // its pledge ended. The (object) casts make these plain reference comparisons.
                if ( m_cell.PledgeCount > 0 && (object) RealmState.PledgingChurchCell != m_cell )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Pledge_Message_PledgeEnded );
                    return EvaluationResult.Fail;
                }

                // Only one church may pledge at a time, so another church that is pledging blocks
                // this one.
                if ( RealmState.PledgingChurchCell != null && (object) RealmState.PledgingChurchCell != m_cell )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Church_Message_AlreadyPledging );
                    return EvaluationResult.Fail;
                }

                // Pledging needs Tier 2 or above.
                if ( m_cell.Tier < 2 )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Unlock_Requirement_ChurchRank3Pledge );
                    return EvaluationResult.Fail;
                }

                return EvaluationResult.Pass;
            }

            private EvaluationResult EvaluateCraftingMenuAction()
            {
                // Crafting must be unlocked first. Flooding blocks only when no cell is crafting
                // anywhere. A town connection is required when nothing is crafting or when this
                // cell is the one crafting. Any other crafting cell blocks with the
                // already-crafting message.
                if ( !RealmState.GatedContent.IsUnlocked( GatedContentType.Crafting ) )
                {
                    int prestigeRequirement;
                    var unlockRequirementsID = RealmState.GatedContent.UnlockRequirementsInfo( GatedContentType.Crafting, out prestigeRequirement );
                    FirstError = RealmState.FormatPlayerActionError( this, unlockRequirementsID, prestigeRequirement );
                    return EvaluationResult.Fail;
                }
                if ( RealmState.ActiveCraftingCell == null && m_cell.IsFlooded )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Blacksmith_Message_Crafting_Flooded );
                    return EvaluationResult.Fail;
                }

                if ( RealmState.ActiveCraftingCell == null || (object) RealmState.ActiveCraftingCell == m_cell )
                {
                    if ( !m_cell.IsConnectedTown )
                    {
                        FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.BuildWall_Message_Disconnected );
                        return EvaluationResult.Fail;
                    }
                }

                if ( RealmState.ActiveCraftingCell != null && (object) RealmState.ActiveCraftingCell != m_cell )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Crafting_Message_AlreadyCrafting );
                    return EvaluationResult.Fail;
                }

                return EvaluationResult.Pass;
            }

            private EvaluationResult EvaluateAssignMasterMenuAction()
            {
                MasterType masterType;
                // The honor level needed for the first master of this building type is compared
                // with LordLevel, and the required level is shown in the message.
                var honorLevelRequired = RealmState.HonorLevelForStructuresFirstMaster( m_cell.CellType, out masterType );
                if ( RealmState.LordLevel < honorLevelRequired )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Unlock_Requirement_MasterUnavailable, honorLevelRequired );
                    return EvaluationResult.Fail;
                }

                if ( m_cell.HasAssignedMaster )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Master_Message_AlreadyAssigned );
                    return EvaluationResult.Fail;
                }

                var foundMaster = false;
                // Searches for a master that is off cooldown, not already assigned, and whose
                // LegalBuildings include this cell type. The inner break leaves only the building
                // loop, but foundMaster stays true, so one match is enough.
                foreach ( var assignableMaster in RealmState.AssignableMasters )
                {

                    if ( assignableMaster.Value.OnCooldown || RealmState.AssignedMasters.ContainsKey( assignableMaster.Key ) )
                        continue;

                    var master = RealmState.BattleSystemSettings.GetMasterDetailsByType( assignableMaster.Key );
                    for (var i = 0; i < master.LegalBuildings.Length; i++)
                    {
                        if ( master.LegalBuildings[i] != m_cell.CellType ) continue;
                        foundMaster = true;
                        break;
                    }
                }

                if ( !foundMaster )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.AssignMaster_Message_NoMaster );
                    return EvaluationResult.Fail;
                }

                return EvaluationResult.Pass;
            }

            private EvaluationResult EvaluateExchangeMenuAction()
            {
                // Exchange needs full staffing and at least one active market in the realm.
                if ( !m_cell.IsFullyStaffed )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Workers_Message_NotEnough );
                    return EvaluationResult.Fail;
                }

                if ( RealmState.ActiveMarkets.Count <= 0 )
                {
                    // This message is a literal English string, not a localized ID.
                    FirstError = "No active markets available for exchanging";
                    return EvaluationResult.Fail;
                }

                return EvaluationResult.Pass;
            }

            private EvaluationResult EvaluateCustomiseUnitMenuAction()
            {
                // Customising needs a unit living in the military building.
                if ( m_cell.ResidentUnit == null )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.MilitaryBuilding_Condition_Recruit );
                    return EvaluationResult.Fail;
                }

                return EvaluationResult.Pass;
            }

            private EvaluationResult EvaluatePowersSetupAction()
            {
                // Powers setup needs at least one assigned power in the military config and a
                // power on this church. Either one missing gives the choose-artefact message.
                var artefactExists = RealmState.MilitaryConfig.GetAssignedPowers().Count > 0;
                if ( !artefactExists || !m_cell.HasPower )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Church_Condition_ChooseArtefact );
                    return EvaluationResult.Fail;
                }

                return EvaluationResult.Pass;
            }

            private EvaluationResult EvaluateDemolishAction()
            {
                // A castle can be demolished only after the Castle gate unlocks.
                // UnlockRequirementsInfo is called here for its prestige out value, which the
                // message displays.
                if ( m_cell.IsCastle && !RealmState.GatedContent.IsUnlocked(GatedContentType.Castle) )
                {
                    int prestigeRequirement;
                    RealmState.GatedContent.UnlockRequirementsInfo( GatedContentType.Castle, out prestigeRequirement );
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Castle_Message_CantDemolish, prestigeRequirement );
                    return EvaluationResult.Fail;
                }

                return EvaluationResult.Pass;
            }

            private EvaluationResult EvaluateUnassignMasterAction()
            {
                // Fails without a message when no master is assigned.
                if ( !m_cell.HasAssignedMaster )
                    return EvaluationResult.Fail;

                return EvaluationResult.Pass;
            }

            private EvaluationResult EvaluateTrackPreyAction()
            {
                // The order is the Tracking gate, this building already tracking, a discovered
                // prey already being hunted, flooding, no prey at all, and then no tracking cells
                // for that prey.
                if ( !RealmState.GatedContent.IsUnlocked( GatedContentType.Tracking ) )
                {
                    int prestigeReq;
                    var unlockRequirementsID = RealmState.GatedContent.UnlockRequirementsInfo( GatedContentType.Tracking, out prestigeReq );
                    FirstError = RealmState.FormatPlayerActionError( this, unlockRequirementsID, prestigeReq );
                    return EvaluationResult.Fail;
                }

                if ( m_cell.IsTracking )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Hunting_Message_AlreadyTracking );
                    return EvaluationResult.Fail;
                }

                var huntingPrey = RealmState.HuntingPrey;

                if ( huntingPrey != null && huntingPrey.IsDiscovered )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Hunting_Message_AlreadyHunting );
                    return EvaluationResult.Fail;
                }

                if ( m_cell.IsFlooded )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Building_Message_Flooded );
                    return EvaluationResult.Fail;
                }

                if ( huntingPrey == null )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Hunting_Message_NotEnoughTrees );
                    return EvaluationResult.Fail;
                }

                var cells = m_cell.Structure.GetTrackingAreaCells( huntingPrey );
                var cellsCount = cells.Count;

                if ( cellsCount <= 0 )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Hunting_Message_NoTreesLeft );
                    return EvaluationResult.Fail;
                }

                return EvaluationResult.Pass;
            }

            private EvaluationResult EvaluateHuntAction()
            {
                // Hunting is refused while pickups wait on the cell.
                if ( m_cell.HasActivePickups )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Collection_Message_PickUp );
                    return EvaluationResult.Fail;
                }
                return EvaluationResult.Pass;
            }

            private EvaluationResult EvaluateFillDamAction()
            {
                // A dam that is already filling fails without a message.
                if ( m_cell.IsDamBeingFilled )
                    return EvaluationResult.Fail;

                if ( !m_cell.CanFillDam() )
                {
                    // At the maximum level the raise message is used. Below it the neighbours are
                    // blocking, so their cells are stored with BlockingLower false, as in the
                    // raise check.
                    if ( m_cell.Level >= HexGrid.MaxCellLevel )
                    {
                        FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.RaiseTerrain_Condition_Raise );
                    }
                    else
                    {
                        BlockingLower = false;
                        BlockingCells = m_cell.GetRaiseLowerBlockingCells( true );
                        FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.RaiseTerrain_Condition_AdjacentLevel );
                    }
                    return EvaluationResult.Fail;
                }

                // The fill cost comes from the Dam structure setup and is also used to build the
                // cost string.
                if ( !RealmState.CanAfford( RealmState.GetStructureSetup( GridCellType.Dam ).FillDamCost ) )
                {
                    FirstError = RealmState.FormatPlayerActionError( this, LocalizedStringID.Cost_Message_InsufficientFunds_extended, RealmState.CreateCostString( RealmState.GetStructureSetup( GridCellType.Dam ).FillDamCost ) );
                    return EvaluationResult.Fail;
                }

                return EvaluationResult.Pass;
            }
        }
    }
}
