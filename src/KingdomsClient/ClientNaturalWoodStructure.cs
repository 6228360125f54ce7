/*
 * Adds nothing to ClientStructure beyond forwarding its constructor arguments.
 */
namespace KingdomsClient {

	public class ClientNaturalWoodStructure : ClientStructure 
	{
		public ClientNaturalWoodStructure (ClientRealmState realmState, ClientGridCell cell) 
			: base(realmState, cell) {
		}
	}
}
