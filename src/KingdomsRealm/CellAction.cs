using System;
using System.IO;

namespace KingdomsRealm
{
    /// <summary>
    /// A timed action on a grid cell: what is done (CellActionType), on which cell (TargetCell, the
    /// cell the realm keys the action by), by which cell (SourceCell, e.g. the collector of a
    /// collection; null when none) and how far along it is (its EventTimer). An exclusive action
    /// may hold an inactive ChildAction that resumes when it ends.
    ///
    /// Text form, as RealmState writes and reads it (the reader has taken the type word before the
    /// constructor runs):
    /// "type targetX targetY sourceX sourceY rushed timerType timer child", where a missing source
    /// is "-1 -1", timer is EventTimer.Serialize's four words, and child is "None" or the child
    /// action's own text.
    /// </summary>
    public class CellAction
    {
        public CellAction(RealmState realmState, CellActionType cellActionType, TextReader reader, bool serverData)
        {
            CellActionType = cellActionType;
            TargetCell = ReadCell(realmState, reader);
            SourceCell = ReadCell(realmState, reader);
            Rushed = bool.Parse(ParsingHelpers.ReadWord(reader));
            TimerType = (TimerType)Enum.Parse(typeof(TimerType), ParsingHelpers.ReadWord(reader));
            EventTimer = EventTimer.Initialise(reader);

            CellActionType childType = (CellActionType)Enum.Parse(typeof(CellActionType), ParsingHelpers.ReadWord(reader));
            if (childType != CellActionType.None)
                ChildAction = new CellAction(realmState, childType, reader, serverData);
        }

        public CellActionType CellActionType { get; private set; }
        public GridCell       TargetCell     { get; private set; }
        public GridCell       SourceCell     { get; private set; }
        public bool           Rushed         { get; private set; }
        public TimerType      TimerType      { get; private set; }
        public EventTimer     EventTimer     { get; private set; }
        public CellAction     ChildAction    { get; private set; }

        /// <summary>
        /// Fraction done, 0 at the start and 1 at the end.
        /// </summary>
        public float Progress
        {
            get { return EventTimer.Progress; }
        }

        /// <summary>
        /// Seconds left until the action completes.
        /// </summary>
        public float TimeRemaining
        {
            get { return EventTimer.Seconds; }
        }

        public bool IsPaused
        {
            get { return EventTimer.IsPaused; }
        }

        /// <summary>
        /// True once the action has run its full time and only waits for the realm to end it, so
        /// there is no progress left to show.
        /// </summary>
        public bool HasRankRegenerationEnded
        {
            get { return EventTimer.Seconds <= 0; }
        }

        /// <summary>
        /// Passive actions run beside a cell's other actions (the realm keeps them in its
        /// non-exclusive lists, several per cell); every other type is exclusive, one per cell.
        /// </summary>
        public static bool IsPassive(CellActionType actionType)
        {
            switch (actionType)
            {
                case CellActionType.Propagate:
                case CellActionType.FireImmune:
                case CellActionType.WorkerLifetime:
                case CellActionType.SkilledWorkerLifetime:
                case CellActionType.Cursing:
                case CellActionType.BeingCursed:
                    return true;
            }
            return false;
        }

        public bool InvolvesCell(GridCell cell)
        {
            return cell == TargetCell || cell == SourceCell;
        }

        public string Serialize(bool serverSave)
        {
            return Header() + EventTimer.Serialize(EventTimer, serverSave) +
                   (ChildAction != null ? ChildAction.Serialize(serverSave) : CellActionType.None + " ");
        }

        /// <summary>
        /// The text without any timer, to tell whether anything but the time has changed.
        /// </summary>
        public string SerializeWithoutTimer()
        {
            return Header() + (ChildAction != null ? ChildAction.SerializeWithoutTimer() : CellActionType.None + " ");
        }

        private string Header()
        {
            return CellActionType + " " + TargetCell.X + " " + TargetCell.Y + " " +
                   (SourceCell != null ? SourceCell.X + " " + SourceCell.Y : "-1 -1") + " " + Rushed + " " + TimerType + " ";
        }

        private static GridCell ReadCell(RealmState realmState, TextReader reader)
        {
            int x = int.Parse(ParsingHelpers.ReadWord(reader));
            int y = int.Parse(ParsingHelpers.ReadWord(reader));
            return realmState.HexGrid.GetCell(x, y);
        }
    }
}
