/*
 * Gives producers a narrow view of a StructureSetup, forwarding production, decay, collection
 * timing and rank values to it on each access. ProducerState.Initialise reads MaximumRank,
 * ProducedResource and CollectionAccelerationCost from it.
 */
using System;
namespace KingdomsRealm
{
	public class ProducerSetup
	{
		private readonly StructureSetup m_designersSetup;
		public ResourceType ProducedResource
		{
			get
			{
				return m_designersSetup.ProducedResource;
			}
		}
		public int DecaySeconds
		{
			get
			{
				return m_designersSetup.DecaySeconds;
			}
		}
		/// <summary>
		/// Forwards CollectSeconds under a different name.
		/// </summary>
		public int CollectSingleSeconds
		{
			get
			{
				return m_designersSetup.CollectSeconds;
			}
		}
		public int CollectionAccelerationCost
		{
			get
			{
				return m_designersSetup.CollectionAccelerationCost;
			}
		}
		public int RushedCollectionSeconds
		{
			get
			{
				return m_designersSetup.RushedCollectionSeconds;
			}
		}
		public int TierCollectionValue(int collectorsTier, bool rushed)
		{
			return m_designersSetup.TierCollectionValue(collectorsTier, rushed);
		}
		public int MaximumRank
		{
			get
			{
				// Floored at 1, so the base setup's 0 still gives a rank cap of 1.
				return Math.Max(1, m_designersSetup.MaxProductionRank);
			}
		}
		public int RankAdvanceSeconds(GridCellType cellType, int distanceToWater)
		{
			return m_designersSetup.RankAdvanceSeconds(cellType, distanceToWater);
		}
		public ProducerSetup(StructureSetup designersSettings)
		{
			this.m_designersSetup = designersSettings;
		}
	}
}
