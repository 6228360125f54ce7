/*
 * Declares a ClientStructure subtype that only forwards its constructor arguments and adds no
 * behaviour of its own.
 */
using UnityEngine;

namespace KingdomsClient
{
	public class ClientArcheryRangeStructure : ClientStructure
	{
		public ClientArcheryRangeStructure(ClientRealmState realmState, ClientGridCell cell) : base(realmState, cell)
		{
		}
	}
}
