/*
 * Adds nothing to ClientTownResidenceStructure beyond forwarding its constructor arguments.
 */
namespace KingdomsClient {

	public class ClientMansionStructure : ClientTownResidenceStructure 
	{
		public ClientMansionStructure (ClientRealmState realmState, ClientGridCell cell) 
			: base(realmState, cell) {
		}
	}
}
