/*
 * Declares a sheep herd whose units draw their models from either the sheared or the unsheared
 * sheep list.
 */
using KingdomsRealm;
using System;
using UnityEngine;

namespace KingdomsClient
{
	public class ClientSheepMobile : ClientGrazerMobile
	{
		public ClientSheepMobile(ClientRealmState realmState, ClientGridCell cell) : base(realmState, cell)
		{
		}

		public override MobileType Type
		{
			get { return MobileType.Sheep; }
		}

		protected override GameObject GetGrazerPrefab(int randomSeed)
		{
			ClientMobilesSetup mobileSettings = ClientRealm.MobileSettings;
			// The HasBeenSheared value at display time selects the list, so the list changes only
			// when the display is rebuilt.
			GameObject[] sheepModels = HasBeenSheared ? mobileSettings.ShearedSheepModels : mobileSettings.SheepModels;
			// Seeding System.Random with the unit's seed makes the same seed always give the same
			// model index within the list.
			int index = new System.Random(randomSeed).Next(sheepModels.Length);
			return sheepModels[index];
		}
	}
}
