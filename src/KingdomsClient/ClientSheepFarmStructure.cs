/*
 * Sheep farm structure adding no client-side behaviour to its ClientStructure base.
 */
using KingdomsRealm;

namespace KingdomsClient
{
    public class ClientSheepFarmStructure : ClientStructure
    {
        public ClientSheepFarmStructure(ClientRealmState realmState, ClientGridCell cell) : base(realmState, cell)
        {}
    }
}
