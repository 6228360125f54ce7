/*
 * Scene component that only stores a MedalId, which defaults to -1.
 */
using UnityEngine;

namespace KingdomsClient
{
	public class MilitaryUnitMedalItem : MonoBehaviour 
	{
		public int MedalId = -1;
}
}
