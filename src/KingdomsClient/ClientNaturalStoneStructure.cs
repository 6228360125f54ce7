/*
 * Adds nothing to ClientStructure beyond forwarding its constructor arguments.
 */
namespace KingdomsClient {

	public class ClientNaturalStoneStructure : ClientStructure 
	{
		public ClientNaturalStoneStructure (ClientRealmState realmState, ClientGridCell cell) 
			: base(realmState, cell) {
		}
	}
}
