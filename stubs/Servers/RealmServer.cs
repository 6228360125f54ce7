// Stand-in for the game's realm server (not the real server): acks every order; on Connect it sends
// the small realm of Data/realm.txt (its ClientRealm, ClientTuning and ClientRealmState messages, in
// one PackageMsg: the client takes the first package's three as one realm load; a new trial's first
// Connect gets the Tutorial section of Data/tutorial.txt in its realm state); getcrestsetup is answered CREST=<the realm's crest>; StartMission and Battle
// are answered StartPvEBattle with the mission of the battle settings; StartShopTransaction gets a
// DeveloperPayload and a store receipt ShopTransactionCompleted unpaid; every voucher code is
// answered RedeemVoucherError ErrorInvalid; DuelRequest;-1 pairs two
// waiting players and sends each StartDuelBattle with a battle the battle stand-in opened. Message and
// order names are those of RealmServerMessageType / RealmClientOrderType (KingdomsRealm.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

namespace Servers
{
    public sealed class RealmServer : PackageServer
    {
        readonly string m_realmFile;
        readonly string m_battleSetupFile;
        readonly BattleServer m_battleServer;
        readonly string m_battleAddress;
        Channel m_waitingForDuel;

        public RealmServer(Players players, string realmFile, string battleSetupFile, BattleServer battleServer, string battleAddress) : base(players)
        {
            m_realmFile = realmFile;
            m_battleSetupFile = battleSetupFile;
            m_battleServer = battleServer;
            m_battleAddress = battleAddress;
        }

        /// <summary>
        /// The realm file's messages, each starting with its type's line. The tuning gets the battle
        /// system settings of the battle setup file (its fifth line), so realm and battles share them.
        /// </summary>
        List<string> ReadRealm()
        {
            var messages = new List<string>();
            var starts = new[] { "ClientRealm", "ClientTuning", "ClientRealmState" };
            foreach (var line in File.ReadAllText(m_realmFile).Replace("\r\n", "\n").Split('\n'))
            {
                if (Array.IndexOf(starts, line) >= 0)
                    messages.Add(string.Empty);
                if (messages.Count > 0)
                    messages[messages.Count - 1] += line + "\n";
                if (line == starts[1] && File.Exists(m_battleSetupFile))
                    messages[messages.Count - 1] += "BattleSystemSettings\n" + File.ReadAllText(m_battleSetupFile).Replace("\r\n", "\n").Split('\n')[4] + "\n";
            }
            return messages;
        }

        /// <summary>A line of the ClientRealm message: 2 is the portrait, 3 the crest.</summary>
        string RealmLine(int index)
        {
            return ReadRealm().Find(m => m.StartsWith("ClientRealm\n")).Split('\n')[index];
        }

        protected override string AnswerPlainOrder(string order, Players.Player player)
        {
            return order == "getcrestsetup" ? "CREST=" + RealmLine(3) : "OK";
        }

        protected override void ProcessMessage(Channel channel, string message)
        {
            var words = message.Trim().Split(';');
            switch (words[0])
            {
                case "Connect":
                    var realm = ReadRealm();
                    // A new trial's first connection: its realm state also starts the tutorial.
                    var tutorialFile = Path.Combine(Path.GetDirectoryName(m_realmFile), "tutorial.txt");
                    if (Players.TakeNewTrialSession(channel.Session) && File.Exists(tutorialFile))
                        realm[realm.Count - 1] += File.ReadAllText(tutorialFile);
                    channel.Send(string.Concat(realm));
                    break;
                case "StartMission":
                case "Battle":
                    // "StartPvEBattle" payload: mission;encryptedRealmInfo.
                    channel.Send("StartPvEBattle\n" + m_battleServer.MissionName() + ";" + m_battleServer.OpenBattle(1)[0]);
                    break;
                case "StartShopTransaction":
                    channel.Send("DeveloperPayload\n" + Players.NewKey());
                    break;
                case "ShopTransactionAuthorizationResult":
                    // No purchase is paid here: the stand-in does not verify a store's receipt, so it
                    // refuses it (succeeded,item,amount,message).
                    channel.Send("ShopTransactionCompleted\nFalse,None,0,unpaid");
                    break;
                case "RedeemVoucherCode":
                    // The stand-in holds no vouchers.
                    channel.Send("RedeemVoucherError\nErrorInvalid");
                    break;
                case "DuelRequest":
                    if (words.Length < 2 || words[1] != "-1" || m_waitingForDuel == channel)
                        break;
                    if (m_waitingForDuel == null)
                    {
                        m_waitingForDuel = channel;
                        break;
                    }
                    var infos = m_battleServer.OpenBattle(2);
                    int mapSeed = RandomNumberGenerator.GetInt32(int.MaxValue);
                    StartDuel(m_waitingForDuel, channel, infos[0], mapSeed);
                    StartDuel(channel, m_waitingForDuel, infos[1], mapSeed);
                    m_waitingForDuel = null;
                    break;
                case "DuelRequestCancel":
                    if (m_waitingForDuel == channel)
                        m_waitingForDuel = null;
                    break;
            }
        }

        void StartDuel(Channel player, Channel opponent, string encryptedRealmInfo, int mapSeed)
        {
            player.Send("StartDuelBattle\n" + m_battleAddress + ";" + opponent.Player.Name + ";" + RealmLine(2) + ";" + encryptedRealmInfo + ";" + mapSeed);
        }
    }
}
