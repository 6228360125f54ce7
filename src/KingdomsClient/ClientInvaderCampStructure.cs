/*
 * Decodes the cell's packed Invader value into a tribute cost, a percentage and a mission key.
 */
using UnityEngine;

namespace KingdomsClient {
	public class ClientInvaderCampStructure : ClientStructure 
	{
		public ClientInvaderCampStructure (ClientRealmState realmState, ClientGridCell cell) 
			: base(realmState, cell) {
		}

		public int TributeCost {
			get {
                // The low 12 bits give a base cost of 0 to 4095.
                int desirability = (int)(GridCell.Invader & 0xffful);
                // With a 20 percent political advisor effect the coefficient is 0.8, so a base of
                // 1000 becomes 800, truncated toward zero.
                float advisorCoef = RealmState.HasActiveAdvisor ? 1.0f - RealmState.BattleSystemSettings.GetAdvisorEffectPercent((AdvisorEffectType.Political)) / 100.0f : 1.0f;
				return (int)(desirability * advisorCoef);
			}
		}

		public int Percentage {
			// Bits 16 to 23, giving 0 to 255.
			get { return (int)((GridCell.Invader >> 16) & 0xff); }
		}

		public string Mission {
			// Bits 24 to 31 are appended as a number, e.g. 3 gives "Invader3".
			get { return "Invader" + ((GridCell.Invader >> 24) & 0xff); }
		}
	}
}
