using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using KingdomsClient;
using Servers;
using UnityEngine;
using UnityEngine.Internal;
using Xunit;
using WebRequest = KingdomsClient.WebRequest;

namespace Kingdoms.Tests
{
    [Collection("Engine")]
    public class LoginLoopbackTests : SceneNodes, IDisposable
    {
        private readonly IWebProxy m_proxy = System.Net.WebRequest.DefaultWebProxy;
        // The run's settings stay with the program (static): put back, so later scenes do not call these servers once stopped.
        private readonly string[] m_settings = { Client.ClientSettings.SessionID, Client.ClientSettings.LoginBoxAddress, Client.ClientSettings.ServiceBoxAddress, Client.ClientSettings.RealmBoxAddress };

        public void Dispose()
        {
            foreach (GameObject root in m_roots)
            {
                UnityEngine.Object.DestroyImmediate(root);
            }
            System.Net.WebRequest.DefaultWebProxy = m_proxy;
            Client.ClientSettings.SessionID = m_settings[0];
            Client.ClientSettings.LoginBoxAddress = m_settings[1];
            Client.ClientSettings.ServiceBoxAddress = m_settings[2];
            Client.ClientSettings.RealmBoxAddress = m_settings[3];
            ClientProfile.LastSession = string.Empty;
            ClientProfile.ClearTrialData();
            WebRequest.DisconnectAll();
            StandInServers.Stop();
        }

        /// <summary>Frames until done() holds, at most 30 seconds, with real time for the servers' replies.</summary>
        internal static void StepUntil(Func<bool> done)
        {
            DateTime deadline = DateTime.UtcNow.AddSeconds(30);
            while (DateTime.UtcNow < deadline && !done())
            {
                Player.Step();
                Thread.Sleep(5);
            }
        }

        /// <summary>The login scene's nodes, under its UIRoot, with the Login component added.</summary>
        private Transform LoginScene()
        {
            Transform ui = Node(null, "UIRoot", typeof(UIRoot));
            Node(Node(ui, "MessageBarNode"), "Label", typeof(UILabel));
            Nodes(ui, new[] { "Foreground", "WelcomeBoxNode", "UnscaledPanels" });
            Node(ui, "InternetAvailability", typeof(UILabel));
            Transform start = Node(ui, "StartGameNode");
            Nodes(start, new[] { "StartGameButton", "LoginButton", "StartGameQuery" }, typeof(UIButtonClick));
            Nodes(start, new[] { "StartGameTitleLabel", "StartGameButtonLabel", "LoginTitleLabel", "LoginButtonLabel" }, typeof(UILabel));
            Node(Node(ui, "SettingsButtonNode"), "Options", typeof(UIButtonClick));
            Transform login = Node(ui, "LoginNode");
            Nodes(login, new[] { "LoginButton", "BackButton", "LoginQuery" }, typeof(UIButtonClick));
            Nodes(login, new[] { "UserNameInput", "PasswordInput" }, typeof(UILabel), typeof(UIInput));
            Node(login, "RememberPasswordCheckBox", typeof(UIToggle));
            Nodes(login, new[] { "UserNameTitleLabel", "PasswordTitleLabel", "RememberPasswordLabel", "LoginLabel" }, typeof(UILabel));
            Node(login, "ForgotPasswordButton", typeof(UILabel), typeof(UIButtonClick));
            Transform messageBox = Node(ui, "MessageBoxNode");
            Node(messageBox, "OKButton", typeof(UIButtonClick));
            Nodes(messageBox, new[] { "HeaderTitle", "MessageLabel", "OKLabel" }, typeof(UILabel));
            Transform confirm = Node(ui, "ConfirmResolutionNode", typeof(UIWidget));
            Nodes(confirm, new[] { "Title", "Message", "CountDown" }, typeof(UILabel));
            Nodes(confirm, new[] { "Exit", "Confirm" }, typeof(UIButtonClick));
            Transform verify = Node(ui, "VerifyEmailNode", typeof(UIWidget));
            Nodes(verify, new[] { "TitleLabel", "MessageLabel", "EmailLabel" }, typeof(UILabel));
            Node(Node(verify, "ResendButton", typeof(UIButton), typeof(UIButtonClick)), "ResendLabel", typeof(UILabel));
            Node(verify, "BackButton", typeof(UIButtonClick));
            Transform accept = Node(ui, "AcceptConditionsNode");
            Node(accept, "AcceptTermsLabel", typeof(UILabel), typeof(UIButtonClick));
            Node(accept, "AcceptButtonLabel", typeof(UILabel));
            Nodes(accept, new[] { "AcceptButton", "ExitButton" }, typeof(UIButton), typeof(UIButtonClick));
            Node(accept, "Background");
            // The terms panel is hidden until Login shows it.
            accept.gameObject.SetActive(false);
            ui.gameObject.AddComponent<Login>();
            return ui;
        }

        [Fact]
        public void TrialStart_FromTheStartButton_AsksForTheIntroWithTheSessionAndTrialNameKept()
        {
            var anyPort = new IPEndPoint(IPAddress.Loopback, 0);
            StandInServers.Start(anyPort, anyPort, anyPort, anyPort);
            // Login names its login host; the process's web proxy takes that host's calls to the login stand-in.
            System.Net.WebRequest.DefaultWebProxy = new WebProxy("http://" + StandInServers.Login, true);
            // A player who has never played opens the program: no session, no trial, no message waiting, the start panel first.
            Login.InitialMessageToShow = null;
            ClientProfile.LastSession = string.Empty;
            ClientProfile.ClearTrialData();
            ClientProfile.StartPanelIsLogin = false;
            Node(null, "Client", typeof(Client));

            Transform ui = LoginScene();
            Transform start = ui.Find("StartGameNode");
            Transform login = ui.Find("LoginNode");

            // The start panel shows; the player taps Start.
            Player.Step();
            Assert.True(start.gameObject.activeSelf);
            Assert.False(login.gameObject.activeSelf);
            start.Find("StartGameButton").GetComponent<UIButtonClick>().OnClick();

            Assert.Equal("LoadLevel Intro", NextLevel());
            Assert.False(string.IsNullOrEmpty(Client.ClientSettings.SessionID));
            Assert.Equal(Client.ClientSettings.SessionID, ClientProfile.LastSession);
            Assert.Equal(StandInServers.Realm.ToString(), Client.ClientSettings.RealmBoxAddress);
            Assert.StartsWith("trial_", ClientProfile.TrialUserName);
            Assert.Equal(ClientProfile.TrialUserName, Client.Instance.UserName);

            // The program opens again (PlayerPrefs read from their file): the saved session is
            // refreshed without the buttons and the trial player, who has seen the intro, goes on.
            PlayerPrefs.Save();
            Application.persistentDataPath = Application.persistentDataPath;
            UnityEngine.Object.DestroyImmediate(Client.Instance.gameObject);
            UnityEngine.Object.DestroyImmediate(ui.GetComponent<Login>());
            Node(null, "Client", typeof(Client));
            ui.gameObject.AddComponent<Login>();
            Player.Step();

            Assert.Equal("LoadLevel Realm", NextLevel());
            Assert.StartsWith("trial_", Client.Instance.UserName);
        }

        /// <summary>
        /// Steps the player, in real time for the servers' replies, until a level is asked for.
        /// </summary>
        private static string NextLevel()
        {
            int levelsBefore = Player.LevelRequests.Count;
            StepUntil(() => Player.LevelRequests.Count > levelsBefore);
            return Player.LevelRequests[Player.LevelRequests.Count - 1];
        }

        /// <summary>
        /// The process's proxy for the client's named hosts: the sign-in host (https) is tunnelled
        /// by the sign-in stand-in, the login host goes to the login stand-in.
        /// </summary>
        private sealed class StandInProxy : IWebProxy
        {
            public ICredentials Credentials { get; set; }
            public Uri GetProxy(Uri destination) { return new Uri("http://" + (destination.Scheme == "https" ? StandInServers.Auth : StandInServers.Login)); }
            public bool IsBypassed(Uri host) { return host.IsLoopback; }
        }

        [Fact]
        public async Task AccountLogin_ShowsTheTermsNotYetAcceptedAndAfterAcceptingGoesOn()
        {
            var anyPort = new IPEndPoint(IPAddress.Loopback, 0);
            StandInServers.Start(anyPort, anyPort, anyPort, anyPort);
            // A registered account that has accepted none of the served terms.
            string email = "player" + Guid.NewGuid().ToString("N") + "@example.org";
            using (var http = new HttpClient())
            {
                var registered = await http.PostAsync("http://" + StandInServers.Auth + "/auth/register", new StringContent("<request><email>" + email + "</email><password>secret</password></request>"));
                Assert.True(registered.IsSuccessStatusCode);
            }
            System.Net.WebRequest.DefaultWebProxy = new StandInProxy();
            Login.InitialMessageToShow = null;
            ClientProfile.LastSession = string.Empty;
            Node(null, "Client", typeof(Client));
            Transform ui = LoginScene();
            Transform login = ui.Find("LoginNode");
            Transform accept = ui.Find("AcceptConditionsNode");
            Player.Step();

            // The player logs in with the account.
            ui.Find("StartGameNode/LoginButton").GetComponent<UIButtonClick>().OnClick();
            login.Find("UserNameInput").GetComponent<UILabel>().text = email;
            login.Find("PasswordInput").GetComponent<UIInput>().value = "secret";
            login.Find("LoginButton").GetComponent<UIButtonClick>().OnClick();
            int levelsBefore = Player.LevelRequests.Count;
            StepUntil(() => accept.gameObject.activeSelf);

            Assert.True(accept.gameObject.activeSelf);
            Player.Run(10);
            Assert.Equal(levelsBefore, Player.LevelRequests.Count);

            accept.Find("AcceptButton").GetComponent<UIButtonClick>().OnClick();

            Assert.Equal("LoadLevel Intro", NextLevel());
            Assert.False(accept.gameObject.activeSelf);
        }
    }
}
