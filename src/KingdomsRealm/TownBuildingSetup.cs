/*
 * Exposes to town buildings the StructureSetup values they need: perimeter permission, ruin
 * timing, worker needs and lifetimes, skilled worker chance and acceleration cost. Each member
 * reads the wrapped setup on every access. TownBuildingState.Initialise takes its perimeter,
 * worker and cost values from here.
 */
namespace KingdomsRealm
{
	public class TownBuildingSetup
	{
		private readonly StructureSetup m_designersSetup;
		public bool CanHavePerimeter
		{
			get
			{
				return m_designersSetup.CanHavePerimeter;
			}
		}
		public int ToRuinsSeconds
		{
			get
			{
				return m_designersSetup.ToRuinsSeconds;
			}
		}
		public int WorkersRequired
		{
			get
			{
				return m_designersSetup.WorkersRequired;
			}
		}
		public int WorkerProductionSeconds
		{
			get
			{
				return m_designersSetup.WorkerProductionSeconds;
			}
		}
		public int SkilledWorkerChance
		{
			get
			{
				return m_designersSetup.SkilledWorkerChance;
			}
		}
		public int AccelerationCost
		{
			get
			{
				return m_designersSetup.AccelerationCost;
			}
		}
		public int MinWorkerLifetimeSeconds
		{
			get
			{
				return m_designersSetup.MinWorkerLifetimeSeconds;
			}
		}
		public int MaxWorkerLifetimeSeconds
		{
			get
			{
				return m_designersSetup.MaxWorkerLifetimeSeconds;
			}
		}
		public int SkilledWorkersRequiredForTier(int tier)
		{
			return this.m_designersSetup.SkilledWorkersRequiredForTier(tier);
		}
		public TownBuildingSetup(StructureSetup designersSettings)
		{
			this.m_designersSetup = designersSettings;
		}
	}
}
