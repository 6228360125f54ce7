using KingdomsRealm;

namespace KingdomsClient
{
    /// <summary>
    /// The staff a town vendor needs and has: the cell info panel draws one figure per worker,
    /// with the part of each worker's life that is left.
    /// </summary>
    public class SelectionItemWorkerRequirementDetails
    {
        private readonly GridCell m_cell;

        public SelectionItemWorkerRequirementDetails(GridCell cell, ClientRealmState realmState)
        {
            m_cell = cell;
        }

        public int ActiveWorkers { get { return m_cell.WorkerCount; } }

        public int ActiveSkilledWorkers { get { return m_cell.SkilledWorkerCount; } }

        public int ActiveMilitaryWorkers { get { return m_cell.MilitaryWorkerCount; } }

        public int RequiredWorkers { get { return m_cell.WorkersRequired; } }

        public int RequiredSkilledWorkers { get { return m_cell.SkilledWorkersRequired; } }

        /// <summary>
        /// 1 for a worker who has just started, 0 for one about to retire.
        /// </summary>
        public float WorkerTimeRemainingNormalized(int workerIndex)
        {
            return m_cell.WorkerLifetimes[workerIndex].EventTimer.ProgressRemaining;
        }

        public float SkilledWorkerTimeRemainingNormalized(int workerIndex)
        {
            return m_cell.SkilledWorkerLifetimes[workerIndex].EventTimer.ProgressRemaining;
        }
    }
}
