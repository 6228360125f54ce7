/*
 * Dig site structure that adds nothing to the shared structure display and update logic.
 */
using KingdomsRealm;
using UnityEngine;
 
namespace KingdomsClient
{
    public class ClientDigsiteStructure : ClientStructure
    {
        public ClientDigsiteStructure(ClientRealmState realmState, ClientGridCell cell)
            : base(realmState, cell)
        {
        }
    }
}
