/*
 * Wraps a StructureSetup and exposes its propagation range, propagation interval and depot dump
 * frequency. The wrapped settings stay reachable through RawDesignersSettings.
 */
namespace KingdomsRealm
{
	public class PropagatorSetup
	{
		public StructureSetup RawDesignersSettings
		{
			get;
			private set;
		}
		public int PropagationRange
		{
			get
			{
				return this.RawDesignersSettings.PropagationRange;
			}
		}
		public int PropagationSeconds
		{
			get
			{
				return this.RawDesignersSettings.PropagationSeconds;
			}
		}
		public int DepotDumpFrequency
		{
			get
			{
				return this.RawDesignersSettings.DepotDumpFrequency;
			}
		}
		public PropagatorSetup(StructureSetup designersSettings)
		{
			this.RawDesignersSettings = designersSettings;
		}
	}
}
