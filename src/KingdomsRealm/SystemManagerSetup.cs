using System;
using System.Collections.Generic;
using System.IO;

namespace KingdomsRealm
{
    /// <summary>
    /// The tuning of one realm-wide system (SystemManagerType): each system uses its own part and
    /// leaves the rest at zero. Read from the realm's setup text as words in this order:
    /// spawnLimit minSpawnWaterLevel, spawn chance count then "cellType chance" pairs, tracking tier
    /// count then one distance per tier, numGrassRanks grassRankGrowthSeconds
    /// firstGrassRankGrowthScalar, propagation count then "cellType upHill downHill flat
    /// waterIncrease" groups, propagationToStumpsChanceMuliplier.
    /// </summary>
    public class SystemManagerSetup
    {
        private readonly Dictionary<GridCellType, float>   m_spawnChances = new Dictionary<GridCellType, float>();
        private readonly int[]                             m_tierTrackingDistances;
        private readonly Dictionary<GridCellType, float[]> m_propagationChances = new Dictionary<GridCellType, float[]>();

        public SystemManagerSetup(TextReader reader)
        {
            SpawnLimit = int.Parse(ParsingHelpers.ReadWord(reader));
            MinSpawnWaterLevel = int.Parse(ParsingHelpers.ReadWord(reader));

            int spawnChanceCount = int.Parse(ParsingHelpers.ReadWord(reader));
            for (int i = 0; i < spawnChanceCount; i++)
            {
                GridCellType cellType = (GridCellType)Enum.Parse(typeof(GridCellType), ParsingHelpers.ReadWord(reader));
                m_spawnChances.Add(cellType, float.Parse(ParsingHelpers.ReadWord(reader)));
            }

            m_tierTrackingDistances = new int[int.Parse(ParsingHelpers.ReadWord(reader))];
            for (int i = 0; i < m_tierTrackingDistances.Length; i++)
            {
                m_tierTrackingDistances[i] = int.Parse(ParsingHelpers.ReadWord(reader));
            }

            NumGrassRanks = int.Parse(ParsingHelpers.ReadWord(reader));
            GrassRankGrowthSeconds = float.Parse(ParsingHelpers.ReadWord(reader));
            FirstGrassRankGrowthScalar = float.Parse(ParsingHelpers.ReadWord(reader));

            int propagationCount = int.Parse(ParsingHelpers.ReadWord(reader));
            for (int i = 0; i < propagationCount; i++)
            {
                GridCellType cellType = (GridCellType)Enum.Parse(typeof(GridCellType), ParsingHelpers.ReadWord(reader));
                float[] chances = new float[4];
                for (int k = 0; k < chances.Length; k++)
                {
                    chances[k] = float.Parse(ParsingHelpers.ReadWord(reader));
                }
                m_propagationChances.Add(cellType, chances);
            }

            PropagationToStumpsChanceMuliplier = float.Parse(ParsingHelpers.ReadWord(reader));
        }

        public int   SpawnLimit                          { get; private set; }
        public int   MinSpawnWaterLevel                  { get; private set; }
        public int   NumGrassRanks                       { get; private set; }
        public float GrassRankGrowthSeconds              { get; private set; }
        public float FirstGrassRankGrowthScalar          { get; private set; }
        public float PropagationToStumpsChanceMuliplier  { get; private set; }

        /// <summary>
        /// 0 for a cell type the system does not spawn.
        /// </summary>
        public float SpawnChance(GridCellType cellType)
        {
            float chance;
            return m_spawnChances.TryGetValue(cellType, out chance) ? chance : 0f;
        }

        public int TierTrackingDistance(int tier)
        {
            return m_tierTrackingDistances[tier];
        }

        public float UpHillPropagationChance(GridCellType cellType)
        {
            return PropagationChance(cellType, 0);
        }

        public float DownHillPropagationChance(GridCellType cellType)
        {
            return PropagationChance(cellType, 1);
        }

        public float FlatPropagationChance(GridCellType cellType)
        {
            return PropagationChance(cellType, 2);
        }

        public float WaterPropagationChanceIncrease(GridCellType cellType)
        {
            return PropagationChance(cellType, 3);
        }

        /// <summary>
        /// 0 for a cell type that does not propagate.
        /// </summary>
        private float PropagationChance(GridCellType cellType, int index)
        {
            float[] chances;
            return m_propagationChances.TryGetValue(cellType, out chances) ? chances[index] : 0f;
        }
    }
}
