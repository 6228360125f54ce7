/*
 * Stable structure adding no client-side behaviour to its ClientStructure base.
 */
using KingdomsRealm;

namespace KingdomsClient
{
    public class ClientStableStructure : ClientStructure
    {
        public ClientStableStructure(ClientRealmState realmState, ClientGridCell cell) : base(realmState, cell)
        {}
    }
}
