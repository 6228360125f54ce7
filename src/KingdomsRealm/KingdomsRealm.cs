/*
 * Declares the realm's shared types: enums for bridge pieces, cell actions, grazers, grid locking,
 * paths, quest rewards, client orders, server messages, capabilities, timers and system managers,
 * plus one spawn-manager interface. Only Token and QuestRewardType's Honor set numbers by hand;
 * every other enum numbers its members from zero in the order written. Order therefore matters,
 * because inserting a member renumbers all later ones. Several enums share value 0 between None
 * and another name, or end with a Count member.
 */
using System.Collections.Generic;

namespace KingdomsRealm
{

	public enum BridgePiece
	{
		None,
		OnePiece,
		Start,
		Middle,
		DoubleDisconnected,
		StartDisconnected,
		MiddleDisconnected
	}
	/// <summary>
	/// All and None are both 0, so a zero layer can be read either way by the code that handles it.
	/// Structure is 1 and Mobile is 2.
	/// </summary>
	public enum CellActionLayer
	{
		None,
		All = None,
		Structure,
		Mobile
	}
	public enum CellActionPriority
	{
		None,
		Pause,
		Insertable,
		Top
	}
	/// <summary>
	/// As with CellActionLayer, All and None share 0, and Clearing starts the real action types at
	/// 1.
	/// </summary>
	public enum CellActionType
	{
		None,
		All = None,
		Clearing,
		Construct,
		Demolish,
		Propagate,
		Producing,
		CreatingWorker,
		Collecting,
		Digging,
		Prospecting,
		Decay,
		Ruin,
		Burning,
		Douse,
		FireImmune,
		Extracting,
		WorkerLifetime,
		SkilledWorkerLifetime,
		Pledging,
		Looting,
		RepairBarricades,
		Raiding,
		RaidingWall,
		Upgrading,
		Cursing,
		BeingCursed,
		FillDam,
		BuyingSheep,
		BuyingCattle,
		Freezing,
		Shearing,
		Butchering,
		Trading,
		Skinning,
		Grazing,
		ProducingWool,
		ClearingGrazers,
		Tracking,
		Crafting,
		WaitingToCallIdle,
		Migrating,
		Navigating
	}
	public enum EvaluationResult
	{
		Pass,
		Fail
	}
	public enum GrazerActionType
	{
		None,
		Skin,
		Shear,
		Trade,
		Butcher,
		Clear,
		Count
	}
	/// <summary>
	/// Count = None = 7, the number of capabilities before it.
	/// </summary>
	public enum GrazerCapability
	{
		Clear,
		Complete,
		CancelClear,
		CancelShearing,
		CancelButchering,
		CancelSkinning,
		CancelTrading,
		None,
		Count = None
	}
	public enum GrazerType
	{
		None,
		Sheep,
		Cattle
	}
	/// <summary>
	/// None (0) is kept apart from Unlocked (1), so a default value is not the same as a cell
	/// marked unlocked.
	/// </summary>
	public enum GridCellLockingType
	{
		None,
		Unlocked,
		SoftLocked,
		HardLocked,
	}
    /// <summary>
    /// Declared with no access modifier, so it is internal to this assembly. CurrentSpawnLimit is
    /// read-only to callers, while SpawnSecondsRemaining can be set from outside.
    /// </summary>
    interface ISpawnManager
    {
        float										SpawnSecondsRemaining	{ get; set; }
        int											CurrentSpawnLimit		{ get; }
	    HashSet<GridCell> 							GetActiveLocations		();
	    HashSet<GridCell>							GetSpawnLocations		();
	    /// <summary>
	    /// Leaving out the argument passes RelativeLevel.None. The result maps each GridCellType to
	    /// a float chance.
	    /// </summary>
	    Dictionary<GridCellType, float>				SpawnChances			(RelativeLevel relativeLevel = RelativeLevel.None);
    }
	/// <summary>
	/// Sheep is 0 and Cattle 1 here, but 1 and 2 in GrazerType, so a plain cast between the two
	/// enums shifts the animal by one.
	/// </summary>
	public enum MobileType
	{
		Sheep,
		Cattle,
		None,
		Count = None
	}
	public enum NameState
	{
		Unknown,
		Invalid,
		Valid
	}
	public enum PathType
	{
		None,
		End,
		Straight,
		Right,
		SplitLeft,
		SplitRight,
		SplitBoth,
		SharpRight
	}
	/// <summary>
	/// Gold 0 to Worker 5 run on from zero. Monarch and OnceMonarch follow Honor as 10 and 11, and
	/// no reward type uses 6 to 8.
	/// </summary>
	public enum QuestRewardType
	{
		Gold,
		Silver,
		Food,
		Stone,
		Wood,
		Worker,
		/// <summary>
		/// 9, in line with ResourceType.Honour: the reward types up to Honor are cast to
		/// ResourceType (QuestReward.RewardToResourceType, IconTypeInfo).
		/// </summary>
		Honor = 9,
		Monarch,
		OnceMonarch
	}
	/// <summary>
	/// None is 0, and every order type after it takes its position as its number, so members can
	/// only be added safely at the end.
	/// </summary>
	public enum RealmClientOrderType
	{
		None,
		TutorialAdvance,
		StructureAction,
		GrazerAction,
		SendMetrics,
		QuestRewardAccepted,
		QuestRewardOffered,
		UnlockRewardsOffered,
		UnlockRewardsAccepted,
		CompleteMasterOffered,
		CompleteMasterAccepted,
		EndOfDecadeAccepted,
		AccountRegistered,
		Connect,
		Battle,
		Clear,
		CancelBuildingActivity,
		StartConstruction,
		UpgradeStructure,
		CancelClearGrazers,
		Trawl,
		Pickup,
		PickupMilitaryUnit,
		ArmyConfig,
		PowerConfig,
		UnlockPowerType,
		DisbandUnitFromBuilding,
		HealUnit,
		HealAssignedUnits,
		HealAllUnits,
		UpgradeUnitRank,
		UpgradeUnitStat,
		UpgradeUnitSkill,
		BuyUnitEquipment,
		OpenNextRegion,
		CurrencyExchange,
		ChurchPledge,
		CancelChurchPledge,
		PrepBlacksmithForTutorial,
		ChangeMission,
		StartMission,
		StartNextBattleQuestMission,
		AcknowledgeBattleResult,
		EnemyTowerInspected,
		DuelRequest,
		DuelRequestCancel,
		DuelRequestConfirm,
		ApplyPortraitSettings,
		ApplyCrestSettings,
		ConnectCompleted,
		UnlockPortraitAttribute,
		UnlockCrestAttribute,
		RequestName,
		AccountRegistrationSkipped,
		BuyAdvisor,
		SetSeason,
		StartMasterObjective,
		AssignMaster,
		TutorialAdvanceLordHonorLevel,
		ClientTutorialComplete,
		TrainWorkers,
		TributeInvader,
		StartHonorLevelQuests,
		StartKingsPath,
		StartKingsPathQuest,
		KingsPathChoiceOffered,
		SetCraftingItemToCell,
		ClearCraftingItemFromCell,
		StartCraftStage,
		StartMasterCraftStage,
		SellCraftedItem,
		EquipCraftedItem,
		PickupCraftedUnit,
		CraftingDestroy,
		CraftingSeenResult,
		CraftingSeenReward,
		StartShopTransaction,
		ShopTransactionAuthorizationResult,
		CancelShopTransaction,
		TransactionFinished,
		AcknowledgeShopPurchase,
		AcknowledgeGift,
		Ping,
		UpdateHeroesDetails,
		UpdateFriendsDetails,
		AddFriend,
		RemoveFriend,
		ConfirmFriend,
		RedeemVoucherCode,
		AppsFlyerDeviceID,
	}
	/// <summary>
	/// No None member exists, so the default value 0 is ClientRealm.
	/// </summary>
	public enum RealmServerMessageType
	{
		ClientRealm,
		ClientTuning,
		ClientRealmState,
		StartPvEBattle,
		StartDuelBattle,
		MatchmakingCancelled,
		AddFriendStatusChanged,
		RemoveFriendCompleted,
		ConfirmFriendCompleted,
		RemovedAsFriend,
		FriendOnlineStatusChanged,
		FriendlyDuelRequest,
		ShopTransactionCompleted,
		GiftReceived,
		RedeemVoucherError,
		OpenRegistrationWindow,
		OK,
		FinalizeTransaction,
		DeveloperPayload,
		LiveOpsMessage,
		FriendMessage,
		MotdMessage,
		ProspectingFailed,
		ShowRegistration
	}
	public enum RelativeLevel
	{
		None,
		Same,
		Higher,
		Lower,
	}
	public enum StructureCapability
	{
		AdvisorsMenu,
		TrainWorkersMenu,
		PowersSetupMenu,
		CustomiseUnitMenu,
		Battle,
		BuySheep,
		BuyCattle,
		ShearSheep,
		ButcherSheep,
		TradeCattle,
		SkinCattle,
		AssignSkilledWorker,
		ReplaceSkilledWorker,
		AssignWorker,
		ReplaceWorker,
		ExchangeMenu,
		Complete,
		CraftMenu,
		PledgeMenu,
		Harvest,
		RushedHarvest,
		Fell,
		RushedFell,
		Mine,
		Dig,
		Prospect,
		CancelProspecting,
		Track,
		UpgradeBuildingMenu,
		Upgrade,
		Hunt,
		FillDam,
		ExtractFish,
		ExtractTombTreasure,
		ExtractNaturalFood,
		ExtractNaturalWood,
		ExtractNaturalStone,
		ExtractNaturalSilver,
		ConnectPath,
		Clear,
		CancelBuySheep,
		CancelBuyCattle,
		CancelDemolish,
		CancelConstruction,
		CancelFillDam,
		CancelClear,
		CancelUpgrade,
		CancelCollect,
		CancelExtract,
		CancelDigging,
		CancelTracking,
		CancelHunting,
		AssignMasterMenu,
		UnassignMaster,
		BuildWall,
		DestroyWall,
		ModifyWalls,
		CancelAllHarvesting,
		CancelAllFelling,
		Demolish,
		None,
		Count = None
	}
	/// <summary>
	/// Each member has an explicit number from 65 to 81, one apart, so moving members keeps their
	/// values. A new token needs its own number chosen by hand.
	/// </summary>
	internal enum Token : int
	{
		ManualLocks = 65,
		Cell = 66,
		Perimeter = 67,
		StatesBegin = 68,
		StatesEnd = 69,
		Common = 70,
		Collectable = 71,
		Extractable = 72,
		Constructable = 73,
		Collector = 74,
		Producer = 75,
		Propagator = 76,
		TownCastle = 77,
		TownBuilding = 78,
		Path = 79,
		Grazer = 80,
		HexGridEnd = 81
	}
	/// <summary>
	/// Count is 5 and None equals Count, so None sits just past the last valid manager and fails
	/// any bounds check made against Count.
	/// </summary>
	public enum SystemManagerType
	{
		Fish,
		Forest,
		NaturalResources,
		Hunting,
		Grass,
		Count,
		None = Count
	}
	/// <summary>
	/// Season is 0, and the later kinds follow by position.
	/// </summary>
	public enum TimerModifierType
	{
		Season,
		Tier,
		Neighbours,
		Craftsmen,
		WaterProximity,
	}
	/// <summary>
	/// Single is 0, so an unset TimerType reads as Single.
	/// </summary>
	public enum TimerType
	{
		Single,
		Recurring
	}

}
