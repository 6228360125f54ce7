/*
 * Base set of structure values. Every value is virtual and defaults to zero, null, an empty object
 * or a fixed value, so a derived setup overrides just what it uses. Serialize flattens the values
 * for one cell type into a space-separated word stream: scalars first, then fixed-length per-tier
 * blocks, count-prefixed upgrade and tribute lists, digsite data and two costs. The producer,
 * propagator, town building and town castle setups each wrap an instance.
 */
using System;
using System.IO;
namespace KingdomsRealm
{
	public class StructureSetup
	{
		/// <summary>
		/// ResourceType.Count acts as "none": the produced resource wins, then the extractable one,
		/// else Count.
		/// </summary>
		public ResourceType AssociatedResource
		{
			get
			{
				if (this.ProducedResource != ResourceType.Count)
				{
					return this.ProducedResource;
				}
				if (this.ExtractableResource != ResourceType.Count)
				{
					return this.ExtractableResource;
				}
				return ResourceType.Count;
			}
		}
		/// <summary>
		/// ProducerSetup raises this 0 to 1.
		/// </summary>
		public virtual int MaxProductionRank
		{
			get
			{
				return 0;
			}
		}
		public virtual int RankAdvanceSeconds(GridCellType cellType, int waterDistance)
		{
			return 0;
		}
		public virtual int SkilledWorkersRequiredForTier(int tier)
		{
			return 0;
		}
		public virtual UpgradeDetails NextUpgradeDetails(int currentTier)
		{
			return null;
		}
		public virtual int TierExtractionValue(int extractorsTier)
		{
			return 0;
		}
		public virtual int TierCollectionValue(int collectorsTier, bool rushed)
		{
			return 0;
		}
		public virtual int ProspectTimeSeconds
		{
			get
			{
				return 0;
			}
		}
		public virtual int GetMaxTownSize(int tierIndex)
		{
			return 0;
		}
		public virtual int GetMaxWallCount(int tierIndex)
		{
			return 0;
		}
		public virtual DigsiteSetup ResourceChanceGroup(int groupIndex)
		{
			return new DigsiteSetup();
		}
		/// <summary>
		/// Both bounds default to -1.
		/// </summary>
		public virtual void GetDigsiteResourceChanceLimits(ResourceType resource, out int min, out int max)
		{
			min = (max = -1);
		}
		public virtual ConstructionCost GetTributeCost(int costIndex)
		{
			return null;
		}
		public virtual int MinGoldIntervalSeconds
		{
			get
			{
				return 0;
			}
		}
		public virtual int FindTombChance
		{
			get
			{
				return 0;
			}
		}
		public virtual int CurseChance
		{
			get
			{
				return 0;
			}
		}
		public virtual int TombCurseSeconds
		{
			get
			{
				return 0;
			}
		}
		public virtual int TombCurseMinDeaths
		{
			get
			{
				return 0;
			}
		}
		public virtual int TombCurseMaxDeaths
		{
			get
			{
				return 0;
			}
		}
		public virtual int SkilledWorkerDeathChance
		{
			get
			{
				return 0;
			}
		}
		public virtual int CattleTradingGoldChance
		{
			get
			{
				return 0;
			}
		}
		public virtual int GetFullSkilledWorkerBonus()
		{
			return 0;
		}
		public virtual int MarketExchangeWorkerAgeSeconds
		{
			get
			{
				return 0;
			}
		}
		public virtual int FillDamSeconds
		{
			get
			{
				return 0;
			}
		}
		public virtual ConstructionCost FillDamCost
		{
			get
			{
				return new ConstructionCost();
			}
		}
		public virtual ConstructionCost PathConnectionCost
		{
			get
			{
				return new ConstructionCost();
			}
		}
		public void Serialize(GridCellType cellType, TextWriter writer)
		{
			// No field names are written, so the order of these writes alone fixes the layout.
			writer.Write(this.ClearTimeSeconds + " ");
			writer.Write(this.TownRange + " ");
			writer.Write(this.CollectionRange + " ");
			writer.Write(this.CollectedResource + " ");
			writer.Write(this.CollectedGrazer + " ");
			writer.Write(this.DecaySeconds + " ");
			writer.Write(this.ProducedResource + " ");
			writer.Write(this.CollectSeconds + " ");
			writer.Write(this.RushedCollectionSeconds + " ");
			writer.Write(this.CollectionAccelerationCost + " ");
			writer.Write(this.SkilledWorkerChance + " ");
			writer.Write(this.ExtractableResource + " ");
			writer.Write(this.ExtractionValueMin + " ");
			writer.Write(this.ExtractionValueMax + " ");
			writer.Write(this.ExtractionSeconds + " ");
			// Only the group count goes here; the groups themselves are written much later, after
			// the collection values.
			writer.Write(this.ResourceChanceGroupsCount + " ");
			writer.Write(this.MarketExchangeWorkerAgeSeconds + " ");
			writer.Write(this.CattleTradingGoldChance + " ");
			writer.Write(this.MaxProductionRank + " ");
			// Five rank advance times, one for each water distance from 0 to 4.
			for (int i = 0; i < 5; i++)
			{
				writer.Write(this.RankAdvanceSeconds(cellType, i) + " ");
			}
			// Counts consecutive upgrades for tiers 0..2 and stops at the first null, so a gap
			// hides later tiers. The count is written before the details.
			int upgradeCount = 0;
			for (int j = 0; j < 3; j++)
			{
				UpgradeDetails upgradeDetails = this.NextUpgradeDetails(j);
				if (upgradeDetails == null)
				{
					break;
				}
				upgradeCount++;
			}
			writer.Write(upgradeCount + " ");
			for (int k = 0; k < upgradeCount; k++)
			{
				// NextUpgradeDetails is called a second time here, so overrides must return
				// non-null details again for the same tiers.
				this.NextUpgradeDetails(k).Serialize(writer);
			}
			for (int l = 0; l < 3; l++)
			{
				writer.Write(this.SkilledWorkersRequiredForTier(l) + " ");
			}
			for (int m = 0; m < 3; m++)
			{
				writer.Write(this.TierExtractionValue(m) + " ");
			}
			writer.Write(this.ProspectTimeSeconds + " ");
			for (int n = 0; n < 3; n++)
			{
				writer.Write(this.GetMaxTownSize(n) + " ");
			}
			for (int wallTier = 0; wallTier < 3; wallTier++)
			{
				writer.Write(this.GetMaxWallCount(wallTier) + " ");
			}
			// Six values: tiers 0..2 unrushed, then tiers 0..2 rushed.
			for (int pass = 0; pass < 2; pass++)
			{
				bool rushed = pass > 0;
				for (int collectorTier = 0; collectorTier < 3; collectorTier++)
				{
					writer.Write(this.TierCollectionValue(collectorTier, rushed) + " ");
				}
			}
			for (int groupIndex = 0; groupIndex < this.ResourceChanceGroupsCount; groupIndex++)
			{
				this.ResourceChanceGroup(groupIndex).Serialize(writer);
			}
			// One min max pair for each of the first 14 ResourceType values, by index.
			for (int resourceIndex = 0; resourceIndex < 14; resourceIndex++)
			{
				int min;
				int max;
				this.GetDigsiteResourceChanceLimits((ResourceType)resourceIndex, out min, out max);
				writer.Write(min + " " + max + " ");
			}
			// TributeCostCount is recomputed here and on each loop test, each time by calling
			// GetTributeCost until it returns null.
			writer.Write(this.TributeCostCount + " ");
			for (int costIndex = 0; costIndex < this.TributeCostCount; costIndex++)
			{
				this.GetTributeCost(costIndex).Serialize(writer);
			}
			writer.Write(this.FillDamSeconds + " ");
			// An override returning null is written as an empty cost, so the stream keeps its
			// shape.
			ConstructionCost fillDamCost = this.FillDamCost ?? new ConstructionCost();
			fillDamCost.Serialize(writer);
			ConstructionCost pathConnectionCost = this.PathConnectionCost ?? new ConstructionCost();
			pathConnectionCost.Serialize(writer);
		}
		virtual public int FirePropagationChance { get{ return 0; } }
		virtual public int FireDurationSeconds { get{ return 0; } }
		/// <summary>
		/// Unlike most defaults, the fire douse and propagation times are nonzero.
		/// </summary>
		virtual public int FireDouseSeconds { get{ return 18000; } }
		virtual public int FirePropagationSeconds { get{ return 600; } }
		/// <summary>
		/// Defaults to -1 rather than 0.
		/// </summary>
		virtual public int ClearTimeSeconds { get{ return -1; } }
		virtual public int PropagationRange { get{ return 0; } }
		virtual public int PropagationSeconds { get{ return 0; } }
		virtual public int DepotDumpFrequency { get{ return 0; } }
		virtual public int TownRange { get{ return 0; } }
		virtual public int DecaySeconds { get{ return 0; } }
		virtual public ResourceType ProducedResource { get{ return ResourceType.Count; } }
		virtual public int CollectSeconds { get{ return 0; } }
		virtual public int RushedCollectionSeconds { get{ return 0; } }
		virtual public int CollectionAccelerationCost { get{ return 0; } }
		virtual public int CollectionRange { get{ return 0; } }
		virtual public ResourceType CollectedResource { get{ return ResourceType.Count; } }
		virtual public GrazerType CollectedGrazer { get{ return GrazerType.None; } }
		virtual public ConstructionCost ConstructionCost { get{ return null; } }
		virtual public int ConstructionSeconds { get{ return 0; } }
		virtual public int ConstructionAccelerationCost { get{ return 0; } }
		virtual public int DemolishSeconds { get{ return 0; } }
		virtual public int DemolishAccelerationCost { get{ return 0; } }
		virtual public bool CanHavePerimeter { get{ return true; } }
		virtual public int WorkersRequired { get{ return 0; } }
		virtual public int WorkerProductionSeconds { get{ return 0; } }
		virtual public int SkilledWorkerChance { get{ return 0; } }
		virtual public int MinWorkerLifetimeSeconds { get{ return 0; } }
		virtual public int MaxWorkerLifetimeSeconds { get{ return 0; } }
		virtual public int ToRuinsSeconds { get{ return 0; } }
		virtual public int AccelerationCost { get{ return 0; } }
		virtual public ResourceType ExtractableResource { get{ return ResourceType.Count; } }
		virtual public int ExtractionValueMin { get{ return 0; } }
		virtual public int ExtractionValueMax { get{ return 0; } }
		virtual public int ExtractionSeconds { get{ return 0; } }
		virtual public int ResourceChanceGroupsCount { get{ return 0; } }
		/// <summary>
		/// Counts indices from 0 until GetTributeCost returns null. An override must return null
		/// past its last cost, or this never ends. The base returns null at once, giving 0.
		/// </summary>
		private int TributeCostCount
		{
			get
			{
				int count = 0;
				while (this.GetTributeCost(count) != null)
				{
					count++;
				}
				return count;
			}
		}
	}
}
