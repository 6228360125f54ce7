/*
 * Forest structure that relies entirely on the shared structure behaviour.
 */
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public class ClientForestStructure : ClientStructure
    {
        public ClientForestStructure(ClientRealmState realmState, ClientGridCell cell)
            : base(realmState, cell)
        {
        }

    }
}
