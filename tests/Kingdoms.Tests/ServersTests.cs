using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using KingdomsClient;
using Servers;
using Xunit;
using WebRequest = KingdomsClient.WebRequest;

namespace Kingdoms.Tests
{
    /// <summary>
    /// The client's own transport (WebRequest, HTTPRequest over TLS 1.0) and ack framing
    /// (AckSendReceive), wired as ClientComponent wires them, against the realm stand-in. TLS 1.0
    /// needs the OPENSSL_CONF of stubs/Servers/openssl-tls1.cnf (see the servers' README part).
    /// </summary>
    [Collection("Engine")]
    public class ServersTests : IDisposable
    {
        readonly ConcurrentQueue<string> m_replies = new ConcurrentQueue<string>();
        readonly string m_session;
        int m_packagesSent;
        int m_acksToLose;

        public ServersTests()
        {
            var anyPort = new IPEndPoint(IPAddress.Loopback, 0);
            StandInServers.Start(anyPort, anyPort, anyPort, anyPort);
            using (var http = new HttpClient())
            {
                string trial = http.GetStringAsync("http://" + StandInServers.Login + "/v2/?login.c&order=registernewtrial&version=117&username=trial").Result;
                m_session = trial.Split('\n')[0].Substring("SESSION=".Length);
            }
        }

        public void Dispose()
        {
            WebRequest.DisconnectAll();
            StandInServers.Stop();
        }

        // As ClientComponent.AckSendReceiveSendFunction and SendHTTPMessage.
        void SendPackage(int id, string package)
        {
            Interlocked.Increment(ref m_packagesSent);
            WebRequest.Send("http://" + StandInServers.Realm + "/?send.c&compression=1&session=" + m_session + "&order=" + UnityEngine.WWW.EscapeURL(package), OnReply, OnReply, null);
        }

        void OnReply(string message, HTTPResponse response)
        {
            string reply = response.Code + " " + Encoding.UTF8.GetString(response.Bytes, 0, response.BytesRead);
            if (reply.StartsWith("200 PackageAck") && m_acksToLose > 0)
            {
                m_acksToLose--;
                return;
            }
            m_replies.Enqueue(reply);
        }

        /// <summary>Steps the channel for up to ten seconds, as ClientComponent's frames do, until done() holds.</summary>
        List<string> Pump(AckSendReceive ack, Func<List<string>, bool> done)
        {
            var messages = new List<string>();
            var clock = Stopwatch.StartNew();
            while (!done(messages) && clock.Elapsed.TotalSeconds < 10)
            {
                Thread.Sleep(50);
                string reply;
                while (m_replies.TryDequeue(out reply))
                {
                    Assert.StartsWith("200 ", reply);
                    string message = ack.ReceiveMessage(reply.Substring(4));
                    if (message != null)
                        messages.Add(message);
                }
                ack.Update(0.05f);
            }
            return messages;
        }

        List<string> ConnectToRealm(out bool delivered)
        {
            var ack = new AckSendReceive(0, 5.0f, 0, 0, SendPackage);
            bool acked = false;
            int id;
            ack.SendMessage("Connect;Test;GooglePlay;;0;None;UNREGISTERED", out id, () => acked = true);
            var messages = Pump(ack, m => acked && m.Count == 1);
            Assert.False(ack.HasMessageInProgress);
            delivered = acked;
            // One package: the realm's three messages, each from its type's line.
            return new List<string>(System.Text.RegularExpressions.Regex.Split(messages[0], "(?m)^(?=ClientTuning$|ClientRealmState$)"));
        }

        [Fact]
        public void ConnectIsAckedAndAnsweredWithTheRealmMessages()
        {
            bool delivered;
            var messages = ConnectToRealm(out delivered);

            Assert.True(delivered);
            Assert.Equal(new[] { "ClientRealm", "ClientTuning", "ClientRealmState" }, messages.ConvertAll(m => m.Split('\n')[0]));
        }

        /// <summary>
        /// The served realm, read in ClientRealm's and ClientRealmState's order with the client's own
        /// deserializers.
        /// </summary>
        [Fact]
        public void ServedRealmReadsWithTheClientsDeserializers()
        {
            bool delivered;
            var messages = ConnectToRealm(out delivered);

            var realm = new StringReader(messages[0]);
            realm.ReadLine();
            bool.Parse(ParsingHelpers.ReadWord(realm));
            Assert.Equal((int)PortraitAttributeType.Count, PortraitConfig.Deserialize(realm.ReadLine()).AttributeValues.Length);
            Assert.Equal((int)CrestAttributeType.Count, CrestConfig.Deserialize(realm.ReadLine()).AttributeValues.Length);
            var sizes = ParsingHelpers.ReadLine(realm);
            Enum.Parse(typeof(CurrencyType), sizes[4]);
            ClientMobilesSetup.DeserializeMobileSetups(realm);
            ClientStructuresSetup.DeserializeStructureSetups(realm);
            ClientSystemManagersSetup.DeserializeSystemManagerSetups(realm);
            Assert.Equal(string.Empty, realm.ReadLine());
            int regionX = int.Parse(sizes[2]);
            int regionY = int.Parse(sizes[3]);
            var regions = new KingdomsRealm.ClientRegionGrid(1.0f, regionX, regionY, int.Parse(sizes[0]) / regionX, int.Parse(sizes[1]) / regionY);
            regions.Deserialize(realm);
            Assert.True(regions.Dirty);
            regions.Destroy();

            var tuning = messages[1].Split('\n');
            int settings = Array.IndexOf(tuning, "BattleSystemSettings");
            if (settings >= 0)
                Assert.NotNull(BattleSystemSetup.Deserialize(tuning[settings + 1]));

            var state = new StringReader(messages[2]);
            state.ReadLine();
            bool.Parse(ParsingHelpers.ReadWord(state));
            int.Parse(state.ReadLine());
            Enum.Parse(typeof(BattleSystemSetup.PlayerGoldRewardTypes), state.ReadLine());
            int.Parse(state.ReadLine());
            string[] section;
            while ((section = ParsingHelpers.ReadLine(state)) != null)
            {
                if (section.Length == 0)
                    continue;
                switch (section[0])
                {
                    case "PVPRank":
                        PVPRank.Deserialize(state.ReadLine());
                        break;
                    case "Resources":
                        for (int i = 0; i < 7; i++)
                        {
                            Enum.Parse(typeof(ResourceType), ParsingHelpers.ReadWord(state));
                            int.Parse(ParsingHelpers.ReadWord(state));
                        }
                        break;
                    case "Season":
                        Enum.Parse(typeof(SeasonType), ParsingHelpers.ReadWord(state));
                        Assert.NotNull(KingdomsRealm.EventTimer.Initialise(state));
                        break;
                    case "LordHonorDetails":
                        Assert.Equal(1, new ClientLordDetails(state, null).Level);
                        break;
                    case "MilitaryConfig":
                        Assert.NotNull(MilitaryConfig.Deserialize(state.ReadLine()));
                        break;
                    case "RealmQuestSystem":
                        // Read by the quests panel (ServedRealmTests).
                        state.ReadLine();
                        break;
                    case "HexGrid":
                        // Its cells are read by the realm's grid (RealmLoopbackTests): up to the end token.
                        while (state.ReadLine() != "Q") { }
                        break;
                    default:
                        throw new InvalidDataException("a section ClientRealmState does not read: " + section[0]);
                }
            }
        }

        [Fact]
        public void LostAckMakesAckSendReceiveResend()
        {
            m_acksToLose = 1;
            var ack = new AckSendReceive(0, 0.5f, 0, 0, SendPackage);
            bool delivered = false;
            int id;
            ack.SendMessage("Ping", out id, () => delivered = true);

            Pump(ack, m => delivered);

            Assert.True(delivered);
            Assert.Equal(2, m_packagesSent);
        }
    }
}
