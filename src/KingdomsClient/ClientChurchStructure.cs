/*
 * Declares a structure whose progress index reports the cell's pledge count in place of the base
 * class value.
 */
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
	public class ClientChurchStructure : ClientStructure
	{
		public ClientChurchStructure(ClientRealmState realmState, ClientGridCell cell) : base(realmState, cell)
		{
		}

		protected override int ProgressIndex
		{
			get
			{
				return GridCell.PledgeCount;
			}
		}
	}
}
