/// <summary>
/// Effects a master can grant. None is zero, and the 37 effects count up from IncreasedBuildingRank
/// at 1 to IncreasedGrazerFarmRange at 37. There is no Count member, so a table indexed by effect
/// needs 38 slots to include None. Values follow declaration order, so inserting a member renumbers
/// every later effect.
/// </summary>
public enum MasterEffectType
{
	None = 0,
	IncreasedBuildingRank,
	PowerCooldownReduction,
	SuperiorPowerCooldownReduction,
	IncreasedCollectionBasedOnProximity,
	AdditionalMilitaryWorkers,
	IncreasedFindRocksChance,
	IncreasedFoodFromFishing,
	IncreasedReinforcePower,
	RemoveHousingHeightRestrictionsInProximity,
	ChanceToGatherSilverInsteadOfWood,
	ConnectedHarboursAlsoConnectCities,
	SkilledWorkerChanceInAdjacentHousing,
	SaxonMercsToPictWarriors,
	DoubleGoldForAdjacentTaverns,
	NewRecruitsStartWithXP,
	LifeExtendedForAdjacentWorkers,
	FasterGatheringWithin5Hexes,
	ChurchProximityHealCostReduction,
	GoldPercentageGiftedToFriends,
	FarmsCropConsideredAtWater,
	HonourGainForFastAnimalTracking,
	BonusCraftingMaterials,
	GoldFindChanceWhenFishing,
	GamblingReset,
	AdjacentWorkersLiveLonger,
	IncreaseTavernGoldChance,
	IncreaseQuarryLimit,
	IncreaseFarmLimit,
	IncreaseWoodcutterLimit,
	IncreaseSheepAndCattleFarmLimit,
	SilverChanceWhenFishing,
	IncreaseUnitXPFromBattles,
	IncreaseAdjacentProducerOutput,
	IncreasedCoalSilverGoldChance,
	AllWheatFieldsConsideredFertile,
	IncreasedFoodFromDeer,
	IncreasedGrazerFarmRange,
}
