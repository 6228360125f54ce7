/*
 * Tests of terrain and region geometry: each terrain test builds a 4 x 4 TerrainMasterGrid and
 * reads cell polygons back through a cell taken from a separate 4 x 4 HexGrid made by Cells. The
 * region tests feed a ClientRegionGrid text whose leading number matches the open count they then
 * expect. Each test then checks the resulting open count, flags and bounds, or the outline.
 */
using System.Collections.Generic;
using System.IO;
using KingdomsClient;
using KingdomsRealm;
using UnityEngine;
using Xunit;

namespace Kingdoms.Tests
{
    /// <summary>
    /// The realm world's geometry: the hexagonal terrain grid and the region grid.
    /// </summary>
    public class WorldTests
    {
        // Cells 20 wide with 3-unit borders: the flat top's apothem is 20 / 2 - 3 = 7.
        const float TotalWidth = 20f;
        const float BorderWidth = 3f;
        /// <summary>
        /// Displacing a cell by 2 puts its corners at 2 * 5 = 10, the height the river test starts
        /// from.
        /// </summary>
        const float LevelHeight = 5f;

        [Fact]
        public void GeneratedGridGivesACellAFlatTopOfTheSizesItWasGiven()
        {
            var grid = new TerrainMasterGrid();
            grid.GenerateGrid(4, 4, 3, BorderWidth, TotalWidth, LevelHeight);

            List<Vector3> polygon = grid.GetPolygonFromCell(Cells(4, 4).GetCell(1, 2));

            // Row 2 is even, so it is shifted half a cell right; rows are 1.5 sides apart.
            float side = TotalWidth / Mathf.Sqrt(3f);
            // For cell (1, 2): x = 20 * 1 + 10 = 30; side is about 11.547, so z = 5.774 + 1.5 *
            // 11.547 * 2, about 40.41.
            var centre = new Vector3(TotalWidth * 1 + TotalWidth / 2, 0f, side / 2 + 1.5f * side * 2);
            Assert.Equal(6, polygon.Count);
            for (int i = 0; i < 6; i++)
            {
                Vector3 edgeMiddle = (polygon[i] + polygon[(i + 1) % 6]) / 2;
                // Each edge's midpoint lies at the apothem, 20 / 2 - 3 = 7, from the centre, to
                // three decimals.
                Assert.Equal(TotalWidth / 2 - BorderWidth, Vector3.Distance(edgeMiddle, centre), 3);
                // Each corner lies at the apothem over cos 30°: 7 / 0.866, about 8.083.
                Assert.Equal((TotalWidth / 2 - BorderWidth) / Mathf.Cos(Mathf.PI / 6), Vector3.Distance(polygon[i], centre), 3);
                Assert.Equal(0f, polygon[i].y);
            }
        }

        [Fact]
        public void DisplacingACellRaisesItsTopAndLeavesItsNeighbourDown()
        {
            var cells = Cells(4, 4);
            var grid = new TerrainMasterGrid();
            grid.GenerateGrid(4, 4, 3, BorderWidth, TotalWidth, LevelHeight);

            grid.Displace(1, 2, TerrainTriangle.DisplacementType.Power, 2);

            Assert.All(grid.GetPolygonFromCell(cells.GetCell(1, 2)), corner => Assert.Equal(2 * LevelHeight, corner.y));
            // Cell (2, 2) is the east neighbour in the same row; its corners staying at 0 shows
            // the displacement moves only the displaced cell's top.
            Assert.All(grid.GetPolygonFromCell(cells.GetCell(2, 2)), corner => Assert.Equal(0f, corner.y));
        }

        [Fact]
        public void ARiverSinksTheTwoCornersAcrossItsBanksByHalfALevel()
        {
            var cells = Cells(4, 4);
            var grid = new TerrainMasterGrid();
            grid.GenerateGrid(4, 4, 3, BorderWidth, TotalWidth, LevelHeight);
            grid.Displace(1, 2, TerrainTriangle.DisplacementType.Power, 2);

            // Banks east and west: the bed runs through corners 2 (north) and 5 (south).
            grid.MakeRiver(1, 2, 0, 0, false);
            // The polygon is read only after UpdateBuffers, both here and after the undo, so each
            // reading follows a buffer update.
            grid.UpdateBuffers(1, 2);
            List<Vector3> river = grid.GetPolygonFromCell(cells.GetCell(1, 2));
            grid.UndoRiver(1, 2);
            grid.UpdateBuffers(1, 2);

            // The bed corners sit at 10 - 5 / 2 = 7.5; the four bank corners keep the displaced
            // height of 10.
            Assert.Equal(new[] { 10f, 10f, 7.5f, 10f, 10f, 7.5f }, river.ConvertAll(corner => corner.y));
            // After UndoRiver and another update, all six corners are back at 10.
            Assert.All(grid.GetPolygonFromCell(cells.GetCell(1, 2)), corner => Assert.Equal(10f, corner.y));
        }

        [Fact]
        public void OpeningARegionReadFromTextCountsItAndWidensTheOpenWorld()
        {
            // Two regions of 4 x 4 cells side by side.
            var regions = new ClientRegionGrid(TotalWidth, 4, 4, 2, 1);
            regions.Deserialize(new StringReader("1 0"));
            Assert.Equal(1, regions.OpenCount);
            Assert.True(regions.Dirty);
            Assert.False(regions.HasExpanded);
            // One open region of 4 cells, each 20 wide, gives an open width of 80.
            Assert.Equal(4 * TotalWidth, regions.OpenWorldBounds.width, 3);

            // Cleared so the next assertion on Dirty proves the second read set it again.
            regions.Dirty = false;
            regions.Deserialize(new StringReader("2 0 1"));

            Assert.Equal(2, regions.OpenCount);
            Assert.True(regions.Dirty);
            Assert.True(regions.HasExpanded);
            Assert.Equal(8 * TotalWidth, regions.OpenWorldBounds.width, 3);
            // Four rows spaced 20 * √3 / 2 apart give a height of about 69.28.
            Assert.Equal(4 * TotalWidth * Mathf.Sqrt(3f) / 2, regions.OpenWorldBounds.height, 3);
            // The region at X = 1 is the one opened by the second read.
            Assert.Equal(1, regions.GetLastOpenRegion().X);
        }

        [Fact]
        public void OutlineOfTwoOpenRegionsLeavesOutTheirSharedEdge()
        {
            // The grid holds 2 x 2 regions, but the text opens only two of them.
            var regions = new ClientRegionGrid(TotalWidth, 4, 4, 2, 2);
            regions.Deserialize(new StringReader("2 0 1"));

            List<Vector3> outline = regions.OpenRegionPolygon;

            // The region corners at cells x 0, 4, 8 and rows 0, 4: the shared edge from (4, 0)
            // to (4, 4) is no outline edge, so each corner is passed once.
            Assert.Equal(6, outline.Count);
            foreach (int x in new[] { 0, 4, 8 })
            {
                // Each region corner is compared with the cell position at its cell coordinates, 4
                // cells per region side.
                Assert.Contains(ClientHexGrid.Cell2DPosition(TotalWidth, x, 0), outline);
                Assert.Contains(ClientHexGrid.Cell2DPosition(TotalWidth, x, 4), outline);
            }
        }

        /// <summary>
        /// Builds a one-region grid of the terrain's size, used only to supply GridCell objects for
        /// polygon lookups.
        /// </summary>
        static HexGrid Cells(int countX, int countY)
        {
            return new TestGrid(countX, countY, new ClientRegionGrid(TotalWidth, countX, countY, 1, 1));
        }

        private class TestGrid : HexGrid
        {
            public TestGrid(int countX, int countY, RegionGrid regionGrid) : base(countX, countY, regionGrid)
            {
            }

            protected override GridCell CreateGridCell(int x, int y, HexGrid grid)
            {
                return new TestCell(x, y, grid);
            }
        }

        private class TestCell : GridCell
        {
            /// <summary>
            /// Each cell gets its region from the grid's RegionGrid by its cell coordinates.
            /// </summary>
            public TestCell(int x, int y, HexGrid grid) : base(x, y, grid, grid.RegionGrid.GetRegionFromCellCoordinates(x, y))
            {
            }

            public override bool CanChangeToByPlayer(GridCellType changeType, RealmState realmState, int direction = 0)
            {
                // Player changes are refused for every change type.
                return false;
            }
        }
    }
}
