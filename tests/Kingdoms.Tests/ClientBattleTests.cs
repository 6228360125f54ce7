using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using KingdomsBattle;
using KingdomsClient;
using Servers;
using UnityEngine;
using UnityEngine.Internal;
using Xunit;
using WebRequest = KingdomsClient.WebRequest;

namespace Kingdoms.Tests
{
    public class ClientBattleTests
    {
        // The stand-in battle server's SetupBattle data (six settings lines, then both sides).
        static readonly string[] ms_setup = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "battlesetup.txt")).Split('\n');

        /// <summary>
        /// The BattleTests setup with seed 7, as a PvP battle that is not a tutorial.
        /// </summary>
        static BattleSimulation CreatePvPSimulation()
        {
            return new BattleSimulation(false, 7, BattleSimulationGlobalSetup.Deserialize(ms_setup[0]), BattleSimulationChargeSetup.Deserialize(ms_setup[1]),
                BattleSimulationRangeSetup.Deserialize(ms_setup[2]), BattleSimulationAISetup.Deserialize(ms_setup[3]), BattleSystemSetup.Deserialize(ms_setup[4]),
                BattleAnimSetup.Deserialize(ms_setup[5]), ms_setup[10], ms_setup[15], null, false, 0, "Player", true);
        }

        /// <summary>
        /// Unlike the BattleTests fingerprint, this one adds each unit's slot X and Y, so a swap
        /// that was not played shows up.
        /// </summary>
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
            // The timeline is hooked into every step through OnTimestep.
            var orders = new ClientBattleBattlePhase.ServerOrderTimeline(simulation, 100);
            simulation.Update(150, orders.OnTimestep);

            // One server message, its two BattleOrder records later step first (both already past).
            var message = new StringReader("120\nTrue\nPower 6\n60\nTrue\nChangeSlot 1 0 0\n");
            orders.Receive(ClientBattleBattlePhase.ServerOrderTimeline.ReadOrder(message));
            orders.Receive(ClientBattleBattlePhase.ServerOrderTimeline.ReadOrder(message));

            // Both orders lie before step 150, so applying them replays the battle and reports
            // true. The step count stays at 150.
            Assert.True(orders.ApplyReceivedOrders());
            Assert.Equal(150, simulation.TimestepIndex);
            Assert.Equal(OrderedPlay(150), Fingerprint(simulation));
            // The orders must have changed the play, or the comparison above would prove nothing.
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

            // At step 40 both orders still lie ahead, so nothing is applied and false is returned.
            Assert.False(orders.ApplyReceivedOrders());
            // The orders must be played as the steps 60 and 120 are reached.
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

    /// <summary>
    /// A PvE battle through ClientBattle's own code against the battle stand-in, over the scene
    /// nodes the battle scene gives (empty GameObjects with the named components).
    /// </summary>
    [Collection("Engine")]
    public class ClientBattleLoopbackTests : SceneNodes, IDisposable
    {

        /// <summary>
        /// Tests in the "Engine" collection do not run in parallel. Destroying every root and
        /// stopping the connections and servers lets the next one start on an empty scene.
        /// </summary>
        public void Dispose()
        {
            foreach (GameObject root in m_roots)
            {
                UnityEngine.Object.DestroyImmediate(root);
            }
            WebRequest.DisconnectAll();
            StandInServers.Stop();
        }

        [Theory]
        [InlineData("SkipButton")]
        [InlineData("Consumable1")] // Flaming Arrows: the archers' projectiles change
        public async Task PvEBattle_RunsFromSetupToVictory_WithTheExperienceBattleStatsComputed(string consumable)
        {
            // The quality the player chose before the battle: desktop, soldiers as separate high-quality models.
            Node(null, "Client", typeof(Client)).GetComponent<Client>().SetQuality(QualityType.Windows1High);
            await StartServersWithTrialSession();
            Client.ClientSettings.BattleBoxAddress = StandInServers.Battle.ToString();
            Client.ClientSettings.EncryptedRealmInfo = "pve";

            // The battle scene's nodes.
            Transform ui = Node(null, "UIRoot", typeof(UIRoot));
            Node(Node(ui, "UICamera", typeof(Camera)), "Render2Texture", typeof(UITexture));
            Node(Node(ui, "MessageBarNode"), "Label", typeof(UILabel));
            Node(ui, "NonModal");
            Node(Node(ui, "ZoomPanel", typeof(UIPanel)), "ZoomButton", typeof(BattleButton), typeof(UIButton), typeof(BoxCollider));
            Transform surrender = Node(ui, "SurrenderPanel", typeof(UIPanel));
            Nodes(surrender, new[] { "Title", "Description" }, typeof(UILabel));
            foreach (Transform button in Nodes(surrender, new[] { "SurrenderButton", "CancelButton" }, typeof(UIButtonClick), typeof(UIButton)))
            {
                Node(button, "Label", typeof(UILabel));
            }
            Transform players = Node(ui, "PlayersInfoPanel", typeof(UIPanel));
            foreach (Transform side in Nodes(players, new[] { "LeftPlayer", "RightPlayer" }))
            {
                Nodes(side, new[] { "Name", "Rank" }, typeof(UILabel));
                Node(side, "Portrait", typeof(UITexture));
                Nodes(side, new[] { "Medal", "Colour" }, typeof(UISprite));
            }
            Node(players, "Consumable", typeof(UISprite));
            Node(players, "SurrenderButton", typeof(UIButtonClick), typeof(UIButton));
            Node(Node(ui, "OutcomePanel", typeof(UIPanel)), "Title", typeof(UILabel));
            Transform consumables = Node(ui, "ConsumablesPanel", typeof(UIPanel));
            Nodes(consumables, new[] { "Title", "Instructions", "TimeLabel", "Time", "Gold", "Bracelets" }, typeof(UILabel));
            foreach (Transform button in Nodes(consumables, new[] { "Consumable0", "Consumable1", "Consumable2", "Consumable3", "SkipButton" }, typeof(UIButtonClick), typeof(UIButton)))
            {
                Node(button, "Icon", typeof(UISprite));
                Nodes(button, new[] { "Name", "Description", "Cost" }, typeof(UILabel));
            }
            Transform statistics = Node(ui, "StatisticsPanel", typeof(UIPanel));
            Nodes(statistics, new[] { "ExperienceTitle", "Title", "Names", "Points", "Total" }, typeof(UILabel));
            Node(statistics, "CloseButton", typeof(UIButtonClick), typeof(UIButton));
            Transform powerButton = Node(Node(ui, "ButtonsPanel", typeof(UIPanel)), "Button", typeof(UIButton), typeof(BoxCollider));
            Node(powerButton, "Icon", typeof(UISprite));
            Node(powerButton, "Recharge", typeof(UIProgressBar));
            Node(powerButton, "Selected");
            powerButton.gameObject.AddComponent<ButtonsBattlePanelButton>();
            Nodes(Node(ui, "UnitOptionsPanel"), new[] { "SwapButton", "ShootButton", "TauntButton", "SkillButton" }, typeof(BattleButton), typeof(UIButton), typeof(BoxCollider));
            Node(ui, "ChargeBoostIcon", typeof(UILabel));
            Node(Node(ui, "ChargeBoostBorder", typeof(UISprite)), "ChargeBoostBackground", typeof(UISprite));
            Node(null, "ClientSettings");
            Nodes(Node(null, "PipIcons"), new[] { "Exclamation", "Warcry" });
            Transform cameras = Node(null, "CinematicCameras");
            Nodes(Node(cameras, "Intro"), new[] { "01_wait_cam_start", "02_wait_cam_end", "03_player_cam_start", "04_player_cam_end", "05_enemy_cam_start", "06_enemy_cam_end" });
            Nodes(cameras, new[] { "Victory1", "Defeat" });
            Transform camera = Node(null, "Main Camera", typeof(Camera));
            // The tag lets code that looks for the main camera by tag find this node.
            camera.tag = "MainCamera";
            ClientBattle battle = camera.gameObject.AddComponent<ClientBattle>();

            // Frames until the victory phase holds the experience of the server's StartVictory; the
            // engine stand-in writes what a frame throws to the error console.
            TextWriter console = Console.Error;
            var thrown = new StringWriter();
            Console.SetError(thrown);
            ArmyExperience computed = null;
            // The loop runs at most 20000 frames. It stops once an experience was computed and the
            // victory phase's m_experience is no longer that one, meaning the server's has
            // replaced it.
            for (int frame = 0; frame < 20000 && (computed == null || Field<ArmyExperience>(Phase(battle), "m_experience") == computed); frame++)
            {
                // One engine frame: updates and phase changes happen here.
                Player.Step();
                if (Phase(battle) is ClientBattleConsumablesPhase)
                {
                    // The player chooses a consumable or goes without, then taps the zoom button to start.
                    ClickIfShown(ui.Find("ConsumablesPanel/" + consumable));
                    ClickIfShown(ui.Find("ZoomPanel/ZoomButton"));
                }
                if (computed == null && Phase(battle) is ClientBattleVictoryPhase)
                {
                    // What the battle phase worked out with BattleStats.CalculateExperience.
                    computed = Field<ArmyExperience>(Phase(battle), "m_experience");
                }
                // Real time for the server's replies (a frame here takes far less than the 1/30 s it stands for).
                Thread.Sleep(5);
            }

            // The error console is put back before the asserts, so later output is not caught in
            // the buffer.
            Console.SetError(console);
            Assert.DoesNotContain("Exception", thrown.ToString());
            object victory = Phase(battle);
            Assert.IsType<ClientBattleVictoryPhase>(victory);
            bool won = battle.EnemyArmyModel.IsFinished;
            // Exactly one army is finished.
            Assert.NotEqual(won, battle.ClientArmyModel.IsFinished);
            Assert.Equal(won, Field<bool>(victory, "m_localClientWon"));
            ArmyExperience fromServer = Field<ArmyExperience>(victory, "m_experience");
            // The server's StartVictory carries an experience (not "x"), the one the client's battle phase computed.
            Assert.NotNull(fromServer);
            Assert.Equal(won, fromServer.Won);
            // The two are compared serialized, field by field, since they are separate objects.
            Assert.Equal(ArmyExperience.Serialize(computed), ArmyExperience.Serialize(fromServer));
        }

        private static void ClickIfShown(Transform button)
        {
            // A button is clicked only once its panel is shown. Until then the frame loop just
            // tries again.
            if (button.gameObject.activeInHierarchy)
            {
                button.GetComponent<UIButtonClick>().OnClick();
            }
        }

        private static object Phase(ClientBattle battle)
        {
            return Field<object>(battle, "m_currentPhase");
        }

        private static T Field<T>(object owner, string name)
        {
            // GetField returns null for a missing field, which makes GetValue throw
            // NullReferenceException. It only finds fields declared on the runtime type itself,
            // not private ones of a base class.
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }
    }
}
