/// <summary>
/// Objective kinds. None is zero, and 29 objectives follow, from HaveFullGrownWheatFields at 1 to
/// HaveWetlands at 29. There is no Count member, so a table indexed by objective needs 30 slots to
/// include None.
/// </summary>
public enum MasterObjectiveType
{
	None = 0,
	HaveFullGrownWheatFields,
	HaveActiveBuildings,
	HaveSimutaneousRushActions,
	HaveActiveTownBuildings,
	HaveBridgeOfLength,
	HaveDeepWaters,
	HaveMilitaryWorkers,
	HaveVeryHighAndVeryLowCells,
	HaveMatureTrees,
	HaveWaterfrontBuildings,
	DefeatPictUnits,
	HaveConnectedCities,
	HaveWheatFieldsAdjacentToWater,
	ConvertWorkersToCraftsmen,
	HaveLivestock,
	WinBrutalMissionsWith6Level3Units,
	Have2Regions,
	UpgradeQuarrysToTier2,
	WinConsecutiveDuelsAtRank15,
	WinConsecutiveDuelsAtRank18,
	WinXMissionsChallengingOrHarder,
	HaveActiveMarketsMannedByCraftsmen,
	HaveActiveProducersAdjacentToMilitaryBuilding,
	HaveRank2Churches,
	TrackdownXbeasts,
	HaveXRocks,
	HaveSilverDeposits,
	HaveTownBuildingsWithNeighbourBonuses,
	HaveWetlands,
}
