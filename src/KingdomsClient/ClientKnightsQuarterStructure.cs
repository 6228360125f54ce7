/*
 * Adds nothing to ClientStructure beyond forwarding its constructor arguments.
 */
namespace KingdomsClient {

	public class ClientKnightsQuarterStructure : ClientStructure 
	{
		public ClientKnightsQuarterStructure (ClientRealmState realmState, ClientGridCell cell) 
			: base(realmState, cell) {
		}
	}
}
