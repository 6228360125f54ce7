/*
 * Parses a lord's level and honor figures from six words read from the reader in a fixed order,
 * keeps LastLevel from an earlier snapshot when it has one, and reports progress toward the next
 * level.
 */
using System.IO;

namespace KingdomsClient
{
	public class ClientLordDetails
	{
		public ClientLordDetails()
		{
		}

		public ClientLordDetails(TextReader reader, ClientLordDetails oldDetails)
		{
			Level = int.Parse(ParsingHelpers.ReadWord(reader));
			int newLord = int.Parse(ParsingHelpers.ReadWord(reader));
			// A positive LastLevel on the old snapshot wins over the newly read second word; for
			// example, an old value of 3 and a read value of 5 keeps 3.
			LastLevel = (oldDetails != null && oldDetails.LastLevel > 0) ? oldDetails.LastLevel : newLord;
			Honor = int.Parse(ParsingHelpers.ReadWord(reader));
			LastLevelHonor = int.Parse(ParsingHelpers.ReadWord(reader));
			NextLevelHonor = int.Parse(ParsingHelpers.ReadWord(reader));
			LastHonorLevelGoldAward = int.Parse(ParsingHelpers.ReadWord(reader));
		}

		public int Level { get; private set; }
		public int LastLevel { get; set; }
		public int Honor { get; private set; }
		public int LastLevelHonor { get; private set; }
		public int NextLevelHonor { get; private set; }
		public int LastHonorLevelGoldAward { get; private set; }

		public float LevelProgress
		{
			get
			{
				// Fraction of the honor span between levels, for example Honor 150, LastLevelHonor
				// 100 and NextLevelHonor 200 give 0.5; a NextLevelHonor of zero or less gives 0.
				return NextLevelHonor > 0 ? (Honor - LastLevelHonor) / (float)(NextLevelHonor - LastLevelHonor) : 0;
			}
		}
	}
}
