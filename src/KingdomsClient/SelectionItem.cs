using UnityEngine;

using KingdomsRealm;

namespace KingdomsClient
{
    /// <summary>
    /// Something the player has selected on the map (a cell or a mobile): where the highlight
    /// goes and what the cell info panel shows about it.
    /// </summary>
    public abstract class SelectionItem
    {
        #region Data

        protected readonly ClientRealmState m_realmState;

        #endregion // Data

        #region Initialisation

        protected SelectionItem(ClientRealmState realmState)
        {
            m_realmState = realmState;
        }

        #endregion // Initialisation

        #region Properties

        /// <summary>
        /// The action whose progress ProgressDetails last reported.
        /// </summary>
        public CellAction ProgressAction { get; protected set; }

        public abstract ClientGridCell Cell { get; }

        public virtual Vector3 Position { get { return Cell.Position; } }

        public virtual float Scale { get { return 1.0f; } }

        public abstract string Name { get; }

        /// <summary>
        /// Null when the selection has no workforce to show.
        /// </summary>
        public virtual SelectionItemWorkForceDetails WorkForceDetails { get { return null; } }

        /// <summary>
        /// Null when the selection needs no workers.
        /// </summary>
        public virtual SelectionItemWorkerRequirementDetails WorkerRequirementDetails { get { return null; } }

        /// <summary>
        /// Null when no progress bar is shown.
        /// </summary>
        public virtual SelectionItemProgressDetails ProgressDetails { get { return null; } }

        public int X { get { return Cell.X; } }

        public int Y { get { return Cell.Y; } }

        #endregion // Properties

        public virtual void FrameStepUpdate(float deltaTime)
        {
        }
    }
}
