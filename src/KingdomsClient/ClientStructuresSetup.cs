/*
 * Reads the structures' settings from one text stream, word by word. DeserializeStructureSetups
 * reads a count, then for each structure a cell type name, and passes the same reader to the
 * ClientStructureSetup constructor. That constructor must consume exactly its own words, so the
 * next cell type starts where it stops. Per-tier and per-resource values go into fixed-size
 * arrays, while upgrades, resource chance groups and tributes are read after a count of their own.
 * Once read, lookups answer from memory, and a word that does not parse throws from int.Parse or
 * Enum.Parse.
 */
using System;
using System.Collections.Generic;
using System.IO;
using KingdomsRealm;

namespace KingdomsClient
{
    /// <summary>
    /// One structure's designer settings, read in the order StructureSetup.Serialize writes them.
    /// </summary>
    public class ClientStructureSetup : StructureSetup
    {
        /// <summary>
        /// Indexed by water distance, from 0 to 4.
        /// </summary>
        private readonly int[] m_rankAdvanceSeconds = new int[5];
        private readonly List<UpgradeDetails> m_upgrades = new List<UpgradeDetails>();
        /// <summary>
        /// The arrays of three are indexed by tier, from 0 to 2; any other index throws
        /// IndexOutOfRangeException.
        /// </summary>
        private readonly int[] m_skilledWorkersRequired = new int[3];
        private readonly int[] m_tierExtractionValues = new int[3];
        private readonly int[] m_maxTownSizes = new int[3];
        private readonly int[] m_maxWallCounts = new int[3];
        /// <summary>
        /// Row 0 holds the normal collection values and row 1 the rushed ones, each indexed by
        /// tier.
        /// </summary>
        private readonly int[,] m_tierCollectionValues = new int[2, 3];
        private readonly List<DigsiteSetup> m_resourceChanceGroups = new List<DigsiteSetup>();
        /// <summary>
        /// One min and max pair per resource, indexed by the resource's enum number, for numbers 0
        /// to 13.
        /// </summary>
        private readonly int[,] m_digsiteLimits = new int[14, 2];
        private readonly List<ConstructionCost> m_tributeCosts = new List<ConstructionCost>();

        public ClientStructureSetup(TextReader reader)
        {
            // The order of these reads is the stream format itself; moving or dropping one read
            // shifts every value after it.
            ClearTimeSeconds = ReadInt(reader);
            TownRange = ReadInt(reader);
            CollectionRange = ReadInt(reader);
            CollectedResource = ReadEnum<ResourceType>(reader);
            CollectedGrazer = ReadEnum<GrazerType>(reader);
            DecaySeconds = ReadInt(reader);
            ProducedResource = ReadEnum<ResourceType>(reader);
            CollectSeconds = ReadInt(reader);
            RushedCollectionSeconds = ReadInt(reader);
            CollectionAccelerationCost = ReadInt(reader);
            SkilledWorkerChance = ReadInt(reader);
            ExtractableResource = ReadEnum<ResourceType>(reader);
            ExtractionValueMin = ReadInt(reader);
            ExtractionValueMax = ReadInt(reader);
            ExtractionSeconds = ReadInt(reader);
            // Read here, but used further down to know how many resource chance groups follow.
            ResourceChanceGroupsCount = ReadInt(reader);
            MarketExchangeWorkerAgeSeconds = ReadInt(reader);
            CattleTradingGoldChance = ReadInt(reader);
            MaxProductionRank = ReadInt(reader);
            // ReadInts reads as many words as the array holds, so these counts come from the array
            // sizes and not from the stream.
            ReadInts(reader, m_rankAdvanceSeconds);

            // Upgrades come after their own count, as tributes do later.
            int upgradeCount = ReadInt(reader);
            for (int i = 0; i < upgradeCount; i++)
                m_upgrades.Add(new UpgradeDetails(reader));

            ReadInts(reader, m_skilledWorkersRequired);
            ReadInts(reader, m_tierExtractionValues);
            ProspectTimeSeconds = ReadInt(reader);
            ReadInts(reader, m_maxTownSizes);
            ReadInts(reader, m_maxWallCounts);
            // All three normal values come first, then the three rushed ones.
            for (int pass = 0; pass < 2; pass++)
                for (int tier = 0; tier < 3; tier++)
                    m_tierCollectionValues[pass, tier] = ReadInt(reader);

            for (int i = 0; i < ResourceChanceGroupsCount; i++)
            {
                DigsiteSetup group = new DigsiteSetup();
                // Each group is its count, followed by that many resource and chance pairs read
                // alternately.
                int count = ReadInt(reader);
                group.Resources = new ResourceType[count];
                group.Chances = new int[count];
                for (int j = 0; j < count; j++)
                {
                    group.Resources[j] = ReadEnum<ResourceType>(reader);
                    group.Chances[j] = ReadInt(reader);
                }
                m_resourceChanceGroups.Add(group);
            }

            // Exactly fourteen pairs are read, with min before max in each pair.
            for (int i = 0; i < 14; i++)
            {
                m_digsiteLimits[i, 0] = ReadInt(reader);
                m_digsiteLimits[i, 1] = ReadInt(reader);
            }

            int tributeCount = ReadInt(reader);
            for (int i = 0; i < tributeCount; i++)
                m_tributeCosts.Add(new ConstructionCost(reader));

            FillDamSeconds = ReadInt(reader);
            // Each ConstructionCost reads its own words from the same reader, in turn.
            FillDamCost = new ConstructionCost(reader);
            PathConnectionCost = new ConstructionCost(reader);
        }

        /// <summary>
        /// These are set only in the constructor, so a setup does not change after it is read.
        /// </summary>
        public override int ClearTimeSeconds { get; }
        public override int TownRange { get; }
        public override int CollectionRange { get; }
        public override ResourceType CollectedResource { get; }
        public override GrazerType CollectedGrazer { get; }
        public override int DecaySeconds { get; }
        public override ResourceType ProducedResource { get; }
        public override int CollectSeconds { get; }
        public override int RushedCollectionSeconds { get; }
        public override int CollectionAccelerationCost { get; }
        public override int SkilledWorkerChance { get; }
        public override ResourceType ExtractableResource { get; }
        public override int ExtractionValueMin { get; }
        public override int ExtractionValueMax { get; }
        public override int ExtractionSeconds { get; }
        public override int ResourceChanceGroupsCount { get; }
        public override int MarketExchangeWorkerAgeSeconds { get; }
        public override int CattleTradingGoldChance { get; }
        public override int MaxProductionRank { get; }
        public override int ProspectTimeSeconds { get; }
        public override int FillDamSeconds { get; }
        public override ConstructionCost FillDamCost { get; }
        public override ConstructionCost PathConnectionCost { get; }

        /// <summary>
        /// Five water distances were sent; farther ones use the last.
        /// </summary>
        public override int RankAdvanceSeconds(GridCellType cellType, int waterDistance)
        {
            // Clamped to the range 0 to 4: a distance of 7 uses the fifth value, and -1 uses the
            // first. The cell type does not affect the result.
            return m_rankAdvanceSeconds[Math.Max(0, Math.Min(waterDistance, m_rankAdvanceSeconds.Length - 1))];
        }

        public override UpgradeDetails NextUpgradeDetails(int currentTier)
        {
            // With two upgrades read, tiers 0 and 1 get details, and tier 2 or a negative tier
            // gets null.
            return currentTier >= 0 && currentTier < m_upgrades.Count ? m_upgrades[currentTier] : null;
        }

        public override int SkilledWorkersRequiredForTier(int tier)
        {
            return m_skilledWorkersRequired[tier];
        }

        public override int TierExtractionValue(int extractorsTier)
        {
            return m_tierExtractionValues[extractorsTier];
        }

        public override int TierCollectionValue(int collectorsTier, bool rushed)
        {
            // A rushed collection uses row 1, so TierCollectionValue(2, true) returns the sixth
            // number read in that block.
            return m_tierCollectionValues[rushed ? 1 : 0, collectorsTier];
        }

        public override int GetMaxTownSize(int tierIndex)
        {
            return m_maxTownSizes[tierIndex];
        }

        public override int GetMaxWallCount(int tierIndex)
        {
            return m_maxWallCounts[tierIndex];
        }

        public override DigsiteSetup ResourceChanceGroup(int groupIndex)
        {
            // An index past the last group throws ArgumentOutOfRangeException instead of returning
            // null.
            return m_resourceChanceGroups[groupIndex];
        }

        public override void GetDigsiteResourceChanceLimits(ResourceType resource, out int min, out int max)
        {
            // A resource whose enum number is 14 or more throws IndexOutOfRangeException.
            min = m_digsiteLimits[(int)resource, 0];
            max = m_digsiteLimits[(int)resource, 1];
        }

        /// <summary>
        /// Null past the last tribute, which is how the number of tributes is found.
        /// </summary>
        public override ConstructionCost GetTributeCost(int costIndex)
        {
            // A negative index is not guarded, so the list throws.
            return costIndex < m_tributeCosts.Count ? m_tributeCosts[costIndex] : null;
        }

        private static int ReadInt(TextReader reader)
        {
            // int.Parse throws FormatException on a word that is not a whole number.
            return int.Parse(ParsingHelpers.ReadWord(reader));
        }

        private static void ReadInts(TextReader reader, int[] values)
        {
            for (int i = 0; i < values.Length; i++)
                values[i] = ReadInt(reader);
        }

        private static T ReadEnum<T>(TextReader reader)
        {
            // Enum.Parse matches a member name case-sensitively, or accepts a number, and throws
            // ArgumentException for anything else.
            return (T)Enum.Parse(typeof(T), ParsingHelpers.ReadWord(reader));
        }
    }

    /// <summary>
    /// The structures' designer settings, as the realm server sends them with the realm.
    /// </summary>
    public static class ClientStructuresSetup
    {
        /// <summary>
        /// Shared by every caller and refilled as a whole on each deserialize.
        /// </summary>
        private static readonly Dictionary<GridCellType, StructureSetup> Setups = new Dictionary<GridCellType, StructureSetup>();

        public static StructureSetup GetStructureSetup(GridCellType cellType)
        {
            StructureSetup setup;
            // Returns null for a cell type that the last read did not include.
            return Setups.TryGetValue(cellType, out setup) ? setup : null;
        }

        /// <summary>
        /// A count, then for each structure its cell type and its settings. Earlier setups are
        /// dropped.
        /// </summary>
        public static void DeserializeStructureSetups(StringReader reader)
        {
            // Cleared first, so a cell type missing from the new data no longer has a setup.
            Setups.Clear();

            int setupsCount = int.Parse(ParsingHelpers.ReadWord(reader));
            for (int i = 0; i < setupsCount; i++)
            {
                var cellType = (GridCellType)Enum.Parse(typeof(GridCellType), ParsingHelpers.ReadWord(reader));
                // A cell type listed twice makes Add throw ArgumentException.
                Setups.Add(cellType, new ClientStructureSetup(reader));
            }
        }
    }
}
