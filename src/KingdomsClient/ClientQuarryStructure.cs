/*
 * Works out quarry extraction and prospect times in seconds. Each takes base seconds from a
 * structure setup and scales them by the seasonal modifier for the quarry.
 */
namespace KingdomsClient {

	public class ClientQuarryStructure : ClientStructure 
	{
		public ClientQuarryStructure (ClientRealmState realmState, ClientGridCell cell) 
			: base(realmState, cell) {
		}

		public override float ExtractionTime (SeasonType season, GridCellType extractableType = GridCellType.None)
		{
			float seasonalModifier = ClientRealmState.SeasonalExtractionTimeModifier (season, GridCellType.Quarry);
			// Any type other than the four deposits, including the default None, keeps 0, so the
			// result is 0 seconds.
			int extractionTime = 0;
			switch (extractableType) {
			case GridCellType.StoneDeposit:
				extractionTime = ClientRealmState.GetStructureSetup (GridCellType.StoneDeposit).ExtractionSeconds;
				break;
			case GridCellType.CoalDeposit:
				extractionTime = ClientRealmState.GetStructureSetup (GridCellType.CoalDeposit).ExtractionSeconds;
				break;
			case GridCellType.SilverDeposit:
				extractionTime = ClientRealmState.GetStructureSetup (GridCellType.SilverDeposit).ExtractionSeconds;
				break;
			case GridCellType.GoldDeposit:
				extractionTime = ClientRealmState.GetStructureSetup (GridCellType.GoldDeposit).ExtractionSeconds;
				break;
			}

			// For example, 30 base seconds with a seasonal modifier of 1.5 gives 45.
			float seconds = extractionTime * seasonalModifier;
			return seconds;
		}

		public override float ProspectTime (SeasonType season)
		{
			float seasonalModifier = ClientRealmState.SeasonalExtractionTimeModifier(season, GridCellType.Quarry);
			// Prospecting reads its base time from the quarry's own setup, not from a deposit's.
			int prospectTime = ClientRealmState.GetStructureSetup( GridCellType.Quarry ).ProspectTimeSeconds;
			float seconds = prospectTime * seasonalModifier;
			return seconds;
		}
	}
}
