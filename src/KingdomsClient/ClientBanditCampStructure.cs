/*
 * Declares a ClientStructure subtype that only forwards its constructor arguments and adds no
 * behaviour of its own.
 */
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
	public class ClientBanditCampStructure : ClientStructure
	{
		public ClientBanditCampStructure(ClientRealmState realmState, ClientGridCell cell) : base(realmState, cell)
		{
		}
	}
}
