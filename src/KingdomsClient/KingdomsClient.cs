/*
 * Declares the client's shared vocabulary: a completion callback type, enums for timers,
 * directions, languages, panels, buttons, terrain, textures and vegetation, and string-slot
 * structs. The structs hold only strings and string arrays, with no logic. Most enums have no
 * explicit values and number their members from zero in the order written, so adding, removing or
 * reordering a member changes the number of every member after it. Several enums end with a Count
 * member that equals the number of real values before it.
 */
namespace KingdomsClient
{

	/// <summary>
	/// The callback gets a message string and an HTTPResponse together, so one handler sees both
	/// the text and the response it came with.
	/// </summary>
	public delegate void IoCompletedDelegate(string message, HTTPResponse response);
	/// <summary>
	/// None is first and so is 0, the default of any unset field of this type; every later timer
	/// kind is numbered by its position.
	/// </summary>
	public enum GameTimerType
	{
		None,
		BuyingSheep,
		BuyingCattle,
		Constructing,
		Demolishing,
		Upgrading,
		Disrupted,
		Clearing,
		Ruining,
		Burning,
		BeingExtinguished,
		PlantingCrops,
		PlantingTrees,
		BreedingSheep,
		BreedingCattle,
		DirtToGrass,
		DirtFrozen,
		StumpsToGrass,
		GrassGrowing,
		GrassFrozen,
		OakGrowing,
		OakFrozen,
		PineGrowing,
		PineFrozen,
		CropGrowing,
		CropFrozen,
		CropDecaying,
		SlumProducingWorker,
		HouseProducingWorker,
		MansionProducingWorker,
		Smithing,
		Taverning,
		Looting,
		Raiding,
		Lowering,
		Raising,
		Digging,
		Prospecting,
		ExtractingStone,
		ExtractingSilver,
		ExtractingCraftingMaterial,
		ExtractingGold,
		ExploringTomb,
		TreesBeingFelled,
		CattleBeingSkinned,
		SheepBeingSheared,
		CattleBeingTraded,
		SheepBeingButchered,
		FarmSowing,
		FarmHarvesting,
		CattleFarmSkinning,
		CattleFarmButchering,
		CattleFarmTrading,
		SheepFarmShearing,
		SheepFarmButchering,
		WoodcutterFelling,
		QuarryMining,
		ChurchPledging,
		CropBeingHarvested,
		FishBeingFished,
		FishBeingTrawled,
		FullyGrownGrass,
		FullyGrownOak,
		FullyGrownPine,
		ReadyToHarvest,
		ReadyToFish,
		ReadyToStockSheep,
		ReadyToStockCattle,
		CattleGrazing,
		SheepGrazing,
		CattleDecaying,
		SheepDecaying,
		SheepFreezing,
		SheepProducingWool,
		ExtractingNaturalFood,
		ExtractingNaturalSilver,
		ExtractingNaturalStone,
		ExtractingNaturalWood,
		Tracking,
		HuntingBears,
		HuntingBoars,
		HuntingWolves,
		FillingDam,
		CraftingItem
	}
	/// <summary>
	/// The values pair up so that each direction's opposite is three away: North 0 and South 3,
	/// NorthEast 1 and SouthWest 4, NorthWest 2 and SouthEast 5. They are not in rotational order,
	/// so adding one to a value does not turn to the next direction.
	/// </summary>
	public enum HexagonalDirection
	{
		North,
		NorthEast,
		NorthWest,
		South,
		SouthWest,
		SouthEast
	}
	public interface IAdvisorPanel
	{
		void Setup(string text, bool hideDismiss = false);
	}
	/// <summary>
	/// None comes after the five languages, so Count = None gives 5, a size for arrays indexed by
	/// language where English is 0 and Spanish is 4.
	/// </summary>
	public enum Language
	{
		English,
		French,
		German,
		Italian,
		Spanish,
		None,
		Count = None
	}
	/// <summary>
	/// Confirm is another name for Accept, value 1, so the two can't be told apart once stored or
	/// compared.
	/// </summary>
	public enum ModalResponse
	{
		Cancel,
		Accept,
		Confirm = Accept
	}
	/// <summary>
	/// Copying this struct copies the array references, not the arrays, so two copies share and see
	/// each other's array changes.
	/// </summary>
	public struct OnDemandClientPerimetersSetupSlots
	{
		public string[] SlopeVariationsE;
		public string SlopeJoinTier1NW;
		public string SlopeJoinTier1NWInverted;
		public string[] InnerWallVariationsE;
		public string InnerWallJoinTier1NW;
		public string[] OuterWallVariationsE;
		public string OuterWallJoinTier1NW;
		public string GatehouseWallVariations;
		public string BridgeWallElevation;
		public string[] BarricadeVariationsE;
		public string[] BarricadeJoins;
	}
	/// <summary>
	/// Slots are single strings or arrays of strings. An unset field is null, and an unset array is
	/// null rather than empty.
	/// </summary>
	public struct OnDemandClientStructuresSetupSlots
	{
		public string ClearingModel;
		public string[] RocksModels;
		public string[] GoldDepositModels;
		public string[] SilverDepositModels;
		public string[] CoalDepositModels;
		public string TombModel;
		public string DepotModel;
		public string[] BlacksmithModels;
		public string MarketModel;
		public string[] MansionsModels;
		public string[] SlumsModels;
		public string[] HousesModels;
		public string FishModel;
		public string[] DamModels;
		public string[] DamModelsTall;
		public string[] DamCornerModels;
		public string[] DamCornerModelsTall;
		public string CastleScaffolding;
		public string PathScaffolding;
		public string BridgeScaffolding;
		public string[] GenericRandomScaffolding;
		public string RaiseLowerScaffolding;
		public string GeneralScaffoldingHigh;
		public string GeneralScaffoldingLow;
		public string EnemyTowerModel;
		public string IncompleteEnemyTowerModel;
		public string BanditCampModel;
		public string InvaderCampModel;
		public string RaiderCampModel;
		public string WorkshopModel;
		public string FishingHutModel;
		public string[] TavernModelTiers;
		public string[] CastleModelTiers;
		public string[] FarmModelTiers;
		public string[] SheepFarmModelTiers;
		public string[] CattleFarmModelTiers;
		public string[] WoodCutterModelTiers;
		public string[] QuarryModelTiers;
		public string[] HarbourModelTiers;
		public string[] BarrackModelTiers;
		public string[] ArcheryRangeModelTiers;
		public string[] StablesModelTiers;
		public string[] KnightsQuarterModelTiers;
		public string[] ChurchModelTiers;
		public string[] AbbeyModelPledgeLevels;
		public string CathedralModel;
		public string NaturalSilver;
		public string NaturalStone;
		public string[] NaturalWood;
	}
	/// <summary>
	/// Fields pair two kinds and one of three orientations, NWSE, SWNE or WE, giving 5 pairings
	/// times 3 orientations, 15 slots.
	/// </summary>
	public struct OnDemandClientTownSetupSlots
	{
		public string HousesHousesNWSE;
		public string HousesHousesSWNE;
		public string HousesHousesWE;
		public string HousesMansionsNWSE;
		public string HousesMansionsSWNE;
		public string HousesMansionsWE;
		public string MansionsMansionsNWSE;
		public string MansionsMansionsSWNE;
		public string MansionsMansionsWE;
		public string SlumsHousesNWSE;
		public string SlumsHousesSWNE;
		public string SlumsHousesWE;
		public string SlumsSlumsNWSE;
		public string SlumsSlumsSWNE;
		public string SlumsSlumsWE;
	}
	public enum PanelState
	{
		Main,
		Upgrade,
		CreateWall,
		DestroyWall,
		ModifyWalls,
		Harvest,
		Fell,
		Mine,
		PathExtension,
		BridgeExtension,
		Exchange,
		Track,
		ShearSheep,
		ButcherSheep,
		SkinCattle,
		TradeCattle
	}
	/// <summary>
	/// Count = None = 3, the number of page types before it.
	/// </summary>
	public enum QuestPageType
	{
		Realm,
		Battle,
		Master,
		None,
		Count = None
	}
	/// <summary>
	/// None is -1, so the real tabs start at 0, SeasonInfo 0 and SetSeason 1, and Count comes to 2.
	/// None must be checked before any value is used as an index.
	/// </summary>
	public enum SeasonsPanelGroupTabType
	{
		None = -1,
		SeasonInfo,
		SetSeason,
		Count
	}
	/// <summary>
	/// Generic is 0 and UpgradeMenu is 55, so Count is 56, one past the last button type.
	/// </summary>
	public enum SelectionOptionsButtonType
	{
		Generic,
		AddWorker,
		ReplaceWorker,
		AddSkilledWorker,
		ReplaceSkilledWorker,
		Exchange,
		BuildWall,
		DestroyWall,
		Demolish,
		Complete,
		Upgrade,
		Harvest,
		RushedHarvest,
		Fell,
		RushedFelling,
		Mine,
		Dig,
		Prospect,
		BuySheep,
		Shear,
		Butcher,
		BuyCattle,
		Trade,
		Skin,
		Connect,
		Clear,
		ExploreTomb,
		DestroyTomb,
		Fish,
		Trawl,
		PayTributeFood,
		PayTributeWood,
		PayTributeStone,
		PayTributeSilver,
		PayTributeGold,
		Battle,
		Cancel,
		CustomiseUnit,
		Power,
		Advisors,
		TrainWorkers,
		Masters,
		CollectNaturalFood,
		CollectAllNaturalFood,
		CollectNaturalSilver,
		CollectAllNaturalSilver,
		CollectNaturalStone,
		CollectAllNaturalStone,
		CollectNaturalWood,
		CollectAllNaturalWood,
		Track,
		Hunt,
		FillDam,
		CraftingMenu,
		PledgingMenu,
		UpgradeMenu,
		Count
	}
	/// <summary>
	/// Unlike HexagonalDirection, the edges run in turning order East, NorthEast, NorthWest, West,
	/// SouthWest, SouthEast. Adding one modulo 6 steps to the next edge, and adding three gives the
	/// opposite edge, as East 0 and West 3.
	/// </summary>
	public enum TerrainHexagonEdgeType
	{
		East,
		NorthEast,
		NorthWest,
		West,
		SouthWest,
		SouthEast
	}
	/// <summary>
	/// Count is 7 and includes None at 0, so an array sized by Count has a slot for None as well.
	/// </summary>
	public enum TerrainType
	{
		None,
		Grass,
		DirtLight,
		DirtDark,
		Rock,
		Cobbles,
		Sand,
		Count
	}
	public enum TextureType
	{
		Dirt1,
		Dirt2,
		Dirt3,
		Dirt4,
		Dirt5,
		DirtDark,
		Sand,
		Cobbles,
		Grass1,
		Grass2,
		Grass3,
		Grass4,
		Grass5,
		Highest,
		Mud,
		unused_3,
		/// <summary>
		/// Gives a second name to the value 2, so DirtLight and Dirt3 compare equal.
		/// </summary>
		DirtLight = Dirt3
	}
	public enum VegetationType
	{
		None,
		DecidTree,
		PineTree,
		Wheat,
		Grass,
		DecidTreeStump,
		PineTreeStump,
		Sand,
		Barren,
		WetLand,
	}

}
