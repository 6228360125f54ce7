using System;
using System.IO;
using System.Text;
using KingdomsBattle;
using Xunit;

namespace Kingdoms.Tests
{
    public class BattleTests
    {
        // The stand-in battle server's SetupBattle data: six settings lines, then name, PVP rank,
        // crest, portrait and MilitaryConfig of the left and of the right army.
        internal static readonly string[] ms_setup = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "battlesetup.txt")).Split('\n');

        /// <summary>
        /// The six settings lines are indices 0 to 5. Each side then takes five lines (name, rank,
        /// crest, portrait, config), so the left config sits at 6 + 4 = 10 and the right at 10 + 5
        /// = 15.
        /// </summary>
        internal static BattleSimulation CreateSimulation(int seed, bool isTutorial, bool isPVP, string left = null, string right = null)
        {
            return new BattleSimulation(false, seed, BattleSimulationGlobalSetup.Deserialize(ms_setup[0]), BattleSimulationChargeSetup.Deserialize(ms_setup[1]),
                BattleSimulationRangeSetup.Deserialize(ms_setup[2]), BattleSimulationAISetup.Deserialize(ms_setup[3]), BattleSystemSetup.Deserialize(ms_setup[4]),
                BattleAnimSetup.Deserialize(ms_setup[5]), left ?? ms_setup[10], right ?? ms_setup[15], null, isTutorial, 0, "Player", isPVP);
        }

        /// <summary>
        /// Builds count units of one type with IDs 1..count, placed down column 0 in rows
        /// 0..count-1, and returns them serialized for a side of CreateSimulation.
        /// </summary>
        static string Army(UnitType type, int count)
        {
            var config = new MilitaryConfig();
            for (int i = 0; i < count; i++)
            {
                config.AddUnitToAvailableUnits(new MilitaryConfig.Unit { ID = i + 1, Type = type });
                config.AddUnitToAssignedUnits(new MilitaryConfig.ArmyUnitConfig { ID = i + 1, SlotX = 0, SlotY = i });
            }
            return MilitaryConfig.Serialize(config);
        }

        /// <summary>
        /// Steps until one army is finished (at most ten minutes of battle).
        /// </summary>
        static void RunToEnd(BattleSimulation simulation)
        {
            BattlefieldModel battlefield = simulation.Battlefield;
            // 30000 steps standing for ten minutes means 50 steps per second of battle. The cap
            // keeps a battle that never ends from hanging the test.
            while (!battlefield.LeftArmy.IsFinished && !battlefield.RightArmy.IsFinished && simulation.TimestepIndex < 30000)
                simulation.Update(simulation.TimestepIndex + 1);
        }

        /// <summary>
        /// Appending the random generator's NextIndex makes one extra or missing draw show up even
        /// when every unit ends in the same state.
        /// </summary>
        static string Fingerprint(BattleSimulation simulation)
        {
            var text = new StringBuilder(simulation.ToString());
            foreach (ArmyModel army in new[] { simulation.Battlefield.LeftArmy, simulation.Battlefield.RightArmy })
                foreach (UnitModel unit in army.Units)
                    text.Append(";" + unit.UniqueID + " " + unit.CurrentState.State + " " + unit.CurrentState.FrontPosition.Serialize() + " " + unit.FightingCount + " " + unit.CurrentState.ActivePowerType);
            return text + ";" + simulation.Random.NextIndex;
        }

        [Fact]
        public void BattleSystemSetup_ReadBack_GivesSameMissionsAndUnits()
        {
            var setup = new BattleSystemSetup();
            var first = new BattleSystemSetup.MissionSetup { Name = "Raid", NameStringID = "Raid", ArmyRank = 2, Battlefield = BattlefieldType.Beach, ResourceReward = ResourceType.Gold };
            first.UnitTypes[3, 1] = UnitType.Marauders;
            first.UnitTiers[3, 1] = 1;
            var second = new BattleSystemSetup.MissionSetup { Name = "Siege", NameStringID = "Siege", ArmyRank = 5 };
            setup.Missions = new[] { first, second };
            setup.Units = new[]
            {
                new BattleSystemSetup.UnitSetup { Type = UnitType.Swordsmen, Tier = 1, Attack = 7, Unique = true, Skills = new[] { new BattleSystemSetup.UnitSetup.SkillSetup { Type = SkillType.Rally, BaseRank = 1 } } },
                new BattleSystemSetup.UnitSetup { Type = UnitType.Hunters, Source = BattleSystemSetup.SourceType.Free, RangeWeapon = RangeWeaponType.LongBow, PurchaseCost = 40 },
            };

            BattleSystemSetup read = BattleSystemSetup.Deserialize(BattleSystemSetup.Serialize(setup));

            Assert.Equal(2, read.GetMission("Raid").ArmyRank);
            Assert.Equal(BattlefieldType.Beach, read.GetMission("Raid").Battlefield);
            Assert.Equal(UnitType.Marauders, read.GetMission("Raid").UnitTypes[3, 1]);
            Assert.Equal(1, read.GetMission("Raid").UnitTiers[3, 1]);
            Assert.Equal(5, read.GetMission("Siege").ArmyRank);
            Assert.Null(read.GetMission("Unknown"));
            Assert.Equal(7, read.GetUnitSetup(UnitType.Swordsmen, 1).Attack);
            Assert.Equal(SkillType.Rally, read.GetUnitSetup(UnitType.Swordsmen, 1).Skills[0].Type);
            // Swordsmen were only set up at tier 1, so tier 0 has no entry and gives null.
            Assert.Null(read.GetUnitSetup(UnitType.Swordsmen, 0));
            Assert.Equal(RangeWeaponType.LongBow, read.GetUnitSetup(UnitType.Hunters).RangeWeapon);
            Assert.Equal(40, read.GetUnitSetup(UnitType.Hunters).PurchaseCost);
        }

        [Fact]
        public void GetUpgradeRankExperienceCost_IsNextRankCost_AndNoneAtTopRank()
        {
            // With costs {0, 100, 300}, rank 1 upgrades for the next entry, 300. Rank 2 is the
            // last, so there is nothing to buy and the result is -1.
            var setup = new BattleSystemSetup { RankExperienceCost = new[] { 0, 100, 300 } };

            Assert.Equal(300, setup.GetUpgradeRankExperienceCost(1));
            Assert.Equal(-1, setup.GetUpgradeRankExperienceCost(2));
        }

        [Fact]
        public void Fixed32_ArithmeticAndSerializeRoundTrip()
        {
            Fixed32 a = (Fixed32)(-12.3456f);
            string text = a.Serialize();

            Assert.Equal(a, Fixed32.Deserialize(text));
            // Orders are split on spaces (see the ArmiesWaitTime order), so a serialized value
            // must hold no space. The underscore and comma checks add further separators the text
            // may not hold.
            Assert.DoesNotContain(" ", text);
            Assert.DoesNotContain("_", text);
            Assert.DoesNotContain(",", text);
            // 3 / 2 must keep the 1.5, or multiplying by 2 would give 2 instead of 3.
            Assert.Equal((Fixed32)3, (Fixed32)3 / 2 * 2);
            // The cast drops the fraction toward zero: -12.3456 gives -12, not -13.
            Assert.Equal(-12, (int)a);
            Assert.Equal((Fixed32)4, Fixed32.Sqrt(16));
            Assert.True(Fixed32.Abs(Fixed32.Sin(Fixed32.Deg2Rad * 90) - Fixed32.One) < (Fixed32)0.001f);
            Assert.True(Fixed32.Abs(Fixed32.Cos(Fixed32.Deg2Rad * 180) + Fixed32.One) < (Fixed32)0.001f);
            // Atan2(-1, -1) lies at -135 degrees, so adding 135 should leave almost nothing.
            Assert.True(Fixed32.Abs(Fixed32.Rad2Deg * Fixed32.Atan2(-1, -1) + 135) < (Fixed32)0.1f);
        }

        [Fact]
        public void Simulation_RunsToAFinishedArmy_TheSameForTheSameSeed()
        {
            BattleSimulation first = CreateSimulation(7, false, false);
            BattleSimulation second = CreateSimulation(7, false, false);

            RunToEnd(first);
            RunToEnd(second);

            Assert.True(first.Battlefield.LeftArmy.IsFinished || first.Battlefield.RightArmy.IsFinished);
            Assert.True(first.TimestepIndex < 30000);
            // Same seed, same steps: the step count, the winner and the full fingerprint must all
            // match.
            Assert.Equal(first.TimestepIndex, second.TimestepIndex);
            Assert.Equal(first.Battlefield.LeftArmy.IsFinished, second.Battlefield.LeftArmy.IsFinished);
            Assert.Equal(Fingerprint(first), Fingerprint(second));
        }

        [Fact]
        public void Orders_ReachTheirModelCalls()
        {
            BattleSimulation simulation = CreateSimulation(3, true, false);
            BattlefieldModel battlefield = simulation.Battlefield;
            ArmyModel left = battlefield.LeftArmy;

            // Orders are given before any step has run. Each assertion below checks the model call
            // its order should reach.
            simulation.ExecuteOrder("ChangeSlot 0 1 1", true);
            simulation.ExecuteOrder("StartActiveSkill 1", true);
            simulation.ExecuteOrder("Taunt 2 100", true);
            simulation.ExecuteOrder("EnableAIPlayers False", true);
            Assert.Equal(1, left.GetUnit(0).CurrentState.X);
            Assert.True(left.GetUnit(0).CurrentState.InSlotChange);
            Assert.True(left.GetUnit(1).HasActiveActiveSkill);
            Assert.Same(battlefield.GetUnit(100), left.GetUnit(2).CurrentState.Enemy);
            Assert.EndsWith("False", simulation.ToString());

            // The power, artillery and range orders come only after 1000 steps of battle.
            simulation.Update(1000);
            simulation.ExecuteOrder("Power " + (int)PowerType.SlayThemAll, true);
            simulation.ExecuteOrder("FireArtillery 50 " + new Vector2D(20, 0).Serialize(), true);
            simulation.ExecuteOrder("RangeAttack 3 102", true);
            Assert.Equal(PowerType.SlayThemAll, left.GetUnit(5).CurrentState.ActivePowerType);
            Assert.Single(left.GetArtillery(50).CurrentState.ActiveProjectileIDs);
            Assert.Same(battlefield.GetUnit(102), left.GetUnit(3).CurrentState.RangeEnemy);
            // A target of -1 clears the range enemy.
            simulation.ExecuteOrder("RangeAttack 3 -1", true);
            Assert.Null(left.GetUnit(3).CurrentState.RangeEnemy);

            simulation.ExecuteOrder("ArmiesWaitTime " + ((Fixed32)5).Serialize(), true);
            Assert.True(battlefield.IsWaiting);

            BattleSimulation melee = CreateSimulation(3, false, true, Army(UnitType.Swordsmen, 3), Army(UnitType.Marauders, 3));
            while (!melee.Battlefield.LeftArmy.GetUnit(0).IsCharging && melee.TimestepIndex < 5000) melee.Update(melee.TimestepIndex + 1);
            melee.ExecuteOrder("ChargeBoost 0", true);
            Assert.True(melee.Battlefield.LeftArmy.GetUnit(0).CurrentState.ChargeBoostUsed);
        }

        [Fact]
        public void ProcessPastOrder_ReplaysToTheStateOfTheOrderPlayedInTime()
        {
            const string order = "ChangeSlot 0 1 1";
            BattleSimulation inTime = CreateSimulation(11, false, true);
            inTime.Update(300);
            inTime.ExecuteOrder(order, true);
            inTime.Update(1500);

            BattleSimulation late = CreateSimulation(11, false, true);
            // The state is saved at step 0, so the order stamped 300 can be replayed from there
            // once the battle has reached 1500.
            late.SaveState();
            late.Update(1500);
            late.ProcessPastOrder(new BattleOrder { LeftSide = true, TimeStamp = 300, Description = order });

            // After the replay the simulation is back at step 1500, and the fingerprint must match
            // the one where the order was given on time.
            Assert.Equal(1500, late.TimestepIndex);
            Assert.Equal(Fingerprint(inTime), Fingerprint(late));
        }

        [Fact]
        public void ChangeSlot_PutsTheUnitsOnTheirNewSlotsFronts()
        {
            BattleSimulation simulation = CreateSimulation(5, false, false);
            ArmyModel left = simulation.Battlefield.LeftArmy;
            UnitModel swordsmen = left.GetUnit(1), hunters = left.GetUnit(3);

            // Moves unit 1 to slot (1, 0). The hunters must end at the front of slot (0, 1) with
            // no slot change of their own, within 0.01.
            simulation.ExecuteOrder("ChangeSlot 1 1 0", true);
            while (swordsmen.CurrentState.InSlotChange && simulation.TimestepIndex < 1000) simulation.Update(simulation.TimestepIndex + 1);

            Assert.False(hunters.CurrentState.InSlotChange);
            Assert.True((left.GetSlotFrontPosition(1, 0) - swordsmen.CurrentState.FrontPosition).Magnitude < (Fixed32)0.01f);
            Assert.True((left.GetSlotFrontPosition(0, 1) - hunters.CurrentState.FrontPosition).Magnitude < (Fixed32)0.01f);
        }
    }
}
