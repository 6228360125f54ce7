/*
 * Panel identifiers numbered in declaration order, from SetupsPanelGroupPanel at 0 to
 * DemolishPanel at 73. Inserting a member shifts the value of every later panel and leaves Count,
 * which is set explicitly, out of step.
 */
namespace KingdomsClient
{
	public enum GamePanelType
	{
		SetupsPanelGroupPanel = 0,
		RecordsPanelGroupPanel,
		FinancesPanelGroupPanel,
		SeasonsPanelGroupPanel,
		FriendlyDuelRequestPanel,
		FriendlyDuelConfirmPanel,
		ArmySetupPanel,
		PowerSetupPanel,
		PortraitSetupPanel,
		CrestSetupPanel,
		MastersSetupPanel,
		HeroesPanel,
		FriendsSetupPanel,
		ShopPanel,
		ShopVoucherPanel,
		GoldPurchasePanel,
		StructureOptionsPanel,
		GrazerOptionsPanel,
		DisconnectPanel,
		RealmMenuPanel,
		UnitCustomizationPanel,
		EnemyTowerPanel,
		EnemyInvaderPanel,
		UnitSelectionPanel,
		PostBattlePanel,
		MarketExchangePanel,
		ChurchPledgePanel,
		BattleTypePanel,
		ConfirmationPanel,
		GameMenuPanel,
		GameOptionsPanel,
		GameCreditsPanel,
		MissionsBattlePanel,
		QuestBattlePanel,
		DuelBattlePanel,
		ChurchPanel,
		UserInfoPanel,
		AdvisorPanel,
		AdvisorSmallPanel,
		AdvisorVerySmallPanel,
		NameSetupPanel,
		WarningPanel,
		MotdPanel,
		TopPanel,
		CelebrationPanel,
		SplashScreenPanel,
		AcceptConditionsPanel,
		VerifyEmailPanel,
		TermsOfServicePanel,
		RegistrationPanel,
		RegistrationSuccessfulPanel,
		CellInfoPanel,
		ConstructionOptionsPanel,
		ConstructionPopupPanel,
		QuestsInfoPanel,
		CourtAdvisorsPanel,
		MastersAssignmentPanel,
		SetSeasonPanel,
		TrainWorkersPanel,
		ConfirmResolutionPanel,
		QuestDetailsPanel,
		CraftingMenuPanel,
		CraftingItemPanel,
		CraftingResultPanel,
		EquipmentCraftingResultPanel,
		SellCraftingItemPanel,
		CraftingFailedPanel,
		KingsPathPanel,
		SeasonInfoPanel,
		UpgradeBuildingPanel,
		RaidersInvadersPanel,
		DecadeEndPanel,
		RateUsPanel,
		DemolishPanel,
		/// <summary>
		/// None follows the last panel and takes 74, and Count is also set to 74. The two compare
		/// equal, so a switch cannot have a case for each.
		/// </summary>
		None,
		Count = 74
	}
}
