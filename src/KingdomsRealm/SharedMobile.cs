using System;
using System.Collections.Generic;
using System.IO;

namespace KingdomsRealm
{
    /// <summary>
    /// A herd living on a cell. Its state is read by the subclass's InitialiseStates: the common
    /// part (the cell it came from) and the grazer part (kind and herd size).
    /// </summary>
    public abstract class SharedMobile
    {
        protected readonly MobileCommonState m_commonState = new MobileCommonState();
        protected GrazerState m_grazerState;

        protected SharedMobile(RealmState realmState, GridCell gridCell)
        {
            RealmState = realmState;
            GridCell = gridCell;
        }

        public RealmState RealmState { get; private set; }
        public GridCell GridCell { get; private set; }
        public MobileCommonState Common { get { return m_commonState; } }
        public GrazerState Grazer { get { return m_grazerState; } }

        /// <summary>
        /// Sheep that have been sheared are growing their wool back.
        /// </summary>
        public bool HasBeenSheared
        {
            get { return RealmState.CellHasActiveAction(GridCell, CellActionType.ProducingWool); }
        }

        public bool IsFreezing
        {
            get { return RealmState.CellHasActiveAction(GridCell, CellActionType.Freezing); }
        }

        /// <summary>
        /// True while the herd is sheared, butchered, skinned, traded or cleared.
        /// </summary>
        public bool IsBeingProcessed
        {
            get { return GridCell.IsProcessedGrazer || RealmState.CellHasActiveAction(GridCell, CellActionType.ClearingGrazers); }
        }

        /// <summary>
        /// Gold to finish the processing under way at once; 0 when nothing is under way.
        /// </summary>
        public int SpeedupCost
        {
            get
            {
                CellAction action = IsBeingProcessed ? RealmState.GetExclusiveCellAction(GridCell) : null;
                return action != null ? RealmState.GetSpeedupCost((int)action.TimeRemaining) : 0;
            }
        }

        /// <summary>
        /// Sheep are sheared (once their wool has grown back) and butchered, cattle traded and
        /// skinned; any herd can be cleared. None asks about no action in particular.
        /// </summary>
        public bool CanBeProcessed(GrazerActionType actionType)
        {
            switch (actionType)
            {
                case GrazerActionType.Shear:
                    return m_grazerState.GrazerType == GrazerType.Sheep && !HasBeenSheared;
                case GrazerActionType.Butcher:
                    return m_grazerState.GrazerType == GrazerType.Sheep;
                case GrazerActionType.Trade:
                case GrazerActionType.Skin:
                    return m_grazerState.GrazerType == GrazerType.Cattle;
            }
            return true;
        }

        public bool Initialise(TextReader reader)
        {
            return InitialiseStates(RealmState, GridCell, reader);
        }

        public virtual void DestroySelf()
        {
        }

        protected abstract bool InitialiseStates(RealmState realmState, GridCell cell, TextReader reader);

        /// <summary>
        /// The least grass a cell needs to feed a herd of the kind: cattle need longer grass than
        /// sheep.
        /// </summary>
        public static int MinGrassLevel(GrazerType grazerType)
        {
            return grazerType == GrazerType.Cattle ? 2 : 1;
        }

        /// <summary>
        /// The cells among the candidates where a new herd of the kind bought via the farm could
        /// graze: clear ground with enough grass and no herd already.
        /// </summary>
        public static List<GridCell> ValidPastureCells(GrazerType grazerType, GridCell viaCell, HashSet<GridCell> candidates)
        {
            List<GridCell> result = new List<GridCell>();
            foreach (GridCell cell in candidates)
            {
                if (cell != null && !cell.HasGrazers && cell.IsClearType && cell.GrassLevel >= MinGrassLevel(grazerType))
                    result.Add(cell);
            }
            return result;
        }

        /// <summary>
        /// The cell the herd last moved from ("x y", -1 -1 for none); a migrating herd walks from
        /// it.
        /// </summary>
        public class MobileCommonState
        {
            public GridCell PreviousCell { get; private set; }

            public void Initialise(RealmState realmState, TextReader textReader, CommonSetup setup)
            {
                int x = int.Parse(ParsingHelpers.ReadWord(textReader));
                int y = int.Parse(ParsingHelpers.ReadWord(textReader));
                PreviousCell = realmState.HexGrid.GetCell(x, y);
            }
        }

        /// <summary>
        /// The herd: "grazerType groupSize maxGroupSize".
        /// </summary>
        public class GrazerState
        {
            public GrazerType GrazerType { get; private set; }
            public int GroupSize { get; private set; }
            public int MaxGroupSize { get; private set; }

            public void Initialise(RealmState realmState, TextReader textReader, MobileSetup setup)
            {
                GrazerType = (GrazerType)Enum.Parse(typeof(GrazerType), ParsingHelpers.ReadWord(textReader));
                GroupSize = int.Parse(ParsingHelpers.ReadWord(textReader));
                MaxGroupSize = int.Parse(ParsingHelpers.ReadWord(textReader));
            }
        }
    }
}
