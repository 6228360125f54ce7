/*
 * Builds a standalone realm state for the shared-logic tests, with no client code involved.
 * TestRealm makes a TestRegionGrid holding one region and a TestGrid over it. The grid's cells are
 * TestCells of grass type, and the realm also makes a gated content over itself. The grid is given
 * the realm as its RealmState, so code that starts from a cell can reach the realm. Errors are
 * formatted as plain "label:data" strings that tests can compare directly, and farms are the only
 * cell type with a set construction cost.
 */
using KingdomsRealm;

namespace Kingdoms.Tests
{
    /// <summary>
    /// A realm of 8 × 8 grass cells in one open region, with no resources. What the tests do
    /// not reach answers with defaults; errors are "label:data".
    /// </summary>
    internal class TestRealm : RealmState
    {
        /// <summary>
        /// Typed as TestGrid so tests can call GetCell on the concrete grid; HexGrid returns this
        /// same object.
        /// </summary>
        public readonly TestGrid Grid;
        /// <summary>
        /// A single shared instance, so the evaluator test can build the expected error text from
        /// realm.CreateCostString(realm.FarmCost).
        /// </summary>
        public readonly ConstructionCost FarmCost = new ConstructionCost { Wood = 20 };

        public TestRealm()
        {
            // Must come before the grid: each TestCell constructor looks up its region through
            // grid.RegionGrid, which would not exist yet otherwise.
            m_regionGrid = new TestRegionGrid();
            // The initializer runs after the HexGrid constructor, so the realm is attached once
            // the cells already exist.
            Grid = new TestGrid(m_regionGrid) { RealmState = this };
            m_gatedContent = new TestGatedContent(this);
        }

        /// <summary>
        /// The label's string form, a colon, then the data joined by commas; for example, a label
        /// with the data "a" and "b" gives "label:a,b", and a label with no data gives "label:".
        /// </summary>
        public override string FormatPlayerActionError(PlayerActionEvaluator actionEvaluator, LocalizedStringID label, params object[] data)
        {
            return label + ":" + string.Join(",", data);
        }

        /// <summary>
        /// Farm returns the shared FarmCost; every other cell type gets a new default
        /// ConstructionCost.
        /// </summary>
        public override ConstructionCost GetConstructionCost(GridCellType cellType) { return cellType == GridCellType.Farm ? FarmCost : new ConstructionCost(); }
        public override HexGrid HexGrid { get { return Grid; } }
        /// <summary>
        /// The remaining members answer null, zero, false, None or empty arrays, so code that
        /// reaches them finds no setup data.
        /// </summary>
        public override SystemManagerSetup GetSystemManagerSetup(SystemManagerType managerType) { return null; }
        public override StructureSetup GetStructureSetup(GridCellType cellType) { return null; }
        public override MobileSetup GetMobileSetup(MobileType mobileType) { return null; }
        public override float GameTime { get { return 0f; } }
        public override BattleSystemSetup BattleSystemSettings { get { return null; } }
        public override int MinCitySpacing { get { return 0; } }
        public override int MaxCityMarkets { get { return 0; } }
        public override int MaxCityRange(int tier) { return 0; }
        public override int MaxCitySize(int tier) { return 0; }
        public override int MaxCityWalls(int tier) { return 0; }
        public override int MaxCityWorkers(int tier) { return 0; }
        protected override int[] MarketCountExchangeRates { get { return new int[0]; } }
        protected override int[] MarketCountGoldExchangeRates { get { return new int[0]; } }
        public override BattleSystemSetup.QuestSetup[] BattleQuestsSetup { get { return new BattleSystemSetup.QuestSetup[0]; } }
        public override BattleSystemSetup.SeasonModifiersSetup SeasonModifiersSetup { get { return null; } }
        public override BattleSystemSetup.MissionSetup GetMissionSetup(string missionName) { return null; }
        public override bool CellHasCollectablePickups(GridCell cell) { return false; }
        public override ResourceType CollectablePickupsType(GridCell cell) { return ResourceType.None; }
        public override bool IsWaterSource(GridCell cell) { return false; }
        public override bool IsTemporaryWaterSource(GridCell cell) { return false; }
        public override int GetSpeedupCost(int remainingSeconds) { return 0; }
        public override int GetHealingSpeedupCost(int remainingSeconds) { return 0; }
        public override int GetConstructionSeconds(GridCellType cellType, int tier) { return 0; }
        public override ConstructionCost GetConstructionCost(MobileType cellType) { return new ConstructionCost(); }
        public override ConstructionCost GetUpgradeCost(GridCellType cellType, int tier) { return new ConstructionCost(); }
        public override float GetDemolishTimeFactor(bool ruined) { return 0f; }
        public override int FullSkilledWorkersBonusPercent(GridCellType cellType) { return 0; }
        public override int GetGoldCost(GoldCostType costType) { return 0; }
        public override int CompletedBattleQuestsCount { get { return 0; } }
        public override BattleSystemSetup.MasterDetails MasterTypeDetails(MasterType type) { return null; }
        public override bool CellHasHuntingPrey(GridCell cell) { return false; }
        public override SharedHuntingPrey HuntingPrey { get { return null; } }
        public override int StructureCollectionRange(GridCellType cellType, int tier) { return 0; }
    }

    internal class TestRegionGrid : RegionGrid
    {
        /// <summary>
        /// 8 × 8 cells in a 1 × 1 region layout, so index 0 is the only region.
        /// </summary>
        public TestRegionGrid() : base(8, 8, 1, 1)
        {
            Regions[0] = new Region(0, 0, true);
        }
    }

    internal class TestGrid : HexGrid
    {
        public TestGrid(RegionGrid regionGrid) : base(8, 8, regionGrid)
        {
        }

        /// <summary>
        /// The base grid's factory hook: every cell this grid creates is a grass TestCell.
        /// </summary>
        protected override GridCell CreateGridCell(int x, int y, HexGrid grid)
        {
            return new TestCell(x, y, grid);
        }
    }

    internal class TestCell : GridCell
    {
        /// <summary>
        /// The region is looked up from the cell's own coordinates through the grid's region grid.
        /// </summary>
        public TestCell(int x, int y, HexGrid grid) : base(x, y, grid, grid.RegionGrid.GetRegionFromCellCoordinates(x, y))
        {
            CellType = GridCellType.Grass;
        }

        /// <summary>
        /// Refuses every change the player asks for, whatever the type or direction.
        /// </summary>
        public override bool CanChangeToByPlayer(GridCellType changeType, RealmState realmState, int direction = 0)
        {
            return false;
        }
    }

    /// <summary>
    /// Adds nothing to GatedContent; it only passes the realm through, so TestRealm can fill
    /// m_gatedContent.
    /// </summary>
    internal class TestGatedContent : GatedContent
    {
        public TestGatedContent(RealmState realmState) : base(realmState)
        {
        }
    }
}
