using KingdomsRealm;
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// Client view of the realm. It holds server-synced state and client-only interpolation such as
    /// timers, selection, camera and bridge models, and it serialises player orders as
    /// ';'-separated messages.
    /// </summary>
    public class ClientRealmState : RealmState
    {
        public delegate void FriendsChangedCallback();
        public event FriendsChangedCallback FriendsChangedEvent;

        public ClientRealmState(ClientRealm realm, ClientHexGrid hexGrid, ClientRegionGrid clientRegionGrid)
        {
            ActiveUnlockContentType = GatedContentType.Count;
            m_realm = realm;
            m_gatedContent = new ClientGatedContent(this);
            m_battleStatsTracker = new BattleStatsTracker();
            m_avatarSettings = new AvatarSettings(this, null);
            m_hexGrid = hexGrid;
            m_regionGrid = clientRegionGrid;
            m_uiManager = new UIManager(this, Client.Instance.LanguageManager);
            m_pickups = new ClientGridCellPickups(this, m_uiManager);
            m_realmCamera = new RealmCamera(this, Camera.main, OnCameraMoved, realm, ClientRegionGrid);
            m_realmQuestsSystem = new ClientRealmQuests(this);
            m_battleQuestsSystem = new ClientBattleQuests(this);
            m_missionSystem = new ClientRealmMissions(realm);
            Season = SeasonType.None;
            m_languageManager = m_uiManager.LanguageManager;
            CameraInstructor = new CameraInstructor(this);
            m_craftingManager = new ClientCraftingManager(this);
        }

        public bool ShowRegistration { get; set; }

        public HeroesCategoriesDetails HeroesCategoriesDetails
        {
            get { return m_heroesCategoriesDetails; }
        }

        public List<RaiderInvaderEvent> RaiderInvaderEvents
        { 
            get { return m_raiderInvaderEvents; }
        }

        public bool HasBlockingPendingOrder
        { 
            get { return m_realm != null && m_realm.HasBlockingPendingMessage; }
        }

        public bool ShowRegistrationGoldReward { get; set; }

        public int RealmResetCompensationGoldReward { get; set; }

        // The last shop transaction result that the local player received
        public ShopTransactionResult LastShopTransactionResult { get; set; }
        public Gift LastGiftResult { get; set; }

        public bool ShowLevelUpPending { get; set; }

        // Used to track if the first realm state received is being handled or not
        public bool IsFirstRealmState { get { return m_isFirstRealmState; } }

        // The command center's ClientRealmTutorial which has 
        // the state associated with player tutorial
        public ClientRealmTutorial ClientRealmTutorial
        {
            get { return (ClientRealmTutorial)m_tutorial; }
        }

        public CameraInstructor CameraInstructor { get; private set; }

        public IEnumerable<ClientStructure> ConstructedStructures
        {
            get { return m_constructedStructures; }
        }

        /// <summary>
        /// Fraction of the season elapsed, 0 to 1. With 30 of 120 seconds left the value is 0.75.
        /// The season timer must have been received first.
        /// </summary>
        public float SeasonProgress
        {
            get
            {
                return 1.0f - (m_seasonTimer.Seconds / m_seasonTimer.InitialSeconds);
            }
        }

        public float SeasonDuration
        {
            get
            {
                return m_seasonTimer.InitialSeconds;
            }
        }

        public ClientLordDetails LordDetails { get; private set; }
        public string ActiveRewardsQuestNameLabel { get; set; }
        public MasterType ActiveCompleteMasterType { get; set; }
        public GatedContentType ActiveUnlockContentType { get; set; }

        public bool HasActiveOpponentSearch { get; set; }

        // The local player's Realm
        public ClientRealm ClientRealm
        {
            get { return m_realm; }
        }

        public override bool UnlockContent
        {
            get { return ClientRealm.UnlockContent; }
        }

        public override float GameTime
        {
            get { return ClientComponent.TimeSinceConnect; }
        }

        public override int MinCitySpacing
        {
            get { return m_cityTuningValues.MinCitySpacing; }
        }

        public override int MaxCityMarkets
        {
            get { return m_cityTuningValues.MaxCityMarkets; }
        }

        public override HexGrid HexGrid
        {
            get { return m_hexGrid; }
        }

        public ClientHexGrid ClientHexGrid
        {
            get { return m_hexGrid; }
        }

        public SelectionItem CurrentSelection { get; private set; }

        public ClientGridCell SelectedCell
        { 
            get { return CurrentSelection != null ? (CurrentSelection.Cell as ClientGridCell) : null; }
        }

        public UIManager UIManager
        {
            get { return m_uiManager; }
        }

        public float CameraNormalisedZoom { get { return m_realmCamera.NormalisedZoom; } }
        public CompletedBattleInfo BattleResults { get { return m_lastBattleResults; } }
        public ClientRealmMissions Missions { get { return m_missionSystem; } }

        // Native UI setup based on SystemManagerSettings
        public override BattleSystemSetup.QuestSetup[] BattleQuestsSetup
        {
            get { return ClientRealm.BattleSystemSettings.Quests; }
        }

        // Native UI setup based on SystemManagerSettings
        public ClientRealmQuests RealmQuests  { get { return m_realmQuestsSystem; } }
        public ClientBattleQuests BattleQuests { get { return m_battleQuestsSystem; } }

        // The local player's active realm quest
        public List<ActiveQuestObjectivesSet> ActiveRealmQuests
        {
            get { return m_realmQuestsSystem.ActiveQuests; } 
        }

        // The local player's active BattleQuest
        public ActiveQuestObjectivesSet ActiveBattleQuest
        {
            get { return m_battleQuestsSystem.ActiveBattleQuest; }
        }

        public override int CompletedBattleQuestsCount
        {
            get { return m_battleQuestsSystem.CompletedQuestCount; }
        }

        public ClientGatedContent ClientGatedContent
        {
            get { return (ClientGatedContent)m_gatedContent; }
        }

        public override BattleSystemSetup BattleSystemSettings
        { 
            get { return ClientRealm.BattleSystemSettings; } 
        }

        public ClientCraftingManager ClientCraftingManager
        {
            get { return (ClientCraftingManager)m_craftingManager; }
        }

        public ClientGridCellPickups ClientGridCellPickups 
        { 
            get { return m_pickups; } 
        }

        // What the current replay server battle's xp multiplier is
        public int BattleXPMultiplier { get; private set; }

        public override SystemManagerSetup GetSystemManagerSetup(SystemManagerType managerType)
        {
            return ClientSystemManagersSetup.GetSystemManagerSetup(managerType);
        }

        public override StructureSetup GetStructureSetup(GridCellType cellType)
        {
            return ClientStructuresSetup.GetStructureSetup(cellType);
        }

        public override MobileSetup GetMobileSetup(MobileType mobileType)
        {
            return ClientMobilesSetup.GetMobileSetup(mobileType);
        }

        public void OnCrossDissolveComplete()
        {
            foreach (ClientStructure structure in m_structures)
            {
                structure.OnPostRealmDeserialize();
            }
        }

        public void OnProspectingFailed()
        {
            ShowMessage(m_languageManager.GetLocalizedString(LocalizedStringID.Quarry_Message_CantProspect), false, 0, true);
        }

        // Get the xp multplier for the current battle. This is the first battle of the day. Friendly duel battles get no bonus
        public int GetBattleXPMultiplier(BattleType battleType, DifficultyType difficulty, bool friendly = false)
        {
            return BattleSystemSetup.CanApplyFirstBloodToBattle(battleType, difficulty, friendly) ? BattleXPMultiplier : 1;
        }

        public bool TutorialBlocksButton(UIButton button)
        {
            return (button != null) && TutorialActive && !ClientRealmTutorial.IsButtonEnabled(button);
        }

        // The post realm delserialization updates
        public void PostRealmDeserialization(int ackID, bool first)
        {
            UIManager.PostRealmDeserialization(ackID, first);

            // When the first realm state arrives kick-off asynchronous requests for persistent state 
            // that require a communication cycle with the realm server. Stuff like heroes and friends details.
            if (first)
            {
                IssueUpdateFriendsOrder();
            }
        }

        // Is the heroes details model available for display?
        public bool HeroesDetailsAvailable
        {
            get { return m_heroesCategoriesDetails != null; }
        }

        public FriendsDetails FriendsDetails
        { 
            get { return m_friendsDetails; } 
        }

        public bool FriendsDetailsAvailable
        {
            get { return m_friendsDetails != null; }
        }

        /// <summary>
        /// Clears cached heroes so HeroesDetailsAvailable is false until the server's reply is
        /// parsed.
        /// </summary>
        public void UpdateHeroes(int decadeDelta)
        {
            m_heroesCategoriesDetails = null;
            m_realm.SendClientMessage(RealmClientOrderType.UpdateHeroesDetails.ToString() + ";" + decadeDelta);
        }

        public void IssueUpdateFriendsOrder()
        {
            m_realm.SendClientMessage(RealmClientOrderType.UpdateFriendsDetails.ToString());
        }

        public void IssueAddFriendOrder(string playerName)
        {
            m_realm.SendClientMessage(RealmClientOrderType.AddFriend + ";" + playerName);
        }

        public void IssueRemoveFriendOrder(int friendID)
        {
            m_realm.SendClientMessage(RealmClientOrderType.RemoveFriend + ";" + friendID);
        }

        public void IssueConfirmFriendOrder(int friendID, AddFriendStatus status)
        {
            m_realm.SendClientMessage(RealmClientOrderType.ConfirmFriend + ";" + friendID + ";" + status);
        }

        public void IssueRedeemVoucherCodeOrder(string voucherCode)
        {
            m_realm.SendClientMessage(RealmClientOrderType.RedeemVoucherCode + ";" + voucherCode);
        }

        public override string FormatPlayerActionError(PlayerActionEvaluator actionEvaluator, LocalizedStringID label, params object[] data)
        {
            if (data.Length > 0)
            {
                return string.Format(m_languageManager.GetLocalizedString(LocalizationHelpers.SeasonalTranslation(label, actionEvaluator.Cell)), data);
            }
            return m_languageManager.GetLocalizedString(LocalizationHelpers.SeasonalTranslation(label, actionEvaluator.Cell));
        }

        public override SharedHuntingPrey HuntingPrey
        {
            // The local player only has one prey at a time
            get { return m_huntingPreySpawns.Count > 0 ? m_huntingPreySpawns[0] : null; }
        }

        public void ShowConfirmResolutionPanel()
        {
            UIManager.GamePanelManager.TryShowConfirmResolutionPanel();
        }

        // A cell has a hunting spawner if it is a prey type cell and has the extracting action
        public bool CellHasHuntedPrey(GridCell cell)
        {
            return cell.IsHuntingPreyType && GetCellAction(cell, CellActionType.Extracting) != null;
        }

        // The hunting spawners for the local player
        public override bool CellHasHuntingPrey(GridCell cell)
        {
            foreach (ClientHuntingPrey prey in m_huntingPreySpawns)
            {
                if (prey.GridCell == cell)
                {
                    return true;
                }
            }
            return false;
        }

        public List<MasterType> UnlockedMasters
        {
            get
            {
                List<MasterType> masters = new List<MasterType>();
                for (int i = 0; i < (int)MasterType.Count; i++)
                {
                    if (GatedContent.IsUnlocked((MasterType)i))
                    {
                        masters.Add((MasterType)i);
                    }
                }
                return masters;
            }
        }

        public bool IsMasterAssigned(MasterType masterType)
        {
            return MastersAssignedCell(masterType) != null;
        }

        public bool IsMasterAvailableForBuilding(GridCellType cellType)
        {
            foreach (KeyValuePair<MasterType, AssignableMasterDetails> master in AssignableMasters)
            {
                MasterType masterType = master.Key;
                if (!IsMasterOnCooldown(masterType) && BattleSystemSettings.GetMasterDetailsByType(masterType).CanOccupyBuilding(cellType))
                {
                    return true;
                }
            }

            return false;
        }

        // Is able to apply a given master?
        public bool IsMasterAvailable(MasterType masterType)
        {
            return AssignableMasters.ContainsKey(masterType) && !AssignableMasters[masterType].OnCooldown;
        }

        public bool IsMasterOnCooldown(MasterType masterType)
        {
            return AssignableMasters.ContainsKey(masterType) && AssignableMasters[masterType].OnCooldown;
        }

        public override BattleSystemSetup.MasterDetails MasterTypeDetails(MasterType type)
        {
            return ClientRealm.BattleSystemSettings.GetMasterDetailsByType(type);
        }

        public bool HasPendingUnlockedContent
        {
            get { return GatedContent.LastUnlocked.Count > 0; }
        }

        // Is there a server reward that can be collected, using the Celebration UX?
        public bool HasPendingQuestRewards
        {
            get
            {
                // First the BattleQuest
                if (ActiveBattleQuest != null && ActiveBattleQuest.Complete && ActiveBattleQuest.RewardsPending)
                {
                    return true;
                }
                // Now the RealmQuests
                if (ActiveRealmQuests != null)
                {
                    foreach (ActiveQuestObjectivesSet activeQuest in ActiveRealmQuests)
                    {
                        if (activeQuest.Complete && activeQuest.RewardsPending)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        public override BattleSystemSetup.SeasonModifiersSetup SeasonModifiersSetup
        {
            get { return ClientRealm.BattleSystemSettings.SeasonModifiers; }
        }

        public float AdvisorTimeRemaining
        {
            get { return (m_advisorTimer != null) ? m_advisorTimer.Seconds : 0.0f; }
        }

        public override int GetGoldCost(GoldCostType costType)
        {
            return ClientRealm.BattleSystemSettings.GetGoldCost(costType);
        }

        // Get the progress bar color according to time remaining
        public static Color ProgressBarColor(ClientRealmUISetup uiSettings, float secondsRemaining, bool frozen = false)
        {
            if (frozen)
            {
                return uiSettings.FrozenProgressBarColour;
            }

            float hoursRemaining = secondsRemaining / 3600.0f;
            Color color = uiSettings.UIConstructionProgressBarColourInfinite;
            if (hoursRemaining <= 1.0f)
            {
                color = uiSettings.UIConstructionProgressBarColourUpto1Hour;
            }
            else if (hoursRemaining <= 8.0f)
            {
                color = uiSettings.UIConstructionProgressBarColourUpto8Hours;
            }
            else if (hoursRemaining <= 24.0f)
            {
                color = uiSettings.UIConstructionProgressBarColourUpto1Day;
            }
            return color;
        }

        public override int MaxCityRange(int tier)
        {
            return m_cityTuningValues.GetMaxCityRange(tier);
        }

        public override int MaxCitySize(int tier)
        {
            return m_cityTuningValues.GetMaxCitySize(tier);
        }

        public override int MaxCityWalls(int tier)
        {
            return m_cityTuningValues.GetMaxCityWalls(tier);
        }

        public override int MaxCityWorkers(int tier)
        {
            return m_cityTuningValues.GetMaxCityWorkers(tier);
        }
        
        public int PotentialFullSkilledWorkersBonusPercent(GridCellType cellType)
        {
            return (ClientRealm.FullSkilledWorkersBonusPercent.ContainsKey(cellType) ? ClientRealm.FullSkilledWorkersBonusPercent[cellType] : 0);
        }

        public override int FullSkilledWorkersBonusPercent(GridCellType cellType)
        {
            return (ClientRealm.FullSkilledWorkersBonusPercent.ContainsKey(cellType) ? ClientRealm.FullSkilledWorkersBonusPercent[cellType] : 0);
        }

        // Get an interpolated (client side) logging timer for a cell
        public EventTimer GetTreeTimer(GridCell cell)
        {
            return m_treeTimers.ContainsKey(cell.Key) ? m_treeTimers[cell.Key] : null;
        }

        // Get the mission setup with the given name
        public override BattleSystemSetup.MissionSetup GetMissionSetup(string name)
        {
            return m_missionSystem.GetMission(name);
        }

        public override bool CellHasCollectablePickups(GridCell cell)
        { 
            return m_pickups.Contains((ClientGridCell)cell); 
        }
        public bool CellHasCollectablePickups(GridCell cell, ResourceType resourceType)
        {
            return m_pickups.PickupResourceType((ClientGridCell)cell) == resourceType; 
        }

        // Shows a pickup or stops showing it
        public void ShowPickup(ClientGridCell cell, bool value)
        {
            // Only show pickups that exist
            if (m_pickups.Contains(cell))
            {
                m_pickups.Show(cell, value);
            }
        }

        public override ResourceType CollectablePickupsType(GridCell cell)
        {
            return m_pickups.PickupResourceType((ClientGridCell)cell);
        }

        // Player chooses not to register
        public void SkipRegistration()
        {
            IssueAccountRegistrationSkippedOrder();
        }

        // Displays a message to the player on why they can't go to battle
        public void ShowCannotGoToBattleMessage()
        {
            LocalizedStringID errorStringID = GetArmyCannotGotoBattleProblem();
            if (errorStringID == LocalizedStringID.ArmySetup_Message_EmptyArmy)
            {
                string msg = m_languageManager.GetLocalizedString(errorStringID);
                // The empty-army text takes one format argument, filled with 5 here.
                ShowMessage(string.Format(msg, 5), false, 0, true);
            }
            else
            {
                LocalizedStringID stringID = LocalizedStringID.None;
                if (MilitaryConfig.IsArtilleryAssignedOnly())
                {
                    stringID = LocalizedStringID.ArmySetup_Message_ArtilleryOnlyArmy;
                }
                else if (MilitaryConfig.IsAnyAssignedUnitDisconnected())
                {
                    stringID = LocalizedStringID.ArmySetup_Message_DisconnectedUnits;
                }
                else if (IsArmyWounded())
                {
                    stringID = LocalizedStringID.ArmySetup_Message_WoundedUnits;
                }
                else if (IsAnyAssignedUnitUnsupported)
                {
                    stringID = LocalizedStringID.ArmySetup_Message_UnsupportedArmy;
                }
                else if (BattleInProgress)
                {
                    stringID = LocalizedStringID.Battle_Message_ArmyOccupied;
                }
                ShowMessage(stringID, false, 0);
            }
        }

        // Handler for operations messages from the server
        public void OnIncomingOperationsMessage(string broadcastMessage, RealmServerMessageType type)
        {
            string displayString = string.Empty;
            try
            {
                LocalizedStringID stringID = (LocalizedStringID)Enum.Parse(typeof(LocalizedStringID), broadcastMessage, true);
                displayString = m_languageManager.GetLocalizedString(stringID);
            }
            catch (Exception)
            {
                displayString = broadcastMessage;
            }

            if (type == RealmServerMessageType.LiveOpsMessage)
            {
                // Incoming live ops message
                ClientRealm.LiveOpsMessageBar.ShowMessage(displayString, false, 10, true);
            }
            else if (m_tutorial == null)
            {
                // Incoming MOTD message
                UIManager.GamePanelManager.TryShowMotdMessage(displayString, OnIncomingMotdMessageConfirmed);
            }
        }

        // Handle the player confirming the MOTD message
        public void OnIncomingMotdMessageConfirmed(GameObject sender)
        {
        }

        /// <summary>
        /// Nothing is saved while the tutorial runs, so the tutorial's start camera is not
        /// overwritten.
        /// </summary>
        public void ApplicationQuit()
        {
            if (m_tutorial != null && m_tutorial.Enabled)
            {
                return;
            }

            // Save self camera to PlayerPrefs, will restore it on reconnect to same realm and if not switching user
            SaveRealmCamera();
        }

        // The cell the tutorial is focused on
        public GridCell TutorialFocusCell
        {
            get { return m_tutorial != null && m_tutorial.Enabled ? ClientRealmTutorial.FocusCell : null; }
        }

        public bool CellHasImportantIcon(GridCell cell)
        {
            return (CellHasActionIcon(cell, "DisabledWarning") ||
                    CellHasActionIcon(cell, "WorkerWarning") ||
                    CellHasActionIcon(cell, "QuarryFullWarning"));
        }

        public bool CellHasActionIcon(GridCell cell, string iconName = "")
        {
            return m_uiManager.CellHasActionIcon(cell, iconName);
        }


        public void OnRegistrationPanelClosed()
        {
            if (m_tutorial != null)
            {
                ClientRealmTutorial.OnRegistrationPanelClosed();
            }
        }


        public void OnAvatarNameAccepted()
        {
            if (m_tutorial != null)
            {
                ClientRealmTutorial.OnAvatarNameAccepted();
            }
        }


        public void OnGridCellIconClicked(ClientGridCell cell, string typeName)
        {
            m_uiManager.OnGridCellIconClicked(cell, typeName);
            if (m_tutorial != null)
            {
                ClientRealmTutorial.OnGridCellIconClicked(cell, typeName);
            }
        }

        // Global button clicked handler
        public void GlobalOnButtonClicked(UIButton button)
        {
            // A button in the GamePanelManager or a panel was clicked - other scripts may need to know
            if (m_tutorial != null)
            {
                ClientRealmTutorial.OnButtonClicked(button);
            }
        }

        // The player has dismissed the tutorial Advisor
        public void OnTutorialAdvicePanelDismissed()
        {
            if (TutorialActive)
            {
                ClientRealmTutorial.OnAdvicePanelDismissed();
            }
        }

        // The player has dismissed a Celebration panel
        public void OnCelebrationPanelDismissed()
        {
            if (TutorialActive)
            {
                ClientRealmTutorial.OnCelebrationPanelDismissed();
            }
            m_realmQuestsSystem.OnCelebrationPanelDismissed();
            m_battleQuestsSystem.OnCelebrationPanelDismissed();
        }

        // Show the tutorial adviser encomium - will redisplay aftere idle timeout when panel is next closed
        public void ShowAdvisor(string message, AdvisorPanelMode mode)
        {
            m_uiManager.GamePanelManager.TryShowTutorialAdvisor(mode, message, false);
        }

        // Hide the adviser
        public void HideAdvisor(AdvisorPanelMode mode)
        {
            m_uiManager.GamePanelManager.HideAdvisor(mode);
        }

        // Try to pan the realm camera between locations
        public bool TryPanCamera(Vector3 target, float time = 1.0f, float zoom = -1.0f, RealmCamera.OnCameraPanComplete onPanComplete = null)
        {
            return m_realmCamera.TryBeginPan(target, time, zoom, onPanComplete, false);
        }

        // Move the realm camera straight to a location
        public void TryMoveCamera(Vector3 target)
        {
            // Move straight to the target location
            m_realmCamera.Set(target, 1.0f);
        }

        public RealmCamera RealmCamera
        { 
            get { return m_realmCamera; } 
        }

        public bool CameraControllable
        {
            get { return m_realmCamera.Controllable; }
        }

        // Just lock/unlock player input on the camera
        public void LockCameraInput(bool lockInput)
        {
            m_realmCamera.IsInputLocked = lockInput;
        }

        // Cell's interpolated grass rank regrowth timer (on client side and changeable until it expires)
        public EventTimer GrassRankRegrowthTimer(GridCell cell)
        {
            return m_regrowGrassTimers.ContainsKey(cell) ? m_regrowGrassTimers[cell] : null;
        }

        public void ShowMessage(LocalizedStringID stringID, bool showInTutorial = false, float extraTime = 0)
        {
            ShowMessage(m_languageManager.GetLocalizedString(stringID), showInTutorial, extraTime);
        }

        public void ShowMessage(string message, bool tutorialAllows = false, float extraTime = 0, bool truncateNumbers = true)
        {
            if (string.IsNullOrEmpty(message))
            {
                return;
            }

            // Only show message if the tutorial permits
            if (!TutorialActive || tutorialAllows)
            {
                ClientRealm.MessageBar.ShowMessage(message, (UIManager.GamePanelManager).ActivePanelIsOverlay, extraTime, truncateNumbers);
            }
        }

        public override bool IsWaterSource(GridCell cell)
        {
            return m_waterSources.ContainsKey(cell);
        }

        // Is a cell a temporary water source?
        public override bool IsTemporaryWaterSource(GridCell cell)
        {
            if (!IsWaterSource(cell))
            {
                return false;
            }
            return m_waterSources[cell].DeactivatingRegionIndex >= 0;
        }

        public bool IsSeaCell(GridCell cell)
        {
            return m_realm.RealmWorldRendering.WaterRenderer.IsSeaWater((ClientGridCell)cell);
        }

        public bool DismissNextFingerUp 
        { 
            get; 
            set; 
        }

        public IEnumerable<ClientStructure> BurnableStructures()
        {
            List<ClientStructure> structures = new List<ClientStructure>();
            foreach (ClientStructure structure in m_structures)
            {
                if (structure.GridCell.CanBeginBurning)
                {
                    structures.Add(structure);
                }
            }
            return structures;
        }

        /// <summary>
        /// Marks the cell and any watery neighbours for a river rebuild. The geometry set also
        /// takes each of their neighbours, since mesh edges are shared.
        /// </summary>
        public void AddDirtyTerrainCells(ClientGridCell cell)
        {
            // Mark this cell and its neighbours as needing geometry updates
            HashSet<ClientGridCell> affectedCells = new HashSet<ClientGridCell> { cell };
            m_dirtyRiverCells.Add(cell);
            foreach (ClientGridCell neighbour in cell.Neighbours)
            {
                if (neighbour.HasWater)
                {
                    affectedCells.Add(neighbour);
                    m_dirtyRiverCells.Add(neighbour);
                }
            }
            foreach (ClientGridCell affectedCell in affectedCells)
            {
                m_dirtyGeometryCells.Add(affectedCell);
                // Add neighbours, because they could be affected as well
                foreach (ClientGridCell neighbour in affectedCell.Neighbours)
                {
                    m_dirtyGeometryCells.Add(neighbour);
                }
            }
        }

        /// <summary>
        /// Rebuilds river slices and terrain meshes for cells marked dirty since the last call,
        /// then empties both sets.
        /// </summary>
        public void UpdateTerrainBuffers()
        {
            // Do the riever slice removal first, so that they don't interfere with the riverslice set
            foreach (ClientGridCell cell in m_dirtyRiverCells)
            {
                m_realm.RealmWorldRendering.MasterGrid.UndoRiver((int)cell.X, (int)cell.Y);
                cell.IsRiver = false;
                cell.RenderingSection.SetTerrainDirty(cell);
            }

            // Now, check it the cell is a rivercell and call makeriver if that's the case
            // (All river cells are in both dirtycellsets, that's why the separate loops are needed)
            foreach (ClientGridCell cell in m_dirtyGeometryCells)
            {
                if (cell.CellType == GridCellType.Lowering ||
                    cell.CellType == GridCellType.Raising ||
                    cell.IsTown ||
                    cell.IsDam ||
                    cell.IsHarbour)
                {
                    continue;
                }
                // A river needs water or an active dam, a full ring of six neighbours, at least
                // two higher neighbours, no dry neighbour at equal level and no adjacent harbour.
                if ((!cell.HasWater && !cell.IsActiveDam) ||
                    cell.Neighbours.Count != 6 ||
                    cell.GetHigherNeighbourCount(false) <= 1 ||
                    cell.DryEqualLevelNeighbourCount > 0 ||
                    cell.HasNeigbouringType(GridCellType.Harbour, false))
                {
                    continue;
                }

                //  All the checks to make a river are done above, now filter down to just one source
                if (!(cell.Neighbours[0].Level == cell.Neighbours[3].Level && cell.Level + 1 == cell.Neighbours[0].Level ||
                    cell.Neighbours[1].Level == cell.Neighbours[4].Level && cell.Level + 1 == cell.Neighbours[1].Level ||
                    cell.Neighbours[2].Level == cell.Neighbours[5].Level && cell.Level + 1 == cell.Neighbours[2].Level
                    ))
                {
                    continue;
                }

                bool oneSideIsSloped;
                int riverIndex = cell.GetRiverDirection(out oneSideIsSloped);
                // A negative direction means no valid river orientation was found.
                if (riverIndex < 0)
                {
                    continue;
                }
                m_realm.RealmWorldRendering.MasterGrid.MakeRiver((int)cell.X, (int)cell.Y, (int)cell.Key, riverIndex, oneSideIsSloped);
                cell.IsRiver = true;
                cell.RenderingSection.SetTerrainDirty(cell);
                // Neighbours are dirtied too because the river edges change their adjacent
                // terrain.
                foreach (GridCell neighbour in cell.Neighbours)
                {
                    ClientGridCell neighbourCell = neighbour as ClientGridCell;
                    if (neighbourCell != null)
                    {
                        neighbourCell.RenderingSection.SetTerrainDirty(neighbourCell);
                    }
                }
            }

            foreach (ClientGridCell cell in m_dirtyGeometryCells)
            {
                m_realm.RealmWorldRendering.MasterGrid.UpdateBuffers((int)cell.X, (int)cell.Y);
            }

            m_dirtyGeometryCells.Clear();
            m_dirtyRiverCells.Clear();
        }

        /// <summary>
        /// Order matters. Boundaries are set before any position. A tutorial start overrides the
        /// saved camera, and a pending region expansion pans afterwards from either.
        /// </summary>
        public void SetInitialCamera()
        {
            string userName = Client.Instance.UserName;
            Vector3 position;
            float zoom;
            bool hasCamera = ClientProfile.HasRealmCameraInfo(userName);
            bool tutorialAtBeginning = m_tutorial != null && m_tutorial.Enabled && ClientRealmTutorial.IsBeginning;

            // Setup camera boundaries and position to last opened region
            m_realmCamera.SetBoundaries(ClientRegionGrid);
            Vector3 lastOpenedRegionCenter = UpdateCameraBoundariesAndPosition(ClientRegionGrid, !hasCamera && !tutorialAtBeginning);

            if (tutorialAtBeginning)
            {
                // Set the realm camera to view the first cell part-way down the building slope
                m_realmCamera.Set(ClientRealmTutorial.FirstCameraPosition, ClientRealmTutorial.FirstCameraPosition.y);
            }
            else if (hasCamera)
            {
                ClientProfile.GetRealmCameraInfo(userName, out position, out zoom);
                m_realmCamera.Set(position, zoom);
            }
            if (ClientRegionGrid.HasExpanded)
            {
                // Pan into the next area
                TryPanCamera(lastOpenedRegionCenter, 2.0f, 1.0f);
                ClientRegionGrid.HasExpanded = false;
            }
        }

        /// <summary>
        /// Centre of the current region in world units, i.e. the region's corner plus half its
        /// size. Region (2,1) with size 100x100 gives (250,0,150). With no region the result is
        /// zero.
        /// </summary>
        private Vector3 LastOpenedRegionCenter(ClientRegionGrid regionGrid)
        {
            Region lastOpenRegion = regionGrid.GetCurrentRegion();
            Vector3 lastRegionCenter = Vector3.zero;
            if (lastOpenRegion != null)
            {
                lastRegionCenter = new Vector3(lastOpenRegion.X * regionGrid.GetRegionWorldSize().x, 0, 
                                               lastOpenRegion.Y * regionGrid.GetRegionWorldSize().y) + 
                                               new Vector3(regionGrid.GetRegionWorldSize().x * 0.5f, 0, regionGrid.GetRegionWorldSize().y * 0.5f);
            }
            return lastRegionCenter;
        }

        // This method removes all bridge connections from a path 
        public void RemoveAllBridgeConnection(ClientGridCell path)
        {
            if (!path.IsBridge)
            {
                return;
            }

            if (!path.HasStructure)
            {
                return;
            }

            foreach (ClientGridCell cell in path.Neighbours)
            {
                ClientGridCell n = cell as ClientGridCell;
                bool isNeighbourConnected = n != null &&
                                            n.CellType == GridCellType.Bridge &&
                                            n.Structure != null &&
                                            n.Structure.Path != null &&
                                            (n.PathDirection == path.PathDirection ||
                                             n.PathDirection == HexDirection.Opposite(path.PathDirection));

                if (isNeighbourConnected)
                {
                    RemoveBridgeConnection(path, n);
                }
            }
        }

        /// <summary>
        /// Links this bridge cell to its bridge neighbours in line with the path, then re-picks the
        /// arch or tower style for the whole span.
        /// </summary>
        public void UpdateBridgeTowers(ClientGridCell path, GameObject model)
        {
            // Once the path research is complete the bridges are connected with Towers and Arches
            if (!path.IsBridge)
            {
                return;
            }

            if (!path.HasStructure)
            {
                return;
            }

            // Neighbours are indexed by hex direction, so these are the cells straight ahead and
            // behind along the path.
            GridCell nextCell = path.Neighbours[path.PathDirection];
            GridCell prevCell = path.Neighbours[HexDirection.Opposite(path.PathDirection)];

            // Check in what direction the bridge is built
            bool connectNext = (nextCell != null) &&
                               nextCell.CellType == GridCellType.Bridge &&
                               nextCell.Structure != null &&
                               nextCell.Structure.Path != null &&
                               (nextCell.PathDirection == path.PathDirection ||
                                nextCell.PathDirection == HexDirection.Opposite(path.PathDirection));

            bool connectPrev = (prevCell != null) &&
                               prevCell.CellType == GridCellType.Bridge &&
                               prevCell.Structure != null &&
                               prevCell.Structure.Path != null &&
                               (prevCell.PathDirection == path.PathDirection ||
                                prevCell.PathDirection == HexDirection.Opposite(path.PathDirection));

            if (connectNext && !BridgeTowerConnectionAlreadyExists(path, (ClientGridCell)nextCell))
            {
                CreateBridgeConnection(path, (ClientGridCell)nextCell, ClientRealm.PathSettingsQuality.BridgeTower, model.transform);
            }

            if (connectPrev && !BridgeTowerConnectionAlreadyExists(path, (ClientGridCell)prevCell))
            {
                CreateBridgeConnection(path, (ClientGridCell)prevCell, ClientRealm.PathSettingsQuality.BridgeTower, model.transform);
            }

            // Towers Connection
            TowersBridgeConnection(path, model); // Put arches if it's more than 3 cells
        }

        // The main client update
        public void FramestepUpdate(float deltaRealtime, float addedTime)
        {
            CameraInstructor.FrameStepUpdate();

            // If player is in a modal panel, don't update anything but UI Manager
            if (Time.timeScale > 0f)
            {
                UpdateTimers(deltaRealtime, addedTime);

                // The tutorial can run a small update
                if (TutorialActive)
                {
                    ClientRealmTutorial.FrameStepUpdate();
                }

                // Update the non-tutorial quest system
                m_realmQuestsSystem.FrameStepUpdate();

                // Update the battle quest system
                m_battleQuestsSystem.FrameStepUpdate();

                // Update the realm camera
                m_realmCamera.Update();
            }

            // The UI can continue even if a battle has ended but there are unseen messages waiting for the
            // player (causing a modal MOTD panel to be displayed)
            m_uiManager.FrameStepUpdate(deltaRealtime, m_realm.HasBlockingPendingMessage);

            HandleMagneticPickups();

            // If player is in a modal panel (when a battle is going on as well for example) don't update anything but UI Manager
            if (Time.timeScale > 0f)
            {
                ShowCellsActionProgress();

                // Update all structures
                foreach (ClientStructure structure in m_structures)
                {
                    structure.FrameStepUpdate();
                }

                // Update all mobiles
                foreach (ClientMobile mobile in m_mobiles)
                {
                    mobile.FrameStepUpdate(deltaRealtime);
                }

                // Update pickups
                m_pickups.Update();

                if (CurrentSelection != null)
                {
                    CurrentSelection.FrameStepUpdate(deltaRealtime);
                }

                // Check if a new region has appeared
                if (ClientRegionGrid.Dirty)
                {
                    UpdateCameraBoundariesAndPosition(ClientRegionGrid, ClientRegionGrid.HasExpanded);
                    ClientRegionGrid.Dirty = false;
                    ClientRegionGrid.HasExpanded = false;

                    RegenerateClouds();

                    // Clear selections so that any visible icons are hidden
                    ClearSelection();
                }
            }

            // Update the real-time realm world rendering
            if (m_realm.RealmWorldRendering != null)
            {
                m_realm.RealmWorldRendering.UpdateDirtyBatches();
            }

            // The realm checks its own incurred duel timonger for any requestor player
            CheckDuelTimerAndStartBattleIfNecessary(deltaRealtime);
        }

        // Is the Duel battle timer active and waiting to start the battle automatically? 
        // This is only true for the duelling requestor player
        public bool HasPendingDuel()
        { 
            return ClientComponent.DuelDisplayTimeout > 0f; 
        }

        // The duel request timer - will start the battle after the timer runs out
        public void StartDuelTimer(float timeLeft)
        {
            ClientComponent.DuelDisplayTimeout = timeLeft;
        }

        // Get the cell where user's finger is right now
        public ClientGridCell GetFingerCell()
        {
            return m_hexGrid.GetCell(NGUIHelpers.ScreenPointToRay(UICamera.lastTouchPosition));
        }

        /// <summary>
        /// Finger-down on a cell. The tutorial is told first, even when the touch is then rejected
        /// because of an invader lock, a blocking pan or tutorial selection rules.
        /// </summary>
        public void HandleFingerDownOnCell(ClientGridCell cell)
        {
            if (TutorialActive)
            {
                ClientRealmTutorial.OnFingerDownOnCell(cell);
            }

            if (cell.HasInvaderLock || RealmCamera.PanIsBlocking
                || TutorialActive && !ClientRealmTutorial.IsSelectionAllowed(cell))
            {
                return;
            }

            // Don't do it if the player is in "construction mode" (placing building), 
            // a building is being placed or there's a modal panel active
            if (!UIManager.GamePanelManager.IsPanelVisible(GamePanelType.ConstructionPopupPanel) &&
                !m_uiManager.GamePanelManager.HasActiveModalPanel)
            {
                // If cell has pickup, try to take it
                if (CellHasCollectablePickups(cell)
                    || UIManager.CellHasActionIcon(cell, IconType.CraftingReminder.ToString()))
                {
                    // Don't take pickups when panel for upgrade options is open
                    if (UIManager.GamePanelManager.ActiveOptionsPanel == null ||
                        !UIManager.GamePanelManager.ActiveOptionsPanel.IsShowingActionIcons)
                    {
                        // Set when a panel opened for the cell. That counts as handling the touch,
                        // so pickups are not taken as well.
                        bool changedSelection = false;

                        // Try clicking the cell
                        // Specific cell types do specific things when clicked
                        switch (cell.CellType)
                        {
                            case GridCellType.Barracks:
                            case GridCellType.ArcheryRange:
                            case GridCellType.Stables:
                            case GridCellType.KnightsQuarters:
                            case GridCellType.Workshop:
                                // If you can change selection
                                if (TryChangeSelection(new CellSelection(cell, this)))
                                {
                                    // Show the unit selection panel for that cell
                                    m_uiManager.GamePanelManager.TryShowUnitSelectionPanel(cell);
                                    changedSelection = true;
                                }

                                break;
                            case GridCellType.Church:
                                if (TryChangeSelection(new CellSelection(cell, this)))
                                {
                                    m_uiManager.GamePanelManager.TryShowChurchPanel(cell);
                                    changedSelection = true;
                                }
                                break;
                            case GridCellType.Blacksmith:
                                if (TryChangeSelection(new CellSelection(cell, this)))
                                {
                                    // A blacksmith with a crafting reminder and an item opens the
                                    // item menu. Otherwise a finished or failed craft forces the
                                    // selection and opens the post-crafting panel.
                                    if (!UIManager.GamePanelManager.ConstructionPopupActive &&
                                        UIManager.CellHasActionIcon(cell, IconType.CraftingReminder.ToString()) &&
                                        ClientCraftingManager.HasCraftingItemOnCell(cell))
                                    {
                                        UIManager.GamePanelManager.TryShowCraftingItemMenuPanel(cell);
                                    }
                                    else if (TryChangeSelection(new CellSelection(cell, this)))
                                    {
                                        if (ClientCraftingManager.HasCraftingItemOnCell(cell))
                                        {
                                            if (CollectablePickupsType(cell) == ResourceType.CraftedItem ||
                                                CollectablePickupsType(cell) == ResourceType.FailedCraftedItem)
                                            {
                                                ForceChangeSelection(new CellSelection(cell, this));
                                                changedSelection = true;
                                                // Open default post crafting panel
                                                ClientBlacksmithStructure structure = cell.Structure as ClientBlacksmithStructure;
                                                if (structure != null)
                                                {
                                                    TryShowPostCraftingPanel(cell);
                                                }
                                            }
                                        }
                                    }
                                }
                                break;
                        }

                        // ... and try to take the pickups
                        bool wasPickedUp = changedSelection || TryTakePickups(cell);

                        // If the cell had pickup(s) and was taken, notify the tutorial
                        if (wasPickedUp && TutorialActive)
                        {
                            ClientRealmTutorial.OnPickupCollected(cell);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only the listed basic resource and worker types can be taken here. Other pickup types
        /// return false untouched.
        /// </summary>
        public bool TryTakeResourcePickups(ClientGridCell cell)
        {
            // Only under specifyc conditions
            if (cell.PickupsResourceType == ResourceType.None ||
                cell.PickupsResourceType == ResourceType.Silver ||
                cell.PickupsResourceType == ResourceType.Food ||
                cell.PickupsResourceType == ResourceType.Wood ||
                cell.PickupsResourceType == ResourceType.Stone ||
                cell.PickupsResourceType == ResourceType.Worker ||
                cell.PickupsResourceType == ResourceType.CraftingMaterial ||
                cell.PickupsResourceType == ResourceType.SkilledWorker)
            {
                return TryTakePickups(cell);
            }

            return false;
        }

        // Try to take pickups from the cell
        bool TryTakePickups(ClientGridCell cell)
        {
            if (cell.HasInvaderLock)
            {
                return false;
            }

            // Get the cell's pickup item
            ResourceType resource = m_pickups.PickupResourceType(cell);

            // If the cell has it
            if (resource != ResourceType.Count)
            {
                // ... try to take it
                int value = m_pickups.TryTakePickups(cell, null);

                // If it was collected
                if (value > 0)
                {
                    // Show numeric value on top of cell
                    ShowPickupValue(resource, cell, value);
                    return true;
                }
            }

            return false;
        }

        public void TryShowPostCraftingPanel(GridCell cell)
        {
            CraftingItem craftingItem = ClientCraftingManager.GetCraftingItem(cell);
            if (craftingItem == null)
            {
                return;
            }

            // Identify what panel to show when crafting is finished -
            // to determine actual type of the item or failed crafting we rely on 
            // on quality as probably the best option
            CraftingQualityType quality = ClientCraftingManager.GetCraftingQuality(craftingItem);
            if (quality == CraftingQualityType.Failed)
            {
                UIManager.GamePanelManager.TryShowCraftingFailedPanel(cell);
            }
            else if (!craftingItem.HasSeenResult)
            {
                // "Seen result" ack is not yet sent to the server, waiting for panel to be closed - 
                // don't evaluate item type until the player actually sees it
                UIManager.GamePanelManager.TryShowCraftingItemMenuPanel(cell);
            }
            else
            {
                // Successful crafting, check individial item type
                switch (craftingItem.Type)
                {
                    // Items defined as Equipments
                    case CraftingItemType.Troopsequipments:
                        UIManager.GamePanelManager.TryShowEquipmentCraftingResultPanel(cell);
                        break;
                    case CraftingItemType.Medals:
                        UIManager.GamePanelManager.TryShowEquipmentCraftingResultPanel(cell);
                        break;
                    // Item defined as Unit
                    case CraftingItemType.MilitaryUnit:
                        UIManager.GamePanelManager.TryShowCraftingResultPanel(cell);
                        break;
                    // Item defined as food buff
                    case CraftingItemType.BattleConsumable:
                        UIManager.GamePanelManager.TryShowCraftingResultPanel(cell);
                        break;
                    default:
                        break;
                }
            }
        }

        // Show the delta of a workers at the cell
        public void ShowWorkerAdjustment(ClientGridCell cell, bool skilled, int value = 1, float delay = 0)
        {
            WorkerAdjustmentAnimatedIcon icon = new WorkerAdjustmentAnimatedIcon(value, skilled,
                cell.Position + (Vector3.up * 10), delay);
            m_uiManager.ShowAnimatedIcon(icon);
        }

        // Hide the extinguished structure icons
        public void HideExtinguishedStructureIcons(GridCell cell)
        {
            if (m_extinguishedIconLists.ContainsKey(cell))
            {
                List<AnimatedIcon2D> icons = m_extinguishedIconLists[cell];
                foreach (AnimatedIcon2D icon in icons)
                {
                    m_uiManager.RemoveAnimatedIcon(icon);
                }
                m_extinguishedIconLists.Remove(cell);
            }
        }

        // Show the extinguished structure icons
        public void ShowExtinguishedStructureIcons(GridCell cell, GridCell castle, GridCell water)
        {
            // Icons are created once per cell. Later calls are ignored until
            // HideExtinguishedStructureIcons removes the entry.
            if (!m_extinguishedIconLists.ContainsKey(cell))
            {
                List<AnimatedIcon2D> icons = new List<AnimatedIcon2D>
                {
                    new ExtinguishedStructureAnimatedIcon(cell as ClientGridCell, water as ClientGridCell),
                }; 
                foreach (AnimatedIcon2D icon in icons)
                {
                    m_uiManager.ShowAnimatedIcon(icon);
                }
                m_extinguishedIconLists.Add(cell, icons);
            }
        }

        /// <summary>
        /// Entries are joined with ';', so an entry containing ';' would split into extra fields.
        /// </summary>
        public void SendMetrics(string id, string[] entries)
        {
            m_realm.SendClientMessage($"{RealmClientOrderType.SendMetrics};{id};{ string.Join(";", entries)}");
        }

        // Save realm-scene camera settings to PlayerPrefs
        public void SaveRealmCamera()
        {
            ClientProfile.SetRealmCameraInfo(Client.Instance.UserName, m_realmCamera.LookAtPos, m_realmCamera.NormalisedZoom);
        }


        /// <summary>
        /// Castles and markets are tracked as cells, separately from the structure lists.
        /// </summary>
        public void OnStructureCreated(ClientStructure structure)
        {
            if (structure != null)
            {
                m_structures.Add(structure);
                if (IsConstructable(structure.GridCell.CellType))
                {
                    m_constructedStructures.Add(structure);
                }

                if (structure.GridCell.CellType == GridCellType.Base)
                {
                    m_constructedCastles.Add(structure.GridCell);
                }
                else if (structure.GridCell.CellType == GridCellType.Market)
                {
                    m_constructedMarkets.Add(structure.GridCell);
                }
            }
        }


        // Destroys a structure's visual elements in the world
        public void OnStructureDestroyed(ClientStructure structure)
        {
            if (structure != null)
            {
                m_structures.Remove(structure);
                if (structure.GridCell.IsConstructable)
                {
                    m_constructedStructures.Remove(structure);
                }

                if (structure.GridCell.IsCastle)
                {
                    m_constructedCastles.Remove(structure.GridCell);
                }
                else if (structure.GridCell.IsMarket)
                {
                    m_constructedMarkets.Remove(structure.GridCell);
                }

                // If the church panel is being viewed it should refresh since a church was destroyed / captured
                if (structure.GridCell.IsChurch)
                {
                    if (UIManager.GamePanelManager.ActivePanelType == GamePanelType.None &&
                        UIManager.GamePanelManager.CurrentSetupsPanelGroupTab == SetupsPanelGroupTabType.Power)
                    {
                        UIManager.GamePanelManager.HideCurrentPanel();
                        UIManager.GamePanelManager.TryShowSetupsPanelGroupPanel(SetupsPanelGroupTabType.Power);
                    }
                }
            }
        }

        // Create a client-side representation of a mobile
        public void OnMobileCreated(ClientMobile mobile)
        {
            m_mobiles.Add(mobile);
        }


        // Destroys a mobile's visual elements in the world
        public void OnMobileDestroyed(ClientMobile mobile)
        {
            m_mobiles.Remove(mobile);
        }

        // Zoom by the directed delta
        public void Zoom(float delta)
        {
            if (m_realmCamera.Controllable && !m_uiManager.GamePanelManager.HasActiveModalPanel)
            {
                m_realmCamera.Zoom(delta);
            }
        }

        // Is the local player allowed to drag the camera with their finger?
        public bool CanDragCamera
        {
            get
            {
                return m_realmCamera.Controllable &&
                    !m_uiManager.GamePanelManager.HasActiveModalPanel &&
                    !IsOverPickup &&
                    ClientRealm.ScreenTexture == null;
            }
        }

        // Is the finger over a cell with pickups?
        bool IsOverPickup
        {
            get 
            {
                ClientGridCell cell = GetFingerCell();
                return cell != null && m_pickups.Contains(cell, true);
            }
        }

        // Start dragging
        public void StartDrag(Vector3 position)
        {
            if (CanDragCamera)
            {
                // Store position on screen at time finger first goes down
                m_startDrag2D = UICamera.lastTouchPosition;

                // Get a plane through the center of the cell perpendicular to the camera, so we track finger accross
                // eligible surface
                m_planeDrag = new Plane(-Camera.main.transform.forward, position);
                float enter;
                Ray ray = Camera.main.ScreenPointToRay(m_startDrag2D);
                m_planeDrag.Raycast(ray, out enter);
                m_startDrag3D = ray.GetPoint(enter);

                //Tell realm camera drag started - zeroes acceleration
                m_realmCamera.StartDrag();
            }
        }

        public void FingerDrag(Vector2 delta)
        {
            if (CanDragCamera)
            {
                m_startDrag2D += delta;
                float enter;
                Ray ray = Camera.main.ScreenPointToRay(m_startDrag2D);
                m_planeDrag.Raycast(ray, out enter);
                Vector3 intersectpoint = ray.GetPoint(enter);
                Vector3 rel = m_startDrag3D - intersectpoint;
                Vector3 candidatecameraPos = Camera.main.transform.position + rel;
                // The camera's ground-level look-at point is found by shifting z along the view
                // direction by height divided by the absolute forward y. For example, at height 10
                // with forward (0,-0.7,0.7) the shift is 10.
                Vector3 cameraPos = new Vector3(candidatecameraPos.x, 0f, candidatecameraPos.z + Camera.main.transform.forward.z * Camera.main.transform.position.y / Mathf.Abs(Camera.main.transform.forward.y));

                // Tell realm camera to drag to position
                m_realmCamera.Drag(delta, new Vector3(cameraPos.x, 0f, cameraPos.z));
            }
        }

        public void EndDrag()
        {
            if (CanDragCamera)
            {
                //Kill acceleration
                m_realmCamera.EndDrag();
            }
        }

        // Handle a visible gridcell that was clicked
        // Either take pickups or show surrounding UI
        public void FingerUp(ClientGridCell newCell)
        {
            if ( RealmCamera.PanIsBlocking 
                || ClientRealmTutorial != null && !ClientRealmTutorial.IsSelectionAllowed(newCell))
            {
                return;
            }
            if (newCell == null)
            {
                return;
            }

            if (UIManager.OnGridCellClicked(newCell))
            {
                // Handled by UIManager
                return;
            }

            // Only allow player access to unlocked cells
            if (!newCell.IsUnlocked)
            {
                return;
            }

            // Select the mobile if the cell has one
            ClientMobile cellMobile = newCell.ClientMobile;
            if (cellMobile != null)
            {
                TryChangeSelection(new MobileSelection(cellMobile, this));
            }
                // Ignore if the fingerup is over a sea cell.
                // Also ignore cells that are continuously locked as you can't interact with them
                // at all
            else if (newCell.IsSea || newCell.LockType != GridCellLockingType.Unlocked)
            {
                ClearSelection();
            }
            else
            {
                // Otherwise try to make a selection of the heroes in this cell
                TryChangeSelection(new CellSelection(newCell, this));
            }
        }

        // Clear the selection (currently selected hero or king)
        public void ClearSelection()
        {
            CurrentSelection = null;
            m_uiManager.TryChangeSelection(null);
        }

        // Reselect your current selection so the UI can update itself
        public void RefreshSelection()
        {
            if (CurrentSelection != null)
            {
                SelectionItem selection;
                if (CurrentSelection.Cell.Mobile != null)
                {
                    selection = new MobileSelection(CurrentSelection.Cell.ClientMobile, this);
                }
                else
                {
                    selection = new CellSelection(CurrentSelection.Cell, this);
                }
                m_uiManager.OnItemReselected(selection);
            }
        }

        // Select an item (mobile or immobile)
        public void ForceChangeSelection(SelectionItem newSelection)
        {
            // Selection should be changed and old selection unloaded
            m_uiManager.ChangeSelectionActual(newSelection);
            CurrentSelection = newSelection;
        }

        // Select an item (mobile or immobile)
        public bool TryChangeSelection(SelectionItem newSelection)
        {
            // Don't try to do it if there's a modal panel active - don't allow to select structures inside regions that are not open.
            // They can be selected only via "jump to";
            if (m_uiManager.GamePanelManager.HasActiveModalPanel || !newSelection.Cell.Region.IsOpen)
            {
                return false;
            }

            bool madeSelection = false;
            if (m_uiManager.TryChangeSelection(newSelection))
            {
                // Selection should be changed and old selection unloaded
                CurrentSelection = newSelection;
                if (TutorialActive)
                {
                    ClientRealmTutorial.OnItemSelected(newSelection);
                }
                madeSelection = true;
            }
            return madeSelection;
        }

        public bool IsConstructable(GridCellType cellType)
        {
            return m_realm.IsConstructable(cellType);
        }

        public override int GetSpeedupCost(int remainingSeconds)
        {
            return m_realm.GetSpeedupCost(remainingSeconds);
        }


        // Calculate the cost to speed up the healing of units
        public override int GetHealingSpeedupCost(int remainingSeconds)
        {
            return m_realm.GetHealingSpeedupCost(remainingSeconds);
        }

        public override ConstructionCost GetUpgradeCost(GridCellType cellType, int tier)
        {
            return m_realm.GetUpgradeCost(cellType, tier);
        }

        public override int GetConstructionSeconds(GridCellType cellType, int tier)
        {
            return m_realm.GetConstructionSeconds(cellType, tier);
        }

        public override ConstructionCost GetConstructionCost(GridCellType cellType)
        {
            return m_realm.GetConstructionCost(cellType);
        }

        public override ConstructionCost GetConstructionCost(MobileType mobileType)
        {
            return m_realm.GetConstructionCost(mobileType);
        }

        public override float GetDemolishTimeFactor(bool ruined)
        {
            return m_realm.GetDemolishTimeFactor(ruined);
        }

        public string GetUnitNameString(UnitType unitType)
        {
            return m_languageManager.GetLocalizedString(UnitTypeInfo.GetNameLocalizedStringID(unitType));
        }

        // Get the stats for the unit -- Attack, Defence, Charge
        public int GetUnitStatsValue(MilitaryConfig.Unit unit)
        {
            // Attack defence and charge
            BattleSystemSetup.UnitSetup unitSetup = BattleSystemSettings.GetUnitSetup(unit.Type);
            return (unitSetup.Attack + unit.AttackBuffTotal) +
                   (unitSetup.Defence + unit.DefenceBuffTotal) +
                   (unitSetup.Charge + unit.ChargeBuffTotal) +
                    (UnitTypeInfo.IsRangedUnit(unit.Type) ? unitSetup.RangeAttack + unit.RangeAttackBuffTotal : 0);
        }

        public string GetUnitStatsString(MilitaryConfig.Unit unit)
        {
            // Attack defence and charge
            BattleSystemSetup.UnitSetup unitSetup = BattleSystemSettings.GetUnitSetup(unit.Type);
            string result = string.Empty;
            result += "<Attack>" + (unitSetup.Attack + unit.AttackBuffTotal);
            result += "<Defence>" + (unitSetup.Defence + unit.DefenceBuffTotal);
            result += "<Charge>" + (unitSetup.Charge + unit.ChargeBuffTotal);
            if (UnitTypeInfo.IsRangedUnit(unit.Type))
            {
                result += "<Ranged>" + (unitSetup.RangeAttack + unit.RangeAttackBuffTotal);
            }
            return result;
        }

        /// <summary>
        /// Builds star markup. There is one slot per castle tier (tier+1, the unit's own castle or
        /// the realm's best for militia), never fewer than the unit's rank+1. Slots up to the rank
        /// are filled. For example, castle tier 2 and rank 1 give two stars and one disabled star.
        /// </summary>
        public string GetUnitRankString(MilitaryConfig.Unit unit)
        {
            // The unit rank should not exceed the max tier of all castles
            int castleTier = 0;
            if (!unit.IsMilitia)
            {
                // Is assigned unit
                if (!unit.IsDisconnected)
                {
                    GridCell cell = HexGrid.GetCell(unit.GridCellX, unit.GridCellY);
                    if (cell != null)
                    {
                        castleTier = cell.Tier + 1;
                    }
                }
            }
            else
            {
                // Is unassigned unit (militia unit)
                // Get the max castle tier in the realm
                foreach (GridCell cell in CastleCells)
                {
                    if (cell.Tier > castleTier)
                    {
                        castleTier = cell.Tier;
                    }
                }
                // +1 because tiers start at 0
                castleTier++;
            }

            // Make sure show at least the unit rank if it is bigger than the castle tier
            castleTier = Mathf.Max(castleTier, unit.RankIndex + 1);
            if (castleTier > 0)
            {
                // We can show up to (tiers + 1) filled stars
                string result = string.Empty;
                for (int i = 0; i < castleTier; i++)
                {
                    result += unit.RankIndex >= i ? "<Star>" : "<StarDisabled>";
                }
                return result;
            }
            // Only reached when the slot count is 0, which a rank index of -1 or lower allows.
            return UIArmyLayout.GetRankString(unit.RankIndex, "<Star>");
        }

        public string GetUnitDescriptionString(UnitType unitType)
        {
            return m_languageManager.GetLocalizedString(UnitTypeInfo.GetDescriptionLocalizedStringID(unitType));
        }

        /// <summary>
        /// Order sets precedence: wounded, then detached, then unsupported. Ready is only shown
        /// when asked for and nothing else applies.
        /// </summary>
        public string GetUnitStatusString(MilitaryConfig.Unit unit, bool showReady = false)
        {
            // Show Wounded, Depleted, Detached, Battle Ready, Inactive
            if (IsUnitWounded(unit.ID))
            {
                return m_languageManager.GetLocalizedString(LocalizedStringID.ArmySetup_Status_Depleted);
            }
            else if (unit.IsDisconnected)
            {
                return m_languageManager.GetLocalizedString(LocalizedStringID.ArmySetup_Status_Detached);
            }
            // Don't show ready after disconnected and injured
            else if (!IsUnitSupported(unit))
            {
                return m_languageManager.GetLocalizedString(LocalizedStringID.ArmySetup_Status_Unsupported);
            }
            else if (showReady)
            {
                return m_languageManager.GetLocalizedString(LocalizedStringID.ArmySetup_Status_Ready);
            }

            return string.Empty;
        }

        // Helper method for getting missionID from a mission name
        public string GetMissionIDFromName(string nameStringID)
        {
            // Check mission
            foreach (BattleSystemSetup.MissionSetup mission in ClientRealm.BattleSystemSettings.Missions)
            {
                if (mission.Name == nameStringID)
                {
                    return mission.NameStringID;
                }
            }
            // Check special mission
            foreach (BattleSystemSetup.MissionSetup mission in ClientRealm.BattleSystemSettings.SpecialMissions)
            {
                if (mission.Name == nameStringID)
                {
                    return mission.NameStringID;
                }
            }

            return null;
        }

        public void OnPickedUp(ClientGridCell cell, UnitType unitSelection)
        {
            m_pickups.OnPickedUp(cell, unitSelection);
        }

        /// <summary>
        /// Guards against a second confirm. The result is acknowledged and cleared, and the duel
        /// rank is updated only once.
        /// </summary>
        public void OnUserConfirmedBattleResults()
        {
            if (m_lastBattleResults == null)
            {
                // We've already clicked the confirm button - probably tapped the outside area around the buttons
                return;
            }

            // Acknowledge the battle result with the realm server.
            IssueAcknowledgeBattleResult();

            if (m_lastBattleResults.WasDuelBattle)
            {
                PVPRank.Modify(m_lastBattleResults.PlayerWon, m_lastBattleResults.Friendly);
            }

            m_lastBattleResults = null;
        }

        // Dislpay an icon for the world that points from one thing to another
        public void ShowArrowIcon(GridCell cellFrom, GridCell cellTo, string name)
        {
            Vector3 fromPosition = (cellFrom as ClientGridCell).Position2D;
            fromPosition = Camera.main.WorldToScreenPoint(fromPosition);
            fromPosition.y = Screen.height - fromPosition.y;
            Vector3 toPosition = (cellTo as ClientGridCell).Position2D;
            toPosition = Camera.main.WorldToScreenPoint(toPosition);
            toPosition.y = Screen.height - toPosition.y;
            Vector3 d = fromPosition - toPosition;
            Vector3 tmpFwd = new Vector3(-1.0f, 0.0f, 0.0f);
            float angle = Vector3.Angle(d, tmpFwd);

            if (AngleDir2D(d, tmpFwd) < 0)
            {
                angle = -angle;
            }
            m_uiManager.ShowGridCellIcon((ClientGridCell)cellTo, Vector3.zero, name,
                IconType.Arrow, Color.white, Vector3.one, true, angle, true);
        }

        /// <summary>
        /// Called when matchmaking finishes. A friend request that failed shows a per-response
        /// message naming the friend. Everything else goes to the duel panel. The friend ID is
        /// reset to -1 afterwards.
        /// </summary>
        public void OnMatchmakingEnded(bool opponentFound, bool failed, FriendlyDuelResponseType friendlyDuelResponse,
            string opponentName = null, PortraitConfig opponentPortraitConfig = null)
        {
            HasActiveOpponentSearch = false;

            // If it was for a specific friendly duel request (select friend from the list) and opponent was NOT found
            if (m_matchmakingFriendID > 0 && UIManager.GamePanelManager.ActivePanelIsOverlay)
            {
                UIManager.GamePanelManager.HideCurrentPanel();
            }
            
            if (m_matchmakingFriendID > 0 && !opponentFound)
            {
                // Find out what the problem was and formulate a localised message for it
                LocalizedStringID stringID = LocalizedStringID.None;

                // Process returned responses from the server
                switch (friendlyDuelResponse)
                {
                    case FriendlyDuelResponseType.None:
                    case FriendlyDuelResponseType.Timedout:
                        stringID = LocalizedStringID.FriendlyDuel_Message_NoResponse;
                        break;
                    case FriendlyDuelResponseType.Decline:
                        stringID = LocalizedStringID.FriendlyDuel_Message_Declined;
                        break;
                    case FriendlyDuelResponseType.Postpone:
                        stringID = LocalizedStringID.FriendlyDuel_Message_NotReady;
                        break;
                    case FriendlyDuelResponseType.Error:
                        stringID = LocalizedStringID.FriendlyDuel_Message_Error;
                        break;
                }

                if (stringID != LocalizedStringID.None)
                {
                    string friendName = m_friendsDetails.GetFriendName(m_matchmakingFriendID);
                    if (friendName != null)
                    {
                        ShowMessage(string.Format(m_languageManager.GetLocalizedString(stringID), friendName), false, 0, true);
                    }
                }
            }
            else
            {
                // Show the main duel panel (with matchmaking timer) with a matchmaking failed message if opponent was NOT found, otherwise will show the opponent info;
                UIManager.GamePanelManager.OnMatchmakingEnded(opponentFound, failed, opponentName, opponentPortraitConfig);
            }

            m_matchmakingFriendID = -1;
        }

        // Applies the portrait settings for the current player
        public void SetPortraitSetup(PortraitConfig settings)
        {
            ClientRealm.AvatarPortraitConfig = settings;
            UIManager.GamePanelManager.UpdateUserAvatar(ClientRealm.AvatarPortraitConfig);

            IssueApplyAvatarPortraitSettings(PortraitConfig.Serialize(settings));
        }

        // Applies the Crest settings for the current player
        public void SetCrestSetup(CrestConfig settings)
        {
            ClientRealm.AvatarCrestConfig = settings;
            // Create generated crest texture
            Client.Instance.CreateClientCrestTexture(settings);
            IssueApplyAvatarCrestSettings(CrestConfig.Serialize(settings));
        }

        // Set the player's resource to the value, garaunteeing the info is online
        public override void SetPlayerResource(ResourceType resourceType, int value)
        {
            base.SetPlayerResource(resourceType, value);

            // Update top panel display
            SetTopPanelResourcesText();
        }

        // Collection rate for a combination of structure type and structure tier
        public override int StructureCollectionRange(GridCellType cellType, int tier)
        {
            int range = 0;
            if (m_structureCollectionRanges.ContainsKey(cellType))
            {
                int[] rangeList = m_structureCollectionRanges[cellType];
                range = rangeList[Math.Min(rangeList.Length - 1, tier)];
            }
            return range;
        }

        /// <summary>
        /// Rebuilds client state from a full realm-state message. The first three values are read
        /// positionally (registration flag, XP multiplier, gold-reward type and compensation)
        /// before the keyed sections, so their order must match the server.
        /// </summary>
        public void DeserializeState(TextReader reader)
        {
            m_lastBattleResults = null;
            ClientRealm.IsRegistered = bool.Parse(ParsingHelpers.ReadWord(reader));
            BattleXPMultiplier = int.Parse(reader.ReadLine());

            // Snapshots of the panel-relevant counts are taken before parsing so they can be
            // compared afterwards to flag panels with new content.
            SetupsPanelsGroupStateData oldSetupsState = new SetupsPanelsGroupStateData(this);
            RecordsPanelGroupStateData oldRecordsState = new RecordsPanelGroupStateData(this);
            BattlePanelsStateData oldBattleState = new BattlePanelsStateData(this);
            QuestInfoPanelStateData oldQuestState = new QuestInfoPanelStateData(this);

            // Check if this is a "refer a friend" (gold reward) player
            BattleSystemSetup.PlayerGoldRewardTypes goldReward = (BattleSystemSetup.PlayerGoldRewardTypes)Enum.Parse(
                typeof(BattleSystemSetup.PlayerGoldRewardTypes), reader.ReadLine());
            RealmResetCompensationGoldReward = int.Parse(reader.ReadLine());

            // If player was referred by a friend - show a message
            if (goldReward == BattleSystemSetup.PlayerGoldRewardTypes.RegistrationGold)
            {
                ShowRegistrationGoldReward = true;
            }

            FriendsDetails finalDetails = null;
            bool readTutorial = false;

            // Reset Advisor Encomium
            m_advisorTimer = null;
            
            // Parse the game state.
            string[] lineContents;
            // Each section starts with a keyword line. Unknown keywords are ignored, but their
            // payload lines are then read as keywords too, so every section sent must have a case
            // here.
            while ((lineContents = ParsingHelpers.ReadLine(reader)) != null)
            {
                // If the line is empty skip parsing
                if (lineContents.Length == 0)
                {
                    continue;
                }
                switch (lineContents[0])
                {
                    case "PVPRank":
                        PVPRank = PVPRank.Deserialize(reader.ReadLine());
                        break;

                    case "MostPledgesMade":
                        MostPledgesMadeEver = int.Parse(ParsingHelpers.ReadWord(reader));
                        break;

                    case "RaiderInvaderEvents":
                        // Events are appended, not replaced, so repeated messages accumulate
                        // entries in this list.
                        m_raiderInvaderEvents.AddRange(RaiderInvaderEvent.DeserializeEvents(this, reader));
                        break;

                    case "CastleConnections":
                        m_castleConnectionLists.Clear();
                        int len = int.Parse(ParsingHelpers.ReadWord(reader));
                        for (int i = 0; i < len; i++)
                        {
                            // Read main base coordinates and read their connected cell in cell in correct order 
                            // If the first coordinates match a base then the subsequent one is the tile closest to that base etc..
                            int x = int.Parse(ParsingHelpers.ReadWord(reader));
                            int y = int.Parse(ParsingHelpers.ReadWord(reader));
                            GridCell cell = HexGrid.GetCell(x, y);
                            List<GridCell> cellList = new List<GridCell>();
                            // GetCell can return null for out-of-range coordinates. A null key
                            // here would make Dictionary.Add throw.
                            m_castleConnectionLists.Add(cell, cellList);
                            int cellListLen = int.Parse(ParsingHelpers.ReadWord(reader));
                            for (int j = 0; j < cellListLen; j++)
                            {
                                x = int.Parse(ParsingHelpers.ReadWord(reader));
                                y = int.Parse(ParsingHelpers.ReadWord(reader));
                                cell = HexGrid.GetCell(x, y);
                                cellList.Add(cell);
                            }
                        }
                        break;

                    case "HuntingPrey":
                        // Existing prey are destroyed before the list is replaced so their scene
                        // objects do not linger.
                        foreach (ClientHuntingPrey prey in m_huntingPreySpawns)
                        {
                            prey.Destroy();
                        }
                        m_huntingPreySpawns.Clear();
                        int numSpawners = int.Parse(ParsingHelpers.ReadWord(reader));
                        for (int i = 0; i < numSpawners; i++)
                        {
                            ClientHuntingPrey prey = new ClientHuntingPrey(reader, this);
                            m_huntingPreySpawns.Add(prey);
                        }
                        break;

                    case "ShopTransactionState":
                        ClientRealm.Shop.Currency = (CurrencyType)Enum.Parse(typeof(CurrencyType), ParsingHelpers.ReadWord(reader), true);

                        bool anyOptionEnabled = bool.Parse(ParsingHelpers.ReadWord(reader));
                        bool showGifting = bool.Parse(ParsingHelpers.ReadWord(reader));
                        bool exchangeSilverEnabled = bool.Parse(ParsingHelpers.ReadWord(reader));
                        bool voucherCodesEnabled = bool.Parse(ParsingHelpers.ReadWord(reader));
                        ClientRealm.Shop.UpdateTransactionState(anyOptionEnabled, showGifting, exchangeSilverEnabled, voucherCodesEnabled);
                        break;

                    case "Heroes":
                        // Parse heroes details
                        m_heroesCategoriesDetails = new HeroesCategoriesDetails(reader);
                        break;

                    case "Friends":
                        // Parse friends details
                        finalDetails = FriendsDetails.Deserialize(reader.ReadLine());
                        m_friendsDetails = finalDetails;
                        break;

                    case "MasterTypeObjective":
                        ActiveMasterObjective = MasterObjectiveDetails.Deserialize(reader.ReadLine());
                        break;

                    case "LastCompletedMasters":
                        LastCompletedMasters.Clear();
                        int lastCompletedMastersCount = int.Parse(ParsingHelpers.ReadWord(reader));
                        for (int i = 0; i < lastCompletedMastersCount; i++)
                        {
                            MasterType masterType = (MasterType)Enum.Parse(typeof(MasterType), ParsingHelpers.ReadWord(reader));
                            LastCompletedMasters.Add(masterType);
                        }
                        break;

                    case "AssignableMasters":
                        AssignableMasters.Clear();
                        int masterCount = int.Parse(ParsingHelpers.ReadWord(reader));
                        for (int i = 0; i < masterCount; i++)
                        {
                            AssignableMasterDetails master = new AssignableMasterDetails(reader);
                            AssignableMasters.Add(master.MasterType, master);
                        }
                        break;

                    case "AssignedMasters":
                        AssignedMasters.Clear();
                        int assignedCount = int.Parse(ParsingHelpers.ReadWord(reader));
                        for (int i = 0; i < assignedCount; i++)
                        {
                            AssignedMasterDetails master = new AssignedMasterDetails(reader);
                            AssignedMasters.Add(master.MasterType, master);
                        }
                        break;

                    case "CourtAdvisor":
                        m_advisorTimer = EventTimer.Initialise(reader);
                        break;

                    case "ConstructedCastles":
                        DeserializeConstructedCastles(reader);
                        break;

                    case "ConstructedMarkets":
                        DeserializeConstructedMarkets(reader);
                        break;

                    case "AvatarSettings":
                        DeserializeAvatarSettings(reader);
                        break;

                    case "GatedContent":
                        DeserializeGatedContent(reader);
                        break;

                    case "BattleStatsTracker":
                        DeserializeBattleStatsTracker(reader);
                        break;

                    case "Missions":
                        m_missionSystem.Initialise(reader);
                        break;

                    case "NonExclusiveCellActions":
                        InitialiseNonExclusiveCellActions(reader, serverData: false);
                        break;

                    case "ExclusiveCellActions":
                        InitialiseExclusiveCellActions(reader, serverData: false);
                        break;

                    case "UnitsHealingTimers":
                        InitialiseUnitsHealingTimers(reader);
                        break;

                    case "BattleInProgress":
                        // Check if this player has an ongoing battle
                        this.BattleInProgress = bool.Parse(reader.ReadLine());
                        break;

                    case "RealmQuestSystem":
                        m_realmQuestsSystem.Initialise(reader);
                        break;

                    case "BattleQuestSystem":
                        m_battleQuestsSystem.Initialise(reader);
                        break;

                    case "Tutorial":
                        // Read the tutorial state for this player
                        readTutorial = true;
                        // The tutorial object is created on the first sync and reused afterwards.
                        // Reaching TutorialState.End drops it, which makes
                        // TutorialActive-dependent paths stop routing through it.
                        if (m_tutorial == null)
                        {
                            // First tutorial sync
                            m_tutorial = new ClientRealmTutorial(this);
                        }

                        if (m_tutorial.Initialise(reader) == TutorialState.End)
                        {
                            // Tutorial is complete to kill it
                            m_tutorial = null;
                        }
                        break;

                    case "BattleResults":
                        // Needs to be done before the regions stuff because when the first region opens, it spawns the raiders from wherever they are
                        m_lastBattleResults = CompletedBattleInfo.DeserializeForClient(reader);
                        break;

                    case "RegionDiscovery":
                        // Needs to be done before the regions stuff because when the first region opens, it spawns the raiders from wherever they are
                        ClientRegionGrid.Deserialize(reader);
                        // Cell locks depend on which regions are open, so they are refreshed right
                        // after a region opens. Later sections such as CraftingDetails rely on the
                        // updated locks.
                        if (ClientRegionGrid.Dirty)
                        {
                            // If a new region got opened, cell locks need to be updated
                            m_hexGrid.UpdateCellLocks();
                            ClientRealm.RealmWorldRendering.OnCellLocksUpdated();
                        }
                        break;

                    case "HexGrid":
                        // Loop and read state of all cells
                        m_hexGrid.Deserialize(reader, this);
                        break;

                    case "Pledging":
                        DeserializePledging(reader);
                        break;

                    case "Resources":
                        DeserializeResources(reader, true);
                        break;

                    case "Season":
                        SeasonType newSeason = (SeasonType)Enum.Parse(typeof(SeasonType), ParsingHelpers.ReadWord(reader));
                        m_seasonTimer = EventTimer.Initialise(reader);
                        // SetSeason is only called on an actual change, which avoids re-applying
                        // the season visuals on every sync.
                        if (newSeason != Season)
                        {
                            ClientRealm.SetSeason(newSeason);
                        }
                        break;

                    case "GlobalCitySettings":
                        DeserializeGlobalCitySettings(reader);
                        break;

                    case "TreeTimers":
                        DeserializeTreeTimers(reader);
                        break;

                    case "GrassTimers":
                        DeserializeGrassTimers(reader);
                        break;

                    case "Pickups":
                        m_pickups.Deserialize(reader);
                        break;

                    case "WaterSources":
                        DeserializeWaterSources(reader);
                        break;

                    case "MilitaryConfig":
                        this.MilitaryConfig = MilitaryConfig.Deserialize(reader.ReadLine());
                        break;

                    case "LordHonorDetails":
                        // The previous LordDetails is passed in so the new instance can compare
                        // against it, for example LastLevel against Level below.
                        LordDetails = new ClientLordDetails(reader, LordDetails);
                        m_lordHonor = LordDetails.Honor;
                        break;

                    case "CattleSystemDetails":
                        DeserializeCattleSystemDetails(reader);
                        break;

                    case "CraftingDetails":
                        // Crafting details should be parsed after cell locks are updated and the crafting module does 
                        // checks depending on true cell lock state
                        m_craftingManager.DeserializeCraftingManager(HexGrid, reader);
                        break;

                    case "FishingHuts":
                        DeserializeFishingHuts(reader);
                        break;

                    case "CappedResources":
                        DeserializeCappedResources(reader);
                        break;
                }
            }

            // Check for pre-existing tutorial state on this player
            if (!readTutorial && m_tutorial != null)
            {
                // Kill the tutorial as it's already done
                m_tutorial = null;
            }

            // Check for changes in state
            if (!m_isFirstRealmState)
            {
                oldSetupsState.IdentifyChangedPanels(new SetupsPanelsGroupStateData(this));
                oldBattleState.IdentifyChangedPanels(new BattlePanelsStateData(this));
                oldQuestState.IdentifyChangedPanels(new QuestInfoPanelStateData(this));

            }
            oldRecordsState.IdentifyChangedPanels(new RecordsPanelGroupStateData(this));

            if (m_isFirstRealmState)
            {
                m_isFirstRealmState = false;

                // Player may not have selected an avatar yet. But we still need an avatar to represent that player
                // Init one - the info will be default until user modifies it
                if (!AvatarSettings.InitialPortraitSelection)
                {
                    UIManager.GamePanelManager.UpdateUserAvatar(ClientRealm.AvatarPortraitConfig);
                }
            }

            // Player has leveled up and it needs to be reported
            if (ShowLevelUpPending == false && LordDetails.LastLevel != LordDetails.Level)
            {
                ShowLevelUpPending = true;
            }
            
            // Kill any pending duel matchmaking requests if troops choosen are disconnected
            if (MilitaryConfig.IsAnyAssignedUnitDisconnected() && HasActiveOpponentSearch)
            {
                IssueOrderDuelRequestCancel();
                HasActiveOpponentSearch = false;
            }
            
            // Make sure the named cells have icons and plates
            m_uiManager.ShowStructureIconsAndRegionNamePlates();
            
            // Update buttons based on state received (game is already unlocked via function call from network regardless)
            SetTopPanelResourcesText();

            // Show friendsui change
            if (finalDetails != null && FriendsChangedEvent != null)
            {
                FriendsChangedEvent();
            }

             // Update structures post deserialize
            foreach (ClientStructure structure in m_structures)
            {
                structure.OnPostRealmDeserialize();
            }
        }

        /// <summary>
        /// Entries are appended to the existing set without clearing it first.
        /// </summary>
        private void DeserializeCappedResources(TextReader reader)
        {
            int count = int.Parse(ParsingHelpers.ReadWord(reader));
            for (int i = 0; i < count; i++)
            {
                m_cappedResources.Add((ResourceType)Enum.Parse(typeof(ResourceType), ParsingHelpers.ReadWord(reader)));
            }
        }

        private void DeserializeFishingHuts(TextReader reader)
        {
            m_fishingHuts.Clear();
            int count = int.Parse(ParsingHelpers.ReadWord(reader));
            for (int i = 0; i < count; i++)
            {
                int x = int.Parse(ParsingHelpers.ReadWord(reader));
                int y = int.Parse(ParsingHelpers.ReadWord(reader));
                m_fishingHuts.Add(HexGrid.GetCell(x, y));
            }
        }

        /// <summary>
        /// Format: a count line, then one line per cell type holding the type, the number of tier
        /// ranges, then the ranges. For example, "Quarry 3 2 3 4" gives tiers 0 to 2 the ranges 2,
        /// 3 and 4.
        /// </summary>
        public void DeserializeCollectionRanges(TextReader reader)
        {
            m_structureCollectionRanges.Clear();
            string[] lineContents = ParsingHelpers.ReadLine(reader);
            int numEntries = int.Parse(lineContents[0]);
            for (int i = 0; i < numEntries; i++)
            {
                int idPos = 0;
                lineContents = ParsingHelpers.ReadLine(reader);
                GridCellType cellType = (GridCellType)Enum.Parse(typeof(GridCellType), lineContents[idPos++]);
                int np = int.Parse(lineContents[idPos++]);
                int[] ranges = new int[np];
                for (int j = 0; j < np; j++)
                {
                    ranges[j] = int.Parse(lineContents[idPos++]);
                }
                m_structureCollectionRanges.Add(cellType, ranges);
            }
        }

        // Show the market exchange panel for Selected cell
        public void ShowMarketExchangePanel()
        {
            UIManager.GamePanelManager.TryShowMarketExchangePanel(SelectedCell);
        }

        // Show the pledging panel for Selected cell
        public void ShowChurchPledgePanel()
        {
            UIManager.GamePanelManager.TryShowChurchPledgePanel(SelectedCell);
        }

        // Handle the result of attemting to add a friend - displayed UI update is expected
        public void OnAddFriendStatusChanged(int playerID, string playerName, AddFriendStatus status)
        {
            // Message has usually been sent getting added peer name - extra update shouldn't ususually be needed
            if (playerName == null && FriendsDetails != null)
            {
                playerName = FriendsDetails.GetFriendName(playerID);
            }
            UIManager.GamePanelManager.OnAddFriendStatusChanged(playerName, status);

            // Request update friends
            IssueUpdateFriendsOrder();
        }

        public void OnRemoveFriendCompleted(int friendID, bool success)
        {
            // Request update friends
            IssueUpdateFriendsOrder();
        }

        public void OnFriendConnectionStatusChanged(int friendID, bool isOnline)
        {
            // Request update friends
            IssueUpdateFriendsOrder();
        }

        public void OnRemovedAsFriend(int removerID)
        {
            // Request update friends
            IssueUpdateFriendsOrder();
        }

        public void OnConfirmFriendCompleted(int friendID)
        {
            // Request update friends
            IssueUpdateFriendsOrder();
        }

        /// <summary>
        /// A friend ID of -1 means open matchmaking. Positive IDs also show the friend-request
        /// panel with its timeout.
        /// </summary>
        public void StartMatchmaking(int friendID = -1)
        {
            IssueOrderDuelRequest(friendID);
            m_matchmakingFriendID = friendID;
            HasActiveOpponentSearch = true;

            // If it was for a specific friendly duel - show that message
            if (friendID > 0)
            {
                // Show the normally dismissable panel automatically dismissed after duration
                UIManager.GamePanelManager.TryShowFriendlyDuelRequest(friendID, ClientRealm.FriendlyDuelRequestTimeout);
            }
        }

        public override void AddPlayerResource(ResourceType resourceType, int value)
        {
            base.AddPlayerResource(resourceType, value);

            // Update top panel display
            SetTopPanelResourcesText();
        }

        // Player has received an offer of a duel with another player
        public void OnIncomingFriendlyDuelRequest(int friendID, int duration)
        {
            UIManager.GamePanelManager.TryShowFriendlyDuelConfirm(friendID, duration);
        }
        
        /// <summary>
        /// Army problems take precedence. An honour requirement shows the dueling unlock text, and
        /// other messages are formatted with the friend's name only if they contain a placeholder.
        /// </summary>
        public void ShowFriendlyDuelRequestProblemMessage(FriendDetails friend)
        {
           
            if (!ArmyCanGoToBattle)
            {
                ShowCannotGoToBattleMessage();
            }
            else
            {
                // Check the specific reason a friendly is not available
                string message;
                LocalizedStringID stringId = GetFriendlyDuelRequestProblem(friend);
                if (stringId == LocalizedStringID.Unlock_Requirement_Honour)
                {
                    message = GatedContent.UnlockRequirementsText(GatedContentType.Dueling);
                }
                else
                {
                    message = m_languageManager.GetLocalizedString(stringId);

                    if (message.Contains("{"))
                    {
                        message = string.Format(message, friend.Name);
                    }
                }
                ShowMessage(message, false, 0, true);
            }
        }

        // An entire cell has been held down on
        public void CellHeldCompleted(ClientGridCell cell)
        {
            // Player has held finger over completed a hold of magnetic pickups - get rid of them
            if (!cell.HasActivePickups)
            {
                if (cell.IsCollector)
                {
                    // Take all pickups that are in the collector's range
                    TakeAllCollectorsPickups(cell);
                }
                else if (cell.IsCastle)
                {
                    // Take all pickups that are in the castle's town range
                    TakeAllTownPickups(cell);
                }
            }

            // If the tutorial is enabled, send an event to it
            if (TutorialActive)
            {
                ClientRealmTutorial.OnCellHeld(cell);
            }
        }

        // Access market exchange rates via the client realm
        protected override int[] MarketCountExchangeRates
        {
            get { return ClientRealm.MarketCountExchangeRates; }
        }

        protected override int[] MarketCountGoldExchangeRates
        {
            get { return ClientRealm.MarketCountGoldExchangeRates; }
        }

        /// <summary>
        /// A hold counts once it lasts at least 0.5s. The held cell is then cleared so a single
        /// hold triggers one collection.
        /// </summary>
        void HandleMagneticPickups()
        {
            float time;
            ClientGridCell cell = ClientRealm.FingerHeldCell(out time);

            // Just notify each time finger found over cell at end of hold
            if (cell != null && time >= 0.5f)
            {
                CellHeldCompleted(cell);
                ClearFingerHeldCell();
            }
        }

        // Get the mobile for the given world ray
        ClientMobile GetMobile(Ray ray)
        {
            RaycastHit hit;
            if (!Physics.Raycast(ray, out hit))
            {
                //No champion found
                return null;
            }
            Vector3 point = new Vector3(hit.point.x, 0f, hit.point.z);
            foreach (ClientMobile mobile in m_mobiles)
            {
                if (mobile.Contains(point))
                {
                    return mobile;
                }
            }
            return null;
        }

        void DeserializeGatedContent(TextReader reader)
        {
            m_gatedContent = new ClientGatedContent(reader, this);
        }

        /// <summary>
        /// 2D cross product in the x/z plane. Its sign gives which side vectorB lies on relative to
        /// vectorA.
        /// </summary>
        static float AngleDir2D(Vector3 vectorA, Vector3 vectorB)
        {
            return -vectorA.x * vectorB.z + vectorA.z * vectorB.x;
        }

        // Update and check the duel timer to launch a matchmaking battle automatically at the end of the timer
        void CheckDuelTimerAndStartBattleIfNecessary(float deltaRealTime)
        {
            // If this client is waiting for a reply from the server and the response took too long the battle will be auto-displayed
            if (ClientComponent.DuelDisplayTimeout > 0)
            {
                ClientComponent.DuelDisplayTimeout -= deltaRealTime;
                if (ClientComponent.DuelDisplayTimeout <= 0)
                {
                    ClientComponent.DuelDisplayTimeout = -1f;

                    ClientRealm.LoadPvPBattleLevel();
                }
            }
        }

        /// <summary>
        /// Keeps one progress bar per clearing action on a non-structure cell until its rank
        /// regeneration ends, destroying bars whose action has gone.
        /// </summary>
        void ShowCellsActionProgress()
        {
            // Get all exclusive cell actions that are not for structures
            // Clearing is the only exclusive type that is not for structures
            List<CellAction> cellActions = new List<CellAction>();
            // This is a copy, so removing matched actions leaves exactly the stale displays to
            // destroy.
            Dictionary<CellAction, UISlider> oldDisplays = new Dictionary<CellAction, UISlider>(m_cellProgressDisplays);
            foreach (CellAction cellAction in GetExclusiveCellActionsOfType(CellActionType.Clearing))
            {
                // Clearing only for non-structures
                // Only show collectable progress until the cell reaches zero rank
                if (!cellAction.TargetCell.HasStructure && !cellAction.HasRankRegenerationEnded)
                {
                    cellActions.Add(cellAction);
                }
            }

            // Remove existing displays for actions that do not exist any more
            foreach (CellAction action in cellActions)
            {
                if (oldDisplays.ContainsKey(action))
                {
                    oldDisplays.Remove(action);
                }
            }
            foreach (KeyValuePair<CellAction, UISlider> oldDisplay in oldDisplays)
            {
                UnityEngine.Object.Destroy(m_cellProgressDisplays[oldDisplay.Key].gameObject);
                m_cellProgressDisplays.Remove(oldDisplay.Key);
            }

            // Update all display values
            foreach (CellAction cellAction in cellActions)
            {
                // Create new pogress display for actions that don't have one currently
                if (!m_cellProgressDisplays.ContainsKey(cellAction))
                {
                    m_cellProgressDisplays.Add(cellAction, CreateCellProgressDisplay());
                }

                // Update the progress bar
                UISlider progressBar = m_cellProgressDisplays[cellAction];
                Vector3 pos = (cellAction.TargetCell as ClientGridCell).NGUIPosition(UIAnchor.Side.Center);
                progressBar.transform.localPosition = pos;
                // Hack: ensure the progress bar has some width in the forground for minimal progress
                progressBar.value = Mathf.Max(4.0f / ClientRealm.RealmUISettings.UIConstructionProgressBarWidth, cellAction.Progress);

                // Set its color
                UIFilledSprite fore = progressBar.transform.FindIncludingInactive("Foreground").GetComponent<UIFilledSprite>();
                fore.color = ProgressBarColor(ClientRealm.RealmUISettings, cellAction.TimeRemaining);
            }
        }

        UISlider CreateCellProgressDisplay()
        {
            // Instantiate a new progress bar
            GameObject template = ClientComponent.UIRoot.FindIncludingInactive("StructureConstructionProgress").gameObject;
            GameObject progressBar = UnityEngine.Object.Instantiate(template);
            // The scale is restored after reparenting, which keeps the template's size under its
            // parent.
            Vector3 scale = progressBar.transform.localScale;
            progressBar.transform.parent = template.transform.parent;
            progressBar.transform.localScale = scale;

            // Set its size from ClientRealmUISettings
            UISlider slider = progressBar.GetComponent<UISlider>();
            slider.backgroundWidget.width = ClientRealm.RealmUISettings.UIConstructionProgressBarWidth;
            // The foreground is 4 pixels narrower than the background, matching the minimum width
            // used above.
            slider.foregroundWidget.width = ClientRealm.RealmUISettings.UIConstructionProgressBarWidth - 4;

            NGUIHelpers.SetActive(progressBar, true);

            return progressBar.GetComponent<UISlider>();
        }

        // Clears an existing hold down so that the player can drag another finger
        void ClearFingerHeldCell()
        {
            ClientRealm.ClearFingerHeldCell();
        }

        // Collect all resource and worker pickups around the castle or the collector
        void TakeAllTownPickups(ClientGridCell castleCell)
        {
            // Get list of pickups in castle range
            Dictionary<GridCell, int> inRange = castleCell.GetCellsInRange(castleCell.CityRange, false);

            // Take all pickups (worker and resource) in the town range
            foreach (GridCell inRangeCell in inRange.Keys)
            {
                // Exclude running base
                if (!inRangeCell.IsNonBaseTown)
                {
                    continue;
                }

                // We only handle pickups around towns so there's no need to explicitly filter out collectors and sea cells
                if (inRangeCell.HasActivePickups)
                {
                    // Take the pickups
                    if (inRangeCell.PickupsResourceType == ResourceType.None ||
                        inRangeCell.PickupsResourceType == ResourceType.Silver ||
                        inRangeCell.PickupsResourceType == ResourceType.Worker ||
                        inRangeCell.PickupsResourceType == ResourceType.SkilledWorker)
                    {
                        m_pickups.TryTakePickups((ClientGridCell)inRangeCell, castleCell);
                    }
                }
            }
            // Get rid of hold - user must pick one finger up before you activate it by placing another finger on the screen (will count as new touch)
            ClearFingerHeldCell();
        }

        // Collect all resource and worker pickups around the castle or the collector
        void TakeAllCollectorsPickups(ClientGridCell collectorCell)
        {
            List<ResourceType> collectedResources = new List<ResourceType>{collectorCell.CollectedResource};
            // Sheepfarm can take all honour pickups - no resources are param pickups except for silver harvested from trees
            // so just take for sheep above
            if (collectorCell.IsSheepFarm || collectorCell.IsCattleFarm)
            {
                collectedResources.Add(ResourceType.Honour);
                collectedResources.Add(ResourceType.Gold);
                collectedResources.Add(ResourceType.CraftingMaterial);
            }else if (collectorCell.IsQuarry)
            {
                collectedResources.Add(ResourceType.Stone);
                collectedResources.Add(ResourceType.CraftingMaterial);
                collectedResources.Add(ResourceType.Silver);
                collectedResources.Add(ResourceType.Gold);
            } else if(collectorCell.IsWoodCutter)
            {
                collectedResources.Add(ResourceType.Silver);
            }
            // Get list of pickups - collector should not reach other structures without hoverpacks
            Dictionary<GridCell, int> inRange = collectorCell.GetCellsInRange(collectorCell.CollectionRange, false);
            foreach (GridCell inRangeCell in inRange.Keys)
            {
                // Again we're only handling pickups here, so no explicit sea checks
                if (inRangeCell.IsTown)
                {
                    continue;
                }

                foreach (ResourceType resource in collectedResources)
                {
                    if (inRangeCell.PickupsResourceType == resource)
                    {
                        m_pickups.TryTakePickups((ClientGridCell)inRangeCell, collectorCell);
                    }
                }
            }

            // Get rid of hold - user must pick one finger up before you activate it by placing another finger on the screen (will count as new touch)
            ClearFingerHeldCell();
        }

        // Sets the camera boundary limit depending on the last opened region pos/boundaries.
        // Also returns the last opened region center so that the camera can pan to that point using something like: m_realmCamera.TryBeginPan(lastOpenedRegionCenter, Vector3.zero);
        Vector3 UpdateCameraBoundariesAndPosition(ClientRegionGrid regionGrid, bool panIntoNewArea)
        {
            // Find the last opened region
            ClientRegion lastOpenRegion = regionGrid.GetLastOpenRegion();

            // If the region exists
            Vector3 lastOpenedRegionCenter = Vector3.zero;
            if (lastOpenRegion != null)
            {
                // Set camera boundaries
                lastOpenedRegionCenter = LastOpenedRegionCenter(regionGrid);
                m_realmCamera.UpdateCameraBoundariesWhenRegionGridChanged(regionGrid, lastOpenedRegionCenter, panIntoNewArea);
            }
            return lastOpenedRegionCenter;
        }

        // Gives the player feedback to indicate they took a pickup at a certain cell
        void ShowPickupValue(ResourceType resource, ClientGridCell cell, int value)
        {
            // Adjust ratio from server resource value ranges to what client displays
            int magnitude = 1;
            switch (resource)
            {
                case ResourceType.Gold:
                    break;
                case ResourceType.Silver:
                    // Server return 10 when they pickup 1 so compensate here
                    magnitude = 10;
                    break;
                case ResourceType.Food:
                case ResourceType.Stone:
                case ResourceType.Wood:
                    // Server return 10 when they pickup 1 so compensate here
                    magnitude = 10;
                    break;
                default:
                    return;
            }

            PickupResourceValueAnimatedIcon icon = new PickupResourceValueAnimatedIcon(value * magnitude, cell.Position + (Vector3.up * 10f));
            m_uiManager.ShowAnimatedIcon(icon);
        }

        // Advance all event timers each draw frame according to time passed since last frame
        void UpdateTimers(float deltaRealtime, float addedTime)
        {
            if (m_advisorTimer != null)
            {
                TryUpdateEventTimer(m_advisorTimer, deltaRealtime, addedTime);
            }

            foreach (EventTimer timer in Missions.Timers)
            {
                TryUpdateEventTimer(timer, deltaRealtime, addedTime);
            }

            // Only masters on cooldown have a running timer. The others are skipped so an idle
            // master timer is not driven down.
            foreach (AssignableMasterDetails master in AssignableMasters.Values)
            {
                if (master.OnCooldown)
                {
                    TryUpdateEventTimer(master.EventTimer, deltaRealtime, addedTime);
                }
            }

            TryUpdateEventTimer(m_seasonTimer, deltaRealtime, addedTime);

            // Exclusive Single actions
            foreach (CellAction action in m_exclusiveCellActions.Values)
            {
                TryUpdateEventTimer(action.EventTimer, deltaRealtime, addedTime);
            }

            // Non Exclusive actions for a structure
            foreach (List<CellAction> list in m_nonExclusiveCellActions.Values)
            {
                foreach (CellAction action in list)
                {
                    TryUpdateEventTimer(action.EventTimer, deltaRealtime, addedTime);
                }
            }

            //Health/damage timer & regen
            foreach (KeyValuePair<UInt32, EventTimer> treeTimer in m_treeTimers)
            {
                TryUpdateEventTimer(treeTimer.Value, deltaRealtime, addedTime);
            }
            foreach (KeyValuePair<GridCell, EventTimer> grassTimer in m_regrowGrassTimers)
            {
                TryUpdateEventTimer(grassTimer.Value, deltaRealtime, addedTime);
            }

            // Units can have a healing or production timer linked to them
            foreach (KeyValuePair<int, EventTimer> unitHealingTimer in UnitsHealingTimers)
            {
                TryUpdateEventTimer(unitHealingTimer.Value, deltaRealtime, addedTime);
            }
        }

        /// <summary>
        /// Advances one client-side timer toward expiry between server syncs. Null and paused
        /// timers are left untouched, so callers may pass timers that have not been received yet.
        /// </summary>
        static void TryUpdateEventTimer(EventTimer timer, float timePassed, float addedTime)
        {
            if (timer != null && !timer.IsPaused)
            {
                // If a server time advance was received for the timer and a time has passed, update the time
                // Account for the overlap between the multiple updates for correct display
                if (addedTime > 0f && timer.ServerTimeAdvanceTotal > 0f)
                {
                    timePassed -= addedTime;
                }
                // The advance is consumed once, so later frames count down at the normal rate.
                timer.ServerTimeAdvanceTotal = 0f;
                // Clamped at PausedTime rather than zero, so a timer never counts below its pause
                // point. With Seconds 1.0, timePassed 2.5 and PausedTime 0, the result is 0.
                timer.Seconds = Mathf.Max(timer.PausedTime, timer.Seconds - timePassed);
            }
        }

        void RegenerateClouds()
        {
            m_realm.RealmWorldRendering.CloudRendering.GenerateCloudGeometry();
        }

        void OnCameraMoved()
        {
            // Update progress bar positions
            foreach (ClientStructure structure in m_structures)
            {
                structure.UpdateProgressBarPosition();
            }
            foreach (ClientMobile mobile in m_mobiles)
            {
                mobile.UpdateProgressBarPosition();
            }
        }

        /// <summary>
        /// A connection is stored under both cell orders, so either ordering of the pair finds it.
        /// The key packs each coordinate into one byte.
        /// </summary>
        bool BridgeTowerConnectionAlreadyExists(ClientGridCell cellA, ClientGridCell cellB)
        {
            // Create two types of key. Because both cells could be on the same position of a Bridge
            byte[] keyA = new byte[] { (byte)cellA.X, (byte)cellA.Y, (byte)cellB.X, (byte)cellB.Y };
            byte[] keyB = new byte[] { (byte)cellB.X, (byte)cellB.Y, (byte)cellA.X, (byte)cellA.Y };
            int a = System.BitConverter.ToInt32(keyA, 0);
            int b = System.BitConverter.ToInt32(keyB, 0);
            return m_bridgeTowers.ContainsKey(a) || m_bridgeTowers.ContainsKey(b);
        }
        /// <summary>
        /// Differs from the check above by requiring a live model. Entries whose object is null do
        /// not count as connected.
        /// </summary>
        bool BridgeTowerConnectionAlreadyExistsModel(ClientGridCell cellA, ClientGridCell cellB)
        {
            // Create two types of key. Because both cells could be on the same position of a Bridge
            byte[] keyA = new byte[] { (byte)cellA.X, (byte)cellA.Y, (byte)cellB.X, (byte)cellB.Y };
            byte[] keyB = new byte[] { (byte)cellB.X, (byte)cellB.Y, (byte)cellA.X, (byte)cellA.Y };
            int a = System.BitConverter.ToInt32(keyA, 0);
            int b = System.BitConverter.ToInt32(keyB, 0);
            return (m_bridgeTowers.ContainsKey(a) && m_bridgeTowers[a] != null ||
                    m_bridgeTowers.ContainsKey(b) && m_bridgeTowers[b] != null);
        }

        /// <summary>
        /// Walks forward along the path direction to the last connected cell, then walks back
        /// collecting every connected pair. This gives the whole bridge span in order.
        /// </summary>
        void TowersBridgeConnection(ClientGridCell path, GameObject model)
        {
            List<Pair<ClientGridCell, ClientGridCell>> tsBridge = new List<Pair<ClientGridCell, ClientGridCell>>();

            // Walk to the far end of the bridge
            ClientGridCell currentCell = path;
            ClientGridCell nextCell = currentCell.Neighbours[path.PathDirection] as ClientGridCell;
            while (nextCell != null && BridgeTowerConnectionAlreadyExistsModel(currentCell, nextCell))
            {
                currentCell = nextCell;
                nextCell = currentCell.Neighbours[path.PathDirection] as ClientGridCell;
            }

            // Collect all connections walking back from the far end
            ClientGridCell prevCell = currentCell.Neighbours[HexDirection.Opposite(path.PathDirection)] as ClientGridCell;
            while (prevCell != null && BridgeTowerConnectionAlreadyExistsModel(currentCell, prevCell))
            {
                tsBridge.Add(new Pair<ClientGridCell, ClientGridCell>(currentCell, prevCell));
                currentCell = prevCell;
                prevCell = currentCell.Neighbours[HexDirection.Opposite(path.PathDirection)] as ClientGridCell;
            }

            // If arches 
            if (tsBridge.Count < 3)
            {
                // We need all arches
                foreach (Pair<ClientGridCell, ClientGridCell> bridge in tsBridge)
                {
                    ReplaceBridgeConnection(bridge.First, bridge.Second, ClientRealm.PathSettingsQuality.BridgeTowerArch);
                }
            }
            else
            {
                // We need a mix of Arches and towers
                int index = 1;
                bool evenCount = ((tsBridge.Count & 1) == 0);
                for (int i = 0; i < tsBridge.Count; ++i)
                {
                    Pair<ClientGridCell, ClientGridCell> bridge = tsBridge[i];
                    ReplaceBridgeConnection(bridge.First,
                                            bridge.Second,
                                            (index & 1) == 1 ? ClientRealm.PathSettingsQuality.BridgeTowerArch :
                                                               ClientRealm.PathSettingsQuality.BridgeTower);

                    if (!evenCount || tsBridge.Count / 2 != i + 1)
                    {
                        ++index;
                    }
                }
            }
        }

        void CreateBridgeConnection(ClientGridCell cellA, ClientGridCell cellB, GameObject model, Transform parent)
        {
            // Create two types of key. Because both cells could be on the same position of a Bridge
            byte[] keyA = new byte[] { (byte)cellA.X, (byte)cellA.Y, (byte)cellB.X, (byte)cellB.Y };
            byte[] keyB = new byte[] { (byte)cellB.X, (byte)cellB.Y, (byte)cellA.X, (byte)cellA.Y };
            int a = System.BitConverter.ToInt32(keyA, 0);
            int b = System.BitConverter.ToInt32(keyB, 0);

            // The model is shared by both keys, so it must be destroyed once, not once per key.
            if (!m_bridgeTowers.ContainsKey(a) || !m_bridgeTowers.ContainsKey(b))
            {
                // Create Bridge
                GameObject newBridgePart = UnityEngine.Object.Instantiate(model) as GameObject;
                if (newBridgePart != null)
                {
                    GameObjectHelpers.SetLayerRecursively(newBridgePart, LayerMask.NameToLayer("Reflection"));
                    newBridgePart.transform.parent = parent;
                    // Average the position for both cells to obtain the correct position
                    Vector3 position = (cellA.Position + cellB.Position) * 0.5f;
                    position.y = ClientRealm.TerrainSettings.CellLevelHeight * 1.0f;
                    newBridgePart.transform.position = position;
                    // The piece is rotated 90 degrees off the hex direction so it spans across the
                    // gap between the cells.
                    int angle = (HexDirection.ToUnityDegrees(cellA.DirectionTo(cellB)) - 90) % 360;
                    newBridgePart.transform.rotation = new Quaternion {
                        eulerAngles = new Vector3(0, angle % 360, 0) };
                    m_bridgeTowers.Add(a, newBridgePart);
                    m_bridgeTowers.Add(b, newBridgePart);
                }
            }
        }

        /// <summary>
        /// Swaps the model while keeping the old piece's parent and transform, then points both
        /// keys at the new object.
        /// </summary>
        void ReplaceBridgeConnection(ClientGridCell cellA, ClientGridCell cellB, GameObject model)
        {
            // Create two types of key. Because both cells could be on the same position of a Bridge
            byte[] keyA = new byte[] { (byte)cellA.X, (byte)cellA.Y, (byte)cellB.X, (byte)cellB.Y };
            byte[] keyB = new byte[] { (byte)cellB.X, (byte)cellB.Y, (byte)cellA.X, (byte)cellA.Y };
            int a = System.BitConverter.ToInt32(keyA, 0);
            int b = System.BitConverter.ToInt32(keyB, 0);

            if (m_bridgeTowers.ContainsKey(a))
            {
                if (m_bridgeTowers[a] != null)
                {
                    // Add NEW piece
                    GameObject newBridgePart = UnityEngine.Object.Instantiate(model) as GameObject;
                    GameObjectHelpers.SetLayerRecursively(newBridgePart, LayerMask.NameToLayer("Reflection"));
                    newBridgePart.transform.parent = m_bridgeTowers[a].transform.parent;
                    newBridgePart.transform.position = m_bridgeTowers[a].transform.position;
                    newBridgePart.transform.rotation = m_bridgeTowers[a].transform.rotation;

                    UnityEngine.Object.Destroy(m_bridgeTowers[a]);

                    m_bridgeTowers[a] = newBridgePart;
                    m_bridgeTowers[b] = newBridgePart;
                }
            }
            else
            {
                if (m_bridgeTowers.ContainsKey(b))
                {
                    if (m_bridgeTowers[b] != null)
                    {
                        // Add NEW piece
                        GameObject newBridgePart = UnityEngine.Object.Instantiate(model) as GameObject;
                        GameObjectHelpers.SetLayerRecursively(newBridgePart, LayerMask.NameToLayer("Reflection"));
                        newBridgePart.transform.parent = m_bridgeTowers[b].transform.parent;
                        newBridgePart.transform.position = m_bridgeTowers[b].transform.position;
                        newBridgePart.transform.rotation = m_bridgeTowers[b].transform.rotation;

                        UnityEngine.Object.Destroy(m_bridgeTowers[b]);

                        m_bridgeTowers[a] = newBridgePart;
                        m_bridgeTowers[b] = newBridgePart;
                    }
                }
            }
        }

        /// <summary>
        /// Destroys the shared model once if present and removes both keys, so no stale half-entry
        /// remains.
        /// </summary>
        void RemoveBridgeConnection(ClientGridCell cellA, ClientGridCell cellB)
        {
            // Create two types of key. Because both cells could be on the same position of a Bridge
            byte[] keyA = new byte[] { (byte)cellA.X, (byte)cellA.Y, (byte)cellB.X, (byte)cellB.Y };
            byte[] keyB = new byte[] { (byte)cellB.X, (byte)cellB.Y, (byte)cellA.X, (byte)cellA.Y };
            int a = System.BitConverter.ToInt32(keyA, 0);
            int b = System.BitConverter.ToInt32(keyB, 0);

            if (m_bridgeTowers.ContainsKey(a))
            {
                if (m_bridgeTowers[a] != null)
                {
                    UnityEngine.Object.Destroy(m_bridgeTowers[a]);
                }

                m_bridgeTowers.Remove(a);
            }
            if (m_bridgeTowers.ContainsKey(b))
            {
                if (m_bridgeTowers[b] != null)
                {
                    UnityEngine.Object.Destroy(m_bridgeTowers[b]);
                }

                m_bridgeTowers.Remove(b);
            }
        }

        void SetTopPanelResourcesText()
        {
            // Smaller than ResourceType.MaximumResourceID. The rest are not shown or not used
            for (int resource = 0; resource < (int)ResourceType.Count; ++resource)
            {
                ResourceType resourceType = (ResourceType)resource;
                switch (resourceType)
                {
                    case ResourceType.Gold:
                    case ResourceType.Silver:
                    case ResourceType.Food:
                    case ResourceType.Stone:
                    case ResourceType.Wood:
                        int resourceValue = GetResourceAmount((ResourceType)resource);
                        m_uiManager.GamePanelManager.TopPanel.SetResourceAmount((ResourceType)resource, resourceValue);
                        break;
                }
            }

        }

        /// <summary>
        /// Reads spacing and market limits, then four length-prefixed per-tier tables in the fixed
        /// order ranges, buildings, walls, workers.
        /// </summary>
        void DeserializeGlobalCitySettings(TextReader reader)
        {
            m_cityTuningValues = new CityTuningValues
            {
                MinCitySpacing = int.Parse(ParsingHelpers.ReadWord(reader)),
                MaxCityMarkets = int.Parse(ParsingHelpers.ReadWord(reader))
            };

            int numRanges = int.Parse(ParsingHelpers.ReadWord(reader));
            m_cityTuningValues.TierMaxCityRanges = new int[numRanges];
            for (int i = 0; i < numRanges; i++)
            {
                m_cityTuningValues.TierMaxCityRanges[i] = int.Parse(ParsingHelpers.ReadWord(reader));
            }

            int numBuildings = int.Parse(ParsingHelpers.ReadWord(reader));
            m_cityTuningValues.TierMaxCityBuildings = new int[numBuildings];
            for (int i = 0; i < numBuildings; i++)
            {
                m_cityTuningValues.TierMaxCityBuildings[i] = int.Parse(ParsingHelpers.ReadWord(reader));
            }

            int numWalls = int.Parse(ParsingHelpers.ReadWord(reader));
            m_cityTuningValues.TierMaxCityWalls = new int[numWalls];
            for (int i = 0; i < numWalls; i++)
            {
                m_cityTuningValues.TierMaxCityWalls[i] = int.Parse(ParsingHelpers.ReadWord(reader));
            }

            int numWorkers = int.Parse(ParsingHelpers.ReadWord(reader));
            m_cityTuningValues.TierMaxCityWorkers = new int[numWorkers];
            for (int i = 0; i < numWorkers; i++)
            {
                m_cityTuningValues.TierMaxCityWorkers[i] = int.Parse(ParsingHelpers.ReadWord(reader));
            }
        }

        // Allocate logging timers for all trees
        void DeserializeTreeTimers(TextReader reader)
        {
            // All trees will have live logging timers
            m_treeTimers.Clear();
            int count = int.Parse(ParsingHelpers.ReadWord(reader));
            for (int i = 0; i < count; i++)
            {
                int x = int.Parse(ParsingHelpers.ReadWord(reader));
                int y = int.Parse(ParsingHelpers.ReadWord(reader));

                // Create the timer
                GridCell cell = HexGrid.GetCell(x, y);
                EventTimer timer = EventTimer.Initialise(reader);
                m_treeTimers.Add(cell.Key, timer);
            }
        }

        // Allocate regrow grass UI timers for all cells
        void DeserializeGrassTimers(TextReader reader)
        {
            // All cells may have regen timers that need to initalise the UI
            m_regrowGrassTimers.Clear();
            int count = int.Parse(ParsingHelpers.ReadWord(reader));
            for (int i = 0; i < count; i++)
            {
                int x = int.Parse(ParsingHelpers.ReadWord(reader));
                int y = int.Parse(ParsingHelpers.ReadWord(reader));
                // The timer is read before the cell lookup so the stream stays aligned even when
                // the cell is missing and the entry is skipped.
                EventTimer timer = EventTimer.Initialise(reader);

                // Create the timer
                GridCell cell = HexGrid.GetCell(x, y);
                if (cell != null)
                {
                    m_regrowGrassTimers.Add(cell, timer);
                }
            }
        }

        // Allocate water sources from network packet
        void DeserializeWaterSources(TextReader reader)
        {
            // Remember the old water sources so their locks can be refreshed
            List<GridCell> toRefresh = new List<GridCell>();
            toRefresh.AddRange(m_waterSources.Keys);
            m_waterSources.Clear();
            int count = int.Parse(ParsingHelpers.ReadWord(reader));
            for (int i = 0; i < count; i++)
            {
                int x = int.Parse(ParsingHelpers.ReadWord(reader));
                int y = int.Parse(ParsingHelpers.ReadWord(reader));

                // Create the water source
                GridCell cell = m_hexGrid.GetCell(x, y);
                WaterSource source = new WaterSource(cell);
                source.Initialise(reader);
                m_waterSources.Add(cell, source);

                // Update the lock if there's a water source on the cell (cells can burn under special circumstances with water around instead of ruining)
                cell.UpdateLock();
            }

            // Invalidate old water sources if needed
            foreach (GridCell cell in toRefresh)
            {
                cell.UpdateLock();
            }
        }

        void DeserializeCattleSystemDetails(TextReader reader)
        {
            // Each value is on its own line and trimmed before parsing.
            m_activeMarkets = int.Parse(reader.ReadLine().Trim());
            m_cattleBought = int.Parse(reader.ReadLine().Trim());
        }

        public ClientRegionGrid ClientRegionGrid
        {
            get { return (ClientRegionGrid)m_regionGrid; }
        }

        // Get the total unlocked gender attributes for all players in the game
        int TotalUnlockedPortraitAttributesCount(bool onlyCountGatedContentUnlocks)
        {
            int count = 0;
            if (AvatarSettings != null)
            {
                GenderType gender = ClientRealm.AvatarPortraitConfig.Gender;
                for (int i = 0; i < (int)PortraitAttributeType.Count; ++i)
                {
                    // Iterate over all attributeVariations
                    for (int k = 0; k < PortraitGenerator.AttributeVariationCount(gender, (PortraitAttributeType)i); k++)
                    {
                        int unlocales;
                        GatedContentType unlockCondition;
                        if (AvatarSettings.IsPortraitAttributeUnlocked(this, gender, (PortraitAttributeType)i, k, out unlocales, out unlockCondition))
                        {
                            if (!onlyCountGatedContentUnlocks || unlockCondition != GatedContentType.Count)
                            {
                                // Through unlocked gender or gated content items
                                count++;
                            }
                        }
                    }
                }
            }

            return count;
        }

        // Get the total unlocked crest attributes for all players 
        int TotalUnlockedCrestAttributesCount(bool onlyCountGatedContentUnlocks)
        {
            int count = 0;
            if (AvatarSettings != null)
            {
                for (int i = 0; i < (int)CrestAttributeType.Count; ++i)
                {
                    // Iterate over all attributeVariations
                    for (int k = 0; k < CrestGenerator.AttributeVariationCount((CrestAttributeType)i); k++)
                    {
                        int unlocales;
                        GatedContentType unlockCondition;
                        if (AvatarSettings.IsCrestAttributeUnlocked(this, (CrestAttributeType)i, k, out unlocales, out unlockCondition))
                        {
                            if (!onlyCountGatedContentUnlocks || unlockCondition != GatedContentType.Count)
                            {
                                // Through unlocked gender or gated content items
                                count++;
                            }
                        }
                    }
                }
            }
            return count;
        }

        public void IssueTutorialAdvanceOrder()
        {
            m_realm.SendClientMessage(RealmClientOrderType.TutorialAdvance.ToString());
        }

        public void IssueTransactionFinishedOrder()
        {
            m_realm.SendClientMessage(RealmClientOrderType.TransactionFinished.ToString());
        }

        public void IssueEndOfDecadeAcceptedOrder()
        {
            m_realm.SendClientMessage(RealmClientOrderType.EndOfDecadeAccepted.ToString());
        }

        public void IssueStartHonorLevelQuestsOrder()
        {
            m_realm.SendClientMessage(RealmClientOrderType.StartHonorLevelQuests.ToString());
        }

        public void IssueStartKingsPathOrder()
        {
            m_realm.SendClientMessage(RealmClientOrderType.StartKingsPath.ToString());
        }

        public void IssueKingsPathChoiceOfferedOrder()
        {
            m_realm.SendClientMessage(RealmClientOrderType.KingsPathChoiceOffered.ToString());
        }

        public void IssueTrainWorkersOrder(GridCell castleCell, int amount)
        {
            m_realm.SendClientMessage(string.Format("{0};{1};{2};{3}", RealmClientOrderType.TrainWorkers,
                castleCell.X, castleCell.Y, amount));
        }

        // Client tutorial is complete order
        public void IssueClientTutorialCompleteOrder()
        {
            m_realm.SendClientMessage(RealmClientOrderType.ClientTutorialComplete.ToString());
        }

        // Start the objective for a specific MasterType
        public void IssueStartMasterObjectiveOrder(MasterType masterType)
        {
            m_realm.SendClientMessage(string.Format("{0};{1}", RealmClientOrderType.StartMasterObjective,
                masterType.ToString()));
        }

        // Assign a master type to a cell
        public void IssueAssignMasterOrder(GridCell cell, MasterType masterType)
        {
            m_realm.SendClientMessage(string.Format("{0};{1};{2};{3}", RealmClientOrderType.AssignMaster,
                cell.X, cell.Y, masterType.ToString()));
        }

        // Client realm player has inspected a waypoint
        public void IssueEnemyTowerInspectedOrder(ClientEnemyTowerStructure tower)
        {
            m_realm.SendClientMessage(string.Format("{0};{1};{2}", RealmClientOrderType.EnemyTowerInspected,
                tower.GridCell.X, tower.GridCell.Y));
        }

        /// <summary>
        /// The local offer state and pending list are cleared before the server is told.
        /// </summary>
        public void IssueCompleteMasterAcceptedOrder(MasterType masterType)
        {
            ActiveCompleteMasterType = MasterType.None;
            if (LastCompletedMasters.Contains(masterType))
            {
                LastCompletedMasters.Remove(masterType);
            }
            m_realm.SendClientMessage(string.Format("{0};{1}", RealmClientOrderType.CompleteMasterAccepted,
                masterType));
        }

        public void IssuePurchaseAcknowledgedOrder()
        {
            m_realm.SendClientMessage(RealmClientOrderType.AcknowledgeShopPurchase.ToString());
        }

        public void IssueGiftAcknowledgedOrder()
        {
            m_realm.SendClientMessage(RealmClientOrderType.AcknowledgeGift.ToString());
        }


        public void IssueCompleteMasterOfferedOrder(MasterType masterType)
        {
            ActiveCompleteMasterType = masterType;
            m_realm.SendClientMessage(string.Format("{0};{1}", RealmClientOrderType.CompleteMasterOffered,
                masterType));
        }

        /// <summary>
        /// Count is the "no active unlock" value, the same default the constructor sets.
        /// </summary>
        public void IssueUnlockRewardsAcceptedOrder(GatedContentType contentType)
        {
            ActiveUnlockContentType = GatedContentType.Count;
            if (GatedContent.LastUnlocked.Contains(contentType))
            {
                GatedContent.LastUnlocked.Remove(contentType);
            }
            m_realm.SendClientMessage(string.Format("{0};{1}", RealmClientOrderType.UnlockRewardsAccepted,
                contentType));
        }

        public void IssueUnlockRewardsOfferedOrder(GatedContentType contentType)
        {
            ActiveUnlockContentType = contentType;
            m_realm.SendClientMessage(string.Format("{0};{1}", RealmClientOrderType.UnlockRewardsOffered,
                contentType));
        }

        public void IssueQuestRewardsOfferedOrder(string questNameStringID)
        {
            m_realm.SendClientMessage(string.Format("{0};{1}", RealmClientOrderType.QuestRewardOffered, questNameStringID));
        }

        public void IssueQuestRewardsCollectedOrder(string questNameStringID)
        {
            m_realm.SendClientMessage(string.Format("{0};{1}", RealmClientOrderType.QuestRewardAccepted, questNameStringID));
        }

        public void IssueTutorialAdvanceHonorLevelOrder(int targetLevel)
        {
            m_realm.SendClientMessage(string.Format("{0};{1}", RealmClientOrderType.TutorialAdvanceLordHonorLevel, targetLevel));
        }

        public void IssueAccountRegisteredOrder()
        {
            m_realm.SendClientMessage(RealmClientOrderType.AccountRegistered.ToString() + ";" + ClientComponent.TWASID);
        }

        public void IssueAccountRegistrationSkippedOrder()
        {
            m_realm.SendClientMessage(RealmClientOrderType.AccountRegistrationSkipped.ToString());
        }

        public void IssueTutorialStopBlacksmithRuiningOrder(int x, int y)
        {
            m_realm.SendClientMessage(string.Format("{0};{1};{2}", RealmClientOrderType.PrepBlacksmithForTutorial, x, y));
        }

        // Make a duel request
        void IssueOrderDuelRequest(int friendID = -1)
        {
            m_realm.SendClientMessage(string.Format("{0};{1}", RealmClientOrderType.DuelRequest, friendID));
        }

        // Cancel a pending duel request
        public void IssueOrderDuelRequestCancel()
        {
            m_realm.SendClientMessage(string.Format("{0}", RealmClientOrderType.DuelRequestCancel));
        }

        // Offer a duel confirm request
        public void IssueOrderDuelRequestConfirm(FriendlyDuelResponseType response)
        {
            m_realm.SendClientMessage(RealmClientOrderType.DuelRequestConfirm + ";" + response);
        }

        public void IssueBattleOrder()
        {
            m_realm.SendClientMessage(string.Format("{0};{1};{2}", RealmClientOrderType.Battle, 
                CurrentSelection.X, CurrentSelection.Y));
        }

        public void IssueApplyAvatarPortraitSettings(string serializedPortraitSetup)
        {
            m_realm.SendClientMessage(string.Format("{0};{1}", RealmClientOrderType.ApplyPortraitSettings, serializedPortraitSetup));
        }

        public void IssueApplyAvatarCrestSettings(string serializedCrestSetup)
        {
            m_realm.SendClientMessage(string.Format("{0};{1}", RealmClientOrderType.ApplyCrestSettings, serializedCrestSetup));
        }

        // Player explicitly unlocks a portrait attribute by spending a resource on it
        public void IssuePortraitAttributeUnlock(GenderType gender, PortraitAttributeType attribute, int index)
        {
            m_realm.SendClientMessage(string.Format("{0};{1};{2};{3}", RealmClientOrderType.UnlockPortraitAttribute, gender, attribute, index));
        }

        // Player explicitly unlocks a crest attribute by spending a resource on it
        public void IssueCrestAttributeUnlock(CrestAttributeType attribute, int index)
        {
            m_realm.SendClientMessage(string.Format("{0};{1};{2}", RealmClientOrderType.UnlockCrestAttribute, attribute, index));
        }

        public void IssueSellCraftedItemOrder()
        {
            if (CurrentSelection != null)
            {
                m_realm.SendClientMessage(string.Format("{0};{1};{2}", RealmClientOrderType.SellCraftedItem, CurrentSelection.X, CurrentSelection.Y));
            }
        }

        public void IssuePickupCraftedUnitOrder()
        {
            if (CurrentSelection != null)
            {
                m_realm.SendClientMessage(string.Format("{0};{1};{2}", RealmClientOrderType.PickupCraftedUnit, CurrentSelection.X, CurrentSelection.Y));
            }
        }

        public void IssueCraftingSeenResultOrder(GridCell cell)
        {
            if (CurrentSelection != null)
            {
                m_realm.SendClientMessage(string.Format("{0};{1};{2}", RealmClientOrderType.CraftingSeenResult, cell.X, cell.Y));
            }
        }

        public void IssueCraftingSeenRewardOrder(GridCell cell)
        {
            if (CurrentSelection != null)
            {
                m_realm.SendClientMessage(string.Format("{0};{1};{2}", RealmClientOrderType.CraftingSeenReward, cell.X, cell.Y));
            }
        }

        /// <summary>
        /// Payload is the count followed by each ID, for example "2;7;9".
        /// </summary>
        public void IssueEquipCraftedItemOrder(List<int> idList)
        {
            if (CurrentSelection != null)
            {
                string command = idList.Count.ToString();
                foreach (int id in idList)
                {
                    command += ";" + id;
                }
                m_realm.SendClientMessage(string.Format("{0};{1};{2};{3}", RealmClientOrderType.EquipCraftedItem, CurrentSelection.X, CurrentSelection.Y, command));
            }
        }

        public void IssueClearOrder()
        {
            if (CurrentSelection != null)
            {
                m_realm.SendClientMessage(string.Format("{0};{1};{2}", RealmClientOrderType.Clear, CurrentSelection.X, CurrentSelection.Y));
            }
        }

        // Pickup part of a path
        public void IssuePickupOrder(IEnumerable<GridCell> gridCells)
        {
            string pathMessage = RealmClientOrderType.Pickup.ToString();
            foreach (GridCell cell in gridCells)
            {
                pathMessage += ";" + cell.X + ";" + cell.Y;
            }
            m_realm.SendClientMessage(pathMessage);
        }

        // Pick up a military unit of the given type from a cell
        public void IssueMilitaryPickupOrder(GridCell gridCell, UnitType unit)
        {
            m_realm.SendClientMessage(string.Format("{0};{1};{2};{3}", RealmClientOrderType.PickupMilitaryUnit, gridCell.X, gridCell.Y, unit));
        }

        // Player wants to learn a power type - either X number of available resources or all available resources
        public void IssueUnlockPowerType(GridCell cell, PowerType powerType)
        {
            m_realm.SendClientMessage(string.Format("{0};{1};{2};{3}", RealmClientOrderType.UnlockPowerType, cell.X, cell.Y, powerType));
        }

        // Send the army configuration message to server
        public void IssueArmyConfigOrder()
        {
            List<MilitaryConfig.ArmyUnitConfig> configs = MilitaryConfig.GetAssignedUnits();
            string command = configs.Count.ToString();
            foreach (MilitaryConfig.ArmyUnitConfig config in configs)
            {
                command += ";" + config.ID + ";" + config.SlotX + ";" + config.SlotY;
            }
            m_realm.SendClientMessage(string.Format("{0};{1}", RealmClientOrderType.ArmyConfig, command));
        }
        
        // Send the power configuration message to server
        public void IssuePowerConfigOrder()
        {
            string command = MilitaryConfig.GetAssignedPowers().Count.ToString();
            foreach (MilitaryConfig.PowerConfig config in MilitaryConfig.GetAssignedPowers())
            {
                command += ";" + config.Type;
            }
            m_realm.SendClientMessage(string.Format("{0};{1}", RealmClientOrderType.PowerConfig, command));
        }

        // Disband the selected unit from the given structure so that unit can be used for something else rather than lying idle doing nothing.
        public void IssueDisbandUnitFromBuilding(MilitaryConfig.Unit unit)
        {
            if (unit != null)
            {
                m_realm.SendClientMessage(string.Format("{0};{1};{2};{3}", RealmClientOrderType.DisbandUnitFromBuilding, unit.GridCellX, unit.GridCellY, unit.ID));
            }
        }

        // Heal single unit
        public void IssueHealUnit(MilitaryConfig.Unit unit)
        {
            if (unit != null)
            {
                m_realm.SendClientMessage(string.Format("{0};{1}", RealmClientOrderType.HealUnit, unit.ID));
            }
        }

        // Heal all units
        public void IssueHealAllUnits()
        {
            m_realm.SendClientMessage(string.Format("{0}", RealmClientOrderType.HealAllUnits));
        }

        // Heal assigned units
        public void IssueHealAssignedUnits()
        {
            m_realm.SendClientMessage(string.Format("{0}", RealmClientOrderType.HealAssignedUnits));
        }

        // Ask the server to upgrade the rank of a given unit
        public void IssueUpgradeRank(int unitID)
        {
            m_realm.SendClientMessage(string.Format("{0};{1}", RealmClientOrderType.UpgradeUnitRank, unitID));
        }

        // Ask the server to upgrade the given stat of a given unit
        public void IssueUpgradeStat(int unitID, StatType statType)
        {
            m_realm.SendClientMessage(string.Format("{0};{1};{2}", RealmClientOrderType.UpgradeUnitStat, unitID, statType));
        }

        // Ask the server to upgrade the given skill of a given unit
        public void IssueUpgradeSkill(int unitID, int skillIndex, SkillType skillType)
        {
            m_realm.SendClientMessage(string.Format("{0};{1};{2};{3}", RealmClientOrderType.UpgradeUnitSkill, unitID, skillIndex, skillType));
        }

        public void IssueBuyEquipment(int unitID, int tabIndex, EquipmentItemType equipmentItem)
        {
            m_realm.SendClientMessage(string.Format("{0};{1};{2};{3}", RealmClientOrderType.BuyUnitEquipment, unitID, tabIndex, equipmentItem));
        }

        // We're going to dictate to the server what should go where
        public void IssueConstructStartOrder(GridCellType cellType, int direction = 0, ClientGridCell gridCell = null)
        {
            ClientGridCell cell = gridCell ?? SelectedCell;
            m_realm.SendClientMessage(string.Format("{0};{1};{2};{3};{4}", RealmClientOrderType.StartConstruction, cell.X, cell.Y, direction, cellType));
        }

        // We're going to dictate to the server what should be upgraded
        public void IssueUpgradeStructureOrder(ClientGridCell cell)
        {
            if (cell != null)
            {
                m_realm.SendClientMessage(string.Format("{0};{1};{2}", RealmClientOrderType.UpgradeStructure, cell.X, cell.Y));
            }
        }

        // Informs the server that the player wants to put a crafting item on a cell
        public void IssueSetCraftingItemToCellRequest(GridCell cell, CraftingItemType craftingItemType, int itemIndex)
        {
            m_realm.SendClientMessage(string.Format("{0};{1};{2};{3};{4}", RealmClientOrderType.SetCraftingItemToCell, cell.X, cell.Y, craftingItemType, itemIndex));
        }

        // Informs the server that the player wants to remove a crafting item from a cell
        public void IssueClearCraftingItemFromCellRequest(GridCell cell)
        {
            m_realm.SendClientMessage(string.Format("{0};{1};{2}", RealmClientOrderType.ClearCraftingItemFromCell, cell.X, cell.Y));
        }

        // Informs the server that the player wants to start crafting
        public void IssueCraftRequest(GridCell cell, CraftingItemType craftingItemType, int itemIndex)
        {
            m_realm.SendClientMessage(string.Format("{0};{1};{2};{3};{4}", RealmClientOrderType.StartCraftStage, cell.X, cell.Y, craftingItemType, itemIndex));
        }

        // Informs the server that the player wants to start craftng a Master Item
        public void IssueMasterCraftRequest(GridCell cell, CraftingItemType craftingItemType, int itemIndex)
        {
            m_realm.SendClientMessage(string.Format("{0};{1};{2};{3};{4}", RealmClientOrderType.StartMasterCraftStage, cell.X, cell.Y, craftingItemType, itemIndex));
        }

        // Informs the server that the crafting item was ruined, so that the server can adjust the item count accordingly
        public void IssueCraftDestroyRequest(GridCell cell)
        {
            ClientCraftingManager.UnlockCraftingItem(cell);

            m_realm.SendClientMessage(string.Format("{0};{1};{2}", RealmClientOrderType.CraftingDestroy, cell.X, cell.Y));
        }

        public void IssueStartKingsPathQuest(int objectivesSetIndex, int objectiveIndex)
        {
            m_realm.SendClientMessage(string.Format("{0};{1};{2}", RealmClientOrderType.StartKingsPathQuest, objectivesSetIndex, objectiveIndex));
        }

        public void IssueCurrencyExchange(ResourceType source, ResourceType target, int amount)
        {
            m_realm.SendClientMessage(string.Format("{0};{1};{2};{3}", RealmClientOrderType.CurrencyExchange, source, target, amount));
        }

        // The player wants to pledge through a church
        public void IssueChurchPledgeOrder(GridCell churchCell)
        {
            m_realm.SendClientMessage(string.Format("{0};{1};{2}", RealmClientOrderType.ChurchPledge, churchCell.X, churchCell.Y));
        }

        // The player wants to cancel their pledge through a church
        public void IssueCancelChurchPledgeOrder(GridCell churchCell)
        {
            m_realm.SendClientMessage(string.Format("{0};{1};{2}", RealmClientOrderType.CancelChurchPledge, churchCell.X, churchCell.Y));
        }

        // Issue a buy advisor order
        public void IssueBuyAdvisorOrder(int durationIndex)
        {
            m_realm.SendClientMessage(string.Format("{0};{1}", RealmClientOrderType.BuyAdvisor, durationIndex));
        }

        // Request a change of season
        public void IssueSetSeasonOrder(SeasonType newSeason)
        {
            m_realm.SendClientMessage(string.Format("{0};{1}", RealmClientOrderType.SetSeason, (int)newSeason));
        }

        // Check if new region can be opened
        public void IssueTryOpenRegion(bool tribute)
        {
            ClientGridCell cell = CurrentSelection.Cell;
            m_realm.SendClientMessage(string.Format("{0};{1};{2};{3}", RealmClientOrderType.OpenNextRegion, cell.X, cell.Y, tribute));
        }

        // Check if an invader can be tributed
        public void IssueTryTributeInvader(ClientGridCell cell)
        {
            m_realm.SendClientMessage(string.Format("{0};{1};{2}",
                RealmClientOrderType.TributeInvader, cell.X, cell.Y));
        }

        // Change the player's current mission
        public void IssueChangeMission(MissionType missionType)
        {
            m_realm.SendClientMessage(string.Format("{0};{1}", RealmClientOrderType.ChangeMission, (int)missionType));
        }

        // Start the view mission during the warning state
        public void IssueStartMission(MissionType missionType)
        {
            m_realm.SendClientMessage(string.Format("{0};{1}", RealmClientOrderType.StartMission, (int)missionType));
        }

        // Start the next mission for the locked battle that initiated this command
        public void IssueStartNextBattleQuestMission()
        {
            m_realm.SendClientMessage(string.Format("{0}", RealmClientOrderType.StartNextBattleQuestMission));
        }

        // Check if a battle results has been seen  - allowing the Realm Server to tear down the state
        void IssueAcknowledgeBattleResult()
        {
            if (m_lastBattleResults != null)
            {
                m_realm.SendClientMessage(string.Format("{0};{1}", RealmClientOrderType.AcknowledgeBattleResult, m_lastBattleResults.BattleID));
            }
        }

        // Check if a description name is OK
        public void IssuePlayerNameRequest(string name)
        {
            m_realm.SendClientMessage(string.Format("{0};{1}", RealmClientOrderType.RequestName, name));
        }

        Vector2 m_startDrag2D;
        Vector3 m_startDrag3D;
        Plane m_planeDrag;
        bool m_isFirstRealmState = true;
        CityTuningValues m_cityTuningValues;
        UIManager m_uiManager;
        CompletedBattleInfo m_lastBattleResults;
        int m_matchmakingFriendID;
        Dictionary<UInt32, EventTimer> m_treeTimers = new Dictionary<uint, EventTimer>();
        readonly Dictionary<GridCell, EventTimer> m_regrowGrassTimers = new Dictionary<GridCell, EventTimer>();
        readonly LanguageManager m_languageManager;
        readonly ClientRealmMissions m_missionSystem;
        readonly ClientRealmQuests m_realmQuestsSystem;
        readonly ClientBattleQuests m_battleQuestsSystem;
        readonly ClientHexGrid m_hexGrid;
        readonly ClientRealm m_realm;
        readonly RealmCamera m_realmCamera;
        readonly ClientGridCellPickups m_pickups;
        readonly List<ClientMobile> m_mobiles = new List<ClientMobile>();
        readonly List<ClientStructure> m_structures = new List<ClientStructure>();
        readonly List<ClientStructure> m_constructedStructures = new List<ClientStructure>();
        readonly HashSet<ClientGridCell> m_dirtyGeometryCells = new HashSet<ClientGridCell>();
        readonly HashSet<ClientGridCell> m_dirtyRiverCells = new HashSet<ClientGridCell>();
        readonly Dictionary<GridCell, WaterSource> m_waterSources = new Dictionary<GridCell, WaterSource>();
        readonly Dictionary<GridCell, List<AnimatedIcon2D>> m_extinguishedIconLists = new Dictionary<GridCell, List<AnimatedIcon2D>>();
        readonly Dictionary<int, GameObject> m_bridgeTowers = new Dictionary<int, GameObject>();  // bridgePositions x,y -> GameObject
        readonly Dictionary<CellAction, UISlider> m_cellProgressDisplays = new Dictionary<CellAction, UISlider>();
        readonly List<ClientHuntingPrey> m_huntingPreySpawns = new List<ClientHuntingPrey>();
        readonly Dictionary<GridCellType, int[]> m_structureCollectionRanges = new Dictionary<GridCellType, int[]>();
        readonly List<RaiderInvaderEvent> m_raiderInvaderEvents = new List<RaiderInvaderEvent>();

        #region Panels that have changed
        // Panels and quest pages that have changed since the last realmstate sync message
        readonly HashSet<GamePanelType> m_changedSetupsGroupPanels = new HashSet<GamePanelType>();
        readonly HashSet<GamePanelType> m_changedRecordsGroupPanels = new HashSet<GamePanelType>();
        readonly HashSet<GamePanelType> m_changedBattlePanels = new HashSet<GamePanelType>();
        readonly HashSet<QuestPageType> m_changedQuestPages = new HashSet<QuestPageType>();

        #region Encapsulate the logic for detecting differences in information across different panels within GamePanelGroups.
        // It would be ideal to compare the previous state and current state of the relevant information
        // However the subscribed information is various different types and a clean comparison (without complex hash stuff) is not possible at this stage 
        
        abstract class PanelsStateData
        {
            public abstract void IdentifyChangedPanels(PanelsStateData newData);

            protected PanelsStateData(ClientRealmState realmState)
            {
                ClientRealmState = realmState;
            }

            protected ClientRealmState ClientRealmState { get; private set; }
        }

        class SetupsPanelsGroupStateData : PanelsStateData
        {
            public SetupsPanelsGroupStateData(ClientRealmState realmState) : base(realmState)
            {
                UnlockedMastersCount = realmState.UnlockedMasters.Count;
                AssignableMasterCount = realmState.AssignableMasters.Count;
                AvailablePowersCount = realmState.MilitaryConfig != null && realmState.MilitaryConfig.GetAvailablePowers() != null ? realmState.MilitaryConfig.GetAvailablePowers().Count : 0;
                AvailableUnitsCount = realmState.MilitaryConfig != null && realmState.MilitaryConfig.GetAvailableUnits() != null ? realmState.MilitaryConfig.GetAvailableUnits().Count : 0;
                UnlockedCrestAttributeCount = realmState.TotalUnlockedCrestAttributesCount(true);
                UnlockedPortraitAttributeCount = realmState.TotalUnlockedPortraitAttributesCount(true);

                // Don't include the default army slot
                for (int i = (int)GatedContentType.ArmySlot6; i <= (int)GatedContentType.ArmySlot9; i++)
                {
                    if (realmState.GatedContent.IsUnlocked((GatedContentType)i))
                    {
                        AvailableArmySlotCount++;
                    }
                }
            }

            public override void IdentifyChangedPanels(PanelsStateData data)
            {
                SetupsPanelsGroupStateData real = (SetupsPanelsGroupStateData)data;
                HashSet<GamePanelType> changedSetupsGroupPanels = ClientRealmState.m_changedSetupsGroupPanels;
                // Counts only flag a panel when they grew. For most counts the old value must also
                // be non-zero, so the first unlock of that kind does not mark the panel as
                // changed.
                if (real.AvailableArmySlotCount > AvailableArmySlotCount ||
                    AvailableUnitsCount > 0 && real.AvailableUnitsCount > AvailableUnitsCount)
                {
                    changedSetupsGroupPanels.Add(GamePanelType.ArmySetupPanel);
                }
                if (UnlockedCrestAttributeCount > 0 && real.UnlockedCrestAttributeCount > UnlockedCrestAttributeCount)
                {
                    changedSetupsGroupPanels.Add(GamePanelType.CrestSetupPanel);
                }
                if (UnlockedPortraitAttributeCount > 0 && real.UnlockedPortraitAttributeCount > UnlockedPortraitAttributeCount)
                {
                    changedSetupsGroupPanels.Add(GamePanelType.PortraitSetupPanel);
                }
                if (AvailablePowersCount > 0 && real.AvailablePowersCount > AvailablePowersCount)
                {
                    changedSetupsGroupPanels.Add(GamePanelType.PowerSetupPanel);
                }
                if (real.UnlockedMastersCount > UnlockedMastersCount || real.AssignableMasterCount > AssignableMasterCount)
                {
                    changedSetupsGroupPanels.Add(GamePanelType.MastersSetupPanel);
                }
            }

            int UnlockedMastersCount { get; set; }
            int AssignableMasterCount { get; set; }
            int AvailablePowersCount { get; set; }
            int AvailableUnitsCount { get; set; }
            int UnlockedCrestAttributeCount { get; set; }
            int UnlockedPortraitAttributeCount { get; set; }
            int AvailableArmySlotCount { get; set; }
        }

        class RecordsPanelGroupStateData : PanelsStateData
        {
            public RecordsPanelGroupStateData(ClientRealmState realmState) : base(realmState)
            {
                if (realmState.FriendsDetails != null)
                {
                    foreach (FriendDetails friend in realmState.FriendsDetails.Friends)
                    {
                        // A different client has requested friendship - that should trigger UI update in this client
                        if (friend != null && friend.Status == FriendStatus.RequestSource)
                        {
                            HasPendingInvites = true;
                        }
                        // We have an open invite to a user that hasn't accepted yet - watch for resolution so we can update UI
                        if (friend != null && friend.Status == FriendStatus.RequestTarget)
                        {
                            WaitingInviteResponse = true;
                        }
                    }
                }
            }

            public override void IdentifyChangedPanels(PanelsStateData data)
            {
                RecordsPanelGroupStateData real = (RecordsPanelGroupStateData)data;
                HashSet<GamePanelType> changedRecordsGroupPanels = ClientRealmState.m_changedRecordsGroupPanels;
                
                // Only added friends if user not currently viewing them
                GamePanelManager gpm = ClientRealmState.UIManager.GamePanelManager;
                // Invite changes are ignored while the player is already viewing the Friends tab.
                if (!gpm.IsRecordsPanelGroupVisible || gpm.CurrentRecordsPanelGroupTab != RecordsPanelGroupTabType.Friends)
                {
                    // Flags a newly arrived incoming invite, or an outgoing invite that has been
                    // resolved.
                    if (!HasPendingInvites && real.HasPendingInvites ||
                        WaitingInviteResponse && !real.WaitingInviteResponse)
                    {
                        changedRecordsGroupPanels.Add(GamePanelType.FriendsSetupPanel);
                    }
                }
            }
            bool HasPendingInvites { get; set; }
            bool WaitingInviteResponse { get; set; }
        }

        class BattlePanelsStateData : PanelsStateData
        {
            public BattlePanelsStateData(ClientRealmState realmState) : base(realmState)
            {
                DuelingAvailable = realmState.GatedContent.IsUnlocked(GatedContentType.Dueling);
                MissionsAvailable = realmState.GatedContent.IsUnlocked(GatedContentType.Missions);
                BattleQuestsAvailable = realmState.GatedContent.IsUnlocked(GatedContentType.BattleQuests);
            }

            public override void IdentifyChangedPanels(PanelsStateData data)
            {
                BattlePanelsStateData real = (BattlePanelsStateData)data;
                if (!DuelingAvailable && real.DuelingAvailable)
                {
                    ClientRealmState.m_changedBattlePanels.Add(GamePanelType.DuelBattlePanel);
                }
                if (!MissionsAvailable && real.MissionsAvailable)
                {
                    ClientRealmState.m_changedBattlePanels.Add(GamePanelType.MissionsBattlePanel);
                }
                if (!BattleQuestsAvailable && real.BattleQuestsAvailable)
                {
                    ClientRealmState.m_changedBattlePanels.Add(GamePanelType.QuestBattlePanel);
                }
            }

            bool DuelingAvailable { get; set; }
            bool MissionsAvailable { get; set; }
            bool BattleQuestsAvailable { get; set; }
        }

        class QuestInfoPanelStateData : PanelsStateData
        {
            /// <summary>
            /// Quest pages compare opaque state values. Any difference, in either direction, marks
            /// the page as changed.
            /// </summary>
            public QuestInfoPanelStateData(ClientRealmState realmState) : base(realmState)
            {
                RealmQuestsState = (ulong)(realmState.RealmQuests == null ? 0 : realmState.RealmQuests.StateValue);
                BattleQuestsState = (ulong)(realmState.BattleQuests == null ? 0 : realmState.BattleQuests.StateValue);
                MasterObjectiveState = (ulong)(realmState.ActiveMasterObjective == null ? 0 : realmState.ActiveMasterObjective.StateValue);
            }

            public override void IdentifyChangedPanels(PanelsStateData data)
            {
                QuestInfoPanelStateData real = (QuestInfoPanelStateData)data;
                if (RealmQuestsState != real.RealmQuestsState)
                {
                    ClientRealmState.m_changedQuestPages.Add(QuestPageType.Realm);
                }
                if (BattleQuestsState != real.BattleQuestsState)
                {
                    ClientRealmState.m_changedQuestPages.Add(QuestPageType.Battle);
                }
                if (MasterObjectiveState != real.MasterObjectiveState)
                {
                    ClientRealmState.m_changedQuestPages.Add(QuestPageType.Master);
                }
            }

            ulong RealmQuestsState { get; set; }
            ulong BattleQuestsState { get; set; }
            ulong MasterObjectiveState { get; set; }
        }

        #endregion

        public bool HaveSetupsGroupPanelsChanged
        {
            get { return m_changedSetupsGroupPanels.Count > 0; }
        }

        public bool HaveRecordsGroupPanelsChanged
        {
            get { return m_changedRecordsGroupPanels.Count > 0; }
        }

        public bool HaveBattlePanelsChanged
        {
            get { return m_changedBattlePanels.Count > 0; }
        }

        public bool HaveQuestPagesChanged
        {
            get { return m_changedQuestPages.Count > 0; }
        }

        public bool HasQuestPageChanged(QuestPageType pageType)
        {
            return m_changedQuestPages.Contains(pageType);
        }

        public bool HasPanelChanged(GamePanelType panelType)
        {
            return m_changedSetupsGroupPanels.Contains(panelType) ||
                   m_changedRecordsGroupPanels.Contains(panelType) ||
                   m_changedBattlePanels.Contains(panelType);
        }

        public void ClearQuestPageChanges(QuestPageType pageType)
        {
            if (m_changedQuestPages.Contains(pageType))
            {
                m_changedQuestPages.Remove(pageType);
            }
        }

        public void ClearPanelChanges(GamePanelType panelType)
        {
            if (m_changedSetupsGroupPanels.Contains(panelType))
            {
                m_changedSetupsGroupPanels.Remove(panelType);
            }
            if (m_changedRecordsGroupPanels.Contains(panelType))
            {
                m_changedRecordsGroupPanels.Remove(panelType);
            }
            if (m_changedBattlePanels.Contains(panelType))
            {
                m_changedBattlePanels.Remove(panelType);
            }
        }
        #endregion

        #region CityTuningValues

        class CityTuningValues
        {
            public CityTuningValues()
            {
                // Default constructor
            }

            public int MinCitySpacing { get; set; }
            public int MaxCityMarkets { get; set; }
            public int[] TierMaxCityRanges { get; set; }
            public int[] TierMaxCityBuildings { get; set; }
            public int[] TierMaxCityWalls { get; set; }
            public int[] TierMaxCityWorkers { get; set; }

            /// <summary>
            /// Each lookup clamps the tier to the last table entry, so high tiers reuse the top
            /// value. An empty array throws.
            /// </summary>
            public int GetMaxCityWalls(int tier)
            {
                return TierMaxCityWalls[Math.Min(TierMaxCityWalls.Length - 1, tier)];
            }
            public int GetMaxCitySize(int tier)
            {
                return TierMaxCityBuildings[Math.Min(TierMaxCityBuildings.Length - 1, tier)];
            }
            public int GetMaxCityRange(int tier)
            {
                return TierMaxCityRanges[Math.Min(TierMaxCityRanges.Length - 1, tier)];
            }
            public int GetMaxCityWorkers(int tier)
            {
                return TierMaxCityWorkers[Math.Min(TierMaxCityWorkers.Length - 1, tier)];
            }
        }

        #endregion
    }
}
