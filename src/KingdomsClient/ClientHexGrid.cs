/*
 * Client grid of hex cells laid out on the XZ plane. It fixes the cell dimensions from the terrain
 * settings, places every cell, maps world points and camera rays back to cells, and applies the
 * server's grid update stream. Deserialize reads tokens until the end marker and lets each
 * ClientGridCell parse itself. Only then does it rebuild, in order, the terrain buffers, castle
 * membership, lost mobiles, perimeters, dirty structures and the selection. PreviousMobiles is
 * shared with ClientGridCell, which reads and rewrites it during each cell's parse.
 */
using System;
using System.Collections.Generic;
using System.IO;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public class ClientHexGrid : HexGrid
    {
        private readonly ClientPerimeterRenderer m_perimeterRenderer;

        /// <summary>
        /// Keyed by cell, each entry holds a snapshot of the mobile seen at the last parse. After
        /// each cell parse, an entry exists only when that cell holds a mobile.
        /// </summary>
        public readonly Dictionary<GridCell, ClientMobileHistory> PreviousMobiles = new Dictionary<GridCell, ClientMobileHistory>();

        public ClientHexGrid(int cellCountX, int cellCountY, ClientRegionGrid clientRegionGrid)
            : base(cellCountX, cellCountY, clientRegionGrid)
        {
            CellWidth = ClientRealm.TerrainSettings.CellTotalWidth;
            // CellHeightSide is the hex side length, W / (2 cos 30°) = W / √3. For a width of 1
            // the side is about 0.577 and the point-to-point height about 1.155.
            CellHeightSide = 0.5f * CellWidth / Mathf.Cos(Mathf.PI / 6); //  = CellWidth / (2 * Mathf.Cos(Mathf.PI / 6))  (with minimum number of divisions)
            CellHeightMiddle = 2 * CellHeightSide;

            // Positions need the dimensions above, so they are set only after them. The cast
            // relies on cells being made by CreateGridCell below.
            for (int i = 0; i < m_cells.GetLength(0); i++)
                for (int j = 0; j < m_cells.GetLength(1); j++)
                {
                    ClientGridCell cell = (ClientGridCell)m_cells[i, j];
                    cell.SetPosition();
                }

            m_perimeterRenderer = new ClientPerimeterRenderer(this);
        }

        public ClientRealmState ClientRealmState
        {
            get { return RealmState as ClientRealmState; }
        }

        public float CellHeightMiddle { get; private set; }

        public float CellHeightSide { get; private set; }

        public float CellWidth { get; private set; }

        public ClientPerimeterRenderer ClientPerimeterRenderer
        {
            get { return m_perimeterRenderer; }
        }

        /// <summary>
        /// Finds the cell under a camera ray on stepped terrain. It intersects horizontal planes at
        /// heights of 0, one level, two levels and so on up to five, stopping at the first plane
        /// whose hit point maps to a cell. It then re-intersects at that cell's own height up to
        /// three times, moving to whichever cell the hit lands in, until the cell stays the same.
        /// Null comes back if no plane hit lands on the grid or a refined hit leaves it.
        /// </summary>
        public ClientGridCell GetCell(Ray ray)
        {
            ClientGridCell cell = null;
            Vector3 fromHeight = Vector3.zero;
            for (int i = 0; i < 6; i++)
            {
                var plane = new Plane(Vector3.up, fromHeight);

                float distance;
                plane.Raycast(ray, out distance);
                Vector3 p = ray.GetPoint(distance);
                var point = new Vector3(p.x, 0, p.z);
                cell = GetCell(point);
                if (cell != null)
                    break;
                fromHeight += Vector3.up * ClientRealm.TerrainSettings.CellLevelHeight;
            }

            if (cell != null)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (cell == null)
                        break;

                    fromHeight.y = cell.Height;

                    float distance;
                    var plane = new Plane(Vector3.up, fromHeight);
                    plane.Raycast(ray, out distance);
                    Vector3 p = ray.GetPoint(distance);
                    var point = new Vector3(p.x, 0, p.z);
                    var newCell = GetCell(point);
                    if (cell == newCell)
                        break;

                    cell = newCell;
                }
            }
            return cell;
        }

        /// <summary>
        /// Maps a world point to a cell by rows. z is shifted up by half a side so that each row's
        /// band of 1.5 sides starts at the bottom corner of its hexes. Odd rows are shifted right
        /// by half a width to match Cell2DPosition, where even rows carry the half-width offset. In
        /// the lowest half-side of a band, the slanted bottom edges of the hex (slope 0.57735, tan
        /// 30°) decide whether the point belongs to the row below instead.
        /// </summary>
        public ClientGridCell GetCell(Vector3 p)
        {
            float z = p.z + 0.5f * CellHeightSide;
            // Points below the first row's lowest corner are off the grid.
            if (z < 0) return null;

            //zHeight is the height of the each rhombic section of the hexagonal grid
            float zHeight = 1.5f * CellHeightSide;
            float cellPartial = 0.5f * CellWidth;

            int cellY = Mathf.FloorToInt(z / zHeight);
            z = z - cellY * zHeight;

            float x = p.x;
            bool odd = cellY % 2 == 1;
            if (odd) x = x + cellPartial;

            int cellX = Mathf.FloorToInt(x / CellWidth);
            x = x - cellX * CellWidth;

            // Example with width 1 (side about 0.577): the point (0.05, -0.25) shifts to z 0.039
            // in row 0 with x 0.05. The decline (0.5 - 0.05) × 0.577 ≈ 0.26 exceeds z, so the
            // point drops to row -1, and the column stays 0 because row 0 is even.
            if (z < 0.5f * CellHeightSide)
            {
                if (x < cellPartial)
                {
                    float decline = (cellPartial - x) * 0.57735f;
                    if (decline > z)
                    {
                        --cellY;
                        // Dropping from an odd row moves the column left on the left edge, and
                        // dropping from an even row moves it right on the right edge; other cases
                        // keep the column.
                        if (odd) --cellX;
                    }
                }
                else
                {
                    float decline = (x - cellPartial) * 0.57735f;
                    if (decline > z)
                    {
                        --cellY;
                        if (!odd) ++cellX;
                    }
                }
            }
            return (ClientGridCell)GetCell(cellX, cellY);
        }

        public void ChangeSeason()
        {
            // Every perimeter model is destroyed before any is rebuilt; then each one is rebuilt
            // with its joint.
            foreach (var alliance in Perimeters)
                m_perimeterRenderer.DestroyPerimeterModel(alliance.Key);

            foreach (var alliance in Perimeters)
            {
                UpdatePerimeterBatch(alliance.Key);
                m_perimeterRenderer.UpdateJoint(alliance.Key);
            }
        }

        #region Serialization / Deserialization Methods

        public void Deserialize(TextReader reader, ClientRealmState realmState)
        {
            ((ClientRealmState)RealmState).UIManager.GamePanelManager.CellInfoPanel.RealmChanged();
            ((ClientRealmState)RealmState).UIManager.Dirty = true;
            
            // Cells and perimeters are gathered first and acted on only after the end token, so
            // the later steps see the whole update. Dictionary.Add throws if one message lists the
            // same cell or perimeter twice.
            Dictionary<ClientGridCell, MobileType> updates = new Dictionary<ClientGridCell, MobileType>();
            Dictionary<uint, PerimeterType> perimeterUpdates = new Dictionary<uint, PerimeterType>();

            bool realmDone = false;
            while (!realmDone)
            {
                // Tokens other than the four handled are read and ignored.
                Token type = (Token)ParsingHelpers.ReadTokenChar<Token>(reader);
                switch (type)
                {
                    case Token.ManualLocks:
                        ParsingHelpers.ReadWord(reader, "{");
                        DeserializeManualCellLocks(reader);
                        break;
                    case Token.Cell:
                        MobileType newMobileType;
                        ClientGridCell cell = ClientGridCell.Deserialize(reader, this, realmState, out newMobileType);
                        updates.Add(cell, newMobileType);
                        break;
                    case Token.Perimeter:
                        uint perimeterIndex = uint.Parse(ParsingHelpers.ReadWord(reader));
                        PerimeterType perimeterType = (PerimeterType)int.Parse(ParsingHelpers.ReadWord(reader));
                        perimeterUpdates.Add(perimeterIndex, perimeterType);
                        break;
                    case Token.HexGridEnd:
                        realmDone = true;
                        break;
                    default:
                        break;
                }
            }

            // update cell's terrain when deserialization is complete. changes to the terrain, for example the water migration cannot simply be updated per cell because that wouldn't change
            // the terrain of cells who's water distance hasn't changed.
            realmState.UpdateTerrainBuffers();

            // Keeps CastleCells in step with each updated cell's IsCastle flag, adding or removing
            // only where the two disagree.
            foreach (var cellUpdate in updates.Keys)
            {
                if (realmState.CastleCells.Contains(cellUpdate) && !cellUpdate.IsCastle)
                {
                    realmState.CastleCells.Remove(cellUpdate);
                }
                else if (!realmState.CastleCells.Contains(cellUpdate) && cellUpdate.IsCastle)
                {
                    realmState.CastleCells.Add(cellUpdate);
                }
            }

            List<ClientStructure> recalculateStructures = new List<ClientStructure>();
            foreach (var cell in updates.Keys)
            {
                MobileType newMobileType = updates[cell];

                // Structures whose data changed are re-initialised only after the perimeters below
                // have been updated.
                if (cell.HasStructure && cell.ClientStructure.Dirty)
                {
                    recalculateStructures.Add(cell.ClientStructure);
                }

                // Since the cell's own parse rewrote PreviousMobiles, an entry here means the cell
                // still holds a mobile although its line listed none.
                bool hadPreviousMobile = PreviousMobiles.ContainsKey(cell);

                //if the command switched from populated to non applicable it means the mobile was destroyed (should never happen but cover the possibility nonetheless)
                if (newMobileType == MobileType.None && hadPreviousMobile)
                {
                    cell.SetMobile(MobileType.None, ClientRealmState, null);
                }

                // Decaying cells are redrawn on every update, with their current values passed as
                // the old ones, even when the parse found no change.
                if (cell.IsBeingDecayed)
                {
                    cell.RenderingSection.OnCellChanged(cell, cell.CellType, cell.ProductionRank, cell.Level, cell.WaterCount, cell.GrassLevel, cell.IsWetLand, cell.IsRuined, false);
                }
            }

            foreach (var perimeterCellIndex in perimeterUpdates)
            {
                GridCell cell1, cell2;
                GetCellPairFromPerimeterIndex(perimeterCellIndex.Key, out cell1, out cell2);
                var clientCell1 = cell1 as ClientGridCell;
                var clientCell2 = cell2 as ClientGridCell;

                // The old model is always torn down and both cells' batches marked dirty, whether
                // the perimeter is being set, changed or removed.
                m_perimeterRenderer.DestroyPerimeterModel(perimeterCellIndex.Key);

                clientCell1.RenderingSection.SetBatchesDirty(null);
                clientCell2.RenderingSection.SetBatchesDirty(null);

                if (perimeterCellIndex.Value != PerimeterType.None)
                {
                    PerimeterType oldType = PerimeterType.None;

                    // Captured before SetPerimeter so that a changed existing perimeter can be
                    // told apart from a new one, which needs only its own joint.
                    if (Perimeters.ContainsKey(perimeterCellIndex.Key))
                        oldType = Perimeters[perimeterCellIndex.Key];

                    SetPerimeter(clientCell1, clientCell2, perimeterCellIndex.Value);

                    m_perimeterRenderer.UpdatePerimeterModel(clientCell1, clientCell2);
                    m_perimeterRenderer.UpdateJoint(perimeterCellIndex.Key);

                    // if the characteristics of the perimeter changed, update this and every neighbouring perimeter's joint between the two cells
                    if (oldType != PerimeterType.None)
                        UpdatePerimeterJoints(clientCell1, clientCell2);
                }
                else
                {
                    // Removing a perimeter still refreshes the neighbouring joints that met it.
                    Perimeters.Remove(perimeterCellIndex.Key);
                    UpdatePerimeterJoints(clientCell1, clientCell2);
                }
            }

            foreach (var clientStructure in recalculateStructures)
                clientStructure.Initialise();

            // The selection is refreshed only when the selected cell was part of this update.
            if (realmState.CurrentSelection != null && updates.ContainsKey(realmState.CurrentSelection.Cell))
            {
                realmState.RefreshSelection();
            }
        }

        /// <summary>
        /// Row y sits at z = side/2 + 1.5 × side × y, and even rows are pushed right by half a
        /// width. With width 1, cell (0,0) is at (0.5, 0, 0.289) and cell (0,1) at (0, 0, 1.155).
        /// </summary>
        public Vector3 Cell2DPosition(int x, int y)
        {
            float halfCellsHeight = 0.5f * CellHeightMiddle;
            float halfCellsLengthInHeight = 0.5f * CellHeightSide;
            float posX = this.CellWidth * x;
            if (y % 2 == 0)
                posX += 0.5f * this.CellWidth;
            float posZ = halfCellsLengthInHeight + (halfCellsHeight + halfCellsLengthInHeight) * (y);
            return new Vector3(posX, 0, posZ);
        }

        /// <summary>
        /// Derives the side from the given width as the constructor does, but applies no even-row
        /// offset, so x is width × x in every row.
        /// </summary>
        public static Vector3 Cell2DPosition(float cellWidth, int x, int y)
        {
            float cellHeightSide = 0.5f * cellWidth / Mathf.Cos(Mathf.PI / 6);
            float cellHeightMiddle = cellHeightSide * 2;

            float halfCellsHeight = 0.5f * cellHeightMiddle;
            float halfCellsLengthInHeight = 0.5f * cellHeightSide;
            float posX = cellWidth * x;
            float posZ = halfCellsLengthInHeight + (halfCellsHeight + halfCellsLengthInHeight) * (y);
            return new Vector3(posX, 0, posZ);
        }

        #endregion

        #region Overrides

        protected override GridCell CreateGridCell(int x, int y, HexGrid grid)
        {
            return new ClientGridCell(x, y, (ClientHexGrid)grid);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Rebuilds one perimeter's model and marks the batches of both its cells through the first
        /// cell's rendering section.
        /// </summary>
        private void UpdatePerimeterBatch(uint key)
        {
            GridCell cell1;
            GridCell cell2;
            GetCellPairFromPerimeterIndex(key, out cell1, out cell2);
            var clientCell1 = (ClientGridCell)cell1;
            var clientCell2 = (ClientGridCell)cell2;

            m_perimeterRenderer.UpdatePerimeterModel(clientCell1, clientCell2);

            clientCell1.RenderingSection.SetBatchesDirty(cell1);
            clientCell1.RenderingSection.SetBatchesDirty(cell2);
        }

        /// <summary>
        /// For each cell that neighbours both A and B, refreshes the joints of any existing
        /// perimeters between that cell and A, and between that cell and B.
        /// </summary>
        private void UpdatePerimeterJoints(ClientGridCell cellA, ClientGridCell cellB)
        {
            foreach (var cell in cellA.Neighbours)
            {
                if (cellB.Neighbours.Contains(cell))
                {
                    uint uniqueIndex = GetUniqueIndexOfCells(cellA, cell);
                    if (Perimeters.ContainsKey(uniqueIndex))
                        m_perimeterRenderer.UpdateJoint(uniqueIndex);
                }
            }
            foreach (var cell in cellB.Neighbours)
            {
                if (cellA.Neighbours.Contains(cell))
                {
                    uint uniqueIndex = GetUniqueIndexOfCells(cellB, cell);
                    if (Perimeters.ContainsKey(uniqueIndex))
                        m_perimeterRenderer.UpdateJoint(uniqueIndex);
                }
            }
        }
        #endregion
    }
}
