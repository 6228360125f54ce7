/*
 * Keeps at most one pickup per client grid cell, loads them from a text stream in Deserialize, and
 * turns finished collection animations into orders on the realm state. Callers start a pickup's
 * animation through TryTakePickups, OnPickedUp or RemovePickup. Update, called each frame,
 * advances every pickup; each one whose animation completes is removed, destroyed and reported. A
 * cell that OnPickedUp tagged with a unit type produces its own military pickup order, while all
 * other completed cells get a worker capacity check and are sent together in one batched pickup
 * order.
 */
using KingdomsRealm;
using System.Collections.Generic;

namespace KingdomsClient
{
    public class ClientGridCellPickups
    {

        #region Member Variables
        private readonly Dictionary<ClientGridCell, ClientGridCellPickup> m_pickupCellPairs = new Dictionary<ClientGridCell, ClientGridCellPickup>();
        /// <summary>
        /// Cell queued by RemovePickup; only one is held, so a second call before the next Update
        /// replaces the first.
        /// </summary>
        private ClientGridCell m_removeCell = null;
        private readonly UIManager m_uiManager; 
        private readonly ClientRealmState m_realmState;
        /// <summary>
        /// Unit type recorded per cell by OnPickedUp; whether a cell has an entry here decides, in
        /// Update, between a military order and the batched one.
        /// </summary>
        private readonly Dictionary<ClientGridCell, UnitType> m_cellUnitType = new Dictionary<ClientGridCell, UnitType>();
        #endregion

        public ClientGridCellPickups(ClientRealmState realmState, UIManager uiManager)
        {
            m_uiManager = uiManager;
            m_realmState = realmState;
        }

        public bool IsPickupAnimating(ClientGridCell cell)
        {
            return m_pickupCellPairs.ContainsKey(cell) && m_pickupCellPairs[cell].IsAnimating;
        }

        /// <summary>
        /// Starts the collection only when the cell has an idle pickup and then returns its icon
        /// slot count; a missing or already animating pickup returns 0, so repeated taps add
        /// nothing.
        /// </summary>
        public int TryTakePickups(ClientGridCell cell, ClientGridCell targetCollector = null)
        {
            if (m_pickupCellPairs.ContainsKey(cell) && !m_pickupCellPairs[cell].IsAnimating)
            {
                m_pickupCellPairs[cell].OnPickedUp(targetCollector);

                return m_pickupCellPairs[cell].IconCount;
            }

            return 0;
        }

        /// <summary>
        /// The unit is recorded even when the cell has no pickup or its animation is already
        /// running.
        /// </summary>
        public void OnPickedUp(ClientGridCell cell, UnitType unit)
        {
            if (m_pickupCellPairs.ContainsKey(cell) && !m_pickupCellPairs[cell].IsAnimating)
            {
                m_pickupCellPairs[cell].OnPickedUp();
            }

            // Remember the unit so the military pickup order can be sent later.
            m_cellUnitType[cell] = unit;
        }

        /// \param includeAnimating Should we also return pickups that have no active icons left.

        public bool Contains(ClientGridCell cell, bool includeAnimating = false)
        {
            return m_pickupCellPairs.ContainsKey(cell) && (includeAnimating || m_pickupCellPairs[cell].HasActiveIcons);
        }

        public void Show(ClientGridCell cell, bool value)
        {
            // Uses the indexer directly, so the cell must already hold a pickup.
            m_pickupCellPairs[cell].Show(value);
        }

        /// <summary>
        /// ResourceType.Count stands for a cell without a pickup.
        /// </summary>
        public ResourceType PickupResourceType(ClientGridCell cell)
        {
            return m_pickupCellPairs.ContainsKey(cell) ? m_pickupCellPairs[cell].ResourceType : ResourceType.Count;
        }


        public bool HasActivePickups(ClientGridCell cell)
        {
            return m_pickupCellPairs.ContainsKey(cell) && m_pickupCellPairs[cell].HasActiveIcons;
        }

        public void RemovePickup(ClientGridCell cell)
        {
            // The animation starts on the next Update, not here.
            m_removeCell = cell;
        }

        public void Update()
        {
            if (m_removeCell != null)
            {
                // The queued cell must still be in the map by this point.
                m_pickupCellPairs[m_removeCell].StartAnimation();
                m_removeCell = null;
            }

            // Remove pickups that stopped animating.
            var removeList = new List<ClientGridCellPickup>();
            // Finished pickups are gathered first and removed afterwards, because a dictionary
            // cannot be changed while it is being enumerated.
            foreach (KeyValuePair<ClientGridCell, ClientGridCellPickup> keyValuePair in m_pickupCellPairs)
            {
                bool removeCell = keyValuePair.Value.Update();
                if (removeCell)
                {
                    removeList.Add(keyValuePair.Value);
                }
            }

            // Cells that go into the single batched pickup order.
            var cells = new List<GridCell>();
            foreach (ClientGridCellPickup keyValuePair in removeList)
            {
                m_pickupCellPairs.Remove(keyValuePair.GridCell);

                if (m_cellUnitType.ContainsKey(keyValuePair.GridCell))
                {
                    // The entry is consumed, so a later pickup on the same cell takes the normal
                    // path unless OnPickedUp tags it again.
                    UnitType ut = m_cellUnitType[keyValuePair.GridCell];
                    m_cellUnitType.Remove(keyValuePair.GridCell);
                    m_realmState.IssueMilitaryPickupOrder(keyValuePair.GridCell, ut);
                }
                else
                {
                    cells.Add(keyValuePair.GridCell);

                    var cell = keyValuePair.GridCell;
                    // Both worker kinds are counted, by package rather than by unit, for the town
                    // capacity check.
                    int workerCount = keyValuePair.ResourceTypeCount(ResourceType.Worker) + keyValuePair.ResourceTypeCount(ResourceType.SkilledWorker);
                    // The town for the capacity check is the package's associated cell if it is a
                    // castle; failing that, the cell's own castle; failing that, the closest Base
                    // cell within its MaxTownRange.
                    GridCell townCell = keyValuePair.AssociatedCell != null && keyValuePair.AssociatedCell.IsCastle ? keyValuePair.AssociatedCell : null;
                    if (townCell == null)
                    {
                        if (cell.TownCastleCell != null)
                        {
                            townCell = cell.TownCastleCell;
                        }
                        else
                        {
                            GridCell c = cell.FindClosestCellType(GridCellType.Base);
                            if (c != null && c.DistanceTo(cell) <= c.MaxTownRange)
                            {
                                townCell = c;
                            }
                        }
                    }

                    if (workerCount > 0)
                    {
                        if (townCell != null)
                        {
                            // Example: 2 worker packages and a town with 5 workers and 1 skilled
                            // worker assigned and a limit of 7 give 8 > 7, so a limit message
                            // appears; the cell is still in the batch.
                            if (workerCount + townCell.WorkersAssigned + townCell.SkilledWorkersAssigned > townCell.MaxTownWorkers)
                            {
                                m_realmState.ShowMessage(townCell.Tier <= 1 ? LocalizedStringID.Worker_Message_CastleLImit : LocalizedStringID.Worker_Message_Rank3CastleLImit);
                            }
                        }
                        else
                        {
                            // Workers collected with no town in reach only produce a message; the
                            // cell still joins the batch.
                            m_realmState.ShowMessage(LocalizedStringID.Worker_Message_DisconnectedCollection);
                        }
                    }
                }
                // Icons are removed whichever order path was taken.
                keyValuePair.Destroy();
            }

            if (cells.Count > 0)
            {
                // Submit a background command so we don't freeze the client until the response arrives.
                m_realmState.IssuePickupOrder(cells);
            }
        }

        /// <summary>
        /// Reads a count, then that many pickup records: cell x, cell y, package count, and five
        /// words per package (type, unit count, associated x, associated y, associated cell type).
        /// Cells that do not appear in the stream keep their current pickups.
        /// </summary>
        public void Deserialize(System.IO.TextReader reader)
        {
            // Snapshot of the pickups as they stood before this read, so that a replacement can
            // take over the old pickup's animation start time.
            var pickupCellPairsCopy = new Dictionary<ClientGridCell, ClientGridCellPickup>(m_pickupCellPairs);

            //Add the new pickups.
            int totalPickups = int.Parse(ParsingHelpers.ReadWord(reader)); //pickup.size&
            for (int p = 0; p < totalPickups; ++p)
            {
                //cell.x&
                int x = int.Parse(ParsingHelpers.ReadWord(reader));
                //cell.y&
                int y = int.Parse(ParsingHelpers.ReadWord(reader));
                var cell = m_realmState.HexGrid.GetCell(x, y) as ClientGridCell;
                // The rest of this record is read before skipping, so the following words stay
                // in place.
                if (cell == null)
                {
                    int skipPackages = int.Parse(ParsingHelpers.ReadWord(reader));
                    // A cell that cannot be found still has its package words consumed, five per
                    // package, so the next record starts in the right place.
                    for (int s = 0; s < skipPackages * 5; ++s)
                    {
                        ParsingHelpers.ReadWord(reader);
                    }
                    continue;
                }

                //&
                int resourcePackagesNumber = int.Parse(ParsingHelpers.ReadWord(reader));
                var resourcePackages = new List<ResourcePackage>();
                for (int rp = 0; rp < resourcePackagesNumber; ++rp)
                {
                    //type&
                    ResourceType type = (ResourceType)System.Enum.Parse(typeof(ResourceType), ParsingHelpers.ReadWord(reader));
                    // Its remaining fields are read before skipping, so those words do not shift the
                    // parse.
                    if (type == ResourceType.Count)
                    {
                        // A package of type Count is dropped once its four remaining words have
                        // been consumed.
                        for (int s = 0; s < 4; ++s)
                        {
                            ParsingHelpers.ReadWord(reader);
                        }
                        continue;
                    }
                    //unitCount&
                    int unitCount = int.Parse(ParsingHelpers.ReadWord(reader));
                    //cellX
                    int cellAssociatedX = int.Parse(ParsingHelpers.ReadWord(reader));
                    //cellY&
                    int cellAssociatedY = int.Parse(ParsingHelpers.ReadWord(reader));
                    GridCell associatedCell = null;
                    // An associated x of zero or less means there is no associated cell.
                    if (cellAssociatedX > 0)
                    {
                        associatedCell = m_realmState.HexGrid.GetCell(cellAssociatedX, cellAssociatedY);
                    }
                    //cellType&
                    GridCellType associatedCellType = (GridCellType)System.Enum.Parse(typeof(GridCellType), ParsingHelpers.ReadWord(reader));

                    resourcePackages.Add(new ResourcePackage(associatedCellType, type, unitCount, associatedCell));
                }

                // A record with at least one usable package replaces any pickup already on the
                // cell.
                if (resourcePackages.Count > 0)
                {
                    var previousPackage = pickupCellPairsCopy.ContainsKey(cell) ? pickupCellPairsCopy[cell] : null;
                    ClientGridCellPickup pickup = new ClientGridCellPickup(m_uiManager, cell, resourcePackages, previousPackage);
                    if (!m_pickupCellPairs.ContainsKey(cell))
                    {
                        m_pickupCellPairs.Add(cell, pickup);
                    }
                    else
                    {
                        m_pickupCellPairs[cell] = pickup;
                    }
                }
                else if (m_pickupCellPairs.ContainsKey(cell))
                {
                    // A record whose packages were all skipped, or that had none, removes the
                    // cell's pickup together with its icons.
                    m_pickupCellPairs[cell].Destroy();
                    m_pickupCellPairs.Remove(cell);
                }
            }
        }
    }
}
