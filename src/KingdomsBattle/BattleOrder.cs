/*
 * Holds one order: issuing side, timestep stamp and order text.
 */
namespace KingdomsBattle
{
	public class BattleOrder
	{
		public bool LeftSide;
		public int TimeStamp;
		public string Description;
	}
}
