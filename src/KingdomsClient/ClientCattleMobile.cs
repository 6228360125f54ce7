/*
 * Client-side cattle grazer that reports the Cattle mobile type and picks its model from the
 * configured cattle models, using the seed so a given seed picks the same model each time.
 */
using System;
using UnityEngine;

namespace KingdomsClient
{
  public class ClientCattleMobile : ClientGrazerMobile
  {
    public ClientCattleMobile(ClientRealmState realmState, ClientGridCell cell) : base(realmState, cell) {}

    public override KingdomsRealm.MobileType Type { get { return KingdomsRealm.MobileType.Cattle; } }

    protected override GameObject GetGrazerPrefab(int randomSeed)
    {
      ClientMobilesSetup mobiles = ClientRealm.MobileSettings;
      int index = new System.Random(randomSeed).Next(mobiles.CattleModels.Length);
      return mobiles.CattleModels[index];
    }
  }
}
