/*
 * Holds a town castle's wall, building and worker counts and two connection counts, saved as five
 * words. The two connection counts share one unsigned word, which is saved as is.
 */
using System.IO;
namespace KingdomsRealm
{
	public class TownCastleState
	{
		public int TownWallCount { get; set; }
		public int TownBuildingCount { get; set; }
		public int WorkerPool { get; set; }
		public int SkilledWorkerPool { get; set; }
		/// <summary>
		/// The high 16 bits hold ConnectionCountForTier and the low 16 bits ConnectionCountTotal.
		/// Example: a tier count of 3 and a total of 10 pack to 3 &lt;&lt; 16 | 10 = 196618.
		/// </summary>
		private uint m_castleConnectionCounts = 0u;
		public int ConnectionCountForTier
		{
			get
			{
				return (int)(this.m_castleConnectionCounts >> 16);
			}
			set
			{
				this.m_castleConnectionCounts &= 65535u;
				// The shift drops value bits above 16, so a count past 65535 wraps.
				this.m_castleConnectionCounts |= (uint)((uint)value << 16);
			}
		}
		public int ConnectionCountTotal
		{
			get
			{
				return (int)(this.m_castleConnectionCounts & 65535u);
			}
			set
			{
				this.m_castleConnectionCounts &= 4294901760u;
				this.m_castleConnectionCounts |= (uint)((uint)value & 65535u);
			}
		}
		public void Initialise(RealmState realmState, TextReader textReader, TownCastleSetup setup)
		{
			this.NewInitialise(textReader, setup);
		}
		public string Serialize(bool serverSave)
		{
			string result = this.NewSerialize(serverSave);
			return result;
		}
		private void NewInitialise(TextReader textReader, TownCastleSetup setup)
		{
			this.TownWallCount = ((textReader != null) ? int.Parse(ParsingHelpers.ReadWord(textReader)) : 0);
			this.TownBuildingCount = ((textReader != null) ? int.Parse(ParsingHelpers.ReadWord(textReader)) : 0);
			this.WorkerPool = ((textReader != null) ? int.Parse(ParsingHelpers.ReadWord(textReader)) : 0);
			this.SkilledWorkerPool = ((textReader != null) ? int.Parse(ParsingHelpers.ReadWord(textReader)) : 0);
			// Without a reader, every count starts at zero.
			this.m_castleConnectionCounts = ((textReader != null) ? uint.Parse(ParsingHelpers.ReadWord(textReader)) : 0u);
		}
		private string NewSerialize(bool serverSave)
		{
			string str = this.TownWallCount + " " + this.TownBuildingCount + " " + this.WorkerPool + " " + this.SkilledWorkerPool + " " + this.m_castleConnectionCounts + " ";
			return str;
		}
	}
}
