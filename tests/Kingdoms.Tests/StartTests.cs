/*
 * Exercises the client's start-up path. It covers the profile kept in PlayerPrefs across a new
 * run, the cost order of the quality tiers, and the benchmark that picks an Android tier. It also
 * drives the login, terms and sign-in calls against in-process servers bound to free loopback
 * ports. Network tests start their login server through StartLoginServer, poll the asynchronous
 * LoginClient with WaitForResult, and read its key=value replies with KeyValues. Reassigning
 * Application.persistentDataPath makes PlayerPrefs load again from their file, and a module
 * initializer points that path at a fresh temporary folder before any test runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading;
using KingdomsClient;
using Servers;
using UnityEngine;
using Xunit;

namespace Kingdoms.Tests
{
    /// <summary>
    /// The program's start: the kept profile, the quality tiers, the login server's trial and
    /// terms.
    /// </summary>
    public class StartTests
    {
        /// <summary>
        /// What the login server hands out as the realm server; only compared, never called.
        /// </summary>
        private const string RealmAddress = "realm.invalid:443";

        /// <summary>
        /// The same static ClientProfile is read after a save and a reload, so the values must come
        /// from the file and not from memory.
        /// </summary>
        [Fact]
        public void ProfileKeepsTheLoginAndTheEncryptedPasswordBetweenRuns()
        {
            ClientProfile.SetLoginData("lord@kingdom.test", "s3cret|word", true);
            PlayerPrefs.Save();
            // The stored preference must not hold the plain password, yet after the reload the
            // Password property returns it unchanged, "|" included.
            Assert.DoesNotContain("s3cret", PlayerPrefs.GetString("Profile.Password"));

            // A new run: PlayerPrefs read again from their file.
            Application.persistentDataPath = Application.persistentDataPath;

            Assert.Equal("lord@kingdom.test", ClientProfile.RegisteredUserName);
            Assert.True(ClientProfile.RememberMe);
            Assert.Equal("s3cret|word", ClientProfile.Password);

            // Clearing the remembered account drops the remember flag and the password but keeps
            // the user name.
            ClientProfile.ClearRememberedUserAccount();
            Assert.False(ClientProfile.RememberMe);
            Assert.Equal(string.Empty, ClientProfile.Password);
            Assert.Equal("lord@kingdom.test", ClientProfile.RegisteredUserName);
        }

        /// <summary>
        /// The benchmark gives a lower tier to a lower frame rate (Android0VeryHigh down to
        /// Android3Low); a lower tier of any platform must cost no more than the one above it.
        /// </summary>
        [Fact]
        public void SetQualityGivesEachPlatformTierNoMoreThanTheTierAbove()
        {
            Client client = new GameObject("Client").AddComponent<Client>();
            Dictionary<QualityType, int[]> costs = new Dictionary<QualityType, int[]>();
            // Default is skipped here because it resolves to a concrete tier, which is checked at
            // the end.
            foreach (QualityType quality in Enum.GetValues(typeof(QualityType)))
            {
                if (quality == QualityType.Default)
                {
                    continue;
                }

                client.SetQuality(quality);
                Assert.Equal(quality, Client.ClientSettings.Quality);
                // The postfix string follows the HighQuality flag: "HQ" when set, "LQ" otherwise.
                Assert.Equal(Client.PlatformQualitySettings.HighQuality ? "HQ" : "LQ", Client.QualityPostfixString);
                costs[quality] = Cost(Client.PlatformQualitySettings);
            }

            // Each row lists one platform's tiers from most to least costly, so each entry is
            // compared with the one before it.
            QualityType[][] platforms =
            {
                new[] { QualityType.Android0VeryHigh, QualityType.Android1High, QualityType.Android2Middle, QualityType.Android3Low, QualityType.Android4VeryLow },
                new[] { QualityType.Windows0VeryHigh, QualityType.Windows1High, QualityType.Windows2Middle, QualityType.Windows3Low, QualityType.Windows4VeryLow },
                new[] { QualityType.iPad6, QualityType.iPad5, QualityType.iPad4, QualityType.iPad3, QualityType.iPad2 },
            };
            foreach (QualityType[] tiers in platforms)
            {
                // Each adjacent pair must be no costlier in every setting and strictly cheaper in
                // at least one. For example, {1,1,75} after {1,1,100} passes, while an identical
                // array fails the "switches nothing off" check.
                for (int i = 1; i < tiers.Length; i++)
                {
                    int[] higher = costs[tiers[i - 1]];
                    int[] lower = costs[tiers[i]];
                    bool cheaper = false;
                    for (int k = 0; k < higher.Length; k++)
                    {
                        Assert.True(lower[k] <= higher[k], tiers[i] + " costs more than " + tiers[i - 1] + " in setting " + k);
                        cheaper |= lower[k] < higher[k];
                    }
                    Assert.True(cheaper, tiers[i] + " switches nothing off");
                }
            }

            // This machine is a desktop: Default stands for its High tier.
            client.SetQuality(QualityType.Default);
            // On this machine Default must resolve to Windows1High and be stored as the current
            // quality.
            Assert.Equal(QualityType.Windows1High, Client.ClientSettings.Quality);
        }

        [Fact]
        public void TrialStartGetsASessionAndTheRealmServer()
        {
            string login;
            // Each test starts and stops its own login server, so the address differs from run to
            // run.
            HttpStandIn loginServer = StartLoginServer(out login);
            LoginClient loginClient = new BELLATIALoginClient(login);

            loginClient.StartTrial();
            LoginClient.LoginCallResult started = WaitForResult(loginClient);
            Assert.Equal(LoginClient.OperationType.StartTrial, started.LastOperation);
            Assert.Equal(LoginClient.ReturnCode.Success, started.Result);
            Dictionary<string, string> values = KeyValues(started.ReturnValue);
            // The trial reply names the login server itself as the service box, which must equal
            // the address the client was built with.
            Assert.Equal(login, values["SERVICE_BOX"]);

            Client.ClientSettings.SessionID = values["SESSION"];
            // The session from the trial is stored in the shared settings and then used to ask for
            // the realm server.
            loginClient.GetRealmServerAddress(Client.ClientSettings.SessionID);
            LoginClient.LoginCallResult realm = WaitForResult(loginClient);
            Assert.Equal(LoginClient.ReturnCode.Success, realm.Result);
            Assert.Equal(RealmAddress, KeyValues(realm.ReturnValue)["REALM_BOX"]);

            // The next run continues the trial under the name the server gave it.
            ClientProfile.TrialUserName = values["SAVE_TRIAL_USERNAME"];
            // Continuing under the name from SAVE_TRIAL_USERNAME must yield a fresh SESSION line.
            loginClient.ContinueTrial(ClientProfile.TrialUserName);
            LoginClient.LoginCallResult continued = WaitForResult(loginClient);
            Assert.Equal(LoginClient.ReturnCode.Success, continued.Result);
            Assert.True(KeyValues(continued.ReturnValue).ContainsKey("SESSION"));
            loginServer.Stop();
        }

        [Fact]
        public void LoginServerErrorCodesBecomeTheirMessages()
        {
            string login;
            HttpStandIn loginServer = StartLoginServer(out login);
            LoginClient loginClient = new BELLATIALoginClient(login);

            // This name was never issued by StartTrial, so the server has no trial to continue.
            ClientProfile.TrialUserName = "never-started";
            loginClient.ContinueTrial(ClientProfile.TrialUserName);
            LoginClient.LoginCallResult result = WaitForResult(loginClient);

            Assert.Equal(LoginClient.OperationType.ContinueTrial, result.LastOperation);
            // The failure comes back as ReturnCode.Unknown, and the detail sits only in the error
            // messages, which must map to MISSING_TRIAL and not flag the user as disabled.
            Assert.Equal(LoginClient.ReturnCode.Unknown, result.Result);
            Assert.Equal(new[] { LocalizedStringID.Login_Message_Resp_MISSING_TRIAL }, result.GetErrorMessages());
            Assert.False(result.IsUserDisabled);
            loginServer.Stop();

            // A failure that named nothing reads as the unknown error.
            Assert.Equal(LocalizedStringID.Login_Message_UnknownError, new LoginClient.LoginCallResult().GetFirstError());
        }

        [Fact]
        public void TermsAreOfferedUntilTheUserAcceptsThem()
        {
            string login;
            HttpStandIn loginServer = StartLoginServer(out login);
            // The terms client takes its server from the shared LoginBoxAddress, unlike
            // LoginClient, which is given the address directly.
            Client.ClientSettings.LoginBoxAddress = login;
            TnCClient tncClient = new BELLATIATnCClient();

            List<LegalDocument> documents = tncClient.GetLatestTnCForClient();
            LegalDocument eula = documents.Find(d => d.DocumentType == "TWK_EULA");
            Assert.StartsWith("End user licence agreement", eula.Content);

            // Accepting every document offered to guid-1 must leave none outstanding for that
            // user. guid-2 must still be offered as many as the client list, so acceptance is kept
            // per user.
            foreach (LegalDocument document in tncClient.GetLatestTnCForUser("guid-1"))
            {
                tncClient.AcceptLegalDocument("guid-1", document);
            }
            Assert.Empty(tncClient.GetLatestTnCForUser("guid-1"));
            Assert.Equal(documents.Count, tncClient.GetLatestTnCForUser("guid-2").Count);
            loginServer.Stop();
        }

        /// <summary>
        /// The login server's stand-in on a free loopback port, on its own (the test's
        /// neighbours may run the whole set at the same time).
        /// </summary>
        private static HttpStandIn StartLoginServer(out string address)
        {
            // The handler lambda reads server only when a request arrives. The LoginServer is
            // built after Start because its own address exists only once port 0 has been bound to
            // a free port.
            LoginServer server = null;
            HttpStandIn listener = new HttpStandIn(new IPEndPoint(IPAddress.Loopback, 0), null, (request, connection) => server.Handle(request, connection));
            listener.Start();
            address = listener.EndPoint.ToString();
            server = new LoginServer(new Players(), address, RealmAddress, "battle.invalid:443", Path.Combine(AppContext.BaseDirectory, "Data", "legal.txt"));
            return listener;
        }

        private static LoginClient.LoginCallResult WaitForResult(LoginClient loginClient)
        {
            // Update returns null while the call is pending. It is polled every 10 ms, and after
            // 20 s without an answer the test fails with a TimeoutException.
            Stopwatch clock = Stopwatch.StartNew();
            while (clock.Elapsed < TimeSpan.FromSeconds(20))
            {
                LoginClient.LoginCallResult result = loginClient.Update();
                if (result != null)
                {
                    return result;
                }
                Thread.Sleep(10);
            }
            throw new TimeoutException("no answer from the login server");
        }

        /// <summary>
        /// Each line is split at its first "=", and the value is trimmed, which also drops a
        /// trailing carriage return. Lines with no "=", or with "=" first, are skipped, and a
        /// repeated key keeps its last value. For example, "SESSION=abc\r" gives SESSION → "abc".
        /// </summary>
        private static Dictionary<string, string> KeyValues(string reply)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (string line in reply.Split('\n'))
            {
                int equals = line.IndexOf('=');
                if (equals > 0)
                {
                    values[line.Substring(0, equals)] = line.Substring(equals + 1).Trim();
                }
            }
            return values;
        }

        /// <summary>
        /// Every setting as a number that grows with what it costs to draw.
        /// </summary>
        private static int[] Cost(PlatformQualitySettings s)
        {
            // The soldier technique is ranked 0 to 3 from Sprites upward; any other technique
            // counts as 3.
            int soldiers = s.SoldiersTech == PlatformQualitySettings.ESoldiersTech.Sprites ? 0
                : s.SoldiersTech == PlatformQualitySettings.ESoldiersTech.SingleMesh ? 1
                : s.SoldiersTech == PlatformQualitySettings.ESoldiersTech.SingleMeshEffect ? 2 : 3;
            // Flags that switch a cost off (half animation frames, low-quality grass) are negated,
            // so 1 always means the costlier choice.
            bool[] on =
            {
                s.HighQuality, s.Alpha2Passes, !s.BattleAnimationHalfFrames, s.CloudShadows, !s.GrassLowQA, s.GrassTab,
                s.RealmHighQualityParticles, s.RealmTerrainHighQuality, s.WaterEdge, s.WaterGeometryEdge, s.WheatHighQuality,
                s.PostProBloom, s.PostProColorCorrectionCurves, s.PostProColorCorrectionLut, s.PostProContrastEnhance,
                s.PostProDepthOfField, s.PostProGlobalFog, s.PostProScreenOverlay, s.RealmFog, s.BattleFog,
            };
            List<int> cost = new List<int>();
            foreach (bool b in on)
            {
                cost.Add(b ? 1 : 0);
            }
            // Fractional render sizes are scaled by 100 to compare as integers, so 0.75 becomes
            // 75. SoldiersQuality is negated, so a lower enum value counts as costlier. The order
            // of entries must stay fixed, because tiers are compared index by index.
            cost.AddRange(new[]
            {
                (int)(s.RealmRenderSize.x * 100), (int)(s.BattleRenderSize.y * 100), s.CloudSlices, s.RealmTerrainSegments,
                s.WaterReflectionTextureSize, (int)s.RealmShadows, soldiers, -(int)s.SoldiersQuality, (int)s.WaterQuality,
            });
            return cost.ToArray();
        }

        /// <summary>
        /// The sign-in calls go to the client's own sign-in host; with this machine's proxy
        /// setting pointed at the sign-in stand-in they reach it through a CONNECT tunnel served
        /// under that host's name. Registration links the trial (as RegistrationPanel does), a
        /// wrong password comes back as its message, and a sign-in's token validates (as Login does).
        /// </summary>
        [Fact]
        public void SignInThroughTheProxyRegistersRefusesAWrongPasswordAndValidates()
        {
            Players players = new Players();
            SignInServer signIn = new SignInServer(players);
            // Sign-in requests reach this server only through the default proxy set below.
            HttpStandIn signInServer = new HttpStandIn(new IPEndPoint(IPAddress.Loopback, 0), null, signIn.Handle, true);
            signInServer.Start();
            LoginServer server = null;
            HttpStandIn loginServer = new HttpStandIn(new IPEndPoint(IPAddress.Loopback, 0), null, (request, connection) => server.Handle(request, connection));
            loginServer.Start();
            string login = loginServer.EndPoint.ToString();
            // The login server is wired in the same order as in StartLoginServer, but shares
            // players with the sign-in server, so accounts registered there are known to it.
            server = new LoginServer(players, login, RealmAddress, "battle.invalid:443", Path.Combine(AppContext.BaseDirectory, "Data", "legal.txt"));

            // The default proxy is process-wide, so the previous one is restored in finally even
            // when an assertion fails.
            IWebProxy previousProxy = System.Net.WebRequest.DefaultWebProxy;
            // Loopback (the login server) bypasses the proxy.
            System.Net.WebRequest.DefaultWebProxy = new WebProxy("http://" + signInServer.EndPoint, true);
            try
            {
                LoginClient loginClient = new BELLATIALoginClient(login);
                loginClient.StartTrial();
                string session = KeyValues(WaitForResult(loginClient).ReturnValue)["SESSION"];

                AccountDetails account = new AccountDetails("signin@kingdom.test", "s3cret|word", false);
                loginClient.Register(account);
                LoginClient.LoginCallResult registered = WaitForResult(loginClient);
                Assert.Equal(LoginClient.OperationType.Register, registered.LastOperation);
                Assert.Equal(LoginClient.ReturnCode.Success, registered.Result);
                // The registered account's GUID is the reply's whole return value, not a key=value
                // line, and is used for linking and for the final check.
                string guid = registered.ReturnValue;

                // Linking the trial session to the new GUID must succeed and echo that GUID back.
                loginClient.Link(session, null, guid);
                LoginClient.LoginCallResult linked = WaitForResult(loginClient);
                Assert.Equal(LoginClient.ReturnCode.Success, linked.Result);
                Assert.Equal(guid, linked.ReturnValue);

                loginClient.Login(new AccountDetails(account.Email, "wrong|word", false), true);
                LoginClient.LoginCallResult refused = WaitForResult(loginClient);
                Assert.Equal(LoginClient.OperationType.Login, refused.LastOperation);
                // A wrong password is a failed call with ReturnCode.Unknown, whose only message is
                // BadCredentials.
                Assert.Equal(LoginClient.ReturnCode.Unknown, refused.Result);
                Assert.Equal(new[] { LocalizedStringID.Login_Message_Resp_BadCredentials }, refused.GetErrorMessages());

                loginClient.Login(account, true);
                LoginClient.LoginCallResult signedIn = WaitForResult(loginClient);
                Assert.Equal(LoginClient.ReturnCode.Success, signedIn.Result);
                // The token from the successful sign-in is validated with an empty second
                // argument, and the GUID it resolves to must be the registered one.
                loginClient.Validate(signedIn.ReturnValue, string.Empty);
                LoginClient.LoginCallResult validated = WaitForResult(loginClient);
                Assert.Equal(LoginClient.OperationType.Validate, validated.LastOperation);
                Assert.Equal(guid, KeyValues(validated.ReturnValue)["GUID"]);
            }
            finally
            {
                System.Net.WebRequest.DefaultWebProxy = previousProxy;
                signInServer.Stop();
                loginServer.Stop();
            }
        }

        [Fact]
        public void ASecondStartAppliesTheSavedVolumesAndVSyncBeforeAnyPanelOpens()
        {
            GameObject first = new GameObject("Client");
            Client client = first.AddComponent<Client>();
            OptionsSettings options = client.OptionsSettings;
            // The options are copied, changed and assigned back, so the Client receives them
            // through its setter before PlayerPrefs are saved.
            options.MusicPercent = 30;
            options.SoundPercent = 45;
            options.VSync = false;
            client.OptionsSettings = options;
            PlayerPrefs.Save();
            UnityEngine.Object.DestroyImmediate(first);

            // A new run: the sound engine at its defaults, PlayerPrefs read again from their file.
            AkSoundEngine.RTPCValues.Clear();
            // vSync is set on here so that the saved "off" setting shows up as a count of 0 after
            // the second Client starts.
            QualitySettings.vSyncCount = 1;
            Application.persistentDataPath = Application.persistentDataPath;
            GameObject second = new GameObject("Client");
            second.AddComponent<Client>();

            // Only adding the second Client takes place between the reset and these checks, so its
            // start-up alone must have pushed the saved volumes to the sound engine and turned
            // vSync off.
            Assert.Equal(30, AkSoundEngine.RTPCValues["global_music_volume"]);
            Assert.Equal(45, AkSoundEngine.RTPCValues["global_sfx_volume"]);
            Assert.Equal(0, QualitySettings.vSyncCount);
            UnityEngine.Object.DestroyImmediate(second);
        }

        /// <summary>
        /// The tests keep their PlayerPrefs in a fresh folder of their own, not in the one that the
        /// program's other runs share.
        /// </summary>
        [ModuleInitializer]
        internal static void UseAPersistentDataFolderOfTheirOwn()
        {
            // A module initializer runs when the test assembly loads, before any test, so every
            // PlayerPrefs file lands in a new temporary folder.
            Application.persistentDataPath = Directory.CreateTempSubdirectory("Kingdoms.Tests.").FullName;
        }

        [Fact]
        public void BenchmarkLevel_PicksAnAndroidQualityFromTheFramesItMeasured()
        {
            // The Benchmark level's camera, with its scene's values (here a one-second run).
            var camera = new GameObject("Benchmark Camera");
            // The object stays inactive while the Benchmark is configured, so its start-up on
            // SetActive(true) already sees the shortened time and the materials.
            camera.SetActive(false);
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            var benchmark = camera.AddComponent<Benchmark>();
            benchmark.BenchmarkTime = 1f;
            benchmark.TerrainMaterial = benchmark.WaterLQ = new Material(Shader.Find("Diffuse"));
            camera.SetActive(true);
            // Activation must have spawned 400 animated objects whose names begin with
            // BA_gaknight.
            Assert.Equal(400, Array.FindAll(UnityEngine.Object.FindObjectsOfType(typeof(Animation)), a => a.name.StartsWith("BA_gaknight")).Length);

            var clock = Stopwatch.StartNew();
            // Frames are stepped until the benchmark reports done, with a 10 s limit on the wall
            // clock.
            while (!benchmark.IsDone && clock.Elapsed.TotalSeconds < 10)
            {
                UnityEngine.Internal.Player.Step();
                Thread.Sleep(5);
            }

            Assert.True(benchmark.FramesPerSecond > 0);
            // A measured frame rate must map to one of the four upper Android tiers, never to
            // Android4VeryLow.
            Assert.InRange(benchmark.QualityType, QualityType.Android0VeryHigh, QualityType.Android3Low);
            // One more frame must remove every animated object the benchmark spawned.
            UnityEngine.Internal.Player.Step();
            Assert.Empty(UnityEngine.Object.FindObjectsOfType(typeof(Animation)));
            UnityEngine.Object.DestroyImmediate(camera);
        }
    }
}
