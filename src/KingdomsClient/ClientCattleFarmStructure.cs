/*
 * Declares a ClientStructure subtype that only forwards its constructor arguments and adds no
 * behaviour of its own.
 */
using UnityEngine;

namespace KingdomsClient
{
	public class ClientCattleFarmStructure : ClientStructure
	{
		public ClientCattleFarmStructure(ClientRealmState realmState, ClientGridCell cell) : base(realmState, cell)
		{
		}
	}
}
