namespace KingdomsClient
{
    /// <summary>
    /// The castle's pools of workers not yet assigned to a building.
    /// </summary>
    public class SelectionItemWorkForceDetails
    {
        public SelectionItemWorkForceDetails(int workerPool, int skilledWorkerPool)
        {
            FreeWorkers = workerPool;
            FreeSkilledWorkers = skilledWorkerPool;
        }

        public int FreeWorkers { get; private set; }

        public int FreeSkilledWorkers { get; private set; }
    }
}
