/*
 * Slums structure that reuses all display and logic of ClientTownResidenceStructure without
 * changes.
 */
using KingdomsRealm;

namespace KingdomsClient
{
    public class ClientSlumsStructure : ClientTownResidenceStructure
    {
        public ClientSlumsStructure(ClientRealmState realmState, ClientGridCell cell) : base(realmState, cell)
        {}

    }
}
