using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Text;
using System.Threading;
using System.Linq;
using System.Threading.Tasks;
using KingdomsClient;
using KingdomsRealm;
using Servers;
using UnityEngine;
using UnityEngine.Internal;
using Xunit;
using WebRequest = KingdomsClient.WebRequest;

namespace Kingdoms.Tests
{
    /// <summary>
    /// The client's own transport (WebRequest, HTTPRequest over TLS) and ack framing
    /// (AckSendReceive), wired as ClientComponent wires them, against the realm stand-in.
    /// </summary>
    [Collection("Engine")]
    public class ServersTests : IDisposable
    {
        /// <summary>
        /// Filled by OnReply from the transport's callbacks and drained by Pump on the test thread;
        /// a concurrent queue lets both sides touch it.
        /// </summary>
        readonly ConcurrentQueue<string> m_replies = new ConcurrentQueue<string>();
        readonly string m_session;
        /// <summary>
        /// Counts every package handed to WebRequest, resends included, so a lost ack shows up here
        /// as an extra send.
        /// </summary>
        int m_packagesSent;
        /// <summary>
        /// How many PackageAck replies OnReply still has to drop before it queues replies again.
        /// </summary>
        int m_acksToLose;

        public ServersTests()
        {
            var anyPort = new IPEndPoint(IPAddress.Loopback, 0);
            StandInServers.Start(anyPort, anyPort, anyPort, anyPort);
            using (var http = new HttpClient())
            {
                // The registration reply's third line is "SAVE_TRIAL_USERNAME=<name>", and that
                // name is what continuetrial takes.
                string trial = http.GetStringAsync("http://" + StandInServers.Login + "/v2/?login.c&order=registernewtrial&version=117&username=trial").Result;
                // The trial continued: a new trial's first realm connection would start the tutorial.
                trial = http.GetStringAsync("http://" + StandInServers.Login + "/v2/?login.c&order=continuetrial&version=117&username=" + trial.Split('\n')[2].Substring("SAVE_TRIAL_USERNAME=".Length)).Result;
                // The continued trial's first line is "SESSION=<id>"; only the id after the prefix
                // is kept for every send.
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
            // Interlocked, because a resend can come from ack.Update while earlier replies are
            // still arriving.
            Interlocked.Increment(ref m_packagesSent);
            // The order is URL-escaped into the query, and OnReply serves as both the error and
            // the reply callback, so every answer lands in m_replies.
            WebRequest.Send("http://" + StandInServers.Realm + "/?send.c&compression=1&session=" + m_session + "&order=" + UnityEngine.WWW.EscapeURL(package), OnReply, OnReply, null);
        }

        /// <summary>
        /// A reply is kept as "&lt;code&gt; &lt;body&gt;", for example "200 PackageAck ...", which
        /// is the form Pump strips and checks.
        /// </summary>
        void OnReply(string message, HTTPResponse response)
        {
            string reply = response.Code + " " + Encoding.UTF8.GetString(response.Bytes, 0, response.BytesRead);
            // With m_acksToLose at 1, the first ack is discarded, so AckSendReceive never sees it
            // and has to resend once its timeout passes.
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
            // Messages that ReceiveMessage completes are collected here; acks and partial packages
            // add nothing.
            var messages = new List<string>();
            var clock = Stopwatch.StartNew();
            // The ten-second cap keeps a missing reply from hanging the test; on timeout the list
            // is returned as it stands, and the caller's asserts fail.
            while (!done(messages) && clock.Elapsed.TotalSeconds < 10)
            {
                Thread.Sleep(50);
                string reply;
                while (m_replies.TryDequeue(out reply))
                {
                    // Any non-200 reply fails the test at once rather than being fed to the
                    // channel.
                    Assert.StartsWith("200 ", reply);
                    // Substring(4) drops the "200 " prefix that OnReply put in front of the body.
                    string message = ack.ReceiveMessage(reply.Substring(4));
                    if (message != null)
                        messages.Add(message);
                }
                // The same 0.05 s as the sleep, so AckSendReceive's resend timeout is counted at
                // about real time.
                ack.Update(0.05f);
            }
            return messages;
        }

        List<string> ConnectToRealm(out bool delivered)
        {
            // The second argument is 5.0 here but 0.5 in LostAckMakesAckSendReceiveResend, the
            // test that needs a resend inside the ten-second pump.
            var ack = new AckSendReceive(0, 5.0f, 0, 0, SendPackage);
            bool acked = false;
            int id;
            ack.SendMessage("Connect;Test;GooglePlay;;0;None;UNREGISTERED", out id, () => acked = true);
            // Done only when the Connect is acked and exactly one reply message has arrived.
            var messages = Pump(ack, m => acked && m.Count == 1);
            // After the ack nothing is left waiting to resend.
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
            // Each part's first line names its type, in the order the server wrote them.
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

            // Every deserializer below reads from this one reader, so the calls must keep the
            // server's order; one read out of place would misparse all the rest.
            var realm = new StringReader(messages[0]);
            // Skips the "ClientRealm" header line.
            realm.ReadLine();
            bool.Parse(ParsingHelpers.ReadWord(realm));
            Assert.Equal((int)PortraitAttributeType.Count, PortraitConfig.Deserialize(realm.ReadLine()).AttributeValues.Length);
            Assert.Equal((int)CrestAttributeType.Count, CrestConfig.Deserialize(realm.ReadLine()).AttributeValues.Length);
            // The sizes line gives the grid: with sizes[0] at 16 and sizes[2] at 2, the region
            // grid gets 2 regions across and 16 / 2 = 8 for its fourth argument; sizes[4] must
            // parse as a CurrencyType.
            var sizes = ParsingHelpers.ReadLine(realm);
            Enum.Parse(typeof(CurrencyType), sizes[4]);
            ClientMobilesSetup.DeserializeMobileSetups(realm);
            ClientStructuresSetup.DeserializeStructureSetups(realm);
            ClientSystemManagersSetup.DeserializeSystemManagerSetups(realm);
            // A blank line ends the setups and comes before the region grid.
            Assert.Equal(string.Empty, realm.ReadLine());
            int regionX = int.Parse(sizes[2]);
            int regionY = int.Parse(sizes[3]);
            var regions = new KingdomsRealm.ClientRegionGrid(1.0f, regionX, regionY, int.Parse(sizes[0]) / regionX, int.Parse(sizes[1]) / regionY);
            regions.Deserialize(realm);
            // Deserializing marks the grid dirty; Destroy then releases it.
            Assert.True(regions.Dirty);
            regions.Destroy();

            var tuning = messages[1].Split('\n');
            // BattleSystemSettings is optional; when present, its data is on the next line.
            int settings = Array.IndexOf(tuning, "BattleSystemSettings");
            if (settings >= 0)
                Assert.NotNull(BattleSystemSetup.Deserialize(tuning[settings + 1]));

            var state = new StringReader(messages[2]);
            // The header line, then a word, two integers and a gold reward type in fixed order
            // before the named sections.
            state.ReadLine();
            bool.Parse(ParsingHelpers.ReadWord(state));
            int.Parse(state.ReadLine());
            Enum.Parse(typeof(BattleSystemSetup.PlayerGoldRewardTypes), state.ReadLine());
            int.Parse(state.ReadLine());
            string[] section;
            // ReadLine gives null at the end of the message; blank lines come back as empty arrays
            // and are skipped.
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
                        // Seven pairs of resource type and amount, each read word by word.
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
                        // A continued trial's lord reads as level 1.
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
                        // Every section must have a case here, so a section added to the served
                        // realm fails this test until it gets one.
                        throw new InvalidDataException("a section ClientRealmState does not read: " + section[0]);
                }
            }
        }

        [Fact]
        public void LostAckMakesAckSendReceiveResend()
        {
            // Drops the first PackageAck; the 0.5 s timeout makes AckSendReceive resend within the
            // pump, and the second package's ack gets through.
            m_acksToLose = 1;
            var ack = new AckSendReceive(0, 0.5f, 0, 0, SendPackage);
            bool delivered = false;
            int id;
            ack.SendMessage("Ping", out id, () => delivered = true);

            Pump(ack, m => delivered);

            Assert.True(delivered);
            // Two sends: the original and the one resend.
            Assert.Equal(2, m_packagesSent);
        }
    }
}

namespace Kingdoms.Tests
{
    /// <summary>
    /// The realm client's jobs on the realm that the stand-in serves: ClientRealm connects to the
    /// realm stand-in and builds the served realm, then a panel is used as the player would.
    /// </summary>
    [Collection("Engine")]
    public class ServedRealmTests : SceneNodes, IDisposable
    {
        /// <summary>
        /// Set by each test from LoadServedRealm; Manager reads through it.
        /// </summary>
        private ClientRealm m_realm;

        public void Dispose()
        {
            foreach (GameObject root in m_roots)
            {
                UnityEngine.Object.DestroyImmediate(root);
            }
            Time.timeScale = 1f;
            WebRequest.DisconnectAll();
            StandInServers.Stop();
        }

        private GamePanelManager Manager
        {
            get { return m_realm.ClientRealmState.UIManager.GamePanelManager; }
        }

        [Fact]
        public async Task Construction_ShowsTheFarmsServedCostAndRefusesTheDearerWoodCutterWithItsReason()
        {
            m_realm = await LoadServedRealm();
            Transform popup = m_ui.Find("NonModalPanels/ConstructionPopupNode");
            ClientRealmState state = m_realm.ClientRealmState;
            // The first grass cell that is unlocked, so a construction there can be evaluated.
            var cell = (ClientGridCell)state.HexGrid.Cells.Cast<GridCell>().First(c => c.CellType == GridCellType.Grass && c.LockType == GridCellLockingType.Unlocked);
            Transform page = m_ui.Find("NonModalPanels/ConstructionOptionsNode/0CityPage");

            // The player taps an open grass cell: the options offer a farm, not the woodcutter.
            Assert.True(state.TryChangeSelection(new CellSelection(cell, state)));
            // One frame lets the options panel set its buttons' enabled state for the new
            // selection.
            Player.Step();
            Assert.True(page.Find("Farm").GetComponent<UIButton>().isEnabled);
            Assert.False(page.Find("WoodCutter").GetComponent<UIButton>().isEnabled);

            // The farm's served cost (Farm 0 20 0 0 50: 20 silver, 50 wood) and build time.
            page.Find("Farm").GetComponent<UIButtonClick>().Execute();
            // Resource1Label and Resource2Label show the served silver and wood in that order.
            Assert.Equal(new[] { "20", "50" }, new[] { "Resource1Label", "Resource2Label" }.Select(name => popup.Find(name).GetComponent<UILabel>().text));
            Assert.True(popup.Find("TimeLabel").gameObject.activeSelf);

            // The woodcutter's 400 wood is more than the served 300: refused with that reason.
            page.Find("WoodCutter").GetComponent<UIButtonClick>().Execute();
            // The evaluator's own first error is the expected text, so the test matches it rather
            // than a fixed string.
            string reason = PlayerActionEvaluator.EvaluateConstructionAction(state, cell, GridCellType.WoodCutter).FirstError;
            Assert.Contains("400", reason);
            Assert.Equal(reason, m_ui.Find("MessageBarNode/Label").GetComponent<UILabel>().text);
        }

        [Fact]
        public async Task Voucher_ACodeTheServerDoesNotHoldShowsTheInvalidCodeMessage()
        {
            m_realm = await LoadServedRealm();
            Transform voucher = Node(m_ui.Find("ModalPanels"), "ShopVoucherNode", typeof(UIPanel));
            Tree(voucher, "Body", "UnavailableLabel", "Exit:B", "BackgroundMessage:L", "CodeEntry:I", "RedeemCodeButton:B", "RedeemCodeButton/Label:L", "Title:L", "Message:L");
            GamePanel panel = Manager.GetPanel(GamePanelType.ShopVoucherPanel);
            panel.Show();
            voucher.Find("CodeEntry").GetComponent<UIInput>().value = "ABCDE-12345";
            UILabel bar = m_ui.Find("MessageBarNode/Label").GetComponent<UILabel>();
            string invalid = m_realm.ClientRealmState.UIManager.LanguageManager.GetLocalizedString(LocalizedStringID.RedeemCode_Message_InvalidCode);

            voucher.Find("RedeemCodeButton").GetComponent<UIButtonClick>().Execute();
            Assert.NotEqual(invalid, bar.text);
            LoginLoopbackTests.StepUntil(() => bar.text == invalid);

            Assert.Equal(invalid, bar.text);
        }

        [Fact]
        public async Task GoldExchange_OpensWithoutAMarketOfferingNoExchange()
        {
            m_realm = await LoadServedRealm();
            Transform gold = Node(m_ui.Find("ModalPanels"), "GoldPurchaseNode", typeof(UIPanel));
            Tree(gold, "Title:L", "Exit:B", "SourceGold:B", "TargetSilver:B", "TargetFood:B", "TargetStone:B", "TargetWood:B", "HeaderLabel:L", "AmountSlider:R",
                "SourceAmountLabel:L", "TargetAmountLabel:L", "InfoLabel:L", "ExchangeButton:B");
            LanguageManager language = m_realm.ClientRealmState.UIManager.LanguageManager;
            GamePanel panel = Manager.GetPanel(GamePanelType.GoldPurchasePanel);
            panel.Show();

            // The served realm has no market: no rate, no exchange.
            panel.PanelFrameStepUpdate(0f);
            Assert.Equal(language.GetLocalizedString(LocalizedStringID.Market_Message_NoActiveMarkets), gold.Find("InfoLabel").GetComponent<UILabel>().text);
            Assert.False(gold.Find("ExchangeButton").GetComponent<UIButton>().isEnabled);
        }

        [Theory]
        [InlineData(null)]
        // Older saves: a quest no longer in the data, skipped, then its DELETE entry; a DELETE entry
        // for a quest never added; a gated type written without its count.
        [InlineData("Version1 True False -1 3 Old_Quest False x 0 0 False Old_Quest DELETE Realm_Level4_Quest2 False x 60 20 False")]
        [InlineData("True False -1 2 Old_Quest DELETE Realm_Level4_Quest2 Unordered Mining 0 1 CollectResources 0 False x 60 20 False")]
        [InlineData("True False -1 1 Realm_Level4_Quest2 Unordered Mining Market 1 CollectResources 0 False x 60 20 False")]
        public async Task Quests_ThePanelListsTheServedQuestWithItsProgress(string savedQuests)
        {
            // With null the shipped data is served; otherwise a copy is served with the line after
            // "RealmQuestSystem" replaced by the saved-quest string.
            m_realm = await LoadServedRealm(dataDirectory: savedQuests == null ? null : ServedData(lines => lines[lines.IndexOf("RealmQuestSystem") + 1] = savedQuests));

            // The quest grid's first item, named "Quest_000:<quest>" by the panel.
            Transform item = m_ui.Find("NonModalPanels/QuestsInfoNode/RealmQuestsPage/RealmQuestGrid").GetChild(0);
            Assert.True(Manager.IsPanelVisible(GamePanelType.QuestsInfoPanel));
            Assert.Equal("Quest_000:Realm_Level4_Quest2", item.name);
            // Each saved string ends "x 60 20 False", so the served quest shows 20 of its 60 as
            // "20/60".
            Assert.Equal("20/60", item.Find("Count").GetComponent<UILabel>().text);
        }

        [Fact]
        public async Task SessionTimeout_AnOrderOnASessionTheServerDoesNotKnowShowsTheDisconnectPanel()
        {
            m_realm = await LoadServedRealm();
            Tree(Node(m_ui.Find("ModalPanels"), "DisconnectNode", typeof(UIPanel)), "ConfirmReconnect:B", "ConfirmReconnect/Label:L");

            Client.ClientSettings.SessionID = "unknown";
            m_realm.SendClientMessage(RealmClientOrderType.Ping.ToString());
            LoginLoopbackTests.StepUntil(() => Manager.ActivePanelType == GamePanelType.DisconnectPanel);

            Assert.Equal(GamePanelType.DisconnectPanel, Manager.ActivePanelType);
        }
    }

    /// <summary>
    /// The client's transport (WebRequest, HTTPRequest, as ClientComponent sends) against a TLS
    /// server of TLS 1.2 or later that writes its reply in pieces, each in its own record.
    /// </summary>
    [Collection("Engine")]
    public class ClientTransportTests : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system choose; LocalEndpoint gives the chosen port to Send.
        /// </summary>
        readonly TcpListener m_listener = new TcpListener(IPAddress.Loopback, 0);
        /// <summary>
        /// Blocks NextReply until a callback adds a reply, up to its timeout.
        /// </summary>
        readonly BlockingCollection<string> m_replies = new BlockingCollection<string>();

        public ClientTransportTests()
        {
            m_listener.Start();
        }

        public void Dispose()
        {
            WebRequest.DisconnectAll();
            m_listener.Stop();
        }

        /// <summary>
        /// Sends one request, as ClientComponent does: a reply is its text (or length), an error its message.
        /// It is sent from another thread: a connect that completes at once runs the handshake on the
        /// sending thread, and this thread is the server.
        /// </summary>
        void Send()
        {
            // The error callback adds "error <message>"; the reply callback adds the body, or
            // "bytes <n>" once it is longer than 20 bytes, so the 300000-byte chunk reads "bytes
            // 300000".
            ThreadPool.QueueUserWorkItem(_ => WebRequest.Send("http://" + m_listener.LocalEndpoint + "/?send.c&order=ping", (message, response) => m_replies.Add("error " + message),
                (message, response) => m_replies.Add(response.BytesRead > 20 ? "bytes " + response.BytesRead : Encoding.UTF8.GetString(response.Bytes, 0, response.BytesRead)), null));
        }

        string NextReply()
        {
            string reply;
            // Ten seconds to wait; a false return fails the test rather than hanging it.
            Assert.True(m_replies.TryTake(out reply, 10000));
            return reply;
        }

        /// <summary>The connection's TLS stream, once the request has come.</summary>
        SslStream Accept()
        {
            // Blocks until the client connects, then does the server's side of the handshake,
            // allowing only TLS 1.2 and 1.3.
            var tls = new SslStream(m_listener.AcceptTcpClient().GetStream());
            tls.AuthenticateAsServer(new SslServerAuthenticationOptions
            {
                ServerCertificate = HttpStandIn.MakeCertificate("GALDAVIA_Server"),
                EnabledSslProtocols = SslProtocols.Tls12 | SslProtocols.Tls13
            });
            var request = new StreamReader(tls, Encoding.ASCII);
            // Reads the request's header lines up to the blank line that ends them.
            while (request.ReadLine() != string.Empty) { }
            return tls;
        }

        /// <summary>
        /// Flushing and then pausing 100 ms sends each piece in its own record and gives the client
        /// time to read it before the next one comes.
        /// </summary>
        void Write(SslStream tls, string piece)
        {
            tls.Write(Encoding.ASCII.GetBytes(piece));
            tls.Flush();
            Thread.Sleep(100);
        }

        [Fact]
        public void AChunkedReplyInPiecesGivesEachChunkWhole()
        {
            Send();
            using (SslStream tls = Accept())
            {
                // The header alone, a size line cut before its LF, then a chunk larger than the read buffer.
                Write(tls, "HTTP/1.1 200 OK\r\nTransfer-Encoding: chunked\r\n\r\n");
                Write(tls, "5\r");
                Write(tls, "\nhello\r\n");
                // 0x493e0 is 300000, the length of the chunk of 'a's, followed by the terminating
                // zero-size chunk.
                Write(tls, "493e0\r\n" + new string('a', 300000) + "\r\n0\r\n\r\n");

                // Each chunk comes out whole, as its own reply, however its bytes were split.
                Assert.Equal("hello", NextReply());
                Assert.Equal("bytes 300000", NextReply());
            }
        }

        [Fact]
        public void AReplyWithItsLengthInPiecesGivesTheWholeBody()
        {
            Send();
            using (SslStream tls = Accept())
            {
                // Content-Length 10 covers "hello" here and "world" in the next write; the client
                // must wait for both.
                Write(tls, "HTTP/1.1 200 OK\r\nContent-Length: 10\r\n\r\nhello");
                Write(tls, "world");

                Assert.Equal("helloworld", NextReply());
            }
        }

        [Fact]
        public void AFailedHandshakeIsReportedAndAConnectionClosedDuringItIsLeft()
        {
            // A server that answers the handshake in plain text.
            Send();
            using (TcpClient plain = m_listener.AcceptTcpClient())
            {
                // A plain-text answer where a handshake is expected must be reported through the
                // error callback with the SSL auth message.
                plain.GetStream().Write(Encoding.ASCII.GetBytes("HTTP/1.1 400 Bad Request\r\n\r\n"));
                Assert.Equal("error General_Message_SSL_Auth_Error", NextReply());
            }

            // The client leaves (as a scene change does) while its handshake waits for the server.
            Send();
            using (TcpClient silent = m_listener.AcceptTcpClient())
            {
                NetworkStream stream = silent.GetStream();
                // Waits until the client's handshake has started before the client disconnects.
                Assert.True(stream.Read(new byte[1], 0, 1) > 0);
                WebRequest.DisconnectAll();
                stream.ReadTimeout = 10000;
                // Reading until 0 shows the client closed the socket; the 10 s ReadTimeout turns a
                // client that never closes into an exception.
                while (stream.Read(new byte[4096], 0, 4096) > 0) { }
            }
            // After a short wait, no callback at all may have fired for the abandoned request.
            Thread.Sleep(200);
            Assert.Empty(m_replies);
        }
    }
}
