/*
 * Captures a mobile along with whether it was growing wool at capture time, exposed as
 * HasBeenSheared.
 */
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
	public class ClientMobileHistory
	{
		public ClientMobileHistory(ClientMobile mobile)
		{
			Mobile = mobile;
			HasBeenSheared = mobile.IsGrowingWool;
		}

		public ClientMobile Mobile { get; private set; }

		public bool HasBeenSheared { get; private set; }
	}
}
