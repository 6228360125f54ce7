/*
 * Adds nothing to ClientStructure beyond forwarding its constructor arguments.
 */
namespace KingdomsClient {

	public class ClientNaturalSilverStructure : ClientStructure 
	{
		public ClientNaturalSilverStructure (ClientRealmState realmState, ClientGridCell cell) 
			: base(realmState, cell) {
		}
	}
}
