/*
 * Tracks a constructable's tier, pledge count, ruin flag and build and demolish acceleration
 * costs, saved as four words. Tier and pledge count share the first word.
 */
using System.IO;
namespace KingdomsRealm
{
	public class ConstructableState
	{
		public int Tier { get; set; }
		public int PledgeCount { get; set; }
		public bool IsRuined { get; set; }
		public int BuildAccelerationCost { get; private set; }
		public int DemolishAccelerationCost { get; private set; }
		public void Initialise(RealmState realmState, TextReader textReader, ConstructableSetup setup)
		{
			this.NewInitialise(textReader, setup);
		}
		public string Serialize(bool serverSave)
		{
			string result = this.NewSerialize(serverSave);
			return result;
		}
		private void NewInitialise(TextReader textReader, ConstructableSetup setup)
		{
			int tierAndPledges = (textReader != null) ? int.Parse(ParsingHelpers.ReadWord(textReader)) : 0;
			int buildCost = (textReader != null) ? int.Parse(ParsingHelpers.ReadWord(textReader)) : 0;
			int demolishCost = (textReader != null) ? int.Parse(ParsingHelpers.ReadWord(textReader)) : 0;
			// The low 16 bits are the tier and the high bits the pledges. Example: Tier 2 with 3
			// pledges is saved as 3 << 16 | 2 = 196610, which splits back to 2 and 3. Tier must
			// stay within 0..65535 to round-trip.
			this.Tier = (tierAndPledges & 65535);
			this.PledgeCount = tierAndPledges >> 16;
			// Both saved costs are always read so the stream stays aligned, but a setup's costs
			// replace them.
			this.BuildAccelerationCost = ((setup != null) ? setup.ConstructionAccelerationCost : buildCost);
			this.DemolishAccelerationCost = ((setup != null) ? setup.DemolishAccelerationCost : demolishCost);
			// IsRuined is the fourth word, after the costs, matching NewSerialize.
			this.IsRuined = (textReader != null && bool.Parse(ParsingHelpers.ReadWord(textReader)));
		}
		private string NewSerialize(bool serverSave)
		{
			string str = (this.PledgeCount << 16 | this.Tier) + " " + this.BuildAccelerationCost + " " + this.DemolishAccelerationCost + " " + this.IsRuined + " ";
			return str;
		}
	}
}
