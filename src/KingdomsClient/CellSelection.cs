/*
 * Turns a selected grid cell into the data the selection UI shows: name, marker scale and
 * position, workforce, worker needs and one progress timer. It also defines the client-side shop
 * state machine and a dummy shop that fakes store authorization locally. CellSelection caches
 * nothing. Every getter reads the ClientGridCell and the ClientRealmState given to the base class
 * at the moment it is called. ClientShop follows one transaction through ShopState values:
 * StartTransaction leaves Idle, UpdateTransactionState applies the server's flags, and Update lets
 * a subclass advance timed steps each frame.
 */
using UnityEngine;


using KingdomsRealm;
using Debug = UnityEngine.Debug;

namespace KingdomsClient
{
    /// <summary>
    /// A selection for a single terrain cell. Scale, Position and the details change as soon as the
    /// cell's flags change, because each value is recomputed on access.
    /// </summary>
    public class CellSelection : SelectionItem
    {
        #region Data

        /// <summary>
        /// The cell this selection describes. It is fixed for the object's lifetime, so selecting
        /// another cell needs a new CellSelection.
        /// </summary>
        private readonly ClientGridCell m_cell;

        #endregion // Data

        #region Initialisation

        /// <summary>
        /// The realm state goes to the base class, which exposes it as m_realmState for season,
        /// actions and localisation lookups.
        /// </summary>
        public CellSelection(ClientGridCell cell, ClientRealmState realmState)
            : base(realmState)
        {
            m_cell = cell;
        }

        #endregion // Initialisation

        #region Properties

        /// <summary>
        /// Castles get a 1.5x selection marker and every other cell gets 1.0.
        /// </summary>
        public override float Scale { get { return m_cell.IsCastle ? 1.5f : 1.0f; } }
        public override ClientGridCell Cell { get { return m_cell; } }
        /// <summary>
        /// Castles lower the marker 5.4 units below the cell position, which pairs with their
        /// larger Scale. Other cells use the position unchanged.
        /// </summary>
        public override Vector3 Position { get { return m_cell.Position + Vector3.down * (m_cell.IsCastle ? 5.4f : 0.0f); } }

        /// <summary>
        /// The branches are tested in order and the first match wins. Special states placed earlier
        /// override the generic type name from ClientGridCell.GetLocalizedNameID at the end.
        /// </summary>
        public override string Name
        {
            get
            {
                // Calculate localised name for the generic terrain type
                LocalizedStringID nameId;
                // Open water means clear or hidden-fish cells that hold water. Season and sea
                // connection choose between a liquid and a frozen name. For example, a deep cell
                // in Winter that is not connected to the sea is ThickIce, while the same cell
                // connected to the sea stays DeepWater.
                if ((Cell.IsClearType || Cell.IsHiddenFish) && Cell.HasWater) {
                    // Water sources keep their own name in every season.
                    if (Cell.IsWaterSource)
                        nameId = LocalizedStringID.Water_Source_Name;
                    else
                        nameId = m_realmState.Season != SeasonType.Winter || Cell.IsConnectedToSea
                            ? Cell.IsDeepWater ? LocalizedStringID.DeepWater_Name : LocalizedStringID.Water_Name
                            : Cell.IsDeepWater ? LocalizedStringID.ThickIce_Name : LocalizedStringID.Ice_Name;
                }
                else if (Cell.IsFish && m_realmState.Season == SeasonType.Winter) {
                    // A fish cell outside the water case above reads as a fishing shed only in
                    // Winter. In other seasons it falls through to the later checks.
                    nameId = LocalizedStringID.FishingShed_Name;
                }
                else if (Cell.IsNonBaseTown && Cell.Structure.TownBuilding != null && Cell.IsRuined) {
                    // Only ruined non-base towns that still have a town building are called Ruins.
                    // Without a building the cell falls through.
                    nameId = LocalizedStringID.Ruins_Name;
                }
                else if (Cell.IsIncompleteEnemyTower) {
                    nameId = LocalizedStringID.IncompleteWatchtower_Name;
                }
                else if (Cell.IsDam && Cell.IsRuined) {
                    nameId = LocalizedStringID.Dam_Wreckage_Name;
                }
                else if ((Cell.CellType == GridCellType.Barren || Cell.CellType == GridCellType.Riverbed) && Cell.IsWetted) {
                    // Barren and riverbed cells are named by moisture. Wetted is tested before
                    // irrigated, so a cell that is both is called Wetlands.
                    nameId = LocalizedStringID.Wetlands_Name;
                }
                else if ((Cell.CellType == GridCellType.Barren || Cell.CellType == GridCellType.Riverbed) && Cell.IsIrrigated) {
                    nameId = LocalizedStringID.FertileDirt_Name;
                } else if (Cell.IsGrass && Cell.IsIrrigated) {
                    // Only irrigated grass is renamed. Plain grass gets the default name.
                    nameId = LocalizedStringID.FertileGrass_Name;
                } else {
                    nameId = ClientGridCell.GetLocalizedNameID(Cell);
                }

                // Return localized terrain name
                string localizedName = m_realmState.UIManager.LanguageManager.GetLocalizedString(nameId);
                // The name is localised through the UI language manager on every read, so a
                // language change shows on the next access.
                return localizedName;
            }
        }

        /// <summary>
        /// Only castles report a workforce: the castle's general and skilled worker pools. Every
        /// other cell returns null, which callers must handle.
        /// </summary>
        public override SelectionItemWorkForceDetails WorkForceDetails
        {
            get
            {
                if (Cell.IsCastle) {
                    var castleState = Cell.Structure.TownCastle;
                    return new SelectionItemWorkForceDetails(castleState.WorkerPool, castleState.SkilledWorkerPool);
                }
                return null;
            }
        }

        public override SelectionItemWorkerRequirementDetails WorkerRequirementDetails
        {
            get
            {
                // Vendor buildings that are not ruined get worker-requirement details built from
                // the cell and realm state. Ruined vendors and all other cells return null.
                return (Cell.IsTownVendor && !Cell.IsRuined) ? new SelectionItemWorkerRequirementDetails(Cell, m_realmState) : null;
            }
        }

        /// <summary>
        /// Picks the single timer the selection panel should show. Branches are tried in a fixed
        /// order and the first match returns, so a cell that is being demolished and also burning
        /// shows demolition. Each branch that finds an action also stores it in ProgressAction, so
        /// that property holds the last matched action. Branches that fall through can leave an
        /// earlier value in place. Returns null when no timer applies.
        /// </summary>
        public override SelectionItemProgressDetails ProgressDetails
        {
            get
            {
                // When an invader has locked this cell, progress is read from the invader's own
                // cell, looked up by id in the hex grid. If that lookup gives null, the selected
                // cell is used. Later tests of cell against Cell tell the two cases apart.
                GridCell cell = Cell.HasInvaderLock ? Cell.HexGrid.GetCell((uint)Cell.Invader) : Cell;
                if (cell == null) cell = Cell;

                // && binds tighter than ||. So there is no timer while pickups are active, or
                // while this cell is the realm's active crafting cell but the resolved cell is not
                // crafting.
                if (cell.HasActivePickups || m_realmState.ActiveCraftingCell == Cell && !cell.IsCrafting)
                    return null;
                // Grazer purchases pass seconds, initial seconds and the paused flag separately.
                // Sheep and cattle each choose their matching action and timer type.
                if (cell.IsBuyingGrazer) {
                    ProgressAction = m_realmState.GetCellAction(cell, cell.IsBuyingSheep ? CellActionType.BuyingSheep : CellActionType.BuyingCattle);
                    GameTimerType gameTimerType = cell.IsBuyingSheep ? GameTimerType.BuyingSheep : GameTimerType.BuyingCattle;
                    return new SelectionItemProgressDetails(ProgressAction.EventTimer.Seconds, ProgressAction.EventTimer.InitialSeconds,
                        ProgressAction.EventTimer.IsPaused, gameTimerType, ProgressAction);
                }
                if (cell.CellType == GridCellType.RaiderCamp) {
                    ProgressAction = m_realmState.GetCellAction(cell, CellActionType.Raiding);
                    // Raiding is only shown when viewed through an invader lock, that is when cell
                    // differs from Cell. Selecting the camp itself returns null. A locked castle
                    // labels the timer Disrupted instead of Raiding.
                    return cell != Cell ? new SelectionItemProgressDetails(ProgressAction.EventTimer,
                        Cell.IsCastle ? GameTimerType.Disrupted : GameTimerType.Raiding, false, ProgressAction) : null;
                }
                else if (cell.CellType == GridCellType.InvaderCamp) {
                    ProgressAction = m_realmState.GetCellAction(cell, CellActionType.Looting);
                    return new SelectionItemProgressDetails(ProgressAction.EventTimer, GameTimerType.Looting, false, ProgressAction);
                }
                else if (cell.IsBeingTracked) {
                    ProgressAction = m_realmState.GetCellAction(cell, CellActionType.Tracking);
                    return new SelectionItemProgressDetails(ProgressAction.EventTimer, GameTimerType.Tracking, false, ProgressAction);
                }
                else if (cell.CellType == GridCellType.Lowering) {
                    ProgressAction = m_realmState.GetCellAction(cell, CellActionType.Construct);
                    return new SelectionItemProgressDetails(ProgressAction.EventTimer, GameTimerType.Lowering, false, ProgressAction);
                }
                else if (cell.CellType == GridCellType.Raising) {
                    ProgressAction = m_realmState.GetCellAction(cell, CellActionType.Construct);
                    return new SelectionItemProgressDetails(ProgressAction.EventTimer, GameTimerType.Raising, false, ProgressAction);
                }
                else if ((cell.IsNaturalResource || cell.IsHuntingPreyType) && cell.IsBeingExtracted) {
                    ProgressAction = m_realmState.GetCellAction(cell, CellActionType.Extracting);
                    var gameTimerType = GameTimerType.None;
                    switch (cell.CellType) {
                        case GridCellType.HuntingBears: gameTimerType = GameTimerType.HuntingBears; break;
                        case GridCellType.HuntingBoars: gameTimerType = GameTimerType.HuntingBoars; break;
                        case GridCellType.HuntingWolves: gameTimerType = GameTimerType.HuntingWolves; break;
                        case GridCellType.NaturalFood: gameTimerType = GameTimerType.ExtractingNaturalFood; break;
                        case GridCellType.NaturalSilver: gameTimerType = GameTimerType.ExtractingNaturalSilver; break;
                        case GridCellType.NaturalStone: gameTimerType = GameTimerType.ExtractingNaturalStone; break;
                        case GridCellType.NaturalWood: gameTimerType = GameTimerType.ExtractingNaturalWood; break;
                    }
                    return new SelectionItemProgressDetails(ProgressAction.EventTimer, gameTimerType, ProgressAction.Rushed, ProgressAction);
                }
                else if (cell.IsBeingConstructed) {
                    ProgressAction = m_realmState.GetCellAction(cell, CellActionType.Construct);
                    return new SelectionItemProgressDetails(ProgressAction.EventTimer, GameTimerType.Constructing, false, ProgressAction);
                }
                // An upgrade only shows when its action is reported active. An upgrade whose
                // action is inactive falls through to the demolition and later checks instead of
                // returning.
                if (cell.IsBeingUpgraded) {
                    bool upgradeActive;
                    m_realmState.GetCellActionActiveOrInactive(cell, CellActionType.Upgrading, out upgradeActive);
                    if (upgradeActive) {
                        ProgressAction = m_realmState.GetCellAction(cell, CellActionType.Upgrading);
                        return new SelectionItemProgressDetails(ProgressAction.EventTimer, GameTimerType.Upgrading, false, ProgressAction);
                    }
                }
                if (cell.IsBeingDemolished) {
                    ProgressAction = m_realmState.GetCellAction(cell, CellActionType.Demolish);
                    return new SelectionItemProgressDetails(ProgressAction.EventTimer, GameTimerType.Demolishing, false, ProgressAction);
                }
                else if (cell.IsCreatingWorker) {
                    ProgressAction = m_realmState.GetCellAction(cell, CellActionType.CreatingWorker);

                    // The worker-creation timer follows the housing tier (slums, houses,
                    // mansions). Any other cell type keeps None.
                    var gameTimerType = GameTimerType.None;
                    switch (cell.CellType) {
                        case GridCellType.Slums: gameTimerType = GameTimerType.SlumProducingWorker; break;
                        case GridCellType.Houses: gameTimerType = GameTimerType.HouseProducingWorker; break;
                        case GridCellType.Mansions: gameTimerType = GameTimerType.MansionProducingWorker; break;
                    }
                    return new SelectionItemProgressDetails(ProgressAction.EventTimer, gameTimerType, false, ProgressAction);
                }
                else if (cell.IsBeingRuined) {
                    ProgressAction = m_realmState.GetCellAction(cell, CellActionType.Ruin);
                    return new SelectionItemProgressDetails(ProgressAction.EventTimer, GameTimerType.Ruining, false, ProgressAction);
                }
                else if (cell.IsBeingCleared) {
                    ProgressAction = m_realmState.GetCellAction(cell, CellActionType.Clearing);
                    return new SelectionItemProgressDetails(ProgressAction.EventTimer, GameTimerType.Clearing, false, ProgressAction);
                }
                else if (cell.IsBeingDoused) {
                    ProgressAction = m_realmState.GetCellAction(cell, CellActionType.Douse);
                    return new SelectionItemProgressDetails(ProgressAction.EventTimer, GameTimerType.BeingExtinguished, false, ProgressAction);
                }
                else if (cell.IsBeingBurnt) {
                    ProgressAction = m_realmState.GetCellAction(cell, CellActionType.Burning);
                    return new SelectionItemProgressDetails(ProgressAction.EventTimer, GameTimerType.Burning, false, ProgressAction);
                }
                else if (cell.IsBeingDecayed) {
                    ProgressAction = m_realmState.GetCellAction(cell, CellActionType.Decay);
                    return new SelectionItemProgressDetails(ProgressAction.EventTimer, GameTimerType.CropDecaying, false, ProgressAction);
                }
                else if (cell.CellType == GridCellType.Church &&
                     (ProgressAction = m_realmState.GetCellAction(cell, CellActionType.Pledging)) != null) {
                    // The Church test above assigns ProgressAction inside the condition. A church
                    // with no pledging action skips this branch, continues down the chain and
                    // leaves ProgressAction null.
                    return new SelectionItemProgressDetails(ProgressAction.EventTimer, GameTimerType.ChurchPledging, false, ProgressAction);
                }
                else if (cell.IsCropType) {
                    // For crops, a harvest shows only while its Collecting action is active.
                    // Otherwise a producing crop below its max rank shows rank-scaled growth time,
                    // labelled Frozen when the timer is paused. A crop matching neither falls
                    // through.
                    if (cell.IsBeingCollected) {
                        if (m_realmState.CellHasActiveAction(cell, CellActionType.Collecting)) {
                            ProgressAction = m_realmState.GetCellAction(cell, CellActionType.Collecting);
                            return new SelectionItemProgressDetails(ProgressAction.EventTimer, GameTimerType.CropBeingHarvested, ProgressAction.Rushed, ProgressAction);
                        }
                    }
                    else if (cell.IsProducing && cell.ProductionRank < cell.MaxProductionRank) {
                        ProgressAction = m_realmState.GetCellAction(cell, CellActionType.Producing);
                        if (TimeHelpers.CalculateRankBasedTimeDetails(cell.ProductionRank, cell.MaxProductionRank,
                            ProgressAction.EventTimer.Seconds, ProgressAction.EventTimer.InitialSeconds,
                            out float seconds, out float initialSeconds)) {
                            return new SelectionItemProgressDetails(initialSeconds, seconds, ProgressAction.EventTimer.IsPaused,
                            ProgressAction.EventTimer.IsPaused ? GameTimerType.CropFrozen : GameTimerType.CropGrowing, ProgressAction);
                        }
                    }
                }
                // This starts a new chain after the crop block, so fishing, digging, prospecting
                // and tree checks still run for crops that returned nothing above.
                if (cell.IsBeingFished) {
                    ProgressAction = m_realmState.GetCellAction(cell, CellActionType.Extracting);
                    return new SelectionItemProgressDetails(ProgressAction.EventTimer, GameTimerType.FishBeingFished, ProgressAction.Rushed, ProgressAction);
                }
                else if (cell.IsBeingDug || cell.IsBeingExtracted) {
                    GameTimerType timerType;
                    // Tombs always show ExploringTomb. Otherwise the extracted resource picks the
                    // label: silver and stone tell natural deposits apart from worked ones, and
                    // anything unlisted shows as Digging.
                    if (cell.IsTomb) {
                        timerType = GameTimerType.ExploringTomb;
                    }
                    else {
                        switch (cell.ExtractableResource) {
                            case ResourceType.Gold: timerType = GameTimerType.ExtractingGold; break;
                            case ResourceType.Silver: timerType = cell.IsNaturalResource ? GameTimerType.ExtractingNaturalSilver : GameTimerType.ExtractingSilver; break;
                            case ResourceType.Food: timerType = GameTimerType.ExtractingNaturalFood; break;
                            case ResourceType.Wood: timerType = GameTimerType.ExtractingNaturalWood; break;
                            case ResourceType.Stone: timerType = cell.IsNaturalResource ? GameTimerType.ExtractingNaturalStone : GameTimerType.ExtractingStone; break;
                            case ResourceType.CraftingMaterial: timerType = GameTimerType.ExtractingCraftingMaterial; break;
                            default: timerType = GameTimerType.Digging; break;
                        }
                    }

                    // Digging takes priority over extracting when both flags are set.
                    if (cell.IsBeingDug)
                        ProgressAction = m_realmState.GetCellAction(cell, CellActionType.Digging);
                    else if (cell.IsBeingExtracted)
                        ProgressAction = m_realmState.GetCellAction(cell, CellActionType.Extracting);
                    // ProgressAction can be null if the lookup found no action, and then nothing
                    // is shown.
                    return ProgressAction != null ? new SelectionItemProgressDetails(ProgressAction.EventTimer, timerType,
                        ProgressAction != null && ProgressAction.Rushed, ProgressAction) : null;
                }
                else if (cell.IsProspecting) {
                    ProgressAction = m_realmState.GetCellAction(cell, CellActionType.Prospecting);

                    // Prospecting passes Rushed through, as extraction does.
                    return new SelectionItemProgressDetails(ProgressAction.EventTimer, GameTimerType.Prospecting, ProgressAction.Rushed, ProgressAction);
                }
                else if (cell.IsTreeType) {
                    // A tree being felled shows the felling timer first. Otherwise the realm's
                    // per-tree timer gives rank-scaled growth time.
                    if (m_realmState.CellHasActiveAction(cell, CellActionType.Collecting)) {
                        ProgressAction = m_realmState.GetCellAction(cell, CellActionType.Collecting);
                        return new SelectionItemProgressDetails(ProgressAction.EventTimer, GameTimerType.TreesBeingFelled, ProgressAction.Rushed, ProgressAction);
                    }
                    EventTimer timer = m_realmState.GetTreeTimer(cell);

                    if (timer != null && TimeHelpers.CalculateRankBasedTimeDetails(cell.ProductionRank, cell.MaxProductionRank, timer.Seconds, timer.InitialSeconds, out float seconds, out float initialSeconds)) {
                        // DecidForest shows oak labels and any other tree type shows pine labels,
                        // each with a Frozen variant while the timer is paused.
                        return new SelectionItemProgressDetails(initialSeconds, seconds, timer.IsPaused, cell.CellType == GridCellType.DecidForest ? timer.IsPaused ?
                            GameTimerType.OakFrozen : GameTimerType.OakGrowing : timer.IsPaused ? GameTimerType.PineFrozen : GameTimerType.PineGrowing, ProgressAction);
                    }
                }

                // Blacksmiths show crafting before ordinary smithing production. If neither is
                // active the checks continue.
                if (cell.IsBlacksmith) {
                    if (m_realmState.ClientCraftingManager.IsCellCurrentlyCrafting(cell)) {
                        ProgressAction = m_realmState.GetCellAction(cell, CellActionType.Crafting);
                        return new SelectionItemProgressDetails(ProgressAction.EventTimer, GameTimerType.CraftingItem, false, ProgressAction);
                    }
                    else if (m_realmState.CellHasActiveAction(cell, CellActionType.Producing)) {
                        ProgressAction = m_realmState.GetCellAction(cell, CellActionType.Producing);
                        return new SelectionItemProgressDetails(ProgressAction.EventTimer, GameTimerType.Smithing, false, ProgressAction);
                    }
                }
                if (cell.IsTavern && m_realmState.CellHasActiveAction(cell, CellActionType.Producing)) {
                    ProgressAction = m_realmState.GetCellAction(cell, CellActionType.Producing);
                    return new SelectionItemProgressDetails(ProgressAction.EventTimer, GameTimerType.Taverning, false, ProgressAction);
                }
                // Cattle and sheep farms show no timer from here on. Their purchases were already
                // handled by the grazer branch.
                if (cell.IsCattleFarm || cell.IsSheepFarm)
                    return null;
                if (cell.IsFarm || cell.IsWoodCutter) {
                    bool isFarm = cell.IsFarm;
                    // Farms and woodcutters show planting only outside Winter and only when their
                    // structure has cells to propagate into. Otherwise they reach the final null.
                    if (cell.Structure.GetPropagationCellsAndDistances(isFarm).Count > 0 && m_realmState.Season != SeasonType.Winter) {
                        ProgressAction = m_realmState.GetCellAction(cell, CellActionType.Propagate);
                        return new SelectionItemProgressDetails(ProgressAction.EventTimer,
                                        cell.IsFarm ? GameTimerType.PlantingCrops : GameTimerType.PlantingTrees, false, ProgressAction);
                    }
                }
                else if (cell.IsFillingDam) {
                    ProgressAction = m_realmState.GetCellAction(cell, CellActionType.FillDam);
                    return new SelectionItemProgressDetails(ProgressAction.EventTimer, GameTimerType.FillingDam, false, ProgressAction);
                } else if (m_realmState.GrassRankRegrowthTimer(cell) is EventTimer grassTimer) {
                    if (cell.IsGrass || cell.IsStumpsType) {
                        // The growth time for rank 1 serves as the full duration for stumps and as
                        // the time scale for grass.
                        float maxSeconds = m_realmState.GrassRankGrowthTime(cell, 1);
                        if (cell.IsStumpsType)
                            return new SelectionItemProgressDetails(grassTimer.Seconds, maxSeconds, grassTimer.IsPaused, GameTimerType.StumpsToGrass, ProgressAction);
                        // Grass levels are zero-based here. GrassLevel-1 is measured against
                        // NumGrassLevels-1 to scale the remaining time.
                        TimeHelpers.CalculateRankBasedTimeDetails(cell.GrassLevel - 1, ClientRealm.GrassSettings.NumGrassLevels - 1,
                            grassTimer.Seconds, maxSeconds, out float seconds, out float initialSeconds);
                        return new SelectionItemProgressDetails(initialSeconds,	seconds, grassTimer.IsPaused, grassTimer.IsPaused ? GameTimerType.GrassFrozen : GameTimerType.GrassGrowing, ProgressAction);
                    }
                    // Cells that are neither grass nor stumps, such as dirt, show the raw timer as
                    // DirtToGrass, or DirtFrozen while paused.
                    return new SelectionItemProgressDetails(grassTimer, grassTimer.IsPaused ? GameTimerType.DirtFrozen : GameTimerType.DirtToGrass, false, ProgressAction);
                }
                return null;
            }
        }

        #endregion // Properties
    }

    /// <summary>
    /// The base for client shops. The State set by subclasses and UpdateTransactionState drives
    /// every derived flag below.
    /// </summary>
    public abstract class ClientShop : TWBShop
    {
        #region Data

        protected readonly ClientRealm m_clientRealm;

        #endregion // Data

        #region Initialisation

        protected ClientShop(ClientRealm clientRealm) {
            m_clientRealm = clientRealm;
        }

        #endregion // Initialisation

        #region Properties

        /// <summary>
        /// The currency used for purchases. It is settable by callers and not read in this class.
        /// </summary>
        public CurrencyType Currency { get; set; }

        public ShopState State { get; protected set; }
        /// <summary>
        /// Available is true in every state except Unavailable, and Ready only in Idle.
        /// </summary>
        public virtual bool Available { get { return State != ShopState.Unavailable; } }
        public virtual bool Ready { get { return State == ShopState.Idle; } }
        public virtual bool Busy { get { return State == ShopState.Busy; } }
        /// <summary>
        /// The busy icon shows while a transaction waits for authorization (Waiting), not while it
        /// is Busy.
        /// </summary>
        public virtual bool ShowBusyIcon { get { return State == ShopState.Waiting; } }
        public abstract string ClientShopInfo { get; }

        #endregion // Properties

        #region Methods

        /// <summary>
        /// These hooks are empty in the base. Subclasses override the ones their store needs:
        /// incoming payloads, finalisation and the server's result.
        /// </summary>
        public virtual void OnPayloadReceived(string payload) {
        }

        public virtual void FinalizeTransaction() {
        }

        public virtual void OnServerCompletedTransaction(ClientRealmState realmState, ShopTransactionResult result) {
        }

        /// <summary>
        /// Each concrete shop starts a purchase in its own way and must set State accordingly.
        /// </summary>
        public abstract void StartTransaction(ShopItemType itemType, string itemName);

        public virtual string GetItemCostString(ClientRealmState realmState, ShopItemType item) {
            // Default cost text for shops that do not price items.
            return "No Shop: Item " + item;
        }

        /// <summary>
        /// Applies the server's transaction flags. In progress and authorized gives Busy, in
        /// progress but not authorized gives Waiting, and anything else gives Idle; Unavailable is
        /// never set here. It also stores the starter pack and bonus gold flags held by the base
        /// shop.
        /// </summary>
        public void UpdateTransactionState(bool inProgress, bool authorized, bool starterPackUsed, bool bonusGoldUsed) {
            m_starterPackUsed = starterPackUsed;
            m_bonusGoldUsed = bonusGoldUsed;
            if (inProgress)
                State = authorized ? ShopState.Busy : ShopState.Waiting;
            else
                State = ShopState.Idle;
        }

        public static ClientShop Create(ClientRealm clientRealm, ShopType shopType, string languageCode) {
            // The factory returns the Android shop bound to the given realm.
            return new AndroidClientShop(clientRealm);
        }

        /// <summary>
        /// Per-frame hook. The base does nothing.
        /// </summary>
        public virtual void Update(float deltaTime) {
        }

        #endregion // Methods
    }

    /// <summary>
    /// A shop that talks only to the realm. It sends the start order, waits one second of Update
    /// time, then sends a positive authorization itself and moves to Busy.
    /// </summary>
    class DummyClientShop : ClientShop
    {
        #region Data

        /// <summary>
        /// Seconds left before the fake authorization. It only counts down while State is Waiting.
        /// </summary>
        private float m_waitTimeRemaining;

        #endregion // Data

        #region Initialisation

        public DummyClientShop(ClientRealm clientRealm)
            : base(clientRealm) {
            // Starts Idle, so the shop is Ready immediately.
            State = ShopState.Idle;
        }

        #endregion // Initialisation

        #region Properties

        public override string ClientShopInfo { get { return "DummyShopInfo"; } }

        #endregion // Properties

        #region Methods

        public override string GetItemCostString(ClientRealmState realmState, ShopItemType itemType) {
            // The item type is used as an index into the configured shop packages. Out-of-range
            // values give an "Invalid index" label instead of throwing.
            return (int)itemType < m_clientRealm.BattleSystemSettings.ShopPackages.Length ? "Dummy Cost: " + itemType : "Invalid index: " + itemType;
        }

        public override void Update(float deltaTime) {
            if (State == ShopState.Waiting) {
                m_waitTimeRemaining -= deltaTime;
                // With a 1-second wait and 0.25-second frames, the fourth Update reaches zero. It
                // sends the order type and true joined by ';', and moves to Busy, which stops the
                // countdown.
                if (m_waitTimeRemaining <= 0f) {
                    m_clientRealm.SendClientMessage(RealmClientOrderType.ShopTransactionAuthorizationResult + ";" + true);
                    State = ShopState.Busy;
                }
            }
        }

        public override void StartTransaction(ShopItemType itemType, string itemName) {
            // Sends the order type and the item's integer id joined by ';', then arms the
            // one-second countdown. itemName is not sent.
            m_clientRealm.SendClientMessage(RealmClientOrderType.StartShopTransaction + ";" + (int)itemType);
            m_waitTimeRemaining = 1f;
            State = ShopState.Waiting;
        }
        #endregion // Methods
    }
}
