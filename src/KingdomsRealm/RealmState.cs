/*
 * Holds one player's realm state and answers game-rule questions about it for the rest of the
 * program. It tracks resources, constructed castles and markets, assigned masters, unit healing
 * timers and the timed actions running on grid cells, and it works out costs, limits, refunds,
 * upgrade checks, battle readiness and rewards from that state. Cell actions live in two maps:
 * each cell has at most one exclusive action, which may chain child actions, while passive types
 * sit in per-cell lists. Concrete subclasses supply the setup data, grid and cost tables through
 * the abstract members. The protected Serialize and Initialise pairs write and read that state as
 * space-separated words, and client writes send only what changed since the previous write.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace KingdomsRealm
{
    /// <summary>
    /// Abstract base for realm state. Everything here reads the abstract setup members and the
    /// protected fields, so a subclass must assign the grid, settings and helper objects such as
    /// the crafting manager, gated content and military config before these queries run.
    /// </summary>
    public abstract class RealmState
    {

        /// <summary>
        /// Upper bound on the value TownsTavernConnectionCount returns. Counting stops as soon as
        /// this many working taverns have been found.
        /// </summary>
        public const int       MaxTavernConnections                  = 5;
        public const int       StarterPackSilverAmount               = 350;
        public const AdvisorDurationType StarterPackAdvisorDuration  = AdvisorDurationType.FortyEightHours;

        public const int Region1RenownDuelRank = 18;
        public const string Region4RenownQuestName = "QT50";
        public const int Region5RenownMasterCount = 7;
        public const int Region6RenownDuelRank = 12;


        /// <summary>
        /// AddPlayerResource caps Silver, Stone, Wood and Food (the types IsCommonResource lists)
        /// at this value. Every other resource can grow up to int.MaxValue.
        /// </summary>
        public const int CommonResourceLimit = 100000;
        public const int CommonResourceMultiplier = 10;
        /// <summary>
        /// GetBestCraftingBlacksmith multiplies a skilled worker's remaining lifetime by this
        /// weight, so 30 seconds left on a skilled worker scores the same as 300 seconds on an
        /// ordinary worker.
        /// </summary>
        public const int WorkerToSkilledWorkerExchangeRate = 10; 
        public const int GoldToCommonResourceExchangeRate  = 15; 

        /// <summary>
        /// Exclusive actions, keyed by the cell they target, with at most one head action per cell.
        /// A head may link further actions through ChildAction. Only the head counts as active, and
        /// the lookups that walk the chain say so.
        /// </summary>
        protected readonly Dictionary<GridCell, CellAction>                                      m_exclusiveCellActions;
        /// <summary>
        /// Actions of passive types (CellAction.IsPassive), kept as a list per target cell so that
        /// several can run on one cell at once. InitialiseNonExclusiveCellActions replaces a cell's
        /// whole list when it reads a delta for that cell.
        /// </summary>
        protected readonly Dictionary<GridCell, List<CellAction>>                                m_nonExclusiveCellActions;
        /// <summary>
        /// Snapshot of each exclusive action as it was last sent in a client write.
        /// SerializeExclusiveCellActions compares the live actions against these snapshots to
        /// decide what to resend and which cells to report as removed.
        /// </summary>
        protected readonly Dictionary<GridCell, CellActionSerializationHistory>                  m_lastExclusiveCellActions;
        /// <summary>
        /// Per-cell snapshots of the non-exclusive action lists as they were last sent in a client
        /// write, used by SerializeNonExclusiveCellActions the same way.
        /// </summary>
        protected readonly Dictionary<GridCell, NonExclusiveCellActionSerializationHistory>      m_lastNonExclusiveCellActions;
      
        /// <summary>
        /// Keyed by unit ID. A unit counts as wounded exactly when its ID is a key here, and every
        /// heal check and heal cost in this class relies on that.
        /// </summary>
        public readonly Dictionary<int, EventTimer>                 UnitsHealingTimers;

        public readonly Dictionary<MasterType, AssignableMasterDetails> AssignableMasters;
        /// <summary>
        /// Masters placed on buildings, keyed by master type. The details carry the cell
        /// coordinates used by MastersAssignedCell, and ActiveGlobalMasterEffects and
        /// GetCellTypeLimit read the master types.
        /// </summary>
        public readonly Dictionary<MasterType, AssignedMasterDetails>   AssignedMasters;
        public readonly HashSet<MasterType > LastCompletedMasters;

        //notification event timers
        protected EventTimer                        m_advisorTimer;
        /// <summary>
        /// AvailableCattleCount subtracts this from m_activeMarkets and never goes below zero.
        /// </summary>
        protected int                              m_cattleBought;
        protected int                              m_activeMarkets;
        protected AvatarSettings                   m_avatarSettings;
        protected GatedContent                     m_gatedContent;
        protected BattleStatsTracker               m_battleStatsTracker;
            
        protected EventTimer                       m_seasonTimer;
        protected int                              m_lordHonor;

        protected SharedRealmTutorial               m_tutorial;
        protected RegionGrid                       m_regionGrid;

        protected CraftingManager                  m_craftingManager;
        protected HeroesCategoriesDetails          m_heroesCategoriesDetails;
        protected FriendsDetails                   m_friendsDetails;

        public int                                   MostPledgesMadeEver { get;  protected set; }
        public HashSet<ResourceType>                 CappedResources { get { return m_cappedResources; } }
        protected readonly HashSet<GridCell>          m_constructedCastles;
        protected readonly HashSet<GridCell>          m_constructedMarkets;
        /// <summary>
        /// Current amount of each resource, indexed by (int)ResourceType. Its length is
        /// RealmManager.ResourceCount, so every resource type cast to int must be below that count.
        /// </summary>
        protected readonly int[]                      m_playerResources;
        public GridCell                              PledgingChurchCell { get; protected set; }
        public GridCell                              PreviousDecadePledgingCell { get; set; }
        public int                                    PledgeCount { get; protected set; }
        /// <summary>
        /// For each castle cell, the cells it is connected to. TownsTavernConnectionCount returns
        /// zero for any castle that has no entry here, and it skips the castle itself if it appears
        /// in its own list.
        /// </summary>
        protected readonly Dictionary<GridCell, List<GridCell>> m_castleConnectionLists;
        protected readonly HashSet<GridCell>         m_fishingHuts;
        /// <summary>
        /// Resource types whose amount reached its limit during AddPlayerResource. CappedResources
        /// exposes this same set to callers.
        /// </summary>
        protected readonly HashSet<ResourceType>     m_cappedResources;
        /// <summary>
        /// Cattle farm cells, exposed through CattleFarmCells.
        /// </summary>
        private readonly HashSet<GridCell>           m_constructedCattleFarms;

        public HashSet<GridCell>                     FishingHuts { get { return m_fishingHuts; } }
        public virtual bool                          UnlockContent { get { return false; } }
        public PVPRank                               PVPRank { get; set;}
        public int                                   LordHonor { get { return m_lordHonor; } }
        /// <summary>
        /// The advisor counts as active whenever its timer object exists. GetDemolishRefund and
        /// GetEnemyTowerTributeCost read this flag to apply advisor effects.
        /// </summary>
        public bool                                  HasActiveAdvisor { get { return m_advisorTimer != null; } }
        public SharedRealmTutorial                   Tutorial { get { return m_tutorial; } }
        /// <summary>
        /// False while there is no tutorial object, so callers need no separate null check.
        /// </summary>
        public bool                                  TutorialActive { get { return m_tutorial != null && m_tutorial.Enabled; } }
        public GatedContent                          GatedContent { get { return m_gatedContent; } }
        public BattleStatsTracker                    BattleStatsTracker { get { return m_battleStatsTracker; } }
        public AvatarSettings                        AvatarSettings { get { return m_avatarSettings; } }
        public SeasonType                            Season { get; set; }
        /// <summary>
        /// Steps back one season and wraps from the first season value to Winter. Season minus one
        /// is compared against zero, so the enum's first value must be 0 for the wrap to happen.
        /// </summary>
        public SeasonType                            PreviousSeason { get { return Season - 1 < 0 ? SeasonType.Winter : Season - 1; } }
        public MilitaryConfig                        MilitaryConfig { get; protected set; }
        public uint                                  ContentLockMask { get; protected set; }
        public bool                                  BattleInProgress { get; set; }

        /// <summary>
        /// Setup data comes only from the subclass. The base class reads these lookups and never
        /// caches them.
        /// </summary>
        public abstract SystemManagerSetup          GetSystemManagerSetup(SystemManagerType managerType);
        public abstract StructureSetup              GetStructureSetup(GridCellType cellType);
        public abstract MobileSetup                 GetMobileSetup(MobileType mobileType);
   
        public abstract float                       GameTime { get; }

        public abstract HexGrid                     HexGrid { get; }
        public abstract BattleSystemSetup           BattleSystemSettings { get; }

        public abstract int                         MinCitySpacing { get; }
        public abstract int                         MaxCityMarkets { get; }
        public abstract int                         MaxCityRange(int tier);
        public abstract int                         MaxCitySize(int tier);
        public abstract int                         MaxCityWalls(int tier);
        public abstract int                         MaxCityWorkers(int tier);
        /// <summary>
        /// Percentage tables indexed by market count minus one. MarketCountExchangeRatePercentage
        /// picks one table depending on whether the currency is gold.
        /// </summary>
        protected abstract int[]                    MarketCountExchangeRates { get; }
        protected abstract int[]                    MarketCountGoldExchangeRates { get; }
        public abstract BattleSystemSetup.QuestSetup[]          BattleQuestsSetup { get; }
        public abstract BattleSystemSetup.SeasonModifiersSetup  SeasonModifiersSetup { get; }
        public HashSet<GridCell>                     CattleFarmCells { get{return m_constructedCattleFarms;} }
        public HashSet<GridCell>                     CastleCells { get { return m_constructedCastles; } }
        public HashSet<GridCell>                     MarketCells { get { return m_constructedMarkets; } }
        public RegionGrid                            RegionGrid { get { return m_regionGrid; }}
        public abstract BattleSystemSetup.MissionSetup GetMissionSetup(string missionName);
        public MasterObjectiveDetails                ActiveMasterObjective { get; set; }

        /// <summary>
        /// Creates every collection empty and sizes the resource array. Reference fields such as
        /// the advisor timer, tutorial, region grid and crafting manager stay null until a subclass
        /// or deserialization assigns them.
        /// </summary>
        protected RealmState()
        {
            UnitsHealingTimers              = new Dictionary<int, EventTimer>();
            AssignableMasters               = new Dictionary<MasterType, AssignableMasterDetails>();
            AssignedMasters                 = new Dictionary<MasterType, AssignedMasterDetails>();
            LastCompletedMasters            = new HashSet<MasterType>();
            m_constructedCastles            = new HashSet<GridCell>();
            m_constructedMarkets            = new HashSet<GridCell>();
            m_playerResources               = new int[RealmManager.ResourceCount];
            m_castleConnectionLists         = new Dictionary<GridCell, List<GridCell>>();
            m_fishingHuts                   = new HashSet<GridCell>();
            m_cappedResources               = new HashSet<ResourceType>();
            m_constructedCattleFarms        = new HashSet<GridCell>();
            m_exclusiveCellActions          = new Dictionary<GridCell, CellAction>();
            m_nonExclusiveCellActions       = new Dictionary<GridCell, List<CellAction>>();
            m_lastExclusiveCellActions      = new Dictionary<GridCell, CellActionSerializationHistory>();
            m_lastNonExclusiveCellActions   = new Dictionary<GridCell, NonExclusiveCellActionSerializationHistory>();
        }

        /// <summary>
        /// Notification hooks that do nothing here. Subclasses override them to react when an
        /// action starts, is cancelled or completes.
        /// </summary>
        public virtual void OnCellActionStarted(CellAction cellAction)
        {
        }

        public virtual void OnCellActionCancelled(CellAction cellAction, bool cancellingAll)
        {
        }

        public virtual void OnCellActionComplete(CellAction cellAction, bool forced)
        {
        }

        /// <summary>
        /// Pause and unpause do nothing in the base class. Only a subclass that overrides them
        /// changes an action's paused state.
        /// </summary>
        public virtual void PauseCellActions(GridCell cell, CellActionType actionType)
        {
        }

        public virtual void UnpauseCellActions(GridCell cell, CellActionType actionType)
        {
        }

        /// <summary>
        /// Passive types are looked up in the per-cell lists and all other types in the exclusive
        /// map. On the exclusive side only the head action is matched, so a chained child action of
        /// the requested type gives null here.
        /// </summary>
        public CellAction GetCellAction(GridCell cell, CellActionType actionType)
        {
            if( CellAction.IsPassive(actionType) )
                return GetNonExclusiveCellAction(cell, actionType);

            return GetExclusiveCellAction(cell, actionType);
        }

        /// <summary>
        /// Passive actions always run side by side, so they are always reported as active.
        /// Exclusive types walk the child chain so that inactive chained actions can be found as
        /// well.
        /// </summary>
        public CellAction GetCellActionActiveOrInactive(GridCell cell, CellActionType actionType, out bool isActive)
        {
            if( CellAction.IsPassive(actionType) )
            {
                isActive = true;
                return GetNonExclusiveCellAction(cell, actionType);
            }

            return GetExclusiveCellActionActiveOrInactive(cell, actionType, out isActive);
        }

        /// <summary>
        /// CellActionType.None works as a wildcard and returns whatever head action the cell holds.
        /// Child actions are never examined.
        /// </summary>
        public CellAction GetExclusiveCellAction(GridCell cell, CellActionType actionType = CellActionType.None)
        {
            CellAction  action;
            if( !m_exclusiveCellActions.TryGetValue(cell, out action) )
                return null;

            return actionType == CellActionType.None || action.CellActionType == actionType ? action : null;
        }

        /// <summary>
        /// Walks from the head through ChildAction and returns the first action of the requested
        /// type. isActive stays true only if that match is the head. For example, with head A and
        /// child B, asking for B returns B with isActive false, and asking for a type not in the
        /// chain returns null with isActive false.
        /// </summary>
        private CellAction GetExclusiveCellActionActiveOrInactive(GridCell cell, CellActionType actionType, out bool isActive)
        {
            isActive = false;
            CellAction  action;
            if( m_exclusiveCellActions.TryGetValue(cell, out action) )
            {
                // Only the outermost action counts as active, chained child actions are inactive
                isActive = true;
                for( ; action != null ; action = action.ChildAction )
                {
                    if( action.CellActionType == actionType )
                        return action;
                    isActive = false;
                }
            }
            return null;
        }

        /// <summary>
        /// Every match overwrites found, so when a cell holds several actions of one type the last
        /// one in the list is returned.
        /// </summary>
        public CellAction GetNonExclusiveCellAction(GridCell cell, CellActionType actionType)
        {
            List<CellAction>  cellActions;
            if( !m_nonExclusiveCellActions.TryGetValue(cell, out cellActions) )
                return null;

            CellAction  found = null;
            foreach( CellAction action in cellActions )
            {
                if( action.CellActionType == actionType )
                    found = action;
            }
            return found;
        }

        /// <summary>
        /// Unlike GetCellAction, the exclusive branch walks the whole child chain, so the timer of
        /// a queued child action can be returned here.
        /// </summary>
        public EventTimer GetCellActionTimer(GridCell cell, CellActionType actionType)
        {
            if( CellAction.IsPassive(actionType) )
            {
                CellAction  action = GetNonExclusiveCellAction(cell, actionType);
                return action != null ? action.EventTimer : null;
            }

            CellAction  exclusiveAction;
            // On a miss TryGetValue leaves exclusiveAction null, so the loop is skipped and the
            // method returns null.
            m_exclusiveCellActions.TryGetValue(cell, out exclusiveAction);
            for( ; exclusiveAction != null ; exclusiveAction = exclusiveAction.ChildAction )
            {
                if( exclusiveAction.CellActionType == actionType )
                    return exclusiveAction.EventTimer;
            }
            return null;
        }

        /// <summary>
        /// Builds a new list on every call, so callers may add to it. GetBestCraftingBlacksmith
        /// appends to the result this way. Passing None returns every non-exclusive action on the
        /// cell.
        /// </summary>
        public List<CellAction> GetNonExclusiveCellActions(GridCell cell, CellActionType actionType = CellActionType.None)
        {
            List<CellAction>  result = new List<CellAction>();
            List<CellAction>  cellActions;
            if( m_nonExclusiveCellActions.TryGetValue(cell, out cellActions) )
            {
                foreach( CellAction action in cellActions )
                {
                    if( actionType == CellActionType.None || action.CellActionType == actionType )
                        result.Add(action);
                }
            }
            return result;
        }

        /// <summary>
        /// A null cell means search the whole realm. Passive types are collected from every
        /// per-cell list, and other types only from exclusive head actions.
        /// </summary>
        public List<CellAction> GetCellActions(GridCell cell, CellActionType actionType)
        {
            if( cell == null )
            {
                List<CellAction>  allActions = new List<CellAction>();
                if( CellAction.IsPassive(actionType) )
                {
                    foreach( List<CellAction> cellActions in m_nonExclusiveCellActions.Values )
                    {
                        foreach( CellAction action in cellActions )
                        {
                            if( action.CellActionType == actionType )
                                allActions.Add(action);
                        }
                    }
                }
                else
                {
                    foreach( CellAction action in m_exclusiveCellActions.Values )
                    {
                        if( action.CellActionType == actionType )
                            allActions.Add(action);
                    }
                }
                return allActions;
            }

            CellAction  exclusiveAction;
            // For a specific cell, a matching exclusive head is returned alone. Otherwise the
            // search falls through to the cell's non-exclusive list, which for a non-passive type
            // usually gives an empty list.
            if( m_exclusiveCellActions.TryGetValue(cell, out exclusiveAction) && exclusiveAction.CellActionType == actionType )
                return new List<CellAction> { exclusiveAction };

            return GetNonExclusiveCellActions(cell, actionType);
        }

        /// <summary>
        /// Looks only at head actions across all cells. Chained children of the requested type are
        /// not included.
        /// </summary>
        public List<CellAction> GetExclusiveCellActionsOfType(CellActionType actionType)
        {
            List<CellAction>  result = new List<CellAction>();
            foreach( CellAction action in m_exclusiveCellActions.Values )
            {
                if( action.CellActionType == actionType )
                    result.Add(action);
            }
            return result;
        }

        public bool IsCellInvolvedInAction(GridCell cell, CellActionType actionType)
        {
            return GetCellActionsInvolving(cell, actionType).Count > 0;
        }

        /// <summary>
        /// Matches by InvolvesCell instead of by the cell an action is stored under, so an action
        /// on another cell that involves this one is included. None searches both maps, a passive
        /// type searches only the lists, and any other type searches only the exclusive heads.
        /// </summary>
        public List<CellAction> GetCellActionsInvolving(GridCell cell, CellActionType actionType = CellActionType.None)
        {
            List<CellAction>  result = new List<CellAction>();
            bool  anyType = actionType == CellActionType.None;
            // With None, anyType short-circuits this to false, so the exclusive scan below runs
            // and the non-exclusive scan runs because anyType is true.
            bool  passive = !anyType && CellAction.IsPassive(actionType);

            if( !passive )
            {
                foreach( CellAction action in m_exclusiveCellActions.Values )
                {
                    if( (anyType || action.CellActionType == actionType) && action.InvolvesCell(cell) )
                        result.Add(action);
                }
            }

            if( anyType || passive )
            {
                foreach( List<CellAction> cellActions in m_nonExclusiveCellActions.Values )
                {
                    foreach( CellAction action in cellActions )
                    {
                        if( (anyType || action.CellActionType == actionType) && action.InvolvesCell(cell) )
                            result.Add(action);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// With a null cell, counts matching actions across the whole realm. For a passive type on
        /// a given cell, only that cell's own list is scanned, filtered by InvolvesCell. For an
        /// exclusive type, every head is scanned, so heads stored on other cells that involve this
        /// cell are counted too.
        /// </summary>
        public int CellActionCount(GridCell cell, CellActionType actionType)
        {
            int  count = 0;
            if( CellAction.IsPassive(actionType) )
            {
                if( cell == null )
                {
                    foreach( List<CellAction> cellActions in m_nonExclusiveCellActions.Values )
                    {
                        foreach( CellAction action in cellActions )
                        {
                            if( action.CellActionType == actionType )
                                ++count;
                        }
                    }
                }
                else if( m_nonExclusiveCellActions.ContainsKey(cell) )
                {
                    foreach( CellAction action in m_nonExclusiveCellActions[cell] )
                    {
                        if( action.CellActionType == actionType && action.InvolvesCell(cell) )
                            ++count;
                    }
                }
            }
            else
            {
                foreach( CellAction action in m_exclusiveCellActions.Values )
                {
                    if( action.CellActionType == actionType && (cell == null || action.InvolvesCell(cell)) )
                        ++count;
                }
            }
            return count;
        }

        /// <summary>
        /// None asks whether the cell has any action at all. Otherwise the type chooses the map,
        /// and exclusive types are matched anywhere in the child chain.
        /// </summary>
        public bool CellHasActionActiveOrInactive(GridCell cell, CellActionType actionType = CellActionType.None)
        {
            if( actionType == CellActionType.None )
                return CellHasNonExclusiveAction(cell, actionType) || CellHasExclusiveActionActiveOrInactive(cell, actionType);

            if( CellAction.IsPassive(actionType) )
                return CellHasNonExclusiveAction(cell, actionType);

            return CellHasExclusiveActionActiveOrInactive(cell, actionType);
        }

        /// <summary>
        /// Same split as CellHasActionActiveOrInactive, but exclusive types must match the head
        /// action, because only the head counts as active.
        /// </summary>
        public bool CellHasActiveAction(GridCell cell, CellActionType actionType = CellActionType.None)
        {
            if( actionType == CellActionType.None )
                return CellHasNonExclusiveAction(cell, actionType) || CellHasExclusiveActiveAction(cell, actionType);

            if( CellAction.IsPassive(actionType) )
                return CellHasNonExclusiveAction(cell, actionType);

            return CellHasExclusiveActiveAction(cell, actionType);
        }

        /// <summary>
        /// Checks the head only. None returns true if the cell holds any exclusive action.
        /// </summary>
        protected bool CellHasExclusiveActiveAction(GridCell cell, CellActionType actionType = CellActionType.None)
        {
            CellAction  action;
            if( !m_exclusiveCellActions.TryGetValue(cell, out action) )
                return false;

            return actionType == CellActionType.None || action.CellActionType == actionType;
        }

        /// <summary>
        /// None returns true on any exclusive entry. A specific type may match the head or any
        /// chained child.
        /// </summary>
        public bool CellHasExclusiveActionActiveOrInactive(GridCell cell, CellActionType actionType = CellActionType.None)
        {
            CellAction  action;
            if( !m_exclusiveCellActions.TryGetValue(cell, out action) )
                return false;

            if( actionType == CellActionType.None )
                return true;

            for( ; action != null ; action = action.ChildAction )
            {
                if( action.CellActionType == actionType )
                    return true;
            }
            return false;
        }

        /// <summary>
        /// With None this returns true as soon as the cell has an entry in the map, whatever the
        /// list holds.
        /// </summary>
        private bool CellHasNonExclusiveAction(GridCell cell, CellActionType actionType = CellActionType.None)
        {
            List<CellAction>  cellActions;
            if( !m_nonExclusiveCellActions.TryGetValue(cell, out cellActions) )
                return false;

            if( actionType == CellActionType.None )
                return true;

            foreach( CellAction action in cellActions )
            {
                if( action.CellActionType == actionType )
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Reports only the exclusive head action. A cell without one gives 0 progress, 0 seconds
        /// remaining and type None. Passive actions are never reported here.
        /// </summary>
        public float CellActionProgress(GridCell cell, out CellActionType cellActionType, out float timeRemaining)
        {
            CellAction  action;
            if( m_exclusiveCellActions.TryGetValue(cell, out action) && action != null )
            {
                timeRemaining = action.TimeRemaining;
                cellActionType = action.CellActionType;
                return action.Progress;
            }

            timeRemaining = 0f;
            cellActionType = CellActionType.None;
            return 0f;
        }

        /// <summary>
        /// Scans the whole grid on every read and counts unlocked crop cells that are not decaying.
        /// </summary>
        public int                                   IrrigatedFieldsCount
        {
            get
            {
                int       count = 0;
                foreach( GridCell cell in HexGrid.Cells )
                {
                    if( cell.IsUnlocked && cell.IsCropType && !cell.IsBeingDecayed)
                        ++count;
                }
                return count;
            }
        }

        /// <summary>
        /// Counts unlocked town buildings other than the base whose neighbour bonus has a type and
        /// a positive amount. A typed bonus of 0 does not count.
        /// </summary>
        public int TownBuildingsWithNeighbourBonusesCount
        {
            get { int count = 0;
                foreach (GridCell cell in HexGrid.Cells)
                {
                    if (!cell.IsUnlocked || !cell.IsNonBaseTown)
                        continue;
                    int bonus = 0;
                    if (NeighboursBonus.Calculate(cell, out bonus) != NeighboursBonusType.None && bonus > 0)
                        ++count;

                }

                return count;

            }
        }
         /// <summary>
         /// Maps the number of open regions to the renown gate for the next one. For example, 3
         /// open regions require Region4Renown. Any count outside 1 to 5 returns
         /// GatedContentType.Count, which HasRequiredRenownToOpenNextRegion reads as no next region
         /// to open.
         /// </summary>
         public GatedContentType RequiredRenownToOpenNextRegion
     
        { get {
                switch (this.RegionGrid.OpenCount)
                {
                    case 1: return GatedContentType.Region2Renown;
                    case 2: return GatedContentType.Region3Renown;
                    case 3: return GatedContentType.Region4Renown;
                    case 4: return GatedContentType.Region5Renown;
                    case 5: return GatedContentType.Region6Renown;
                    default: return GatedContentType.Count;

                }
            }
        }

        /// <summary>
        /// False when there is no next region. Otherwise true only once the required renown content
        /// is unlocked.
        /// </summary>
        public bool HasRequiredRenownToOpenNextRegion
        {
            get
            {
                var  required = RequiredRenownToOpenNextRegion;
                return required != GatedContentType.Count && m_gatedContent.IsUnlocked(required);

               
            }
        }

        /// <summary>
        /// Adds the base construction cost and each upgrade tier the building has passed through,
        /// then scales the total. For example, a tier-2 building adds upgrade costs for tiers 0 and
        /// 1. With a 10 percent economic advisor effect the total is multiplied by 0.6 instead of
        /// 0.5.
        /// </summary>
        public ConstructionCost GetDemolishRefund(GridCell cell)
        // The refund is half the cost to construct, scaled by upgrades and the advisor
        {
            // The economic advisor percentage is added to the base half. 0 when no advisor is
            // active.
            float advisorPercent = HasActiveAdvisor ? BattleSystemSettings.AdvisorEffectPercentages[(int)AdvisorEffectType.Economic] / 100f : 0f;

            ConstructionCost   refund = GetConstructionCost(cell.CellType);
            if (refund != null)// For buildings like bridges and dams with no construction cost, there is nothing to refund
            {
                int   numUpgrades = cell.Tier;

                // One rank of a building with this master's effect was not paid for, so one fewer
                // upgrade tier is refunded. Math.Max keeps the count at zero for a tier-0
                // building.
                if( cell.AssignedMasterEffectType == MasterEffectType.IncreasedBuildingRank )
                {
                    numUpgrades = Math.Max(0, numUpgrades-1);
                }

                for (int i = 0; i < numUpgrades; ++i)
                {
                    ConstructionCost   upgradeCostForTier = GetUpgradeCost(cell.CellType, i);
                    if (upgradeCostForTier != null)
                        refund += upgradeCostForTier;
                }
            }	

            // A type with no construction cost gives an empty cost rather than null, so callers
            // can always use the result.
            return refund != null ? refund * (.5f + advisorPercent) : new ConstructionCost();
        }

        /// <summary>
        /// Only military units are restricted: the unit must have a gold purchase cost and must not
        /// hit the unique-unit limit. Every other crafting item type is always allowed.
        /// </summary>
        public bool CanCraftItem(CraftingItemType itemType, UnitType unitType = default(UnitType))
        {
            if (itemType == CraftingItemType.MilitaryUnit)
            {
                return IsPremiumMilitaryUnit(unitType) && !MilitaryUnitLimitReached(unitType);
            }
            return true;
        }

        /// <summary>
        /// Collects blacksmiths in castle towns that are finished, active and fully staffed. If any
        /// of them has military workers, only those stay in the running. Each candidate then gets a
        /// score, and the highest scoring blacksmith is returned. The result is null when no
        /// blacksmith qualifies.
        /// </summary>
        public GridCell GetBestCraftingBlacksmith()
        {
            List<GridCell> blacksmiths = new List<GridCell>();
            foreach (GridCell castleCell in m_constructedCastles)
            {
                List<GridCell> townBuildingCells = castleCell.FindCastlesTownBuildingCells(true);
                foreach (GridCell townCell in townBuildingCells)
                {
                    if (townCell.IsBlacksmith && !townCell.IsBeingConstructed && townCell.Active && townCell.IsFullyStaffed)
                    {
                        blacksmiths.Add(townCell);
                    }
                }
            }

            // One blacksmith with military workers is enough to switch the selection to
            // military-staffed blacksmiths only.
            bool usingMilitary = false;
            foreach (GridCell bs in blacksmiths)
            {
                if (bs.MilitaryWorkerCount > 0)
                {
                    usingMilitary = true;
                    break;
                }
            }

            if (usingMilitary)
            {
                // Iterates over a copy, so removing from the list does not disturb the
                // enumeration.
                GridCell[] bsCells = blacksmiths.ToArray();
                foreach (GridCell bs in bsCells)
                {
                    if (bs.MilitaryWorkerCount == 0)
                    {
                        blacksmiths.Remove(bs);
                    }
                }
            }

            GridCell bestVendor = null;
            // Starting from the lowest float means the first candidate always takes the lead.
            float lifetime_best = Single.MinValue;
            foreach (GridCell vendor in blacksmiths)
            {
                List<CellAction> workerActions = GetCellActions(vendor, CellActionType.WorkerLifetime);
                workerActions.AddRange(GetCellActions(vendor, CellActionType.SkilledWorkerLifetime));

                // Each military worker adds 1,000,000, which outweighs any realistic remaining
                // lifetime, and then the worker lifetimes are added on top. For example, 1
                // military worker, a worker with 200 s left and a skilled worker with 30 s left
                // score 1,000,000 + 200 + 300 = 1,000,500.
                float sum = vendor.MilitaryWorkerCount * 1000000f;
                foreach (CellAction wr in workerActions)
                {
                    float multiplier = wr.CellActionType == CellActionType.SkilledWorkerLifetime ? WorkerToSkilledWorkerExchangeRate : 1;
                    sum += wr.TimeRemaining * multiplier;
                }
                if (sum > lifetime_best)
                {
                    lifetime_best = sum;
                    bestVendor = vendor;
                }
            }
            return bestVendor;
        }

        /// <summary>
        /// Runs the checks in a fixed order and returns the message for the first one that fails.
        /// None means a duel can be requested. The Dueling gate and a selected friend come first.
        /// Note that a friend with status RequestSource yields the RequestTarget message, and the
        /// reverse.
        /// </summary>
        public LocalizedStringID GetFriendlyDuelRequestProblem(FriendDetails friend = null)
        {
            if (!this.GatedContent.IsUnlocked(GatedContentType.Dueling))
                return LocalizedStringID.Unlock_Requirement_Honour;

            if (friend == null)
                return LocalizedStringID.Friends_Message_SelectFriend;

            int requiredLevel;
            // The friend's honour is converted to a lord level with this realm's honour table and
            // compared with the level that unlocks dueling.
            this.GatedContent.UnlockRequirementsInfo(GatedContentType.Dueling, out requiredLevel);

            if( GetLordLevelFromHonor(friend.Honour) < requiredLevel )
                return LocalizedStringID.FriendlyDuel_Message_LockedDuels;

            if (friend.Status == FriendStatus.InBattle)
                return LocalizedStringID.FriendlyDuel_Message_InBattle;

            if (friend.Status == FriendStatus.RequestSource)
                return LocalizedStringID.FriendlyDuel_Message_RequestTarget;

            if (friend.Status == FriendStatus.RequestTarget)
                return LocalizedStringID.FriendlyDuel_Message_RequestSource;

            if (friend.Status != FriendStatus.InRealm)
                return LocalizedStringID.FriendlyDuel_Message_Offline;

            // The player's own army readiness is checked last, and its specific problem is passed
            // through.
            if (!ArmyCanGoToBattle)
                return GetArmyCannotGotoBattleProblem();

            return LocalizedStringID.None;
        }
        /// <summary>
        /// Scans the honour reward levels in ascending order for the first content reward that
        /// grants a master able to occupy this structure type. Returns that level 1-based with the
        /// master in the out parameter, so a reward at index 3 returns 4. Returns 0 with
        /// MasterType.None when no level qualifies.
        /// </summary>
        public int HonorLevelForStructuresFirstMaster(GridCellType structureType, out MasterType firstMasterType)
        {
            firstMasterType = MasterType.None;
            var honourLevels = BattleSystemSettings.HonorLevelRewards;
            for (int level = 0; level < honourLevels.Length; ++level)
            {
                // Levels that have no content rewards are skipped.
                if (honourLevels[level].ContentRewards == null)
                    continue;
                foreach (GatedContentType ct in honourLevels[level].ContentRewards)
                {
                    MasterType newMaster = KingdomsRealm.GatedContent.ContentToMasterType(ct);
                    if (newMaster != MasterType.None)
                    {
                        BattleSystemSetup.MasterDetails masterDetails = BattleSystemSettings.GetMasterDetailsByType(newMaster);
                        if (masterDetails.CanOccupyBuilding(structureType))
                        {
                            firstMasterType = newMaster;
                            return level + 1 ;
                        }
                    }
                }
            }
            return 0;

        }
        
        

        /// <summary>
        /// Counts the directions a path could still be extended in. Null cells and cells that are
        /// not paths give 0.
        /// </summary>
        public int PathExtensionsCount(GridCell path)
        {
            if( path == null || !path.IsPathType )
                return 0;
              
            var allPossibleDirections = path.CalculatePossiblePathDirections(false);
            return allPossibleDirections.Count;
        }

        public HeroCategoryDetails GetHeroCategoryDetails(HeroType heroType )
        {
            return m_heroesCategoriesDetails.GetHeroCategoryDetails(heroType);
        }

        public int GetRemainingHoursInDecade()
        {
            return m_heroesCategoriesDetails.RemainingHoursInDecade;
        }

        /// <summary>
        /// Returns null in the base class. Subclasses that override it produce the formatted
        /// message.
        /// </summary>
        public virtual string FormatPlayerActionError(PlayerActionEvaluator actionEvaluator, LocalizedStringID label, params object[] data)
        {
            return null;
        }

        /// <summary>
        /// Cells not connected to a town have no castle walls to report and give 0.
        /// </summary>
        public int TownCastlesRemainingWallCount(GridCell cell)
        {
           if( !cell.IsConnectedTown )
               return 0;

           return cell.TownCastleCell.TownWallsRemaining;
        }
        /// <summary>
        /// Exactly these four types are capped at CommonResourceLimit by AddPlayerResource.
        /// </summary>
        public bool IsCommonResource(ResourceType resource)
        {
            return resource == ResourceType.Silver ||
                   resource == ResourceType.Stone ||
                   resource == ResourceType.Wood ||
                   resource == ResourceType.Food;
        }

        public int LordLevel {
            get {
                return GetLordLevelFromHonor(m_lordHonor);     
                    }
        }
        /// <summary>
        /// Counts how many honour thresholds, from the first, the honour meets, which assumes
        /// RequiredHonor rises with the level. For thresholds 0, 100, 250, an honour of 120 passes
        /// the first two and gives level 2. An honour at or above the last threshold gives the
        /// table length.
        /// </summary>
        public int GetLordLevelFromHonor(int honor)
        {
            int level = 0;
            while (level < BattleSystemSettings.HonorLevelRewards.Length &&
                honor >= BattleSystemSettings.HonorLevelRewards[level].RequiredHonor)
            {
                ++level;
            }
            return level;
        }

        /// <summary>
        /// Fraction of the way from the current level's threshold to the next one. With thresholds
        /// 0, 100, 250 and honour 120, the level is 2, so (120 − 100) / (250 − 100) ≈ 0.13. At the
        /// top level, past the last threshold, it returns 0.
        /// </summary>
        public float GetLordLevelProgress(int honor)
        {
            int level = GetLordLevelFromHonor(honor);

            var rewards = BattleSystemSettings.HonorLevelRewards;

            if (level > rewards.Length - 1)
                return 0;

            return (float)(honor - rewards[level - 1].RequiredHonor) / (float)(rewards[level].RequiredHonor - rewards[level - 1].RequiredHonor);
        }

        /// <summary>
        /// Delegates to MilitaryConfig with the current battle settings. GetBattleReward uses the
        /// result to choose the silver reward.
        /// </summary>
        public int ArmyRank
        {
			get { return MilitaryConfig.GetArmyRank(BattleSystemSettings); }
        }

        /// <summary>
        /// Built on every read from the assigned masters. IsMasterEffectGlobal throws for any
        /// effect type it does not list, so a new master effect must be added there before it can
        /// be assigned.
        /// </summary>
        public List<MasterEffectType> ActiveGlobalMasterEffects
        {
            get
            {
                List<MasterEffectType> list = new List<MasterEffectType>();
                foreach(KeyValuePair<MasterType, AssignedMasterDetails> kvp in AssignedMasters)
                {
                    BattleSystemSetup.MasterDetails masterDetails = BattleSystemSettings.GetMasterDetailsByType(kvp.Key);
                    if(IsMasterEffectGlobal(masterDetails.EffectType))
                    {
                        list.Add(masterDetails.EffectType);
                    }
                }
                return list;
            }
        }
        /// <summary>
        /// Null when the master type is not assigned. Otherwise the cell at the stored coordinates.
        /// </summary>
        public GridCell MastersAssignedCell(MasterType masterType)
        {
            if (AssignedMasters.ContainsKey(masterType))
            {
                var details = AssignedMasters[masterType];

                return HexGrid.GetCell(details.CellX, details.CellY);
            }
            return null;
        }

        /// <summary>
        /// Applies only when both cells are bridges. A pair counts as misaligned if either bridge's
        /// PathDirection matches neither direction between the two cells. Null cells or cells that
        /// are not bridges always give false.
        /// </summary>
        public bool AreCellsMisalignedBridges(GridCell cellA, GridCell cellB)
        {
            if (cellA != null && cellB != null)
            {
                if (cellA.IsBridge == true && cellB.IsBridge == true)
                {
                    if(cellA.PathDirection != cellA.DirectionTo(cellB, false) && cellA.PathDirection != cellB.DirectionTo(cellA, false))
                        return true;

                    if(cellB.PathDirection != cellB.DirectionTo(cellA, false) && cellB.PathDirection != cellA.DirectionTo(cellB, false))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns 0 unless the castle is in the connection map and its own town has a working
        /// tavern, meaning one that is unlocked, not ruined, and producing or upgrading. It then
        /// counts every working tavern in the other connected towns, not the towns themselves. For
        /// example, three connected towns with two working taverns each would give 6, which is
        /// capped at 5.
        /// </summary>
        public int TownsTavernConnectionCount(GridCell townCastle)
        {
            int result = 0;
            if ( townCastle != null  && m_castleConnectionLists.ContainsKey(townCastle))
            {
                bool townCastleHasTavernWorking = false;

                List<GridCell> castleCellList = townCastle.FindCastlesTownBuildingCells(false);
                foreach( var castleCell in castleCellList )
                {
                    if( castleCell.LockType == GridCellLockingType.Unlocked && castleCell.IsTavern && !castleCell.IsRuined && 
						(castleCell.IsBeingUpgraded || castleCell.IsProducing))
                    {
                        townCastleHasTavernWorking = true;
                        break;
                    }
                }
                if (townCastleHasTavernWorking)
                {
                    List <GridCell>  connectionList = m_castleConnectionLists[townCastle];
                    foreach( var otherCell in connectionList )
                    {
                        if (otherCell == townCastle)
                            continue;
						
                         castleCellList = otherCell.FindCastlesTownBuildingCells(false);
                        foreach (var castleCell in castleCellList)
                        {
                            if (castleCell.LockType == GridCellLockingType.Unlocked && castleCell.IsTavern && !castleCell.IsRuined &&
						                                (castleCell.IsBeingUpgraded || castleCell.IsProducing))
                            {
                                result = Math.Min(MaxTavernConnections, result+1);
								if(result >= MaxTavernConnections) 
									return result;
                            }
                        }
                    }
                }
            }

            return result;
        }

		/// <summary>
		/// Checks run in order, and the first failure decides the result. Rank index 2 is the top.
		/// Next come enough experience for the current rank, then a building tier above the rank,
		/// then the minimum stat upgrades. A militia unit with no cell is limited by the highest
		/// castle tier instead: rank 1 with a tier-2 castle is possible, while rank 2 would be
		/// blocked.
		/// </summary>
		public BattleSystemSetup.CanUpgradeMessageType CanUnitUpgradeRank(MilitaryConfig.Unit unit)
		{
			if (unit.RankIndex >= 2 )
			{
				return BattleSystemSetup.CanUpgradeMessageType.MaxedOut;
			}

			if ( unit.Experience < BattleSystemSettings.GetUpgradeRankExperienceCost(unit.RankIndex))
			{
				return BattleSystemSetup.CanUpgradeMessageType.InsufficientExperience; 
			}

			// A unit with no cell is detached unless it is militia.
			GridCell cell = HexGrid.GetCell(unit.GridCellX, unit.GridCellY);
			if (cell == null)
			{
				if (!unit.IsMilitia)
				{
					return BattleSystemSetup.CanUpgradeMessageType.Detached; //detached
				}				
				else
				{
					int tier = 0;
					foreach (GridCell c in CastleCells)
					{
						if (c.Tier > tier)
							tier = c.Tier;
					}
					return unit.RankIndex < tier ? BattleSystemSetup.CanUpgradeMessageType.Possible : BattleSystemSetup.CanUpgradeMessageType.NeedToLevelUpBuilding; //otherwise their rank is their castle rank
				}
			}
			else
				if (unit.RankIndex >= HexGrid.GetCell(unit.GridCellX, unit.GridCellY).Tier )
				{
					return BattleSystemSetup.CanUpgradeMessageType.NeedToLevelUpBuilding;
				}

			// A positive value means some stat still needs upgrades before the rank can be raised.
			if (BattleSystemSetup.MinimumStatBeforeUpgradingRank(unit) > 0)
			{
				return BattleSystemSetup.CanUpgradeMessageType.NeedToReachMinimumStatUpgrades;
			}

			return BattleSystemSetup.CanUpgradeMessageType.Possible;
		}
		/// <summary>
		/// Returns the cell containing a structure capable of adding the given power type.
		/// </summary>
		/// <returns>The cell with power.</returns>
		/// <param name="power">Power.</param>
		public GridCell GetCellWithPower(PowerType power)
		{
            // Returns the first cell in grid enumeration order whose structure provides this
            // power, or null when none does.
            foreach(GridCell cell in HexGrid.Cells )
            {
                if (cell.Structure != null && cell.Structure.HasPower() && cell.Structure.GetPower() == power)
				{
					return cell;
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the current army details
		/// </summary>
		/// <returns>The current region battle army.</returns>
		public string GetCurrentRegionBattleArmy()
		{
			// Builds a name from the region progress index plus 2, so progress index 0 gives
			// "Region2Army".
			return "Region" + (m_regionGrid.ProgressIndex + 2) + "Army";
		}

		/// <summary>
		/// True if an army can go to battle
		/// </summary>
		/// <value><c>true</c> if army can go to battle; otherwise, <c>false</c>.</value>
		public bool ArmyCanGoToBattle
		{
			get
			{
				// True exactly when GetArmyCannotGotoBattleProblem reports no problem.
				return GetArmyCannotGotoBattleProblem() == LocalizedStringID.None;
			}
		}

		/// <summary>
		/// True if the unit is supported in its rank
		/// </summary>
		/// <returns><c>true</c> if is unit supported the specified unit; otherwise, <c>false</c>.</returns>
		/// <param name="unit">Unit.</param>
		public bool IsUnitSupported(MilitaryConfig.Unit unit)
		{
            // A disconnected unit is never supported. A unit not on the grid is supported, and a
            // unit in a cell is supported while the building tier is at least its rank.
            if (unit.IsDisconnected)
                return false;

			GridCell gridCell = HexGrid.GetCell(unit.GridCellX, unit.GridCellY);
            if (gridCell == null)
                return true;
            return gridCell.Tier >= unit.RankIndex;
		}
		/// <summary>
		/// Gets the cost of unlocking the specific crest element
		/// </summary>
		/// <returns>The crest attribute unlock cost.</returns>
		/// <param name="attribute">Attribute.</param>
		/// <param name="index">Index.</param>
		public int GetCrestAttributeUnlockCost(CrestAttributeType attribute, int index, out GatedContentType requiredContent)
		{
            // Defaults to GatedContentType.Count and keeps that value on every path except the
            // gated-cost branch below.
            requiredContent = GatedContentType.Count;
            if (index < 0)
				return 0;

			// Builds a GoldCostType enum name from a prefix, an attribute segment and the 1-based
			// index as two digits. Emblem at index 4 gives "CR_Crest_05". Both colour attributes
			// and the emblem colour share the "Colour_" segment, so they share cost entries.
			string txt = "CR_";
			const string paddingInt = "D2";
			switch (attribute)
			{
				case CrestAttributeType.Background:
					txt += "Charge_";
					break;
				case CrestAttributeType.PrimaryColour:
					txt += "Colour_";
					break;
				case CrestAttributeType.SecondaryColour:
					txt += "Colour_";
					break;
				case CrestAttributeType.Emblem:
					txt += "Crest_";
					break;
				case CrestAttributeType.EmblemColour:
					txt += "Colour_";
					break;
				case CrestAttributeType.Layout:
					txt += "Position_";
					break;
				default:
					return 0;
			}
		    // "D2" zero-pads to two digits, so index 0 becomes "01".
		    txt += (index + 1).ToString(paddingInt);

			try
			{
				// Enum.Parse throws for a name with no matching GoldCostType, and the catch below
				// turns that into a cost of 0.
				GoldCostType type = (GoldCostType)System.Enum.Parse(typeof(GoldCostType), txt);
				int goldCost =	GetGoldCost(type);
                // When GetGoldCost returns 77, the gold price is not used. The item instead costs
                // 0 if its matching gated content is unlocked, and -1 otherwise. requiredContent
                // tells the caller which content is meant.
                if( goldCost == 77)
                {
                    requiredContent = GatedContent.GoldCostToContentType(type);
                    if (requiredContent != GatedContentType.Count && GatedContent.IsUnlocked(requiredContent))
                        return 0;
                    return -1;
                }
                return goldCost;
			}
			catch (Exception)
			{
				return 0;
			}
		}

		/// <summary>
		/// Gets the cost of unlocking the provided portrait element
		/// </summary>
		/// <returns>The portrait attribute unlock cost.</returns>
		/// <param name="gender">Gender.</param>
		/// <param name="attribute">Attribute.</param>
		/// <param name="index">Index.</param>
		public int GetPortraitAttributeUnlockCost(GenderType gender, PortraitAttributeType attribute, int index, out GatedContentType requiredContent)
		{
            // Defaults to GatedContentType.Count and keeps that value on every path except the
            // gated-cost branch below.
            requiredContent = GatedContentType.Count;
			if (index < 0)
				return 0;

			// Works like GetCrestAttributeUnlockCost, with two differences. An unknown attribute
			// returns -1 instead of 0. The gender name is inserted for every attribute except
			// Background, so Face for a Male at index 0 gives "Portrait_Face_Male_01".
			string txt = "Portrait_";
			const string paddingInt = "D2";
			switch (attribute)
			{
				// Choosing the gender itself never costs anything.
				case PortraitAttributeType.Gender: 
					return 0;
				case PortraitAttributeType.Background:
					txt += "Background_";
					break;
				case PortraitAttributeType.Clothes:
					txt += "Clothes_";
					break;
				case PortraitAttributeType.Face:
					txt += "Face_";
					break;
				case PortraitAttributeType.FacialHair:
					txt += "FacialHair_";
					break;
				case PortraitAttributeType.HairStyle:
					txt += "Hair_";
					break;
				case PortraitAttributeType.Helmet:
					// The same slot is named differently by gender, so male and female portraits
					// read separate cost entries.
					txt += gender == GenderType.Male ? "Helmet_" : "Hat_";
					break;
				case PortraitAttributeType.HairColour:
					txt += "HairColour_";
					break;
				default:
					return -1;
			}

			if (attribute != PortraitAttributeType.Background)
			{
				txt += gender + "_";
			}
			txt += (index + 1).ToString(paddingInt);

			try
			{
				GoldCostType type = (GoldCostType)System.Enum.Parse(typeof(GoldCostType), txt);
				int goldCost = GetGoldCost(type);
				// The same 77-cost branch as for crests: 0 if the matching content is unlocked,
				// otherwise -1, and requiredContent tells the caller which content.
				if(goldCost == 77)
				{
					requiredContent = GatedContent.GoldCostToContentType(type);
					if(requiredContent != GatedContentType.Count && GatedContent.IsUnlocked(requiredContent))
						return 0;
					return -1;
				}
				return goldCost;
			}
			catch (Exception)
			{
				return 0;
			}
		}

		/// <summary>
		/// True is unit is premium and can be bought with gold
		/// </summary>
		/// <returns><c>true</c> if is premium military unit the specified unitType; otherwise, <c>false</c>.</returns>
		/// <param name="unitType">Unit type.</param>
		public bool IsPremiumMilitaryUnit(UnitType unitType)
		{
			// Premium means the rank-0 setup for the unit type has a purchase cost above zero.
			return MilitaryUnitGoldCost(unitType) > 0;
		}

		public int MilitaryUnitGoldCost(UnitType unitType)
		{
			return BattleSystemSettings.GetUnitSetup(unitType, 0).PurchaseCost;
		}

		/// <summary>
		/// Reads the rank-0 setup for the Unique flag. Only unique units can reach a limit.
		/// </summary>
		public bool MilitaryUnitLimitReached(UnitType unitType)
		{
			// If the unit is unique and we already have it in active config or are crafting it return true
			return (BattleSystemSettings.GetUnitSetup(unitType, 0).Unique && (MilitaryConfig.HasUnit(unitType) || m_craftingManager.IsCraftingUnit(unitType)));
		}

		/// <summary>
		/// Gets the percentage of bonus value for the town facility if fully staffed
		/// </summary>
		/// <returns>The full skilled workers bonus percent.</returns>
		/// <param name="vendorType">Vendor type.</param>
		public float TownVendorFullSkilledWorkersBonus(GridCellType vendorType)
		{
			// Converts the subclass's whole-number percentage to a fraction without checking
			// staffing, so 25 becomes 0.25.
			return FullSkilledWorkersBonusPercent(vendorType) / 100.0f;
		}
	
		/// <summary>
		/// Gets the percentage of bonus value for the town facility if fully staffed
		/// </summary>
		/// <returns>The full skilled workers bonus percent.</returns>
		/// <param name="vendor">Vendor.</param>
		public float TownVendorFullSkilledWorkersBonus(GridCell vendor)
		{
			// Cells that are not town vendors never get the bonus.
			if (!vendor.IsTownVendor)
			{
				return 0f;
			}
			// Skilled and military workers together must cover the whole requirement. For example,
			// 2 ordinary plus 1 skilled required makes 3, which 2 skilled and 1 military meet.
			// Ordinary assigned workers do not count toward it.
			int totalWorkers = vendor.SkilledWorkersAssigned + vendor.MilitaryWorkerCount;
			return totalWorkers >= (vendor.WorkersRequired + vendor.SkilledWorkersRequired) ? FullSkilledWorkersBonusPercent(vendor.CellType) / 100.0f : 0.0f;
		}

		/// <summary>
		/// Gets the fully skilled workers bonus percent for all markets
		/// </summary>
		/// <returns>The percentage bonus.</returns>
		public int MarketExchangeFullSkilledWorkersBonusPercent(List<GridCell> markets = null)
		{
		    // Without an explicit list, the current active markets are used. Each fully staffed
		    // market adds its whole percentage bonus, and the sum is rounded up to an int.
		    if (markets == null)
			    markets = ActiveMarkets;

			float bonusPercent = 0f;
			foreach (GridCell market in markets)
			{
				int totalWorkers = market.SkilledWorkersAssigned + market.MilitaryWorkerCount;
				if (totalWorkers >= (market.WorkersRequired + market.SkilledWorkersRequired))
				{
					bonusPercent += FullSkilledWorkersBonusPercent(market.CellType);
				}
			}
			return (int)Math.Ceiling(bonusPercent);
		}

		/// <summary>
		/// total count of all skilled workers in all markets
		/// </summary>
		/// <returns>The skilled worker count.</returns>
        public int GlobalMarketsSkilledWorkerCount(List<GridCell> markets = null)
		{
			// Sums skilled plus military workers over the cells in the list that are markets.
			// Cells that are not markets are ignored.
			if (markets == null)
				markets = ActiveMarkets;

			int totalWorkerCount = 0;
			foreach (GridCell market in markets)
			{
				if (market.IsMarket)
				{
					totalWorkerCount += (market.SkilledWorkersAssigned + market.MilitaryWorkerCount);
				}
			}
			return totalWorkerCount;
		}

		public bool CanRaiseCell(int x, int y)
		{
			// Indexes the grid array directly, so coordinates outside the grid throw rather than
			// return false.
			return HexGrid.Cells[x, y].CanRaise();
		}

        public virtual void TutorialAddWater()
        {
        }

        public virtual void TutorialClearWater()
        {
        }
		/// <summary>
		/// Calculates the resource exchange amount.
		/// </summary>
		/// <returns>The resource exchange amount.</returns>
		/// <param name="markets">Markets.</param>
		/// <param name="sourceResource">Source resource.</param>
		/// <param name="amount">Amount.</param>
		/// <param name="useBonus">If set to <c>true</c> use bonus.</param>
		public int CalculateResourceExchangeAmount(List<GridCell> markets, ResourceType sourceResource, int amount, bool useBonus)
		{
			// The product is truncated toward zero. At an 85 percent rate, 100 becomes 85 and 7
			// becomes 5, since 5.95 is truncated.
			return (int)(amount * CalculateResourceExchangeRatio(markets, sourceResource, useBonus));
		}
		/// <summary>
		/// Turns the whole-number percentage into a multiplier, so 85 becomes 0.85.
		/// </summary>
		public float CalculateResourceExchangeRatio(List<GridCell> markets, ResourceType sourceResource, bool useBonus)
		{
			return MarketCountExchangeRatePercentage(markets, sourceResource, useBonus) / 100.0f;
		}
		/// <summary>
		/// Gets the market count exchange rate percentage.
		/// </summary>
		/// <returns>The percentage.</returns>
		/// <param name="markets">Markets.</param>
		/// <param name="currency">Currency.</param>
		/// <param name="useBonuses">If set to <c>true</c> use bonuses.</param>
		public int MarketCountExchangeRatePercentage(List<GridCell> markets, ResourceType currency, bool useBonuses)
		{
			// The market count comes from ActiveMarkets, while the optional bonus below is summed
			// over the markets argument.
			int marketCount = ActiveMarkets.Count;
			// The tables start at one market: with none there is no rate.
			if (marketCount == 0)
			{
				return 0;
			}
			bool isCurrencyGold = currency == ResourceType.Gold;
			// Index is the market count minus one, capped at the last index of the gold table. For
			// example, 3 active markets read index 2.
			var exchangeRateIndex = Math.Min(MarketCountGoldExchangeRates.Length - 1, marketCount - 1);
			int percentage = isCurrencyGold ? MarketCountGoldExchangeRates[exchangeRateIndex] : MarketCountExchangeRates[exchangeRateIndex];


			if (useBonuses)
			{
				// Adds the staffing bonus percentage on top of the table percentage, for example
				// 80 + 5 = 85.
				percentage += MarketExchangeFullSkilledWorkersBonusPercent(markets);
			}
			return percentage;
		}

		/// <summary>
		/// Ruined cells are never counted. Locked cells count only when includeLocked is set.
		/// </summary>
		public int GetCellTypeCount(GridCellType type, bool includeLocked = false)	
		{
			int count = 0;
            foreach(GridCell cell in HexGrid.Cells)
            {
				if (cell.CellType == type && !cell.IsRuined)
				{
					if(includeLocked || cell.LockType == GridCellLockingType.Unlocked)
                    	count++;
				}
			}

			return count;
		}

		public int GetCellTypeLimit(GridCellType cellType) 
		{
			int cellCount = int.MaxValue;
			// Types not named here are unlimited.
			switch (cellType)
			{
				// The church limit equals the number of power types, markets use the subclass's
				// city maximum, and knights quarters are fixed at 3.
				case GridCellType.Church: cellCount = MilitaryConfig.PowerTypeCount(); break;
				case GridCellType.Market: cellCount = MaxCityMarkets; break;
				case GridCellType.KnightsQuarters: cellCount = 3; break;
			}

			// Assigned masters add their effect value to the quarry, farm or woodcutter limit. An
			// unlimited type stays unlimited (adding to int.MaxValue would wrap to a negative limit).
			if (cellCount == int.MaxValue)
				return cellCount;
			foreach(KeyValuePair<MasterType, AssignedMasterDetails> kvp in AssignedMasters)
			{
				MasterType type = kvp.Key;
				var details = BattleSystemSettings.GetMasterDetailsByType(type);
				switch (details.EffectType)
				{
					case MasterEffectType.IncreaseQuarryLimit:
						if(cellType == GridCellType.Quarry)
						{
							cellCount += details.EffectValue;
						}
						break;
					case MasterEffectType.IncreaseFarmLimit:
						if (cellType == GridCellType.Farm)
						{
							cellCount += details.EffectValue;
						}
						break;
					case MasterEffectType.IncreaseWoodcutterLimit:
						if (cellType == GridCellType.WoodCutter)
						{
							cellCount += details.EffectValue;
						}
						break;
				}
			}

			return cellCount;
		}

		/// <summary>
		/// Bases are counted with towers because the base is a tall item that blocks, so one tower
		/// with its base counts as 2.
		/// </summary>
		public int EnemyTowerCount
		{
			get
			{
				List<GridCell> allEnemyTowers = HexGrid.GetAllCellsOfType(GridCellType.EnemyTower);
				allEnemyTowers.AddRange(HexGrid.GetAllCellsOfType( GridCellType.EnemyTowerBase )); //also count the base since it's a tall item that blocks
				return allEnemyTowers.Count;
			}
		}
		/// <summary>
		/// Rebuilt on every read. A constructed market counts only while its structure is active,
		/// it is not ruined and it is fully staffed. Exchange rates and market bonuses depend on
		/// this list.
		/// </summary>
		public List<GridCell> ActiveMarkets
        {
			get
			{
				List<GridCell> markets = new List<GridCell>();
				foreach (GridCell cell in m_constructedMarkets)
				{
					if (cell.IsMarket && cell.Structure.Active && !cell.IsRuined && cell.IsFullyStaffed)
					{
						markets.Add(cell);
					}
				}
				return markets;
			}
        }
		
		/// <summary>
		/// True is any of the current castles are within range
		/// </summary>
		/// <returns><c>true</c> if any castle in range the specified from range; otherwise, <c>false</c>.</returns>
		/// <param name="from">From.</param>
		/// <param name="range">Range.</param>
		public bool AnyCastleInRange(GridCell from, int range)
		{
			// The starting cell itself is excluded, so a castle never counts as being in range of
			// itself.
			foreach (GridCell cell in m_constructedCastles)
			{
				if (cell != from && from.DistanceTo(cell) <= range)
				{
					return true;
				}
			}
			return false;
		}

        public int GetResourceAmount(ResourceType resourceType)
        {
           // Returns the raw stored amount for any resource type, including gold, unlike
           // ResourceQuantity.
           return m_playerResources[(int)resourceType];
        }

        public bool IsStructureInUpgradableState(GridCell cell)
        {
            // A structure can be upgraded only when it exists, is of an upgradable type, is in
            // none of the blocked states (flooded, burnt, ruined, or being constructed, demolished
            // or upgraded) and meets its type's conditions. The next tier must also have a
            // non-zero cost that the player can afford.
            if( cell == null || !cell.IsUpgradableType ||
                cell.IsFlooded || cell.IsBurnt || cell.IsBeingBurnt ||
                cell.IsRuined || cell.IsBeingRuined ||
                cell.IsBeingConstructed || cell.IsBeingDemolished || cell.IsBeingUpgraded ||
               !UpgradeConditionsMet(cell) )
                return false;

            ConstructionCost   cost = GetUpgradeCost(cell.CellType,cell.Tier);
            return cost != null && !cost.IsZero && CanAfford(cost);
        }


        /// <summary>
        /// Per-type prerequisites for the next tier. Any type not listed throws, so every type that
        /// IsUpgradableType accepts must appear in this switch.
        /// </summary>
        private  bool UpgradeConditionsMet(GridCell gridCell)
        {
            switch( gridCell.CellType )
            {
                case GridCellType.Base:
                    {
                        // Integer division by 10, so a tier-1 castle needs at least 20 town walls
                        // to reach tier 2, because 20 / 10 = 2 ≥ 1 + 1.
                        bool knightQuartersCC = gridCell.TotalTownWallsCount / 10 >= gridCell.Tier + 1;
                        if (!knightQuartersCC)
                           return false;
                        // A castle also needs connections for its tier of at least tier + 2, for
                        // example 3 at tier 1.
                        bool marketCC = gridCell.CastleConnectionCountForTier >= gridCell.Tier + 2;
                        if (!marketCC)
                            return false;

                        return true;
                    }
                case GridCellType.Farm:
                case GridCellType.WoodCutter:
                case GridCellType.Quarry:
                case GridCellType.SheepFarm:
                case GridCellType.CattleFarm:
                    {
                        return true;
                    }
                case GridCellType.Tavern:
                case GridCellType.Church:
                case GridCellType.Blacksmith:
                case GridCellType.Barracks:
                case GridCellType.ArcheryRange:
                case GridCellType.Stables:
                case GridCellType.KnightsQuarters:
                case GridCellType.Workshop:
                case GridCellType.Harbour:
                    {
                        // A town building cannot rise to its castle's tier. It needs a castle
                        // whose tier is strictly higher than its own.
                        return gridCell.TownCastleCell != null && gridCell.TownCastleCell.Tier > gridCell.Tier;
                    }

            }

            throw new ArgumentOutOfRangeException(gridCell.CellType.ToString());
        }


        /// <summary>
        /// A lighter check than IsStructureInUpgradableState. It looks only at the type, a non-zero
        /// cost and affordability, and ignores the cell's state and the per-type prerequisites.
        /// </summary>
        public bool CanUpgrade(GridCell cell)
        {
            if( cell == null || !cell.IsUpgradableType )
                return false;

            ConstructionCost    cost = GetUpgradeCost(cell.CellType,cell.Tier);
            return !cost.IsZero && CanAfford(cost);
        }
        /// <summary>
        /// False for a null cell, because UpgradeCost returns null for it.
        /// </summary>
        public bool HasUpgradeCost(GridCell cell)
        {
            ConstructionCost   cost = UpgradeCost(cell);
            return  cost != null && !cost.IsZero;
        }
        public ConstructionCost UpgradeCost(GridCell cell)
        {
            if( cell == null )
                return null;

            return GetUpgradeCost(cell.CellType,cell.Tier);
        }

        /// <summary>
        /// The cell must accept the change and the player must afford the type's construction cost.
        /// </summary>
        public bool CanConstruct(GridCell cell,GridCellType cellType, int direction = 0)
        {
            return cell != null && cell.CanChangeToByPlayer(cellType , this, direction) && CanAfford(cellType);
        }

        public int AvailableCattleCount()
        {
            // Each active market allows one cattle purchase. Never negative, even if more cattle
            // were bought than markets are now active.
            return Math.Max(0,m_activeMarkets - m_cattleBought);
        }
        /// <summary>
        /// Cattle first need a free purchase slot. The via cell must then be an active farm of the
        /// matching grazer, and at least one neighbouring cell must be valid pasture. Any other
        /// case returns false.
        /// </summary>
        public bool CanConstructVia(GridCell viaCell, MobileType mobileType)
        {
            GrazerType   grazerType = mobileType == MobileType.Sheep ? GrazerType.Sheep : GrazerType.Cattle;
            if( grazerType == GrazerType.Cattle  &&  AvailableCattleCount() == 0 )
                return false;

            if( viaCell.HasStructure && viaCell.Structure.Active )
            {
                if( mobileType == MobileType.Cattle &&  viaCell.IsCattleFarm || mobileType == MobileType.Sheep && viaCell.IsSheepFarm )
                {
                    List<GridCell>   freeCells = SharedMobile.ValidPastureCells(grazerType,viaCell,new HashSet<GridCell>(viaCell.Neighbours));
                    return freeCells.Count > 0;
                }
            }
            return false;

        }

        /// <summary>
        /// Only these six tradable resources report their amounts. Gold and every other type report
        /// 0 here, so use GetResourceAmount to read gold.
        /// </summary>
        public int ResourceQuantity(ResourceType resource)
        {
            switch (resource)
            {
                case ResourceType.Silver:
                case ResourceType.Food:
                case ResourceType.Stone:
                case ResourceType.Wood:
                case ResourceType.CraftingMaterial:
                case ResourceType.SilverBracelets:
                    return m_playerResources[(int)resource];
                default:
                    return 0;
            }
        }

        public bool HasResourceQuantity(ResourceType resource, int amount)
        {
            return m_playerResources[(int)resource] >= amount;
        }
      
        /// <summary>
        /// True if we have enough gold to heal any wounded units
        /// </summary>
        /// <returns><c>true</c> if has resources to heal all units the specified healSettings; otherwise, <c>false</c>.</returns>
        /// <param name="healSettings">Heal settings.</param>
        public bool HasResourcesToHealAllUnits(BattleSystemSetup.HealSetup healSettings)
		{
			// Compares the player's gold with the rounded cost of healing every wounded available
			// unit.
			int cost = GetHealAllUnitsGoldCost(healSettings);
			return GetResourceAmount(ResourceType.Gold) >= cost;
		}

		/// <summary>
		/// True if we have enough gold to heal any wounded units the specified healSettings
		/// </summary>
		/// <returns><c>true</c> if has resources to heal all the assigned units  healSettings; otherwise, <c>false</c>.</returns>
		/// <param name="healSettings">Heal settings.</param>
		public bool HasResourcesToHealAssignedUnits(BattleSystemSetup.HealSetup healSettings)
		{
			int cost = GetHealAssignedUnitsGoldCost(healSettings);
			return GetResourceAmount(ResourceType.Gold) >= cost;
		}

		/// <summary>
		/// True if there is enough gold to heal the provided unit
		/// </summary>
		/// <returns><c>true</c> if has resources to heal unit the specified healSettings unit; otherwise, <c>false</c>.</returns>
		/// <param name="healSettings">Heal settings.</param>
		/// <param name="unit">Unit.</param>
		public bool HasResourcesToHealUnit(BattleSystemSetup.HealSetup healSettings, MilitaryConfig.Unit unit)
		{
			// A unit that is not wounded costs 0, so this check then always passes.
			int cost = GetHealSingleUnitGoldCost(healSettings, unit.ID);
			return GetResourceAmount(ResourceType.Gold) >= cost;
		}

        public bool HasWoundedAssignedUnits()
        {
			// True as soon as any unit assigned to the army has a healing timer.
			foreach( MilitaryConfig.ArmyUnitConfig armyUnit in MilitaryConfig.GetAssignedUnits())
			{
				if (IsUnitWounded(armyUnit.ID))
				{
					return true;
				}
			}
			return false;
        }

		/// <summary>
		/// True if there are any wounded units
		/// </summary>
		/// <returns><c>true</c> if has wounded units; otherwise, <c>false</c>.</returns>
		public bool HasWoundedUnits()
		{
			foreach( MilitaryConfig.Unit unit in MilitaryConfig.GetAvailableUnits())
			{
				if (IsUnitWounded(unit.ID))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True if there are any wounded units and can be healed using the healSettings.
		/// </summary>
		/// <returns><c>true</c> if can heal all units the specified healSettings; otherwise, <c>false</c>.</returns>
		/// <param name="healSettings">Heal settings.</param>
		public bool CanHealAllUnits(BattleSystemSetup.HealSetup healSettings)
        {
			// Both conditions are needed: there must be someone to heal and enough gold to pay for
			// it.
			return HasWoundedUnits() && HasResourcesToHealAllUnits(healSettings);
        }

		/// <summary>
		/// True if there are any wounded assigned units and they can be healed using healSettings
		/// </summary>
		/// <returns><c>true</c> if can heal assigned units the specified healSettings; otherwise, <c>false</c>.</returns>
		/// <param name="healSettings">Heal settings.</param>
		public bool CanHealAssignedUnits(BattleSystemSetup.HealSetup healSettings)
		{
			return HasWoundedAssignedUnits() && HasResourcesToHealAssignedUnits(healSettings);
		}

		/// <summary>
		/// True if the unit is wounded and can be healed using the healSettings
		/// </summary>
		/// <returns><c>true</c> if can heal unit the specified healSettings unit; otherwise, <c>false</c>.</returns>
		/// <param name="healSettings">Heal settings.</param>
		/// <param name="unit">Unit.</param>
		public bool CanHealUnit(BattleSystemSetup.HealSetup healSettings, MilitaryConfig.Unit unit)
		{
			// A null unit gives false before its ID is read.
			return unit != null && IsUnitWounded(unit.ID) && HasResourcesToHealUnit(healSettings, unit);
		}

		/// <summary>
		/// True is unit is currently wounded
		/// </summary>
		/// <returns><c>true</c> if is unit wounded the specified unitID; otherwise, <c>false</c>.</returns>
		/// <param name="unitID">Unit I.</param>
		public bool IsUnitWounded(int unitID )
        {
			// Walks the keys one by one. The result is the same as a key lookup: true when any
			// healing timer belongs to this ID.
			foreach(int id in UnitsHealingTimers.Keys)
			{
				if (id == unitID)
				{
					return true;
				}
			}

			return false;
        }

		public bool IsArmyWounded()
		{
			// Checks only units assigned to the army. GetArmyCannotGotoBattleProblem uses this to
			// block battle.
			foreach(MilitaryConfig.ArmyUnitConfig unit in MilitaryConfig.GetAssignedUnits())
			{
				if (IsUnitWounded(unit.ID))
				{
					return true;
				}
			}
			return false;
		}

		public GridCell ActiveCraftingCell
		{
			get
			{
				return m_craftingManager.ActiveCraftingCell;
			}
		}

		/// <summary>
		/// Gets the gold cost (at least 1 if any unit is wounded) to heal all wounded assigned units.
		/// </summary>
		/// <returns>The heal assigned units gold cost.</returns>
		/// <param name="healSettings">Heal settings.</param>
		public int GetHealAssignedUnitsGoldCost( BattleSystemSetup.HealSetup healSettings)
		{
			// Adds per-unit costs in thousandths of gold: rank-0 militia use MilitiaCostValue, and
			// any other unit uses RecruitedUnitCostValue at its rank. A total between 0 and 1 is
			// raised to 1, and the total is then rounded. For example, two militia at 300 give
			// 0.6, which becomes 1, while units at 1200 and 800 give exactly 2.
			float cost = 0f;
			foreach( MilitaryConfig.ArmyUnitConfig armyUnit in MilitaryConfig.GetAssignedUnits())
			{
				MilitaryConfig.Unit unit = MilitaryConfig.GetUnit(armyUnit.ID);
				if (IsUnitWounded(unit.ID))
				{
					if(unit.IsMilitia && unit.RankIndex == 0)
					{
						cost += healSettings.MilitiaCostValue / 1000.0f;
					}
					else
					{
						cost += healSettings.RecruitedUnitCostValue[unit.RankIndex] / 1000.0f;
					}
				}
			}

			if (cost > 0 && cost < 1)
				cost = 1;

			return (int)System.Math.Round(cost);
		}

		/// <summary>
		/// Gets the gold cost (at least 1 if any unit is wounded) to heal all wounded available units
		/// </summary>
		/// <returns>The heal units gold cost.</returns>
		/// <param name="healSettings">Heal settings.</param>
		public int GetHealAllUnitsGoldCost(BattleSystemSetup.HealSetup healSettings)
		{
			// Same cost rules as GetHealAssignedUnitsGoldCost, but applied to every available unit
			// instead of only the army's assigned units.
			float cost = 0f;
			foreach (MilitaryConfig.Unit ID in MilitaryConfig.GetAvailableUnits())
			{
				MilitaryConfig.Unit unit = MilitaryConfig.GetUnit(ID.ID);
				if (IsUnitWounded(unit.ID))
				{
					if (unit.IsMilitia && unit.RankIndex == 0)
					{
						cost += healSettings.MilitiaCostValue / 1000.0f;
					}
					else
					{
						cost += healSettings.RecruitedUnitCostValue[unit.RankIndex] / 1000.0f;
					}
				}
			}

			if (cost > 0 && cost < 1)
				cost = 1;

			return (int)System.Math.Round(cost);
		}


		/// <summary>
		/// Gets the heal single unit gold cost.
		/// </summary>
		/// <returns>The heal single unit gold cost.</returns>
		/// <param name="healSettings">Heal settings.</param>
		/// <param name="unitID">Unit I.</param>
		public int GetHealSingleUnitGoldCost(BattleSystemSetup.HealSetup healSettings, int unitID)
		{
			// A flat cost from the heal settings for any wounded unit, and 0 for a unit that is
			// not wounded.
			return IsUnitWounded(unitID) ? healSettings.HealCostForSingleUnit : 0;
		}

		/// <summary>
		/// The unit assigned to the grid cell.  null if there is no unit in the grid cell
		/// </summary>
		/// <returns>The unit in cell.</returns>
		/// <param name="cell">Cell.</param>
		public MilitaryConfig.Unit GetUnitInCell(GridCell cell)
		{
			// Matches by grid coordinates and returns the first available unit found at the cell,
			// or null.
			List<MilitaryConfig.Unit> units = MilitaryConfig.GetAvailableUnits();
			foreach(MilitaryConfig.Unit unit in units)
			{
				if(cell.X == unit.GridCellX && cell.Y == unit.GridCellY)
				{
					return unit;
				}
			}
			return null;
		}
		/// <summary>
		/// Gets a disconnected unit which costs the gridCellType
		/// </summary>
		/// <returns>The disconnected unit of type.</returns>
		/// <param name="cellType">Cell type.</param>
		public MilitaryConfig.Unit GetDisconnectedUnitOfType(GridCellType cellType)
		{
			// Returns the first disconnected available unit whose unit type maps to the given
			// building type.
			foreach(MilitaryConfig.Unit unit in MilitaryConfig.GetAvailableUnits())
			{
				if(unit.IsDisconnected == true && UnitTypeInfo.GetCellTypeFromUnitType(unit.Type) == cellType)
				{
					return unit;
				}
			}
			return null;
		}

        public int TotalTownWallCount
        {
            get
            {
                int count = 0;
                // Adds up the town walls of every castle cell on the grid.
                foreach(GridCell cell in HexGrid.Cells)
                {
                    if(cell.IsCastle)
                        count += cell.TotalTownWallsCount;
                }
                return count;
            }
        }

        /// <summary>
        /// Only quarries have a seasonal extraction modifier, read as a percentage per season, so
        /// 120 becomes 1.2. Every other type returns 1.
        /// </summary>
        public float SeasonalExtractionTimeModifier(SeasonType season, GridCellType cellType)
        {
            switch (cellType)
            {
                case GridCellType.Quarry:   
                    {
                        return SeasonModifiersSetup.QuarryCollectionTimeModifiers[(int)season] / 100.0f;
                    }
                default:
                    {
                        break;
                    }
            }

            return 1f;
        }

        public float SeasonalProductionTimeModifier(GridCellType cellType)
        {
            return SeasonalProductionTimeModifier(cellType, Season);
        }

        /// <summary>
        /// Growth and production tables are indexed by the season's int value and stored as
        /// percentages. The three forest and tree types share one table. Types not listed are
        /// unaffected and return 1.
        /// </summary>
        public float SeasonalProductionTimeModifier(GridCellType cellType, SeasonType season)
        {
            switch(cellType)
            {
                case GridCellType.Crop: 
                    {
                        return SeasonModifiersSetup.CropGrowthTimeModifiers[(int)season] / 100.0f;
                    }
                case GridCellType.PineForest: 
                case GridCellType.DecidForest: 
                case GridCellType.Tree: 
                    {
                    return SeasonModifiersSetup.TreeGrowthTimeModifiers[(int)season] / 100.0f;
                    }
                case GridCellType.Grass:    
                    {
                        return SeasonModifiersSetup.GrassGrowthTimeModifiers[(int)season] / 100.0f;
                    }
                case GridCellType.Tavern:   
                    {
                        return SeasonModifiersSetup.TavernProductionTimeModifiers[(int)season] / 100.0f;
                    }
                case GridCellType.Blacksmith:
                    {
                        return SeasonModifiersSetup.BlacksmithProductionTimeModifiers[(int)season] / 100.0f;
                    }
                default:                    
                    {
                        break;
                    }
            }

            return 1f;

        }

        /// <summary>
        /// Only butchering varies with the current season. Skinning, shearing, trading and any
        /// other action return 1.
        /// </summary>
        public float SeasonalGrazerActionRewardModifier(GrazerActionType actionType)
        {
            switch (actionType)
            {
                case GrazerActionType.Skin:
                case GrazerActionType.Shear:
                case GrazerActionType.Trade:
                    {
                        return 1f;
                    }
                case GrazerActionType.Butcher:
                    {
                        return SeasonModifiersSetup.ButcherCattleModifiers[(int)Season] / 100.0f;
                    }
                default:
                    {
                        break;
                    }

            }
            return 1f;

        }

        public virtual  void SetPlayerResource(ResourceType resourceType, int value)
        {
            // Sets the value directly, with no cap and no capped-resource tracking, unlike
            // AddPlayerResource.
            m_playerResources[(int)resourceType] = value;
        }

        public bool CanAfford(GridCellType cellType)
        {
            return CanAfford(GetConstructionCost(cellType));
        }

        /// <summary>
        /// A null cost counts as affordable. Otherwise the player must have at least the cost
        /// amount of every resource type.
        /// </summary>
        public bool CanAfford(ConstructionCost cost)
        {
            if( cost == null )
                return true;

            for( int r = 0 ; r < RealmManager.ResourceCount ; ++r )
            {
                if( m_playerResources[r] < cost.Amount((ResourceType)r) )
                    return false;
            }

            return true;
        }

        public virtual  bool TryDeductPlayerGold(int cost)
        {
            // The gold amount goes in the first ConstructionCost field and every other resource is
            // 0.
            return TryDeductPlayerResources(new ConstructionCost(cost, 0, 0, 0, 0, 0, 0));
        }
        /// <summary>
        /// All or nothing: nothing is deducted unless every resource is affordable first.
        /// </summary>
        public virtual  bool TryDeductPlayerResources(ConstructionCost cost)
{
    if (!CanAfford(cost))
        return false;

    for (int r = 0; r < RealmManager.ResourceCount; ++r)
        m_playerResources[r] -= cost.Amount((ResourceType)r);

    return true;
}


		/// <summary>
		/// Get the rewards for the provided battle mission at the current difficulty
		/// </summary>
		/// <returns>The battle reward.</returns>
		/// <param name="missionName">Mission name.</param>
		/// <param name="friendlyBattle">Is a friendly so duel so won't award rewards</param>
		/// <param name="battleSystemSettings">System settings</param>
		public BattleReward GetBattleReward(DifficultyType difficulty, bool rewardBonus, string missionName, bool friendlyBattle, BattleSystemSetup battleSystemSettings)
		{
			// Friendly duels give no reward at all.
			if (friendlyBattle)
			{
				return null;
			}

			// A null mission name or "PVP" takes the PVP path. Any other name must resolve to a
			// mission, or the method returns null.
			bool isMission = missionName != null && missionName != "PVP";

			ResourceType type1 = ResourceType.Silver;
			int amount1 = battleSystemSettings.GetSilverReward(ArmyRank, difficulty);
			ResourceType type2 = ResourceType.Count;
			int amount2 = 0;

			if (isMission)
			{
				BattleSystemSetup.MissionSetup missionSetup = battleSystemSettings.GetMission(missionName);
				if (missionSetup == null)
				{
					return null;
				}

				// The mission's resource decides the payout. Silver doubles the base silver. Gold
				// replaces it with a tenth of it, so 150 becomes 15. Any other resource keeps the
				// silver and adds that resource as a second reward of the same amount.
				if(missionSetup.ResourceReward == ResourceType.Silver)
				{
				amount1 *= 2;
				}
				else if(missionSetup.ResourceReward == ResourceType.Gold)
				{
					type1 = ResourceType.Gold;
					type2 = ResourceType.Count;
					amount1 /= 10;
				}
				else
				{
					type2 = missionSetup.ResourceReward;
					amount2 = amount1;
				}
			}
			else
			{
				// PVP silver comes from a table indexed by the 1-based PVP rank, so rank 1 reads
				// entry 0.
				amount1 = BattleSystemSettings.PVPSilverRewards[PVPRank.Rank - 1];
			}


			// The bonus adds a flat 20 to the first reward only, and only when that reward is
			// positive. For example, 15 gold becomes 35.
			if (amount1 > 0 && rewardBonus)
			{
				amount1 = amount1 + 20;
			}

            return new BattleReward()
            {
                Type1 = type1,
                Amount1 = amount1,
                Type2 = type2,
                Amount2 = amount2
            };
		}

        public bool CanAfford(MobileType mobileType)
        {
            return CanAfford(GetConstructionCost(mobileType));
        }
        /// <summary>
        /// Counts every market cell on the grid that is not ruined, including locked or unstaffed
        /// ones, unlike ActiveMarkets.
        /// </summary>
        public int MarketCount
        {
			get
			{
				int count = 0;
				foreach (GridCell cell in HexGrid.Cells)
				{
					if(cell.IsMarket && !cell.IsRuined)
					{
						++count;
					}
				}
				return count;
			}
        }

        /// <summary>
        /// Always starts with four spaces, then lists positive amounts in the order gold, silver,
        /// food, stone, wood, each followed by a resource tag. A two-space gap goes between
        /// entries. Silver 50 and wood 10 give "    50 &lt;Silver&gt;   10 &lt;Wood&gt; ", because
        /// each entry also ends with a trailing space.
        /// </summary>
        public string CreateCostString(ConstructionCost cost)
        {
            const string  separatorString = "    ";
            string costString = separatorString;
            string spacingString = String.Empty;
            if( cost.Gold > 0 )
            {
                costString += spacingString + cost.Gold + " <Gold> ";
                spacingString = "  ";
            }
            if( cost.Silver > 0 )
            {
                costString += spacingString + cost.Silver + " <Silver> ";
                spacingString = "  ";
            }
            if( cost.Food > 0 )
            {
                costString += spacingString + cost.Food + " <Food> ";
                spacingString = "  ";
            }
            if( cost.Stone > 0 )
            {
                costString += spacingString + cost.Stone + " <Stone> ";
                spacingString = "  ";
            }
            if( cost.Wood > 0 )
            {
                costString += spacingString + cost.Wood + " <Wood> ";
            }

            return costString;
        }

        /// <summary>
        /// Adds the growth times of every grass rank and truncates the total to whole seconds.
        /// </summary>
        public int TotalGrassRegrowthSeconds(GridCell cell)
        {
            float total = 0;
            for( int rank = 0 ; rank < GetSystemManagerSetup(SystemManagerType.Grass).NumGrassRanks ; ++rank )
            {
                total += GrassRankGrowthTime(cell,rank);
            }

            return (int)total;
        }
        /// <summary>
        /// Stump cells use their structure's decay seconds, which are not scaled by season. Grass
        /// uses the rank growth time, scaled for rank 0, then applies the seasonal modifier and
        /// truncates. For example, 600 s at 150 percent gives 900. A positive modifier keeps the
        /// result at least 1 second.
        /// </summary>
        public float GrassRankGrowthTime(GridCell cell,int grassLevel)
        {
            float   seasonalModifier = SeasonalProductionTimeModifier(GridCellType.Grass);

            float time;
            if( cell.IsStumpsType )
                time = GetStructureSetup(cell.CellType).DecaySeconds;
            else
            {
                SystemManagerSetup  grassSettings = GetSystemManagerSetup(SystemManagerType.Grass);
                float   growthTime = grassLevel == 0 ? grassSettings.GrassRankGrowthSeconds * grassSettings.FirstGrassRankGrowthScalar : grassSettings.GrassRankGrowthSeconds;
                time = (int)(growthTime * seasonalModifier);
            }
            return seasonalModifier > 0f ? Math.Max (1f,time) : time;
        }

        /// <summary>
        /// Returns the first prospecting cell in grid order, or null.
        /// </summary>
        public GridCell ProspectingQuarryCell
        {
            get  
            {
                foreach(GridCell cell in HexGrid.Cells )
                {
                    if( cell.IsProspecting )
                        return cell;
                }
                return null;
            }
        }
        public int TotalChurchCount(int minTier = 0)
        {
            int count = 0;
            foreach(GridCell cell in HexGrid.Cells)
            {
                // Only unlocked churches of at least the given tier are counted.
                if( cell.LockType == GridCellLockingType.Unlocked && cell.CellType == GridCellType.Church && cell.Tier >= minTier )
                    ++count;
            }
            return count;
        }

        public float SeasonalConstructionTimeModifier()
        {
            // The current season's construction percentage as a multiplier, so 110 becomes 1.1.
            return SeasonModifiersSetup.ConstructionTimeModifiers[(int)Season] / 100f;
        }
        protected int TotalConstructedMajorBuildingCount
        {
            get
            {
                int   count = 0;
                foreach( GridCell cell in HexGrid.Cells )
                {
                    // Counts finished, unlocked and unruined constructable structures, excluding
                    // bridges, dams and paths.
                    if ( cell.LockType == GridCellLockingType.Unlocked &&
                         !cell.IsRuined && 
                        !cell.IsBridge && !cell.IsDam && !cell.IsPath && cell.IsConstructable && 
                         !cell.IsBeingConstructed )
                        ++count;
                }
                return count;
            }
        }

		protected bool IsAnyAssignedUnitUnsupported
		{
			get
			{
				// IDs with no matching unit are skipped. Any single unsupported unit makes this
				// true.
				foreach (MilitaryConfig.ArmyUnitConfig armyUnit in MilitaryConfig.GetAssignedUnits())
				{
					MilitaryConfig.Unit unit = MilitaryConfig.GetUnit(armyUnit.ID);
					if (unit != null && !IsUnitSupported(unit))
					{
						return true;
					}
				}
				return false;
			}
		}

        public ConstructionCost GetEnemyTowerTributeCost()
    {
        // The tribute depends on region progress. An active advisor cuts it by the political
        // percentage, so at 20 percent it becomes 0.8 times the tribute.
        ConstructionCost cost = GetStructureSetup(GridCellType.EnemyTower).GetTributeCost(RegionGrid.ProgressIndex);
        float advisorEffect = HasActiveAdvisor ? 1f - BattleSystemSettings.GetAdvisorEffectPercent(AdvisorEffectType.Political) / 100f : 1f;
        return cost * advisorEffect;
    }
		/// <summary>
		/// Checks run in a fixed order and the first failure names the problem. Fewer than five
		/// assigned soldier units counts as an empty army, and an ongoing battle is checked last.
		/// None means the army may fight.
		/// </summary>
		protected LocalizedStringID GetArmyCannotGotoBattleProblem()
		{
			if (MilitaryConfig.GetAssignedSoldierUnitsCount() < 5)
				return LocalizedStringID.ArmySetup_Message_EmptyArmy;

			if (MilitaryConfig.IsArtilleryAssignedOnly())
				return LocalizedStringID.ArmySetup_Message_ArtilleryOnlyArmy;

			if (MilitaryConfig.IsAnyAssignedUnitDisconnected())
				return LocalizedStringID.ArmySetup_Message_DisconnectedUnits;

			if (IsArmyWounded())
				return LocalizedStringID.ArmySetup_Message_WoundedUnits;

			if (IsAnyAssignedUnitUnsupported)
				return LocalizedStringID.ArmySetup_Message_UnsupportedArmy;

			if (BattleInProgress)
				return LocalizedStringID.Battle_Message_ArmyOccupied;
			
			return LocalizedStringID.None;
		}

        /// <summary>
        /// Routes each field through AddPlayerResource, so the common-resource cap and capped
        /// tracking apply, and zero or negative fields are skipped.
        /// </summary>
        protected void AddResources(ConstructionCost cost)
        {
            AddPlayerResource(ResourceType.Gold ,cost.Gold );
            AddPlayerResource(ResourceType.Silver ,cost.Silver );
            AddPlayerResource(ResourceType.Food ,cost.Food );
            AddPlayerResource(ResourceType.Stone ,cost.Stone );
            AddPlayerResource(ResourceType.Wood ,cost.Wood );
            AddPlayerResource(ResourceType.CraftingMaterial ,cost.CraftingMaterial );
            AddPlayerResource(ResourceType.SilverBracelets ,cost.SilverBracelet );
        }

        /// <summary>
        /// Keys are the resource enum names, and every resource type up to ResourceCount is
        /// included.
        /// </summary>
        public Dictionary<string,object> GetPlayerResources()
        {
            Dictionary<string,object>   result = new Dictionary<string, object>();
            for( int i = 0 ; i < RealmManager.ResourceCount ; ++i )
            {
                ResourceType   resourceType = (ResourceType)i;

                result.Add(resourceType.ToString(),m_playerResources[i]);
            }
            return result;
        }

        /// <summary>
        /// Only adds. A zero or negative value is ignored, so deductions must go through
        /// TryDeductPlayerResources or SetPlayerResource.
        /// </summary>
        public virtual void AddPlayerResource(ResourceType resourceType, int value)
        {
            if( value <= 0 )
                return;
            int startValue = m_playerResources[(int)resourceType];
            int resourceLimit = IsCommonResource(resourceType) ? CommonResourceLimit : int.MaxValue;
            // Reaching the limit exactly also marks the resource as capped. For example, 99,950
            // silver plus 100 is stored as 100,000 and Silver is added to the capped set.
            bool   reachedLimit = (startValue + value) >= resourceLimit;
            m_playerResources[(int)resourceType] = Math.Min(resourceLimit, Math.Max(0, startValue + value));
            
            if( value > 0 && reachedLimit )
            {
                m_cappedResources.Add(resourceType);
            }
        }

        /// <summary>
        /// None maps to no effect without a lookup. Any other type reads the subclass's master
        /// details.
        /// </summary>
        protected MasterEffectType MasterEffectForMasterType(MasterType masterType)
        {
            if( masterType == MasterType.None )
                return MasterEffectType.None;

            return MasterTypeDetails(masterType).EffectType;
        }

        /// <summary>
        /// Global effects apply realm-wide and appear in ActiveGlobalMasterEffects. Every effect
        /// type must be listed in one group or the other, or this throws.
        /// </summary>
        protected bool IsMasterEffectGlobal(MasterEffectType effectType)
        {
            switch( effectType )
            {
                case MasterEffectType.IncreasedReinforcePower:
                case MasterEffectType.IncreaseQuarryLimit:
                case MasterEffectType.IncreaseFarmLimit:
                case MasterEffectType.IncreaseWoodcutterLimit:
                case MasterEffectType.SilverChanceWhenFishing:
                case MasterEffectType.IncreasedFoodFromDeer:
                    {
                        return true;
                    }
                case MasterEffectType.IncreasedBuildingRank:
                case MasterEffectType.PowerCooldownReduction:
                case MasterEffectType.SuperiorPowerCooldownReduction:
                case MasterEffectType.IncreasedCollectionBasedOnProximity:
                case MasterEffectType.AdditionalMilitaryWorkers:
                case MasterEffectType.IncreasedFindRocksChance:
                case MasterEffectType.IncreasedFoodFromFishing:
                case MasterEffectType.RemoveHousingHeightRestrictionsInProximity:
                case MasterEffectType.ChanceToGatherSilverInsteadOfWood:
                case MasterEffectType.ConnectedHarboursAlsoConnectCities:
                case MasterEffectType.SkilledWorkerChanceInAdjacentHousing:
                case MasterEffectType.SaxonMercsToPictWarriors:
                case MasterEffectType.DoubleGoldForAdjacentTaverns:
                case MasterEffectType.NewRecruitsStartWithXP:
                case MasterEffectType.LifeExtendedForAdjacentWorkers:
                case MasterEffectType.FasterGatheringWithin5Hexes:
                case MasterEffectType.ChurchProximityHealCostReduction:
                case MasterEffectType.GoldPercentageGiftedToFriends:
                case MasterEffectType.FarmsCropConsideredAtWater:
                case MasterEffectType.HonourGainForFastAnimalTracking:
                case MasterEffectType.BonusCraftingMaterials:
                case MasterEffectType.GoldFindChanceWhenFishing:
                case MasterEffectType.GamblingReset:
                case MasterEffectType.AdjacentWorkersLiveLonger:
                case MasterEffectType.IncreaseTavernGoldChance:
                case MasterEffectType.IncreaseUnitXPFromBattles:
                case MasterEffectType.IncreaseAdjacentProducerOutput:
                case MasterEffectType.IncreasedCoalSilverGoldChance:
                case MasterEffectType.AllWheatFieldsConsideredFertile:
                case MasterEffectType.IncreasedGrazerFarmRange:
                    {
                        return false;
                    }
            }

            throw new ArgumentOutOfRangeException("IsMasterEffectGlobal " + effectType + " not recognised!");
        }

        /// <summary>
        /// Reads a cell count, then for each group an action count followed by its actions. An
        /// entry of type None carries coordinates and deletes that cell's whole list, which matches
        /// the removal line that SerializeNonExclusiveCellActions writes.
        /// </summary>
        protected virtual void InitialiseNonExclusiveCellActions(TextReader reader,bool serverData = false)
        {
            int  numGridCells = int.Parse(ParsingHelpers.ReadWord(reader));
            for( int g = 0 ; g < numGridCells ; ++g )
            {
                int numActions = int.Parse(ParsingHelpers.ReadWord(reader));
                bool  addedFirst = false;
                for( int a = 0 ; a < numActions ; ++a )
                {
                    CellActionType  actionType = (CellActionType)Enum.Parse(typeof(CellActionType),ParsingHelpers.ReadWord(reader));
                    if( actionType == CellActionType.None )
                    {
                        int     gx = int.Parse(ParsingHelpers.ReadWord(reader));
                        int     gy = int.Parse(ParsingHelpers.ReadWord(reader));
                        GridCell    gridCell = HexGrid.GetCell(gx,gy);
                        m_nonExclusiveCellActions.Remove(gridCell);
                    }
                    else
                    {

                        CellAction  newCellAction = CreateCellAction(actionType,reader, serverData);
                        // The first real action of a group replaces any existing list for its
                        // target cell, so an incoming group fully replaces that cell's actions.
                        // Later actions append to the list by each action's own target cell.
                        if( !addedFirst )
                        {
                            if( !m_nonExclusiveCellActions.ContainsKey(newCellAction.TargetCell) )
                                m_nonExclusiveCellActions.Add(newCellAction.TargetCell,new List<CellAction>());
                            else if (a == 0)
                                m_nonExclusiveCellActions[newCellAction.TargetCell] = new List<CellAction>();
                            addedFirst = true;
                        }
                        m_nonExclusiveCellActions[newCellAction.TargetCell].Add(newCellAction);
                    }
                }
            }
        }

        /// <summary>
        /// Reads an entry count, then either None with coordinates, which removes that cell's
        /// exclusive action, or a full action that replaces whatever head its target cell held. The
        /// input can therefore be a full list or a delta.
        /// </summary>
        protected virtual void InitialiseExclusiveCellActions(TextReader reader, bool serverData = false)
        {
            int  numGridCells = int.Parse(ParsingHelpers.ReadWord(reader));
            for( int i = 0 ; i < numGridCells ; ++i )
            {
                CellActionType  actionType = (CellActionType)Enum.Parse(typeof(CellActionType),ParsingHelpers.ReadWord(reader));
                if( actionType == CellActionType.None )
                {
                    int     gx = int.Parse(ParsingHelpers.ReadWord(reader));
                    int     gy = int.Parse(ParsingHelpers.ReadWord(reader));
                    GridCell    gridCell = HexGrid.GetCell(gx,gy);
                    m_exclusiveCellActions.Remove(gridCell);
                }
                else
                {
                    CellAction  newCellAction = CreateCellAction(actionType,reader, serverData);

                    if( !m_exclusiveCellActions.ContainsKey(newCellAction.TargetCell) )
                        m_exclusiveCellActions.Add(newCellAction.TargetCell,newCellAction);
                    else
                        m_exclusiveCellActions[newCellAction.TargetCell] = newCellAction;

                }
            }

        }

        protected virtual void InitialiseUnitsHealingTimers(TextReader reader)
        {

			// Healing timers are replaced wholesale, not merged, so units missing from the input
			// are no longer wounded.
			UnitsHealingTimers.Clear();

            int  numTimers = int.Parse(ParsingHelpers.ReadWord(reader));
            for( int i = 0 ; i < numTimers ; ++i )
            {
                int   unitID = int.Parse(ParsingHelpers.ReadWord(reader));
                EventTimer  buildTimer = EventTimer.Initialise(reader);
                UnitsHealingTimers.Add(unitID,buildTimer);
            }

        }

        /// <summary>
        /// A server save writes every exclusive action in full and leaves the snapshots alone. A
        /// client write sends only actions that are new, marked dirty, changed pause state, changed
        /// text, or whose seconds passed went backwards, plus a None line with coordinates for each
        /// removed cell. Because the snapshots are updated as it runs, a second client write with
        /// no changes in between writes a count of 0.
        /// </summary>
        protected void SerializeExclusiveCellActions(TextWriter writer, string prefix, bool serverSave, bool readeableMessages = true)
        {
            if( serverSave )
            {
                writer.WriteLine(prefix + m_exclusiveCellActions.Count + " ");
                foreach( CellAction action in m_exclusiveCellActions.Values )
                    writer.WriteLine(prefix + action.Serialize(true));
                return;
            }

            // Only send actions that changed since the last write, plus removals
            List<CellAction>  changedActions = new List<CellAction>();
            List<GridCell>    removedCells   = new List<GridCell>();
            // Cells that had a snapshot but no longer hold an action become removal lines, and
            // their snapshots are dropped.
            foreach( GridCell cell in m_lastExclusiveCellActions.Keys )
            {
                if( !m_exclusiveCellActions.ContainsKey(cell) )
                    removedCells.Add(cell);
            }
            foreach( GridCell cell in removedCells )
                m_lastExclusiveCellActions.Remove(cell);

            foreach( KeyValuePair<GridCell, CellAction> kvp in m_exclusiveCellActions )
            {
                CellActionSerializationHistory  current = new CellActionSerializationHistory(kvp.Value);
                CellActionSerializationHistory  previous;
                if( !m_lastExclusiveCellActions.TryGetValue(kvp.Key, out previous) )
                {
                    m_lastExclusiveCellActions.Add(kvp.Key, current);
                    changedActions.Add(kvp.Value);
                }
                else if( current.DirtyForClient || previous.Paused != current.Paused ||
                         previous.SecondsPassed > current.SecondsPassed || previous.Text != current.Text )
                {
                    // Clearing the dirty flag through the snapshot writes it to the live action's
                    // timer, so it is consumed once the change has been sent.
                    current.DirtyForClient = false;
                    m_lastExclusiveCellActions[kvp.Key] = current;
                    changedActions.Add(kvp.Value);
                }
            }

            // The header count covers changed actions and removals together, because the reader
            // processes them as one sequence.
            writer.WriteLine(prefix + (changedActions.Count + removedCells.Count) + " ");
            foreach( CellAction action in changedActions )
                writer.WriteLine(prefix + action.Serialize(readeableMessages));
            foreach( GridCell cell in removedCells )
                writer.WriteLine(prefix + CellActionType.None + " " + cell.X + " " + cell.Y);
        }

        /// <summary>
        /// Same scheme as the exclusive writer, but per cell. A cell whose list changed in any way
        /// has its whole list resent. Cells with an empty list are reported as removed.
        /// </summary>
        protected void SerializeNonExclusiveCellActions(TextWriter writer, string prefix, bool serverSave, bool readeableMessages = true)
        {
            if( serverSave )
            {
                writer.WriteLine(prefix + m_nonExclusiveCellActions.Count);
                foreach( List<CellAction> cellActions in m_nonExclusiveCellActions.Values )
                {
                    writer.WriteLine(prefix + cellActions.Count);
                    foreach( CellAction action in cellActions )
                        writer.WriteLine(prefix + action.Serialize(true));
                }
                return;
            }

            // Only send cells whose actions changed since the last write, plus removals
            List<List<CellAction>>  changedActionLists = new List<List<CellAction>>();
            List<GridCell>          removedCells       = new List<GridCell>();
            foreach( GridCell cell in m_lastNonExclusiveCellActions.Keys )
            {
                if( !m_nonExclusiveCellActions.ContainsKey(cell) )
                    removedCells.Add(cell);
            }
            foreach( KeyValuePair<GridCell, List<CellAction>> kvp in m_nonExclusiveCellActions )
            {
                if( kvp.Value.Count == 0 )
                    removedCells.Add(kvp.Key);
            }
            foreach( GridCell cell in removedCells )
                m_lastNonExclusiveCellActions.Remove(cell);

            foreach( KeyValuePair<GridCell, List<CellAction>> kvp in m_nonExclusiveCellActions )
            {
                if( kvp.Value.Count == 0 )
                    continue;

                List<CellActionSerializationHistory>  histories = new List<CellActionSerializationHistory>();
                foreach( CellAction action in kvp.Value )
                    histories.Add(new CellActionSerializationHistory(action));

                NonExclusiveCellActionSerializationHistory  current = new NonExclusiveCellActionSerializationHistory(histories);
                NonExclusiveCellActionSerializationHistory  previous;
                if( !m_lastNonExclusiveCellActions.TryGetValue(kvp.Key, out previous) )
                {
                    m_lastNonExclusiveCellActions.Add(kvp.Key, current);
                    changedActionLists.Add(kvp.Value);
                    continue;
                }

                // A change in the number of actions or in the joined serialized text marks the
                // cell as changed before any per-action comparison runs.
                bool  changed = previous.Actions.Count != histories.Count || current.Text != previous.Text;
                for( int i = 0 ; !changed && i < histories.Count ; ++i )
                {
                    changed = histories[i].DirtyForClient ||
                              previous.Actions[i].Paused != histories[i].Paused ||
                              previous.Actions[i].SecondsPassed > histories[i].SecondsPassed;
                }

                if( changed )
                {
                    foreach( CellActionSerializationHistory history in histories )
                        history.DirtyForClient = false;
                    m_lastNonExclusiveCellActions[kvp.Key] = current;
                    changedActionLists.Add(kvp.Value);
                }
            }

            // Each removal is written as a group of one whose only entry is None with coordinates,
            // the shape InitialiseNonExclusiveCellActions reads as a removal.
            writer.WriteLine(prefix + (changedActionLists.Count + removedCells.Count));
            foreach( GridCell cell in removedCells )
                writer.WriteLine(prefix + "1 " + CellActionType.None + " " + cell.X + " " + cell.Y);
            foreach( List<CellAction> cellActions in changedActionLists )
            {
                writer.WriteLine(prefix + cellActions.Count);
                foreach( CellAction action in cellActions )
                    writer.WriteLine(prefix + action.Serialize(readeableMessages));
            }
        }

        protected void SerializeUnitsHealingTimers(TextWriter writer, bool serverSave)
        {
            // Writes the count and then unit ID and timer pairs, all on the current line with no
            // newline. InitialiseUnitsHealingTimers reads the same sequence.
            writer.Write(UnitsHealingTimers.Count + " ");
            foreach( KeyValuePair<int, EventTimer> kvp in UnitsHealingTimers )
                writer.Write(kvp.Key + " " + EventTimer.Serialize(kvp.Value, serverSave));
        }

        protected void SerializeAvatarSettings(TextWriter writer, bool serverSave)
        {
            m_avatarSettings.Serialize(writer, serverSave);
        }

        protected void DeserializeAvatarSettings(TextReader reader)
        {
            m_avatarSettings = new AvatarSettings(this, reader);
        }

        protected virtual void DeserializeBattleStatsTracker(TextReader reader)
        {
            m_battleStatsTracker = new BattleStatsTracker(reader);
        }

        protected void DeserializeConstructedCastles(TextReader reader)
        {
            // Rebuilds the set from coordinate pairs, replacing any earlier contents.
            m_constructedCastles.Clear();
            int  numCastles = int.Parse(ParsingHelpers.ReadWord(reader));
            for( int i = 0 ; i < numCastles ; ++i )
            {
                int  gx = int.Parse(ParsingHelpers.ReadWord(reader));
                int  gy = int.Parse(ParsingHelpers.ReadWord(reader));
                m_constructedCastles.Add(HexGrid.GetCell(gx, gy));
            }
        }

        protected void DeserializeConstructedMarkets(TextReader reader)
        {
            m_constructedMarkets.Clear();
            int  numMarkets = int.Parse(ParsingHelpers.ReadWord(reader));
            for( int i = 0 ; i < numMarkets ; ++i )
            {
                int  gx = int.Parse(ParsingHelpers.ReadWord(reader));
                int  gy = int.Parse(ParsingHelpers.ReadWord(reader));
                m_constructedMarkets.Add(HexGrid.GetCell(gx, gy));
            }
        }

        /// <summary>
        /// Each resource is written as a name followed by its amount. Gold is left out of non-gold
        /// writes, and the reader must be told the same includeGold value.
        /// </summary>
        protected void SerializeResources(TextWriter writer, bool includeGold)
        {
            SerializeResource(writer, ResourceType.Food);
            if( includeGold )
                SerializeResource(writer, ResourceType.Gold);
            SerializeResource(writer, ResourceType.Stone);
            SerializeResource(writer, ResourceType.Silver);
            SerializeResource(writer, ResourceType.Wood);
            SerializeResource(writer, ResourceType.CraftingMaterial);
            SerializeResource(writer, ResourceType.SilverBracelets);
        }

        protected void DeserializeResources(TextReader reader, bool includeGold)
        {
            // The reader parses each resource by name, so order does not matter, but the pair
            // count must be 7 with gold and 6 without, to match what SerializeResources wrote.
            int  numResources = includeGold ? 7 : 6;
            for( int i = 0 ; i < numResources ; ++i )
            {
                ResourceType  resourceType = (ResourceType)Enum.Parse(typeof(ResourceType), ParsingHelpers.ReadWord(reader));
                m_playerResources[(int)resourceType] = int.Parse(ParsingHelpers.ReadWord(reader));
            }
        }

        protected void SerializePledging(TextWriter writer)
        {
            // Without a pledging church the coordinates are written as -1 -1.
            int  gx = PledgingChurchCell != null ? PledgingChurchCell.X : -1;
            int  gy = PledgingChurchCell != null ? PledgingChurchCell.Y : -1;
            writer.Write(gx + " " + gy + " " + PledgeCount);
        }

        protected void DeserializePledging(TextReader reader)
        {
            int  gx = int.Parse(ParsingHelpers.ReadWord(reader));
            int  gy = int.Parse(ParsingHelpers.ReadWord(reader));
            PledgeCount = int.Parse(ParsingHelpers.ReadWord(reader));
            // The cell comes from whatever GetCell returns for the stored coordinates, including
            // the -1 pair written when there was no church.
            PledgingChurchCell = HexGrid.GetCell(gx, gy);
        }

        protected void SerializePreviousDecadePledging(TextWriter writer)
        {
            int  gx = PreviousDecadePledgingCell != null ? PreviousDecadePledgingCell.X : -1;
            int  gy = PreviousDecadePledgingCell != null ? PreviousDecadePledgingCell.Y : -1;
            writer.Write(gx + " " + gy);
        }

        protected void DeserializePreviousDecadePledging(TextReader reader)
        {
            int  gx = int.Parse(ParsingHelpers.ReadWord(reader));
            int  gy = int.Parse(ParsingHelpers.ReadWord(reader));
            PreviousDecadePledgingCell = HexGrid.GetCell(gx, gy);
        }

        /// <summary>
        /// Lists the unit types each military building type offers. Any other cell type gives an
        /// empty list.
        /// </summary>
        protected List<UnitType> GetAvailableMilitaryUnitsOfCell(int cellX, int cellY)
        {
            List<UnitType>  units = new List<UnitType>();
            GridCell  cell = HexGrid.GetCell(cellX, cellY);
            switch( cell.CellType )
            {
                case GridCellType.Barracks:
                    units.Add(UnitType.Swordsmen);
                    units.Add(UnitType.Macemen);
                    units.Add(UnitType.Axemen);
                    units.Add(UnitType.Spearmen);
                    break;
                case GridCellType.KnightsQuarters:
                    units.Add(UnitType.LongswordKnights);
                    units.Add(UnitType.GreatswordKnights);
                    units.Add(UnitType.GreataxeKnights);
                    break;
                case GridCellType.Stables:
                    units.Add(UnitType.LightCavalry);
                    units.Add(UnitType.MediumCavalry);
                    units.Add(UnitType.KnightsCavalry);
                    break;
                case GridCellType.ArcheryRange:
                    units.Add(UnitType.LongbowArchers);
                    units.Add(UnitType.CompositeBowArchers);
                    units.Add(UnitType.Crossbowmen);
                    units.Add(UnitType.JavelinThrowers);
                    break;
                case GridCellType.Workshop:
                    units.Add(UnitType.Ballista);
                    units.Add(UnitType.Mangonel);
                    units.Add(UnitType.Trebuchet);
                    break;
            }
            return units;
        }

        private void SerializeResource(TextWriter writer, ResourceType resourceType)
        {
            writer.Write(resourceType + " " + m_playerResources[(int)resourceType] + " ");
        }

        private CellAction CreateCellAction(CellActionType cellActionType, TextReader reader, bool serverData = false)
        {
            // Every deserialized action is built with this realm state as its owner.
            return new CellAction(this, cellActionType, reader, serverData);
        }
       
        /// <summary>
        /// Snapshot of one action taken at construction: its text without the timer, the seconds
        /// passed, the recurring flag and the paused state. DirtyForClient is not copied. It reads
        /// and writes the live action's timer.
        /// </summary>
        protected class CellActionSerializationHistory
        {
            readonly CellAction m_action;
            public CellActionSerializationHistory(CellAction action)
            {
                m_action = action;
                Text            = action.SerializeWithoutTimer();
                SecondsPassed   = action.EventTimer.SecondsPassed;
                Recurring       = action.TimerType == TimerType.Recurring;
                Paused          = action.IsPaused;
            }
        
            public string   Text            { get; private set; }
            public float    SecondsPassed   { get; private set; }
            public bool     Recurring       { get; private set; }
            public bool     Paused          { get; private set; }
            public bool     DirtyForClient  { get { return m_action.EventTimer.DirtyForClient ; } set {m_action.EventTimer.DirtyForClient  = value ;}}
        }

        protected class NonExclusiveCellActionSerializationHistory
        {
            /// <summary>
            /// The combined Text is the action count followed by every action's text, so adding,
            /// removing or editing any action changes it.
            /// </summary>
            public NonExclusiveCellActionSerializationHistory(List<CellActionSerializationHistory> actions )
            {
                Actions = actions;
                Text = actions.Count.ToString();
                foreach (var item in actions)
                {
                    Text += item.Text;
                }
            }

            public string   Text            { get; private set; }
            public List<CellActionSerializationHistory> Actions { get; private set; }
        }

        /// <summary>
        /// Subclass-supplied rules for pickups, water sources, costs, timings, masters and hunting.
        /// The shared queries above build on these.
        /// </summary>
        public abstract bool CellHasCollectablePickups(GridCell cell);
        public abstract ResourceType CollectablePickupsType(GridCell cell);

        public abstract bool IsWaterSource(GridCell cell);
        public abstract bool IsTemporaryWaterSource(GridCell cell);
        //construction
        public abstract int          GetSpeedupCost(int remainingSeconds);
        public abstract int          GetHealingSpeedupCost(int remainingSeconds);
        public abstract int GetConstructionSeconds(GridCellType cellType, int tier);
        public abstract ConstructionCost     GetConstructionCost(GridCellType cellType);
        public abstract ConstructionCost     GetConstructionCost(MobileType cellType);
        public abstract ConstructionCost     GetUpgradeCost(GridCellType cellType, int tier);
        public abstract float                GetDemolishTimeFactor(bool ruined);
        public abstract int                  FullSkilledWorkersBonusPercent(GridCellType cellType);
        public abstract int                  GetGoldCost(GoldCostType costType);
        

        //orders
        public abstract int                         CompletedBattleQuestsCount { get; }

        //masters

        public abstract BattleSystemSetup.MasterDetails   MasterTypeDetails(MasterType type );

        public abstract bool CellHasHuntingPrey(GridCell cell);
        public abstract SharedHuntingPrey   HuntingPrey { get; }
        public abstract int                StructureCollectionRange(GridCellType cellType, int tier);

    }
}
