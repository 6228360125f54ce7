// Stand-in for the game's battle server (not the real server): keeps each battle to the phase order
// Connect -> SetupBattle -> SetupBattleDone -> StartConsumables -> ConsumableChosen / ConsumablesEnd ->
// StartBattle -> orders -> StartVictory. Client messages are lines "<timestep>,<BattleClientMessageType>,<args>";
// its own messages are the BattleServerMessageType name on a line, then the payload. SetupBattle carries
// the battle settings of Data/battlesetup.txt with the players' names, and the gold and bracelets of the
// realm the realm stand-in serves (Data/realm.txt). An EncryptedRealmInfo the realm stand-in gave out
// for a battle joins it (a duel has two players); any other info starts a one-player (PvE) battle. A PvP
// order is relayed to both players as BattleOrder at one timestep the server chooses; BattleEnd and
// Surrender are answered with StartVictory; a PvE BattleEnd with the experience of the battle played again here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using KingdomsBattle;

namespace Servers
{
    public sealed class BattleServer : PackageServer
    {
        public const int ConsumablesSeconds = 15;

        readonly string m_setupFile;
        readonly string m_realmFile;
        readonly Dictionary<string, Battle> m_battles = new Dictionary<string, Battle>();

        sealed class Battle
        {
            public int PlayerCount;
            public readonly List<Seat> Seats = new List<Seat>();
            public int Seed = RandomNumberGenerator.GetInt32(int.MaxValue);
            public BattleServerMessageType Phase = BattleServerMessageType.SetupBattle;
            public float ConsumablesTimeLeft;
            public int LastOrderTimestep;
            // PvE: the settings sent in SetupBattle and the player's orders, to replay the battle.
            public string[] Setup;
            public readonly List<KeyValuePair<int, string>> Orders = new List<KeyValuePair<int, string>>();
        }

        sealed class Seat
        {
            public Battle Battle;
            public Channel Channel;
            public int ClientID;
            public bool SetupDone;
            public string Consumable;
            public bool ConsumablesEnded;
        }

        public BattleServer(Players players, string setupFile, string realmFile) : base(players)
        {
            m_setupFile = setupFile;
            m_realmFile = realmFile;
        }

        /// <summary>The player's gold and bracelets: the Resources of the realm the realm stand-in serves.</summary>
        string Currency()
        {
            var lines = new List<string>(File.ReadAllText(m_realmFile).Replace("\r\n", "\n").Split('\n'));
            var words = new List<string>(lines[lines.IndexOf("Resources") + 1].Split(' '));
            return words[words.IndexOf(ResourceType.Gold.ToString()) + 1] + " " + words[words.IndexOf(ResourceType.SilverBracelets.ToString()) + 1];
        }

        /// <summary>
        /// Opens a battle for one player (PvE) or two (a duel) and returns the EncryptedRealmInfo each
        /// player hands to Connect (the realm stand-in gives them out with StartPvEBattle / StartDuelBattle).
        /// </summary>
        public string[] OpenBattle(int playerCount)
        {
            lock (this)
            {
                var battle = new Battle { PlayerCount = playerCount };
                var infos = new string[playerCount];
                for (int i = 0; i < playerCount; i++)
                {
                    infos[i] = Players.NewKey();
                    m_battles.Add(infos[i], battle);
                }
                return infos;
            }
        }

        /// <summary>The name of the PvE side of the battle settings: the mission the battles are fought as.</summary>
        public string MissionName()
        {
            return File.ReadAllText(m_setupFile).Replace("\r\n", "\n").Split('\n')[11];
        }

        protected override bool StartsAgain(string package)
        {
            var lines = package.Split('\n');
            return lines[0] == "PackageMsg 0" && lines.Length > 1 && lines[1].Contains("," + BattleClientMessageType.Connect + ",");
        }

        protected override string AnswerPlainOrder(string order, Players.Player player)
        {
            return "OK";
        }

        protected override void ProcessMessage(Channel channel, string message)
        {
            foreach (var line in message.Split('\n'))
            {
                var fields = line.Split(new[] { ',' }, 3);
                BattleClientMessageType type;
                if (fields.Length < 2 || !Enum.TryParse(fields[1], out type))
                    continue;
                int timestep;
                int.TryParse(fields[0], out timestep);
                var args = fields.Length > 2 ? fields[2] : string.Empty;
                var seat = channel.State as Seat;
                if (type == BattleClientMessageType.Connect)
                    Connect(channel, args);
                else if (seat != null)
                    Process(seat, type, timestep, args);
            }
        }

        void Connect(Channel channel, string encryptedRealmInfo)
        {
            Battle battle;
            if (!m_battles.TryGetValue(encryptedRealmInfo, out battle))
                battle = new Battle { PlayerCount = 1 };
            m_battles.Remove(encryptedRealmInfo);
            var seat = new Seat { Battle = battle, Channel = channel, ClientID = battle.Seats.Count };
            battle.Seats.Add(seat);
            channel.State = seat;
            if (battle.Seats.Count < battle.PlayerCount)
                return;
            // The settings file: six settings lines, then per side name, PVPRank, crest, portrait, army.
            // The players' names replace the sides' names (in PvE the right side is the file's enemy).
            var lines = File.ReadAllText(m_setupFile).Replace("\r\n", "\n").Split('\n');
            foreach (var s in battle.Seats)
                lines[6 + 5 * s.ClientID] = s.Channel.Player.Name;
            battle.Setup = lines;
            foreach (var s in battle.Seats)
            {
                // Header: tutorial, player count, local client id, gold, bracelets; then the seed and the settings.
                s.Channel.Send(BattleServerMessageType.SetupBattle + "\nFalse " + battle.PlayerCount + " " + s.ClientID + " " + Currency() + "\n" + battle.Seed + "\n"
                    + string.Join("\n", lines));
            }
        }

        void Process(Seat seat, BattleClientMessageType type, int timestep, string args)
        {
            var battle = seat.Battle;
            switch (type)
            {
                case BattleClientMessageType.SetupBattleDone:
                    seat.SetupDone = true;
                    if (battle.Phase == BattleServerMessageType.SetupBattle && battle.Seats.Count == battle.PlayerCount && battle.Seats.TrueForAll(s => s.SetupDone))
                    {
                        battle.Phase = BattleServerMessageType.StartConsumables;
                        battle.ConsumablesTimeLeft = ConsumablesSeconds;
                        foreach (var s in battle.Seats)
                            s.Channel.Send(BattleServerMessageType.StartConsumables + "\n" + ConsumablesSeconds + " True");
                    }
                    break;
                case BattleClientMessageType.ConsumableChosen:
                    if (battle.Phase == BattleServerMessageType.StartConsumables)
                        seat.Consumable = args.Trim();
                    TryStartBattle(battle);
                    break;
                case BattleClientMessageType.ConsumablesEnd:
                    seat.ConsumablesEnded = true;
                    TryStartBattle(battle);
                    break;
                case BattleClientMessageType.Order:
                    // In PvE the client has run the order already; in PvP both players run it when it comes back.
                    if (battle.Phase == BattleServerMessageType.StartBattle && battle.PlayerCount > 1)
                    {
                        battle.LastOrderTimestep = Math.Max(battle.LastOrderTimestep, timestep);
                        foreach (var s in battle.Seats)
                            s.Channel.Send(BattleServerMessageType.BattleOrder + "\n" + battle.LastOrderTimestep + "\n" + (seat.ClientID == 0) + "\n" + args);
                    }
                    else if (battle.Phase == BattleServerMessageType.StartBattle)
                        battle.Orders.Add(new KeyValuePair<int, string>(timestep, args));
                    break;
                case BattleClientMessageType.Surrender:
                    Victory(battle, battle.PlayerCount > 1 ? 1 - seat.ClientID : 1, seat.ClientID, "x");
                    break;
                case BattleClientMessageType.BattleEnd:
                    // "Win|Lose <surrendered> <victory timestep> NoRecording|Recording <r>"
                    var words = args.Split(' ');
                    bool won = words[0] == "Win";
                    bool surrendered = words.Length > 1 && bool.Parse(words[1]);
                    int other = battle.PlayerCount > 1 ? 1 - seat.ClientID : 1;
                    string experience = battle.PlayerCount > 1 || battle.Phase != BattleServerMessageType.StartBattle ? "x"
                        : ArmyExperience.Serialize(PvEExperience(battle, seat, won, surrendered, int.Parse(words[2])));
                    Victory(battle, won ? seat.ClientID : other, surrendered ? seat.ClientID : -1, experience);
                    break;
                case BattleClientMessageType.Info:
                    Console.WriteLine("battle " + seat.Channel.Player.Name + ": " + args);
                    break;
            }
        }

        void TryStartBattle(Battle battle)
        {
            if (battle.Phase != BattleServerMessageType.StartConsumables || !battle.Seats.TrueForAll(s => s.Consumable != null)
                || (battle.ConsumablesTimeLeft > 0 && !battle.Seats.TrueForAll(s => s.ConsumablesEnded)))
                return;
            battle.Phase = BattleServerMessageType.StartBattle;
            foreach (var seat in battle.Seats)
            {
                var enemy = battle.Seats.Find(s => s != seat);
                // The enemy's consumable first, then the player's own.
                seat.Channel.Send(BattleServerMessageType.StartBattle + "\n" + (enemy != null ? enemy.Consumable : "None") + "\n" + seat.Consumable);
            }
        }

        /// <summary>
        /// The PvE player's experience, as the client's battle phase works it out: the battle is played again
        /// from the seed and settings with the player's orders at their timesteps, up to the victory timestep.
        /// </summary>
        static ArmyExperience PvEExperience(Battle battle, Seat seat, bool won, bool surrendered, int victoryTimestep)
        {
            string[] l = battle.Setup;
            var simulation = new BattleSimulation(false, battle.Seed, BattleSimulationGlobalSetup.Deserialize(l[0]), BattleSimulationChargeSetup.Deserialize(l[1]),
                BattleSimulationRangeSetup.Deserialize(l[2]), BattleSimulationAISetup.Deserialize(l[3]), BattleSystemSetup.Deserialize(l[4]),
                BattleAnimSetup.Deserialize(l[5]), l[10], l[15], null, false, 0, l[6], false);
            ArmyModel army = simulation.Battlefield.LeftArmy;
            army.EnemyArmy.Consumable = ConsumableType.None;
            army.Consumable = (ConsumableType)Enum.Parse(typeof(ConsumableType), seat.Consumable);
            foreach (var order in battle.Orders)
            {
                simulation.Update(order.Key);
                simulation.ExecuteOrder(order.Value, true, false);
            }
            simulation.Update(victoryTimestep);
            BattleSystemSetup settings = simulation.BattleSystemSettings;
            MilitaryConfig config = simulation.GetMilitaryConfig(true);
            DifficultyType difficulty = settings.GetMissionDifficulty(config.GetArmyRank(settings), simulation.GetMilitaryConfig(false).GetArmyRank(settings));
            return BattleStats.CalculateExperience(won, surrendered, false, difficulty, config, army, DeadUnits(army), DeadUnits(army.EnemyArmy), false, false, false, 1, settings);
        }

        static int DeadUnits(ArmyModel army)
        {
            return Array.FindAll(army.Units, u => !u.IsAlive && !u.IsArtillery).Length;
        }

        /// <summary>StartVictory: winning client id, surrendering client id (-1 for none), experience ("x": none).</summary>
        void Victory(Battle battle, int winningClientID, int surrenderClientID, string experience)
        {
            if (battle.Phase != BattleServerMessageType.StartBattle)
                return;
            battle.Phase = BattleServerMessageType.StartVictory;
            foreach (var seat in battle.Seats)
                seat.Channel.Send(BattleServerMessageType.StartVictory + "\n" + winningClientID + "\n" + surrenderClientID + "\n" + experience);
        }

        protected override void Update(float deltaTime, List<Channel> channels)
        {
            foreach (var channel in channels)
            {
                var seat = channel.State as Seat;
                if (seat == null || seat.ClientID != 0 || seat.Battle.Phase != BattleServerMessageType.StartConsumables)
                    continue;
                seat.Battle.ConsumablesTimeLeft -= deltaTime;
                TryStartBattle(seat.Battle);
            }
        }
    }
}
