/*
 * Tests shared realm logic against TestRealm or the shipped main quest line data. The cell action
 * tests build actions from their text form, and one writes an action back out and reads it again
 * to check the round trip. The quest tests feed game actions to an objective and read its progress
 * from the ActiveQuestObjective counter. The evaluator tests check the Capable, CanPerform and
 * FirstError results for a construction.
 */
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
            // The action's own type is passed in rather than read from the text, while its child's
            // type word "Decay" appears inside the text. The remaining fraction 0.25 of 400 s
            // gives 100 s left and a progress of 0.75. A source of -1 -1 leaves the child with no
            // source cell.
            var action = new CellAction(realm, CellActionType.Collecting, new StringReader(text), false);

            var reader = new StringReader(action.Serialize(false));
            // The serialized text begins with the type word, which the CellAction constructor does
            // not read, so it is parsed here first.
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
            // Compares the full text apart from the timer; the timer values are checked one by one
            // above.
            Assert.Equal(action.SerializeWithoutTimer(), copy.SerializeWithoutTimer());
        }

        [Fact]
        public void CellActionInvolvesItsTargetAndSourceCellsOnly()
        {
            var realm = new TestRealm();
            // Target (3, 4), source (4, 4); the neighbouring cell (5, 4) is neither.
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
            // 100 silver gives a counter of 100 and no completion. The 500 food is ignored.
            // Another 200 silver stops the counter at the target of 250 instead of 300, and the
            // call returns true.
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

            // A finished farm leaves the objective open; only a finished harbour completes it,
            // with a counter of 1.
            Assert.False(objective.HandleGameAction(new GameActionConstructionComplete(GridCellType.Farm, 3, 4, 1), null, state, null));
            Assert.True(objective.HandleGameAction(new GameActionConstructionComplete(GridCellType.Harbour, 3, 4, 1), null, state, null));
            Assert.Equal(1, state.Counter);
        }

        [Fact]
        public void EvaluatorRefusesAConstructionTheRealmCannotAffordAndNamesTheError()
        {
            // No resources are set on this realm, so the 20-wood farm cannot be paid for.
            var realm = new TestRealm();

            var result = PlayerActionEvaluator.EvaluateConstructionAction(realm, realm.Grid.GetCell(3, 4), GridCellType.Farm);

            Assert.True(result.Capable);
            Assert.False(result.CanPerform);
            // The first error goes through TestRealm.FormatPlayerActionError, which gives the
            // label, a colon, then the cost string.
            Assert.Equal(LocalizedStringID.Cost_Message_InsufficientFunds_extended + ":" + realm.CreateCostString(realm.FarmCost), result.FirstError);
        }

        [Fact]
        public void EvaluatorCallsACellOfTheSoftLockedEdgeIncapable()
        {
            var realm = new TestRealm();
            // 1000 wood covers the 20-wood farm, so the refusal comes from the cell's row and not
            // from the cost.
            realm.SetPlayerResource(ResourceType.Wood, 1000);

            // Row 2 is at best soft-locked.
            var result = PlayerActionEvaluator.EvaluateConstructionAction(realm, realm.Grid.GetCell(3, 2), GridCellType.Farm);

            Assert.False(result.Capable);
            Assert.False(result.CanPerform);
            // This error is the bare word "Incapable", not the label:data form that
            // FormatPlayerActionError produces.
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
    }
}
