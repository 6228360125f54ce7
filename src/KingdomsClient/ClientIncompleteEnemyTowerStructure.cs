/*
 * Adds no behaviour to ClientStructure; the constructor only passes on the realm state and cell.
 */
using UnityEngine;

namespace KingdomsClient {
	public class ClientIncompleteEnemyTowerStructure : ClientStructure 
	{
		public ClientIncompleteEnemyTowerStructure (ClientRealmState realmState, ClientGridCell cell) 
			: base(realmState, cell) {
		}
	}
}
