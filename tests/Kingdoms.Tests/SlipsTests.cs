using KingdomsBattle;
using KingdomsRealm;
using Xunit;

namespace Kingdoms.Tests
{
    /// <summary>
    /// Slips of the first commit that gave a wrong result, mended in place.
    /// </summary>
    public class SlipsTests
    {
        [Fact]
        public void AWinCountsOnlyTheVictoryOfItsOwnDifficulty()
        {
            BattleSimulation simulation = BattleTests.CreateSimulation(7, false, false);
            MilitaryConfig config = simulation.GetMilitaryConfig(true);
            BattleSystemSetup settings = BattleSystemSetup.Deserialize(BattleTests.ms_setup[4]);

            ArmyExperience challenging = BattleStats.CalculateExperience(true, false, false, DifficultyType.Challenging, config,
                simulation.Battlefield.LeftArmy, 0, 0, false, false, false, 1, settings);
            ArmyExperience brutal = BattleStats.CalculateExperience(true, false, false, DifficultyType.Brutal, config,
                simulation.Battlefield.LeftArmy, 0, 0, false, false, false, 1, settings);

            Assert.Equal(1, challenging.ExperienceCounts[(int)ExperienceType.MediumVictory]);
            Assert.Equal(0, challenging.ExperienceCounts[(int)ExperienceType.HardVictory]);
            Assert.Equal(0, brutal.ExperienceCounts[(int)ExperienceType.MediumVictory]);
            Assert.Equal(1, brutal.ExperienceCounts[(int)ExperienceType.HardVictory]);
        }

        [Fact]
        public void AUnitOfRankObjectiveReadsTheRankThatARankUpgradeRaises()
        {
            var realm = new UnitRealm();
            var unit = new MilitaryConfig.Unit { Type = UnitType.Swordsmen, TierIndex = 0 };
            realm.MilitaryConfig.AddUnitToAvailableUnits(unit);
            var objective = new QuestObjectiveHaveUnitOfRank("", 1);
            var state = new ActiveQuestObjective(objective, null, 0);

            Assert.False(objective.HandleGameAction(new GameActionUnitRankUpgrade(), realm, state, null));
            unit.RankIndex = 1;
            Assert.True(objective.HandleGameAction(new GameActionUnitRankUpgrade(), realm, state, null));
        }

        private class UnitRealm : TestRealm
        {
            public UnitRealm()
            {
                MilitaryConfig = new MilitaryConfig();
            }
        }
    }
}
