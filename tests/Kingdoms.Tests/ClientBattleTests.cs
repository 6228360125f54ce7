using System;
using System.IO;
using System.Text;
using KingdomsBattle;
using KingdomsClient;
using Xunit;

namespace Kingdoms.Tests
{
    public class ClientBattleTests
    {
        // The stand-in battle server's SetupBattle data (six settings lines, then both sides).
        static readonly string[] ms_setup = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "battlesetup.txt")).Split('\n');

        static BattleSimulation CreatePvPSimulation()
        {
            return new BattleSimulation(false, 7, BattleSimulationGlobalSetup.Deserialize(ms_setup[0]), BattleSimulationChargeSetup.Deserialize(ms_setup[1]),
                BattleSimulationRangeSetup.Deserialize(ms_setup[2]), BattleSimulationAISetup.Deserialize(ms_setup[3]), BattleSystemSetup.Deserialize(ms_setup[4]),
                BattleAnimSetup.Deserialize(ms_setup[5]), ms_setup[10], ms_setup[15], null, false, 0, "Player", true);
        }

        static string Fingerprint(BattleSimulation simulation)
        {
            var text = new StringBuilder(simulation.ToString());
            foreach (ArmyModel army in new[] { simulation.Battlefield.LeftArmy, simulation.Battlefield.RightArmy })
                foreach (UnitModel unit in army.Units)
                    text.Append(";" + unit.UniqueID + " " + unit.CurrentState.X + " " + unit.CurrentState.Y + " " + unit.CurrentState.State + " "
                        + unit.CurrentState.FrontPosition.Serialize() + " " + unit.FightingCount + " " + unit.CurrentState.ActivePowerType);
            return text + ";" + simulation.Random.NextIndex;
        }

        // The play the server's timesteps describe: the swap at step 60, the power at step 120.
        static string OrderedPlay(int toStep)
        {
            BattleSimulation simulation = CreatePvPSimulation();
            simulation.Update(60);
            simulation.ExecuteOrder("ChangeSlot 1 0 0", true);
            simulation.Update(120);
            simulation.ExecuteOrder("Power 6", true);
            simulation.Update(toStep);
            return Fingerprint(simulation);
        }

        [Fact]
        public void PvPServerOrders_OutOfTimestepOrder_GiveTheOrderedPlay()
        {
            BattleSimulation simulation = CreatePvPSimulation();
            var orders = new ClientBattleBattlePhase.ServerOrderTimeline(simulation, 100);
            simulation.Update(150, orders.OnTimestep);

            // One server message, its two BattleOrder records later step first (both already past).
            var message = new StringReader("120\nTrue\nPower 6\n60\nTrue\nChangeSlot 1 0 0\n");
            orders.Receive(ClientBattleBattlePhase.ServerOrderTimeline.ReadOrder(message));
            orders.Receive(ClientBattleBattlePhase.ServerOrderTimeline.ReadOrder(message));

            Assert.True(orders.ApplyReceivedOrders());
            Assert.Equal(150, simulation.TimestepIndex);
            Assert.Equal(OrderedPlay(150), Fingerprint(simulation));
            Assert.NotEqual(Fingerprint(CreatePvPSimulationAt(150)), Fingerprint(simulation));
        }

        [Fact]
        public void PvPServerOrder_ForAStepNotYetRun_WaitsForThatStep()
        {
            BattleSimulation simulation = CreatePvPSimulation();
            var orders = new ClientBattleBattlePhase.ServerOrderTimeline(simulation, 100);
            simulation.Update(40, orders.OnTimestep);

            orders.Receive(new BattleOrder { TimeStamp = 60, LeftSide = true, Description = "ChangeSlot 1 0 0" });
            orders.Receive(new BattleOrder { TimeStamp = 120, LeftSide = true, Description = "Power 6" });

            Assert.False(orders.ApplyReceivedOrders());
            simulation.Update(200, orders.OnTimestep);
            Assert.Equal(OrderedPlay(200), Fingerprint(simulation));
        }

        static BattleSimulation CreatePvPSimulationAt(int step)
        {
            BattleSimulation simulation = CreatePvPSimulation();
            simulation.Update(step);
            return simulation;
        }
    }
}
