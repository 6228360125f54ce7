namespace KingdomsRealm
{
	/// <summary>
	/// Read-only view of the designer settings for a town castle; its base douse time is the
	/// structure's fire douse time.
	/// </summary>
	public class TownCastleSetup
	{
		private readonly StructureSetup m_designersSetup;
		public int BaseDouseSeconds
		{
			get
			{
				return this.m_designersSetup.FireDouseSeconds;
			}
		}
		public int TownRange
		{
			get
			{
				return this.m_designersSetup.TownRange;
			}
		}
		public int GetMaxTownSize(int tier)
		{
			return this.m_designersSetup.GetMaxTownSize(tier);
		}
		public int GetMaxWallCount(int tier)
		{
			return this.m_designersSetup.GetMaxWallCount(tier);
		}
		public TownCastleSetup(StructureSetup designersSettings)
		{
			this.m_designersSetup = designersSettings;
		}
	}
}
