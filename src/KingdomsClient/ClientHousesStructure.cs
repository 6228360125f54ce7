/*
 * Houses structure that takes all its behaviour from ClientTownResidenceStructure.
 */
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public class ClientHousesStructure : ClientTownResidenceStructure
    {
        public ClientHousesStructure(ClientRealmState realmState, ClientGridCell cell)
            : base(realmState, cell)
        {
        }
    }
}
