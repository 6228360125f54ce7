/*
 * A vendor structure whose production bonus is the realm state's market exchange skilled-worker
 * bonus percentage.
 */
namespace KingdomsClient {

	public class ClientMarketStructure : ClientTownVendorStructure 
	{
		public ClientMarketStructure (ClientRealmState realmState, ClientGridCell cell) 
			: base(realmState, cell) {
		}

		public override int ProductionBonus 
		{
			// Recomputed from the realm state on every read, not cached.
			get { return RealmState.MarketExchangeFullSkilledWorkersBonusPercent(); }
		}
	}
}
