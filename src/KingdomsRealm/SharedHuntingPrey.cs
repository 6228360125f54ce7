using System;
using System.Collections.Generic;
using System.IO;

namespace KingdomsRealm
{
    /// <summary>
    /// The prey roaming the realm in winter. Players track it from farms and woodcutters; once a
    /// track finds it, it is discovered and can be hunted. The shared part of its saved line is
    /// "cellX cellY preyType isDiscovered trackCount" then "x y tierCount" per tracked cell
    /// (tierCount negative for a failed track); the subclass reads its own part after it.
    /// </summary>
    public abstract class SharedHuntingPrey
    {
        protected readonly Dictionary<GridCell, int> m_trackingAttempts = new Dictionary<GridCell, int>();
        protected int[] m_buildingTierSearchDistances;

        protected SharedHuntingPrey(RealmState realmState)
        {
            RealmState = realmState;
        }

        protected SharedHuntingPrey(TextReader reader, RealmState realmState) : this(realmState)
        {
            GridCell = ReadCell(reader);
            PreyType = (HuntingPreyType)Enum.Parse(typeof(HuntingPreyType), ParsingHelpers.ReadWord(reader));
            IsDiscovered = bool.Parse(ParsingHelpers.ReadWord(reader));

            int trackCount = int.Parse(ParsingHelpers.ReadWord(reader));
            for (int i = 0; i < trackCount; i++)
            {
                GridCell cell = ReadCell(reader);
                m_trackingAttempts[cell] = int.Parse(ParsingHelpers.ReadWord(reader));
            }
        }

        public RealmState      RealmState   { get; private set; }
        public GridCell        GridCell     { get; private set; }
        public HuntingPreyType PreyType     { get; private set; }
        public bool            IsDiscovered { get; private set; }

        public abstract int MinHuntingValue { get; }
        public abstract int MaxHuntingValue { get; }
        public abstract int HuntingSeconds  { get; }

        /// <summary>
        /// True once a track has been tried from the cell, found or not.
        /// </summary>
        public bool HasTrackedCell(GridCell cell)
        {
            return m_trackingAttempts.ContainsKey(cell);
        }

        private GridCell ReadCell(TextReader reader)
        {
            int x = int.Parse(ParsingHelpers.ReadWord(reader));
            int y = int.Parse(ParsingHelpers.ReadWord(reader));
            return RealmState.HexGrid.GetCell(x, y);
        }
    }
}
