using System;
using System.IO;
using KingdomsRealm;
using Xunit;

namespace Kingdoms.Tests
{
    /// <summary>
    /// The shared realm logic: timed cell actions, quest objectives and the action evaluator.
    /// </summary>
    public class RealmTests
    {
        [Fact]
        public void CellActionReadBackFromItsTextKeepsTypeCellsTimerPauseAndChild()
        {
            var realm = new TestRealm();
            // A rushed collection of (3, 4) by the collector at (4, 4): a quarter left of 400 s,
            // paused, with a decay of (3, 4) waiting under it.
            var text = "3 4 4 4 True Single 0.25 400 5 0 Decay 3 4 -1 -1 False Recurring 0.5 60 0 0 None";
            var action = new CellAction(realm, CellActionType.Collecting, new StringReader(text), false);

            var reader = new StringReader(action.Serialize(false));
            var type = (CellActionType)Enum.Parse(typeof(CellActionType), ParsingHelpers.ReadWord(reader));
            var copy = new CellAction(realm, type, reader, false);

            Assert.Equal(CellActionType.Collecting, copy.CellActionType);
            Assert.Same(realm.Grid.GetCell(3, 4), copy.TargetCell);
            Assert.Same(realm.Grid.GetCell(4, 4), copy.SourceCell);
            Assert.True(copy.Rushed);
            Assert.Equal(100f, copy.TimeRemaining);
            Assert.Equal(0.75f, copy.Progress);
            Assert.True(copy.IsPaused);
            Assert.Equal(CellActionType.Decay, copy.ChildAction.CellActionType);
            Assert.Null(copy.ChildAction.SourceCell);
            Assert.Equal(TimerType.Recurring, copy.ChildAction.TimerType);
            Assert.False(copy.ChildAction.IsPaused);
            Assert.Equal(action.SerializeWithoutTimer(), copy.SerializeWithoutTimer());
        }

        [Fact]
        public void CellActionInvolvesItsTargetAndSourceCellsOnly()
        {
            var realm = new TestRealm();
            var action = new CellAction(realm, CellActionType.Extracting, new StringReader("3 4 4 4 False Single 1 30 0 0 None"), false);

            Assert.True(action.InvolvesCell(realm.Grid.GetCell(3, 4)));
            Assert.True(action.InvolvesCell(realm.Grid.GetCell(4, 4)));
            Assert.False(action.InvolvesCell(realm.Grid.GetCell(5, 4)));
        }

        [Fact]
        public void MainQuestLineObjectiveCountsRewardsUntilItsTarget()
        {
            // "Obtain 250 silver from battle rewards".
            var objective = QuestObjectivesOf("Realm_Level14_Quest3")[0];
            var state = new ActiveQuestObjective(objective, null, 0);
            var stats = new BattleStatsTracker();

            Assert.Equal(QuestObjectiveType.ObtainBattleRewards, state.Type);
            Assert.False(objective.HandleGameAction(new GameActionBattleRewardsObtained(stats, Reward(ResourceType.Silver, 100)), null, state, null));
            Assert.False(objective.HandleGameAction(new GameActionBattleRewardsObtained(stats, Reward(ResourceType.Food, 500)), null, state, null));
            Assert.Equal(100, state.Counter);
            Assert.True(objective.HandleGameAction(new GameActionBattleRewardsObtained(stats, Reward(ResourceType.Silver, 200)), null, state, null));
            Assert.Equal(250, state.Counter);
        }

        [Fact]
        public void ConstructObjectiveCompletesOnlyOnItsOwnBuilding()
        {
            // "Build a harbour".
            var objective = QuestObjectivesOf("Realm_Level16_Quest1")[0];
            var state = new ActiveQuestObjective(objective, null, 0);

            Assert.False(objective.HandleGameAction(new GameActionConstructionComplete(GridCellType.Farm, 3, 4, 1), null, state, null));
            Assert.True(objective.HandleGameAction(new GameActionConstructionComplete(GridCellType.Harbour, 3, 4, 1), null, state, null));
            Assert.Equal(1, state.Counter);
        }

        [Fact]
        public void EvaluatorRefusesAConstructionTheRealmCannotAffordAndNamesTheError()
        {
            var realm = new TestRealm();

            var result = PlayerActionEvaluator.EvaluateConstructionAction(realm, realm.Grid.GetCell(3, 4), GridCellType.Farm);

            Assert.True(result.Capable);
            Assert.False(result.CanPerform);
            Assert.Equal(LocalizedStringID.Cost_Message_InsufficientFunds_extended + ":" + realm.CreateCostString(realm.FarmCost), result.FirstError);
        }

        [Fact]
        public void EvaluatorCallsACellOfTheSoftLockedEdgeIncapable()
        {
            var realm = new TestRealm();
            realm.SetPlayerResource(ResourceType.Wood, 1000);

            // Row 2 is at best soft-locked.
            var result = PlayerActionEvaluator.EvaluateConstructionAction(realm, realm.Grid.GetCell(3, 2), GridCellType.Farm);

            Assert.False(result.Capable);
            Assert.False(result.CanPerform);
            Assert.Equal("Incapable", result.FirstError);
        }

        private static QuestObjective[] QuestObjectivesOf(string title)
        {
            return Array.Find(MainQuestLineObjectiveSets.ObjectivesSets, s => s.TitleLabel == title).Objectives;
        }

        private static BattleReward Reward(ResourceType type, int amount)
        {
            return new BattleReward { Type1 = type, Amount1 = amount, Type2 = ResourceType.Count };
        }

        /// <summary>
        /// A realm of 8 × 8 grass cells in one open region, with no resources. What the tests do
        /// not reach answers with defaults; errors are "label:data".
        /// </summary>
        private class TestRealm : RealmState
        {
            public readonly TestGrid Grid;
            public readonly ConstructionCost FarmCost = new ConstructionCost { Wood = 20 };

            public TestRealm()
            {
                m_regionGrid = new TestRegionGrid();
                Grid = new TestGrid(m_regionGrid) { RealmState = this };
                m_gatedContent = new TestGatedContent(this);
            }

            public override string FormatPlayerActionError(PlayerActionEvaluator actionEvaluator, LocalizedStringID label, params object[] data)
            {
                return label + ":" + string.Join(",", data);
            }

            public override ConstructionCost GetConstructionCost(GridCellType cellType) { return cellType == GridCellType.Farm ? FarmCost : new ConstructionCost(); }
            public override HexGrid HexGrid { get { return Grid; } }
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

        private class TestRegionGrid : RegionGrid
        {
            public TestRegionGrid() : base(8, 8, 1, 1)
            {
                Regions[0] = new Region(0, 0, true);
            }
        }

        private class TestGrid : HexGrid
        {
            public TestGrid(RegionGrid regionGrid) : base(8, 8, regionGrid)
            {
            }

            protected override GridCell CreateGridCell(int x, int y, HexGrid grid)
            {
                return new TestCell(x, y, grid);
            }
        }

        private class TestCell : GridCell
        {
            public TestCell(int x, int y, HexGrid grid) : base(x, y, grid, grid.RegionGrid.GetRegionFromCellCoordinates(x, y))
            {
                CellType = GridCellType.Grass;
            }

            public override bool CanChangeToByPlayer(GridCellType changeType, RealmState realmState, int direction = 0)
            {
                return false;
            }
        }

        private class TestGatedContent : GatedContent
        {
            public TestGatedContent(RealmState realmState) : base(realmState)
            {
            }
        }
    }
}
