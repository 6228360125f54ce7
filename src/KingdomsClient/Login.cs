/*
 * Drives the client's login scene. It wires NGUI buttons and labels, can run an on-device
 * benchmark on Android to pick a quality level, and lets the player start or continue a trial or
 * log in with an account. Screens are chosen through a panel history list: TryShowPanel and
 * HideCurrentPanel edit that list, and ShowPanel activates the panel matching its last entry and
 * hides the other panels it manages. The login client is polled every frame. Its results, and the
 * key=value replies parsed in ProcessServerMessage, move the login forward step by step. Before
 * the player leaves for the realm or the intro, any outstanding legal documents must be accepted
 * and the loading panel must be fully shown.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;

using UnityEngine;


namespace KingdomsClient
{
    public class Login : ClientComponent
    {
        /// <summary>
        /// Initialise passes this host to the login client and also stores it in the client
        /// settings.
        /// </summary>
        public const string LoginBoxAddress = "live.game-login.example";
        public const string ClusterName = null;

        /// <summary>
        /// Text asset whose contents are shown as-is on the "Version" label. When it is not
        /// assigned, the label is left untouched.
        /// </summary>
        public TextAsset BuildNumberFile;

        /// <summary>
        /// Shown in the password field in place of a remembered password. GetPasswordFromLabel
        /// treats this exact text, or an empty field, as "use m_savedPassword".
        /// </summary>
        private const string FakePasswordString = "**********";
        /// <summary>
        /// Minimum benchmark frame rate for an Android device to count as supported. m_benchmarkFPS
        /// is an int, so a device measured at 6 fails and one at 7 passes.
        /// </summary>
        private const float BenchmarkFPSLowerLimit = 7f;

        /// <summary>
        /// Static, so it can be set before this component initialises. Initialise shows it as an
        /// error, clears it, and also clears the stored session so that no automatic session
        /// refresh runs.
        /// </summary>
        public static string InitialMessageToShow = null;

        public Login()
        {

        }

        #region Properties

        /// <summary>
        /// True while the menu, options or terms-of-service panel is active. The credits and other
        /// panels are not counted here.
        /// </summary>
        public bool AreOptionsPanelsVisible
        {
            get { return ((m_menuPanel != null && m_menuPanel.Active) || (m_optionsPanel != null && m_optionsPanel.Active) || (m_termsOfServicePanel != null && m_termsOfServicePanel.Active)); }
        }

        #endregion

        #region UIEvents

        /// <summary>
        /// Steps back one screen. TryShowPanel never appends a type that is already in the history,
        /// so each type appears at most once, and removing the last value drops the final entry.
        /// Trailing None entries are then dropped too, so going back never lands on an empty
        /// screen. Example: [StartGame, None, Error] becomes [StartGame, None] and then
        /// [StartGame], so StartGame is shown. If nothing is left, ShowPanel falls back to
        /// StartPanelType.
        /// </summary>
        public void HideCurrentPanel()
        {
            m_panelHistory.Remove(m_panelHistory.Last());
            while (m_panelHistory.Count > 0)
            {
                PanelType panelType = m_panelHistory.Last();

                if (panelType != PanelType.None)
                {
                    break;
                }
                m_panelHistory.Remove(m_panelHistory.Last());
            }

            ShowPanel();
        }

        /// <summary>
        /// The options panel is fetched from the panel manager on first use and reused afterwards.
        /// It is set up again on every call, before it is shown.
        /// </summary>
        public void ShowGameOptionsPanel()
        {
            if (m_optionsPanel == null)
            {
                m_optionsPanel = m_loginPanelManger.GetPanel(GamePanelType.GameOptionsPanel) as GameOptionsPanel;
            }

            m_optionsPanel.Setup();

            TryShowPanel(PanelType.Options);
        }

        /// <summary>
        /// Lazily fetches the terms-of-service panel and fills it with the given document types and
        /// the preselected index before showing it.
        /// </summary>
        public void ShowTermsOfServicePanel(List<TermsOfServicePanel.TermsOfServiceSelectionType> type, int preseletedIndex)
        {
            if (m_termsOfServicePanel == null)
            {
                m_termsOfServicePanel = m_loginPanelManger.GetPanel(GamePanelType.TermsOfServicePanel) as TermsOfServicePanel;
            }

            m_termsOfServicePanel.Setup(type, preseletedIndex);

            TryShowPanel(PanelType.TermsOfService);
        }
   
        /// <summary>
        /// The credits panel is only fetched here. ShowPanel shows or hides it through its own Show
        /// and Hide calls, not by setting it active.
        /// </summary>
        public void ShowCreditsPanel()
        {
            if (m_creditsPanel == null)
            {
                m_creditsPanel = m_loginPanelManger.GetPanel(GamePanelType.GameCreditsPanel) as GameCreditsPanel;
            }

            TryShowPanel(PanelType.Credits);
        }

        public void ShowGameMenuPanel()
        {
            this.OnMenuButtonClicked(null);
        }

        /// <summary>
        /// Accepts every outstanding legal document for the current realm id, then asks the server
        /// again. If the new list is empty, CanProceedToLogin turns true and FrameStepUpdate stops
        /// reopening the accept panel.
        /// </summary>
        public void OnAcceptTermsAndConditions()
        {
            m_acceptConditionsPanel.Hide(false);

            if (m_userSpecificLegalDocuments != null)
            {
                foreach (LegalDocument legalDocument in m_userSpecificLegalDocuments)
                {
                    m_tncClient.AcceptLegalDocument(m_guid, legalDocument);
                }
            }

            this.FetchLatestLegalDocumentsForUser();
        }

        public void OnExitTermsAndConditions()
        {
        }

        #endregion

        #region ClientComponent Events

        /// <summary>
        /// Sets up the whole scene. The steps have to run in this order: the panel manager is
        /// created before the panels that take it, and the message box and its label are found
        /// before the initial-message branch writes error text into them.
        /// </summary>
        protected override void Initialise()
        {
            m_languageManager = Client.Instance.LanguageManager;

            QualityType qualityType = Client.ClientSettings.Quality;

            m_benchmarkFPS = ClientProfile.BenchmarkFPS;

            // The benchmark runs only on Android while quality is still at its default. On other
            // platforms, or once a quality level has been chosen, that level is applied right
            // away.
            m_runBenchmark = Client.IsAndroid && qualityType == QualityType.Default;

            if (m_runBenchmark)
            {
                // Loads the benchmark scene on top of this one. FrameStepUpdate polls its camera
                // until the result is ready.
                Application.LoadLevelAdditive("Benchmark");
            }
            else
            {
                Client.Instance.SetQuality(qualityType);
            }

            m_foregroundGroup = TransformHelpers.FindIncludingInactive(UIRoot, "Foreground").gameObject;
            // While the benchmark runs, the foreground is hidden and the welcome box with its
            // "benchmarking" text is shown instead. FrameStepUpdate swaps them back when the
            // benchmark finishes.
            NGUITools.SetActive(m_foregroundGroup, !m_runBenchmark);

            m_welcomeBoxPanel = TransformHelpers.FindIncludingInactive(UIRoot, "WelcomeBoxNode").gameObject;
            NGUITools.SetActive(m_welcomeBoxPanel, m_runBenchmark);

            if (m_runBenchmark)
            {
                Transform welcomeLabel = TransformHelpers.FindIncludingInactive(UIRoot, "WelcomeTextLabel");
                welcomeLabel.GetComponent<UILabel>().text = m_languageManager.GetLocalizedString(LocalizedStringID.Benchmarking_In_Progress);
            }

            // Calls the base overload, before any login traffic starts.
            Initialise(null);

            // Clears TWASID and disconnects all web requests, so no state from an earlier session
            // carries into this login scene.
            ClientComponent.TWASID = null;
            WebRequest.DisconnectAll();

            m_tncClient = new BELLATIATnCClient();
            m_loginClient = new BELLATIALoginClient(LoginBoxAddress);
            
            Client.ClientSettings.LoginBoxAddress = LoginBoxAddress;

            m_unscaledPanelsGroup = TransformHelpers.FindIncludingInactive(UIRoot, "UnscaledPanels");
            m_uiRoot = UIRoot.GetComponent<UIRoot>();

            m_startGamePanel = TransformHelpers.FindIncludingInactive(UIRoot, "StartGameNode").gameObject;
            TransformHelpers.FindIncludingInactive(m_startGamePanel.transform, "StartGameButton").GetComponent<UIButtonClick>().OnClicked = OnStartGameStartButtonClicked;
            TransformHelpers.FindIncludingInactive(m_startGamePanel.transform, "LoginButton").GetComponent<UIButtonClick>().OnClicked = OnStartGameLoginButtonClicked;

            this.m_settingsButtonNode = TransformHelpers.FindIncludingInactive(this.m_uiRoot.transform, "SettingsButtonNode").gameObject;
            TransformHelpers.FindIncludingInactive(this.m_settingsButtonNode.transform, "Options").GetComponent<UIButtonClick>().OnClicked = OnMenuButtonClicked;

            m_loginPanelManger = new LoginPanelManager(this, m_languageManager);
            m_confirmChangesPanel = new ConfirmResolutionPanel(m_loginPanelManger);
            m_verifyEmailPanel = new VerifyEmailPanel(m_loginPanelManger);
            m_acceptConditionsPanel = new AcceptConditionsPanel(m_loginPanelManger);

            string trialLordName = ClientProfile.TrialUserLordName;
            // A remembered trial lord name becomes the start panel title, but only when a trial
            // user name is stored as well. Otherwise the generic new-player title is used.
            if(trialLordName != String.Empty && ClientProfile.TrialUserName != String.Empty)
            {
                SetLabelText(m_startGamePanel, "StartGameTitleLabel", trialLordName);
            }
            else
            {
                SetPanelLabelText(m_startGamePanel, "StartGameTitleLabel", LocalizedStringID.MainMenu_NewPlayer);
            }
            SetPanelLabelText(m_startGamePanel, "LoginTitleLabel", LocalizedStringID.MainMenu_RegisteredPlayer);
            SetPanelLabelText(m_startGamePanel, "LoginButtonLabel", LocalizedStringID.MainMenu_Login);

            m_loginPanel = TransformHelpers.FindIncludingInactive(UIRoot, "LoginNode").gameObject;
            TransformHelpers.FindIncludingInactive(m_loginPanel.transform, "LoginButton").GetComponent<UIButtonClick>().OnClicked = OnLoginLoginButtonClicked;
            TransformHelpers.FindIncludingInactive(m_loginPanel.transform, "BackButton").GetComponent<UIButtonClick>().OnClicked = OnLoginBackButtonClicked;
            m_userNameLabel = TransformHelpers.FindIncludingInactive(m_loginPanel.transform, "UserNameInput").GetComponent<UILabel>();
            m_passwordLabel = TransformHelpers.FindIncludingInactive(m_loginPanel.transform, "PasswordInput").GetComponent<UILabel>();
            m_savePasswordToggle = TransformHelpers.FindIncludingInactive(m_loginPanel.transform, "RememberPasswordCheckBox").GetComponent<UIToggle>();
            m_passwordInput = TransformHelpers.FindIncludingInactive(m_loginPanel.transform, "PasswordInput").GetComponent<UIInput>();

            SetPanelLabelText(m_loginPanel, "UserNameTitleLabel", LocalizedStringID.MainMenu_Email);
            SetPanelLabelText(m_loginPanel, "PasswordTitleLabel", LocalizedStringID.MainMenu_Password);
            SetPanelLabelText(m_loginPanel, "RememberPasswordLabel", LocalizedStringID.MainMenu_RememberPassword);
            SetPanelLabelText(m_loginPanel, "LoginLabel", LocalizedStringID.MainMenu_Login);

            TransformHelpers.FindIncludingInactive(m_loginPanel.transform, "ForgotPasswordButton").GetComponent<UILabel>().text = "[u]" + m_languageManager.GetLocalizedString(LocalizedStringID.MainMenu_ForgotPassword) + "[/u]";
            TransformHelpers.FindIncludingInactive(m_loginPanel.transform, "ForgotPasswordButton").GetComponent<UIButtonClick>().OnClicked = OnForgotPasswordButtonClicked;

            // With remember-me on, the real password stays in m_savedPassword and the field only
            // shows the placeholder. Otherwise the saved password is null and the password label
            // is blanked.
            if (ClientProfile.RememberMe)
            {
                m_savedPassword = ClientProfile.Password;
                m_passwordInput.value = FakePasswordString;
            }
            else
            {
                m_savedPassword = null;
                m_passwordLabel.text = string.Empty;
            }
            m_savePasswordToggle.value = ClientProfile.RememberMe;

            UIInput userNameInput = TransformHelpers.FindIncludingInactive(m_loginPanel.transform, "UserNameInput").GetComponent<UIInput>();
            userNameInput.value = ClientProfile.RegisteredUserName;
            
            m_messageBoxPanel = TransformHelpers.FindIncludingInactive(UIRoot, "MessageBoxNode").gameObject;
            TransformHelpers.FindIncludingInactive(m_messageBoxPanel.transform, "OKButton").GetComponent<UIButtonClick>().OnClicked = OnMessageBoxOKButtonClicked;
            m_messageBoxLabel = TransformHelpers.FindIncludingInactive(m_messageBoxPanel.transform, "MessageLabel").GetComponent<UILabel>();
            SetPanelLabelText(m_messageBoxPanel, "OKLabel", LocalizedStringID.MainMenu_ConnectionErrorOK);

            if (BuildNumberFile != null)
            {
                GameObject versionLabelObject = TransformHelpers.FindIncludingInactive(UIRoot, "Version").gameObject;
                // overrideCluster is always null here, so the label shows the build file text
                // alone.
                string versionNumberText = BuildNumberFile.text;
                string overrideCluster = null;
                if (overrideCluster != null)
                {
                    versionNumberText += ", using " + overrideCluster + " cluster";
                }
                versionLabelObject.GetComponent<UILabel>().text = versionNumberText;
            }

            m_internetAvailabilityObject = TransformHelpers.FindIncludingInactive(UIRoot, "InternetAvailability").gameObject;

            if (m_internetAvailabilityObject != null)
            {
                m_internetAvailabilityLabelObject = m_internetAvailabilityObject.GetComponent<UILabel>();

                // Starts with a "checking" status. The connectivity check's callbacks replace it,
                // and FrameStepUpdate writes the current status to the label every frame.
                m_connectivityStatus = LocalizedStringID.Connection_Status_CheckingConnection;
                SetInternetConnectionStatusLabel();

                CheckForInternetConnection();
            }

            // Picks the first screen. A pending initial message wins and shows as an error. With
            // no stored session the start panel is used. With a stored session, all panels are
            // hidden while RefreshSession runs, and its result arrives through
            // ParseLoginClientResult.
            if (InitialMessageToShow != null)
            {
                ClientProfile.LastSession = String.Empty;
                SetErrorText(InitialMessageToShow);
                InitialMessageToShow = null;
                TryShowPanel(PanelType.Error);
            }
            else if (String.IsNullOrEmpty(ClientProfile.LastSession))
            {
                TryShowPanel(StartPanelType);
            }
            else
            {
                TryShowPanel(PanelType.None);

                m_loginClient.RefreshSession(ClientProfile.LastSession);
            }

            // The confirm-resolution panel is pushed after the first screen, so it is shown on
            // top. Going back from it returns to that screen.
            if (Client.Instance.ResolutionConfirmRequired)
            {
                this.ShowConfirmChangesPanel();
            }

            this.InitialiseQueryButtons();

            // A loading panel left over from an earlier scene is hidden at once.
            if (ms_loadingPanel != null)
            {
                ms_loadingPanel.Hide(0);
            }

            m_paymentPlatform = null;

            SoundEngine.Initialise();

            SoundEngine.LoadGlobalBanks();

            SoundEngine.SetListener(UIRoot.gameObject, SoundEngine.CameraType.None);

            SoundEngine.PlayMainMenuMusic();
        }

        protected override void ApplicationQuit()
        {
        }
      
        /// <summary>
        /// Runs every frame. It finishes the benchmark, polls the login client, updates the panels
        /// and keys, and then, once nothing is blocking, moves on to the realm or the intro.
        /// </summary>
        protected override void FrameStepUpdate(float deltaRealtime, float addedTime)
        {
            if (m_runBenchmark)
            {
                GameObject benchmarkCamera = GameObject.Find("Benchmark Camera");

                // The benchmark camera only exists after the additive scene has loaded, so this
                // check is skipped for the first frames.
                if (benchmarkCamera != null)
                {
                    Benchmark benchMark = benchmarkCamera.GetComponent<Benchmark>();

                    if (benchMark.IsDone)
                    {
                        // Applies the quality the benchmark chose and stores its frame rate in the
                        // profile. Initialise reads it back into m_benchmarkFPS on later launches,
                        // where IsSupportedDevice uses it.
                        Client.Instance.SetQuality(benchMark.QualityType);

                        m_benchmarkFPS = benchMark.FramesPerSecond;

                        ClientProfile.BenchmarkFPS = m_benchmarkFPS;

                        Debug.Log("Benchmark FPS = " + m_benchmarkFPS);

                        m_runBenchmark = false;

                        NGUITools.SetActive(m_welcomeBoxPanel, false);
                        NGUITools.SetActive(m_foregroundGroup, true);
                    }
                }
            }

            if (m_loginClient != null)
            {
                // Update returns null while no call has finished, so results are parsed only on
                // the frame they arrive.
                LoginClient.LoginCallResult loginCallresult = m_loginClient.Update();

                if (loginCallresult != null)
                {
                    ParseLoginClientResult(loginCallresult);
                }
            }

            SetInternetConnectionStatusLabel();

            UpdatePanels(deltaRealtime);

            if (m_paymentPlatform != null)
            {
                m_paymentPlatform.Update();
            }

            // Records whether Return was pressed while the login panel was showing. A key-up alone
            // then cannot submit a login that began on another screen, such as a message box
            // closed with Return.
            if (Input.GetKeyDown(KeyCode.Return))
            {
                m_returnKeyDownInLoginPanel = m_loginPanel.activeSelf;
            }

            // on return key try to login
            if (Input.GetKeyUp(KeyCode.Return) && m_returnKeyDownInLoginPanel && m_loginPanel.activeSelf)
            {
                OnLoginLoginButtonClicked(null);
            }

            // we toggled remember password off
            if (m_loginPanel.activeSelf && m_savePasswordToggle.value != ClientProfile.RememberMe && m_savePasswordToggle.value == false)
            {
                ClientProfile.ClearRememberedUserAccount();
            }

            // Undoes the UI root's scaling for the unscaled panels group. For example, with a
            // screen 1440 pixels high and an active height of 720, the factor is 2 and the group
            // is scaled to 0.5, so its children keep their pixel size.
            float scaleFactor = (float)Screen.height / (float)m_uiRoot.activeHeight;

            m_unscaledPanelsGroup.localScale = Vector3.one / scaleFactor;


            base.FrameStepUpdate(deltaRealtime, addedTime);

            // While the benchmark is running, server messages, the loading panel, legal checks and
            // scene changes all wait.
            if (m_runBenchmark)
            {
                return;
            }


            ProcessServerMessages(OnIncomingErrorMessage);

            if (ms_loadingPanel != null)
            {
                ms_loadingPanel.FramestepUpdate(deltaRealtime);
            }

            // A realm id has been received but legal documents are still outstanding. The accept
            // panel is filled with their types and shown again every frame until
            // OnAcceptTermsAndConditions empties the list.
            if (!String.IsNullOrEmpty(m_guid) && !this.CanProceedToLogin)
            {
                List<TermsOfServicePanel.TermsOfServiceSelectionType> requiredLegalDocuments = new List<TermsOfServicePanel.TermsOfServiceSelectionType>();

                if (this.m_userSpecificLegalDocuments != null)
                {
                    foreach (LegalDocument legalDocument in m_userSpecificLegalDocuments)
                    {
                        requiredLegalDocuments.Add(legalDocument.Type);
                    }
                }

                m_acceptConditionsPanel.Setup(false, requiredLegalDocuments);
                m_acceptConditionsPanel.Show(false);
            }

            // Leaving needs both a finished login and accepted documents. On the first frame the
            // loading panel is hidden, so it gets crest icons and starts showing. On a later frame
            // it is fully visible, and the client moves on. Without a loading panel, the move
            // happens at once.
            if (m_loginSuccess && this.CanProceedToLogin)
            {
                if (ms_loadingPanel == null || ms_loadingPanel.IsFullyVisible)
                {
                    // The intro is marked as seen before GotoIntro, so each user name sees it only
                    // once.
                    if (ClientProfile.GetHasSeenIntro(Client.Instance.UserName))
                    {
                        Client.Instance.GotoRealm(null);
                    }
                    else
                    {
                        ClientProfile.SetHasSeenIntro(Client.Instance.UserName);
                        Client.Instance.GotoIntro();
                    }
                }
                else if (ms_loadingPanel.IsHidden)
                {
                    // Uses the default crest when no CREST line was received.
                    if (m_crestConfig == null)
                    {
                        m_crestConfig = DefaultCrestConfig;
                    }

                    Client.Instance.CreateClientCrestTexture(m_crestConfig);

                    ms_loadingPanel.BannerIcon = Client.Instance.ClientCrestBannerTexture;
                    ms_loadingPanel.RoundShieldIcon = Client.Instance.ClientCrestRoundShieldTexture;
                    ms_loadingPanel.KiteShieldIcon = Client.Instance.ClientCrestKiteShieldTexture;

                    ms_loadingPanel.Show(KingdomsClient.LoadingPanel.IconType.Banner, true);
                }
            }
            
            // Close this scene
            if (ReloadScene)
            {
                ReloadScene = false;

                Client.Instance.GotoLogin();
            }
        }
        
        /// <summary>
        /// Parses a reply made of lines in key=value form. Known keys update the client settings or
        /// this component, and parsing stops at the first unknown key, so later lines are ignored.
        /// The flags then pick exactly one next step: a session together with a service box asks
        /// for the realm address, otherwise a realm box asks for the crest, otherwise a crest marks
        /// login success. It always returns false.
        /// </summary>
        protected override bool ProcessServerMessage(string message)
        {
            bool sessionReceived = false;
            bool serviceBoxReceived = false;
            bool realmBoxReceived = false;
            bool crestSetupReceived = false;

            StringReader reader = new StringReader(message);
            while (true)
            {
                string line = reader.ReadLine();

                if (line == null)
                {
                    break;
                }

                // Splits on every '='. Only SAVE_TRIAL_USERNAME joins the extra parts back
                // together, so for other keys any text after a second '=' is dropped.
                string[] strings = line.Split(new[] { '=' });

                if (strings.Length == 0)
                {
                    continue;
                }

                if (strings[0] == "SESSION")
                {
                    Client.ClientSettings.SessionID = strings[1];
                    // The session is also saved to the profile, so the next launch can try
                    // RefreshSession instead of showing the start panel.
                    ClientProfile.LastSession = Client.ClientSettings.SessionID;
                    sessionReceived = true;
                }
                else if (strings[0] == "SERVICE_BOX")
                {
                    Client.ClientSettings.ServiceBoxAddress = strings[1];
                    serviceBoxReceived = true;
                }
                else if (strings[0] == "REALM_BOX")
                {
                    Client.ClientSettings.RealmBoxAddress = strings[1];
                    realmBoxReceived = true;
                }
                else if (strings[0] == "SAVE_TRIAL_USERNAME")
                {
                    string trialUserName = strings[1];

                    // Puts back any '=' inside the trial name. For example,
                    // "SAVE_TRIAL_USERNAME=ab=c" splits into three parts, and the loop rebuilds
                    // "ab=c".
                    for (int i = 2; i < strings.Length; i++)
                    {
                        trialUserName += "=" + strings[i];
                    }

                    ClientProfile.TrialUserName = trialUserName;
                }
                else if (strings[0] == "CREST")
                {
                    m_crestConfig = CrestConfig.Deserialize(strings[1]);

                    crestSetupReceived = true;
                }
                else if (strings[0] == "GUID")
                {
                    ClientComponent.TWASID = strings[1].Trim();
                }
                else if (strings[0] == "REALMID")
                {
                    // The realm id also starts the legal document lookup, see SetRealmID.
                    this.SetRealmID(strings[1].Trim());
                }
                else
                {
                    break;
                }

            }

            reader.Close();

            // Both values are needed, so a reply that carries only one of them does not move the
            // login forward.
            if (sessionReceived && serviceBoxReceived)
            {
                RequestRealmServerAddress();
            }
            else if (realmBoxReceived)
            {
                this.RequestCrest();
            }
            else if (crestSetupReceived)
            {
                this.m_loginSuccess = true;
            }

            return false;
        }
#endregion

        public void ResendEmailVerification(string email)
        {
            m_loginClient.ResendActivationEmail(email);
        }

        #region Implementation

        /// <summary>
        /// The profile remembers whether the player last used the login panel. That choice decides
        /// which screen opens and which screen a failed session refresh falls back to.
        /// </summary>
        private static PanelType StartPanelType
        {
            get { return ClientProfile.StartPanelIsLogin ? PanelType.Login : PanelType.StartGame; }
        }

        /// <summary>
        /// Handles one finished login-client call. A successful Login is followed by Validate with
        /// the returned value. A successful activation-email resend closes the current panel and
        /// shows a confirmation. Any other success is parsed as a server reply. After any success,
        /// the login details are saved.
        /// </summary>
        private void ParseLoginClientResult(LoginClient.LoginCallResult result)
        {
            if (result.Result == LoginClient.ReturnCode.Success)
            {
                switch (result.LastOperation)
                {
                    case LoginClient.OperationType.Login:
                        m_loginClient.Validate(result.ReturnValue, string.Empty);
                        break;

                    case LoginClient.OperationType.ResendActivationEmail:
                        this.HideCurrentPanel();
                        this.ShowMessageBox(m_languageManager.GetLocalizedString(LocalizedStringID.MainMenu_Email), m_languageManager.GetLocalizedString(LocalizedStringID.Registration_Text_Congratulations));
                        break;

                    default:
                        this.ProcessServerMessage(result.ReturnValue);
                        break;
                }

                this.SaveLoginConfig();
            }
            else
            {
                // A failed refresh of a stored session forgets that session and sends the player
                // back to their start panel. The error handling below still runs afterwards.
                if (result.LastOperation == LoginClient.OperationType.RefreshSession)
                {
                    ClientProfile.LastSession = string.Empty;
                    TryShowPanel(StartPanelType);
                }

                // A disabled user goes to the verify-email panel, filled with the entered user
                // name. Any other failure shows the errors and forgets the remembered account.
                if (result.IsUserDisabled)
                {
                    m_verifyEmailPanel.Setup(this, this.m_userNameLabel.text);
                    TryShowPanel(PanelType.VerifyEmail);
                }
                else
                {
                    OnIncomingErrorMessages(result.GetErrorMessages());
                    this.ClearRememberedUserAccount();
                }
            }

        }

        /// <summary>
        /// Clears the remembered account both in the profile and in the login panel's toggle and
        /// password field, so a later SaveLoginConfig cannot store it again.
        /// </summary>
        private void ClearRememberedUserAccount()
        {
            ClientProfile.ClearRememberedUserAccount();
            m_savePasswordToggle.value = false;
            m_passwordInput.value = string.Empty;
            m_savedPassword = string.Empty;
            
        }

        private void OnStartGameQueryClicked(GameObject button)
        {
            TryShowPanel(PanelType.StartGameQuery);
        }
        
        private void OnLoginQueryClicked(GameObject button)
        {
            TryShowPanel(PanelType.LoginQuery);
        }

        /// <summary>
        /// Searches from this component's transform, not from UIRoot. Runs after the first screen
        /// has been chosen in Initialise.
        /// </summary>
        private void InitialiseQueryButtons()
        {
            TransformHelpers.FindIncludingInactive(this.transform, "StartGameQuery").GetComponent<UIButtonClick>().OnClicked = this.OnStartGameQueryClicked;
            TransformHelpers.FindIncludingInactive(this.transform, "LoginQuery").GetComponent<UIButtonClick>().OnClicked = this.OnLoginQueryClicked;
        }

        private void ShowConfirmChangesPanel()
        {
            m_confirmChangesPanel.Setup();

            TryShowPanel(PanelType.ConfirmChanges);
        }

        /// <summary>
        /// Replaces the outstanding document list for m_guid. CanProceedToLogin is driven entirely
        /// by this list.
        /// </summary>
        private void FetchLatestLegalDocumentsForUser()
        {
            m_userSpecificLegalDocuments = m_tncClient.GetLatestTnCForUser(m_guid);
        }


        /// <summary>
        /// Sets up the menu panel again each time before showing it.
        /// </summary>
        private void OnMenuButtonClicked(GameObject button)
        {
            if (m_menuPanel == null)
            {
                m_menuPanel = m_loginPanelManger.GetPanel(GamePanelType.GameMenuPanel) as GameMenuPanel;
            }

            m_menuPanel.Setup(false, false);

            TryShowPanel(PanelType.Menu);
        }

        private void OnForgotPasswordButtonClicked(GameObject button)
        {
            Application.OpenURL("http://account.game-login.example/auth/forgot-password");
        }

        /// <summary>
        /// Finds the named label under the panel, including inactive children, and sets its text.
        /// </summary>
        private void SetLabelText(GameObject panel, string labelObjectName, string labelValue)
        {
            UILabel labelObject = TransformHelpers.FindIncludingInactive(panel.transform, labelObjectName).GetComponent<UILabel>();
            labelObject.text = labelValue;
        }

        private void SetPanelLabelText(GameObject startGamePanel, string labelObjectName, LocalizedStringID localizedStringID)
        {
            SetLabelText(startGamePanel, labelObjectName, m_languageManager.GetLocalizedString(localizedStringID));
        }

        /// <summary>
        /// There is something to continue when a trial user name is stored. ShowPanel calls this
        /// every time the start panel is shown, so the button label and the start-button action
        /// follow the current profile.
        /// </summary>
        private void SetTrialMode()
        {
            m_continueGame = ClientProfile.TrialUserName != String.Empty;

            SetPanelLabelText(m_startGamePanel, "StartGameButtonLabel", m_continueGame ? LocalizedStringID.MainMenu_ContinueGame : LocalizedStringID.MainMenu_StartGame);
        }

        /// <summary>
        /// True when no document list has been fetched or the fetched list is empty.
        /// </summary>
        private bool CanProceedToLogin
        {
            get { return m_userSpecificLegalDocuments == null || m_userSpecificLegalDocuments.Count == 0; }
        }
        
        /// <summary>
        /// Only active panels get per-frame updates. The accept-conditions and confirm panels are
        /// created in Initialise, so they are used without null checks.
        /// </summary>
        private void UpdatePanels(float deltaRealtime)
        {
            if (m_loginPanelManger != null)
            {
                m_loginPanelManger.FrameStepUpdate(deltaRealtime);
            }

            if (m_optionsPanel != null && m_optionsPanel.Active)
            {
                m_optionsPanel.PanelStateUpdate(deltaRealtime);
                m_optionsPanel.PanelFrameStepUpdate(deltaRealtime);
            }

            if (m_creditsPanel != null && m_creditsPanel.Active)
            {
                m_creditsPanel.PanelFrameStepUpdate(deltaRealtime);
            }

            bool acceptConditionsPanelActive = this.m_acceptConditionsPanel.Active;

            if (acceptConditionsPanelActive)
            {
                this.m_acceptConditionsPanel.PanelFrameStepUpdate(deltaRealtime);
            }

            if (this.m_confirmChangesPanel.Active)
            {
                this.m_confirmChangesPanel.PanelFrameStepUpdate(deltaRealtime);
            }

            // Hides the accept panel's background while the terms-of-service panel is active, so
            // the terms panel shows through above it.
            NGUITools.SetActive(TransformHelpers.FindIncludingInactive(this.m_acceptConditionsPanel.Transform, "Background").gameObject, (m_termsOfServicePanel == null || !m_termsOfServicePanel.Active));

            if (m_termsOfServicePanel != null && m_termsOfServicePanel.Active)
            {
                m_termsOfServicePanel.PanelStateUpdate(deltaRealtime);
                m_termsOfServicePanel.PanelFrameStepUpdate(deltaRealtime);
            }

            // The settings button is shown only on the start or login screen, and never while the
            // accept-conditions panel is up.
            NGUITools.SetActive(this.m_settingsButtonNode, (!acceptConditionsPanelActive && (m_startGamePanel.activeSelf || m_loginPanel.activeSelf)));
        }

        /// <summary>
        /// Creates a new default crest each time it is read.
        /// </summary>
        private CrestConfig DefaultCrestConfig
        {
            get { return CrestConfig.CreateDefaultSetup();}
        }

        /// <summary>
        /// The device check runs before the login panel opens, so an unsupported device only ever
        /// sees the error.
        /// </summary>
        private void OnStartGameLoginButtonClicked(GameObject button)
        {
            if (!IsSupportedDevice())
            {
                ShowNotSupportedMessage();
                return;
            }

            TryShowPanel(PanelType.Login);
        }

        private void ShowNotSupportedMessage()
        {
            this.SetErrorText("Sorry, but your device is not supported");
            TryShowPanel(PanelType.Error);
        }

        /// <summary>
        /// Builds a request path from the device type, the GooglePlay shop name, the benchmark
        /// frame rate and the reason. It sends it with a two-second timeout, closes the response
        /// and ignores any error.
        /// </summary>
        private void ReportNotSupportedDevice(string reason)
        {
            string model = ClientComponent.ClientDeviceType;
            string marketPlace = ShopType.GooglePlay.ToString();
            string fps = m_benchmarkFPS.ToString();

            String request_str = "http://metrics-proxy.example/metricsproxy/excluded/" + model + "/" + marketPlace + "/" +
                fps + "/" + reason;

            var request = (HttpWebRequest)System.Net.WebRequest.Create(request_str);

            request.Timeout = 2000;
            request.Accept = "application/xml,application/xhtml+xml,text/html;text/plain;application/json";
            request.UserAgent = "GALDAVIA Kingdoms Client";

            BELLATIAHelpers.WithHttpResponseDo(request, response => { response.Close(); },
                                           ex =>
                                               {
                                               });
        }
    
        /// <summary>
        /// Non-Android devices always pass. Android needs the benchmark frame rate at or above the
        /// limit and at least one gigabyte of memory. Each failed condition is reported on its own,
        /// so a device failing both sends two reports.
        /// </summary>
        private bool IsSupportedDevice()
        {
            bool ret = false;
            if (Client.IsAndroid)
            {
                ret = m_benchmarkFPS >= BenchmarkFPSLowerLimit && !Client.IsLowerThanOneGigAndroidDevice;

                if (m_benchmarkFPS < BenchmarkFPSLowerLimit)
                {
                    ReportNotSupportedDevice("android_low_fps");
                }
                if (Client.IsLowerThanOneGigAndroidDevice)
                {
                    ReportNotSupportedDevice("android_low_memory");
                }
            }
            else
            {
                ret = true;
            }
            return ret;
        }

        private void OnLoginBackButtonClicked(GameObject button)
        {
            TryShowPanel(PanelType.StartGame);
        }

        /// <summary>
        /// Marks login as the preferred start panel and switches trial mode off. It sends the
        /// entered name with GetPasswordFromLabel's password, then hides all panels while the
        /// result is awaited.
        /// </summary>
        private void OnLoginLoginButtonClicked(GameObject button)
        {
            ClientProfile.StartPanelIsLogin = true;
            Client.Instance.IsTrialUser = false;
            string username = m_userNameLabel.text;
            string pwd = GetPasswordFromLabel();
            AccountDetails accountDetails = new AccountDetails(username, pwd, false);
            m_loginClient.Login(accountDetails, false);
            TryShowPanel(PanelType.None);
        }

        /// <summary>
        /// The start panel becomes the preferred first screen, and any earlier success flag is
        /// cleared before a new trial request. m_continueGame was set by SetTrialMode when the
        /// start panel was shown, and it picks between continuing the stored trial and starting a
        /// new one.
        /// </summary>
        private void OnStartGameStartButtonClicked(GameObject button)
        {
            if(!IsSupportedDevice())
            {
                ShowNotSupportedMessage();
                return;
            }

            ClientProfile.StartPanelIsLogin = false;

            m_loginSuccess = false;

            Client.Instance.IsTrialUser = true;

            TryShowPanel(PanelType.None);

            if (m_continueGame)
            {
                RequestContinueTrial();
            }
            else
            {
                RequestStartTrial();
            }

            TryShowPanel(PanelType.None);
        }

        /// <summary>
        /// OK first shows the next queued message. When the queue is empty it goes back one screen,
        /// or opens the login panel if the history is empty.
        /// </summary>
        private void OnMessageBoxOKButtonClicked(GameObject button)
        {
            if (!TryShowNextMessageBoxMessage())
            {
                if (m_panelHistory.Count == 0)
                {
                    TryShowPanel(PanelType.Login);
                }
                else
                {
                    HideCurrentPanel();
                }
            }
        }

        /// <summary>
        /// A message that names a LocalizedStringID member is shown in the current language.
        /// Enum.Parse throws for any other text, and then the raw text is shown instead.
        /// </summary>
        private void OnIncomingErrorMessage(string message)
        {
            try
            {
                LocalizedStringID localizedStringID = (LocalizedStringID)Enum.Parse(typeof(LocalizedStringID), message);
                SetErrorText(m_languageManager.GetLocalizedString(localizedStringID));
            }
            catch
            {
                SetErrorText(message);
            }

            TryShowPanel(PanelType.Error);
        }

        /// <summary>
        /// Trial-related errors wipe the stored trial and reset the start panel's title and button
        /// to new-player text. All messages are then localised and joined with CRLF into a single
        /// error box.
        /// </summary>
        private void OnIncomingErrorMessages(LocalizedStringID[] messages)
        {
            string[] localMessages = new string[messages.Length];

            int index = 0;
            foreach (LocalizedStringID message in messages)
            {
                switch (message)
                {
                    case LocalizedStringID.Login_Message_Resp_INVALID_TRIAL:
                    case LocalizedStringID.Login_Message_Resp_MALFORMED_TRIAL:
                    case LocalizedStringID.Login_Message_Resp_MISSING_TRIAL:
                    case LocalizedStringID.Login_Message_Resp_DEPRECATED_ACCOUNT:
                        ClientProfile.ClearTrialData();
                        SetPanelLabelText(m_startGamePanel, "StartGameTitleLabel", LocalizedStringID.MainMenu_NewPlayer);
                        SetTrialMode();
                        break;
                }
                localMessages[index] = m_languageManager.GetLocalizedString(message);
                ++index;
            }
            SetErrorText(String.Join("\r\n", localMessages));

            TryShowPanel(PanelType.Error);
        }

        /// <summary>
        /// Swaps a few exact error strings for localised text. USERNAME_TOO_LONG gets its own
        /// message and the other three get the generic unknown-error text. The result is written to
        /// the message label, which ShowPanel reads back when it shows the Error screen.
        /// </summary>
        private void SetErrorText(String message)
        {
            string errorMessage;
            switch (message)
            {
                case "Unknown Error\n\n(USERNAME_TOO_LONG)":
                    errorMessage = m_languageManager.GetLocalizedString(LocalizedStringID.USERNAME_TOO_LONG);
                    break;
                case "Unknown Error\n\n(ANON_DENIED)":
                    errorMessage = m_languageManager.GetLocalizedString(LocalizedStringID.Login_Message_UnknownError);
                    break;
                case "Unknown Error\n\n(PASSWORD_TOO_LONG)":
                    errorMessage = m_languageManager.GetLocalizedString(LocalizedStringID.Login_Message_UnknownError);
                    break;
                case "Unknown Error\n\n(SESSION_TOO_LONG)":
                    errorMessage = m_languageManager.GetLocalizedString(LocalizedStringID.Login_Message_UnknownError);
                    break;
                default:
                    errorMessage = message;
                    break;
            }

            m_messageBoxLabel.text = errorMessage;
        }

        /// <summary>
        /// Asking for the screen already at the end does nothing. If the screen is earlier in the
        /// history, everything from it onwards is cut off before it is added again. For example,
        /// [StartGame, Login, Error] with Login becomes [StartGame] and then [StartGame, Login].
        /// </summary>
        private void TryShowPanel(PanelType type)
        {
            // we are already showing that panel
            if (m_panelHistory.Last() == type)
            {
                return;
            }

            if (m_panelHistory.Contains(type))
            {
                int index = m_panelHistory.IndexOf(type);
                m_panelHistory.RemoveRange(index, m_panelHistory.Count - index);
            }

            m_panelHistory.Add(type);

            ShowPanel();
        }

        /// <summary>
        /// With an empty history, it falls back to the preferred start panel. Error and the two
        /// query screens are shown through the message box queue. Every other screen hides the
        /// message box, and each managed panel is activated, and given full alpha, only when it
        /// matches.
        /// </summary>
        private void ShowPanel()
        {
            PanelType panelToShow = m_panelHistory.Count > 0 ? m_panelHistory.Last() : StartPanelType;

            if (panelToShow == PanelType.StartGame)
            {
                SetTrialMode();
            }

            NGUIHelpers.SetActive(m_startGamePanel, panelToShow == PanelType.StartGame);
            NGUIHelpers.SetActive(m_loginPanel, panelToShow == PanelType.Login);

            if (panelToShow == PanelType.Error)
            {
                // The error body comes from the message label, where SetErrorText staged it.
                this.ShowMessageBox(m_languageManager.GetLocalizedString(LocalizedStringID.MainMenu_ConnectionError), m_messageBoxLabel.text);
            }
            else if (panelToShow == PanelType.StartGameQuery)
            {
                LocalizedStringID header = m_continueGame ? LocalizedStringID.MainMenu_Tooltip_Header_ContinueGame : LocalizedStringID.MainMenu_Tooltip_Header_StartGame;
                LocalizedStringID description = m_continueGame ? LocalizedStringID.MainMenu_Tooltip_Description_ContinueGame : LocalizedStringID.MainMenu_Tooltip_Description_StartGame;
                ShowMessageBox(m_languageManager.GetLocalizedString(header), m_languageManager.GetLocalizedString(description));
            }
            else if (panelToShow == PanelType.LoginQuery)
            {
                string progressText = m_languageManager.GetLocalizedString(LocalizedStringID.MainMenu_Tooltip_Description_LogIn_Progress);
                string noProgressText = m_languageManager.GetLocalizedString(LocalizedStringID.MainMenu_Tooltip_Description_LogIn_NoProgress);
                ShowMessageBox(m_languageManager.GetLocalizedString(LocalizedStringID.MainMenu_Tooltip_Header_LogIn), progressText + "\n\n" + noProgressText);
            }
            else
            {
                HideMessageBox();
            }

            NGUIHelpers.SetActive(this.m_confirmChangesPanel.Transform.gameObject, panelToShow == PanelType.ConfirmChanges);
            this.m_confirmChangesPanel.Transform.GetComponent<UIWidget>().alpha = panelToShow == PanelType.ConfirmChanges ? 1 : 0;

            if (this.m_menuPanel != null)
            {
                NGUIHelpers.SetActive(this.m_menuPanel.Transform.gameObject, panelToShow == PanelType.Menu);
                this.m_menuPanel.Transform.GetComponent<UIWidget>().alpha = panelToShow == PanelType.Menu ? 1 : 0;
            }

            if (this.m_optionsPanel != null)
            {
                NGUIHelpers.SetActive(this.m_optionsPanel.Transform.gameObject, panelToShow == PanelType.Options);
                this.m_optionsPanel.Transform.GetComponent<UIWidget>().alpha = panelToShow == PanelType.Options ? 1 : 0;
            }

            if (m_creditsPanel != null)
            {
                if (panelToShow == PanelType.Credits)
                {
                    m_creditsPanel.Show(false);
                }
                else
                {
                    m_creditsPanel.Hide(false);
                }
            }
            
            if (m_termsOfServicePanel != null)
            {
                NGUIHelpers.SetActive(this.m_termsOfServicePanel.Transform.gameObject, panelToShow == PanelType.TermsOfService);
                this.m_termsOfServicePanel.Transform.GetComponent<UIWidget>().alpha = panelToShow == PanelType.TermsOfService ? 1 : 0;
            }

            NGUIHelpers.SetActive(this.m_verifyEmailPanel.Transform.gameObject, panelToShow == PanelType.VerifyEmail);
            this.m_verifyEmailPanel.Transform.GetComponent<UIWidget>().alpha = panelToShow == PanelType.VerifyEmail ? 1 : 0;
        }

        /// <summary>
        /// Adds the message to the queue and shows it right away only when the box is closed.
        /// Otherwise it waits until OK is pressed.
        /// </summary>
        private void ShowMessageBox(string header, string text)
        {
            m_pendingMessages.Add(new MessageBoxDetails(header, text));

            if (NGUIHelpers.GetActive(m_messageBoxPanel) == false)
            {
                TryShowNextMessageBoxMessage();
            }
        }

        /// <summary>
        /// Takes the most recently queued message first. It hides the start and login panels and
        /// fills the header and body. It returns false when the queue is empty, so the caller can
        /// go back instead.
        /// </summary>
        private bool TryShowNextMessageBoxMessage()
        {
            if (m_pendingMessages.Count > 0)
            {
                if (NGUITools.GetActive(m_loginPanel))
                {
                    NGUITools.SetActive(m_loginPanel, false);
                }
                if (NGUITools.GetActive(m_startGamePanel))
                {
                    NGUITools.SetActive(m_startGamePanel, false);
                }

                MessageBoxDetails details = m_pendingMessages.Last();

                SetLabelText(m_messageBoxPanel, "HeaderTitle", details.Header);
                SetLabelText(m_messageBoxPanel, "MessageLabel", details.Text);

                NGUIHelpers.SetActive(m_messageBoxPanel, true);
                m_pendingMessages.Remove(details);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Contacts a public web site with a two-second timeout. The callbacks only set
        /// m_connectivityStatus, and the label picks up the new value during its per-frame refresh.
        /// </summary>
        private void CheckForInternetConnection()
        {
            var request = (HttpWebRequest)System.Net.WebRequest.Create("http://www.google.com");
            
            request.Timeout = 2000;
            request.Accept = "application/xml,application/xhtml+xml,text/html;text/plain;application/json";
            request.UserAgent = "GALDAVIA Kingdoms Client";

            BELLATIAHelpers.WithHttpResponseDo(request, response =>
                                                        {
                                                            m_connectivityStatus = LocalizedStringID.Connection_Status_Connected;
                                                            response.Close();
                                                        },
                                            ex =>
                                                {
                                                    m_connectivityStatus = LocalizedStringID.Connection_Status_Disconnected;
                                                });
        }

        /// <summary>
        /// Returns early when the availability label was not found, so this is safe to call every
        /// frame.
        /// </summary>
        private void SetInternetConnectionStatusLabel()
        {
            if (m_internetAvailabilityLabelObject == null)
            {
                return;
            }

            m_internetAvailabilityLabelObject.text = m_languageManager.GetLocalizedString(m_connectivityStatus);
        }

        private void HideMessageBox()
        {
            NGUIHelpers.SetActive(m_messageBoxPanel, false);
        }

        private void RequestStartTrial()
        {
            m_loginClient.StartTrial();
        }

        /// <summary>
        /// Asks the realm box for the crest setup of the current session. The reply's CREST line is
        /// what sets m_loginSuccess in ProcessServerMessage.
        /// </summary>
        private void RequestCrest()
        {
            String crestRequest = "/?send.c&order=getcrestsetup&session=" + Client.ClientSettings.SessionID;

            SendHTTPMessage(Client.ClientSettings.RealmBoxAddress, crestRequest);
        }

        private void RequestContinueTrial()
        {
            m_loginClient.ContinueTrial(ClientProfile.TrialUserName);
        }

        private void RequestRealmServerAddress()
        {
            m_loginClient.GetRealmServerAddress(Client.ClientSettings.SessionID);
        }

        /// <summary>
        /// Always saves the user name, with '|' characters removed. The password is saved only when
        /// remember-me is ticked, and an empty string is stored otherwise.
        /// </summary>
        private void SaveLoginConfig()
        {
            bool rememberMe = m_savePasswordToggle.value;

            string username = this.m_userNameLabel.text.Replace("|", String.Empty);
            string password = rememberMe ? GetPasswordFromLabel() : String.Empty;
            ClientProfile.SetLoginData(username, password, rememberMe);
        }

        /// <summary>
        /// An empty field or the placeholder means the remembered password is used. That is null
        /// when nothing was remembered at start, or empty after ClearRememberedUserAccount. A typed
        /// password has '|' characters removed.
        /// </summary>
        private string GetPasswordFromLabel()
        {
            if (m_passwordInput.value == string.Empty || m_passwordInput.value == FakePasswordString)
            {
                return m_savedPassword;
            }
            
            string pwd = m_passwordInput.value.Replace("|", String.Empty);
            return pwd;
        }
        /// <summary>
        /// The realm id serves as the user id for legal document lookups.
        /// </summary>
        private void SetRealmID(string realmID)
        {
            this.m_guid = realmID;

            this.FetchLatestLegalDocumentsForUser();
        }

        #endregion

        #region Private Types

        /// <summary>
        /// One queued message box entry, with a header and body that cannot change after creation.
        /// </summary>
        private class MessageBoxDetails
        {
            public MessageBoxDetails(string header, string text)
            {
                Header = header;
                Text = text;
            }

            public string Header
            {
                get;
                private set;
            }

            public string Text
            {
                get;
                private set;
            }
        }

        /// <summary>
        /// Screens tracked in m_panelHistory. None stands for "no panel", is shown while requests
        /// are pending, and is skipped by HideCurrentPanel when going back.
        /// </summary>
        private enum PanelType
        {
            None = 0,
            StartGame,
            Login,
            Menu,
            Options,
            Credits,
            ConfirmChanges,
            TermsOfService,
            VerifyEmail,
            Error,
            StartGameQuery,
            LoginQuery,
        }

        #endregion

        #region Private Fields

        private GameObject m_settingsButtonNode;

        private LoginPanelManager m_loginPanelManger;

        private bool m_runBenchmark;
        /// <summary>
        /// Set from the profile at start and replaced by a fresh benchmark result. Used for the
        /// support check and in device reports.
        /// </summary>
        private int m_benchmarkFPS;

        private GameObject m_foregroundGroup;

        private GameObject m_welcomeBoxPanel;

        private GameObject m_startGamePanel;
        private GameObject m_loginPanel;
        private GameObject m_messageBoxPanel;

        private GameObject m_internetAvailabilityObject;
        private UILabel m_internetAvailabilityLabelObject;

        private GameMenuPanel m_menuPanel;
        private GameOptionsPanel m_optionsPanel;
        private TermsOfServicePanel m_termsOfServicePanel;
        private ConfirmResolutionPanel m_confirmChangesPanel;
        private GameCreditsPanel m_creditsPanel;
        private AcceptConditionsPanel m_acceptConditionsPanel;
        private VerifyEmailPanel m_verifyEmailPanel;

        private UILabel m_userNameLabel;
        private UILabel m_passwordLabel;
        private UIInput m_passwordInput;
        /// <summary>
        /// The remembered password itself; the field only ever shows the placeholder for it.
        /// </summary>
        private string m_savedPassword;

        private UIToggle m_savePasswordToggle;

        /// <summary>
        /// Set when a crest setup has been received. FrameStepUpdate then leaves the scene once
        /// legal documents and the loading panel allow it.
        /// </summary>
        private bool m_loginSuccess;

        private UILabel m_messageBoxLabel;

        private LanguageManager m_languageManager;

        private Transform m_unscaledPanelsGroup;

        /// <summary>
        /// Message boxes waiting to be shown; the newest one is taken first.
        /// </summary>
        readonly List<MessageBoxDetails> m_pendingMessages = new List<MessageBoxDetails>();
        /// <summary>
        /// Screen stack whose last entry is the visible screen. TryShowPanel keeps each type at
        /// most once.
        /// </summary>
        readonly List<PanelType> m_panelHistory = new List<PanelType>();
        private CrestConfig m_crestConfig;
        /// <summary>
        /// True only when Return was pressed while the login panel was active.
        /// </summary>
        private bool m_returnKeyDownInLoginPanel;
        /// <summary>
        /// Whether the start button continues a stored trial instead of starting a new one. It is
        /// refreshed by SetTrialMode.
        /// </summary>
        private bool m_continueGame;
        private UIRoot m_uiRoot;
        private PaymentAndAppID m_paymentPlatform;
        /// <summary>
        /// Realm id from the last REALMID line. While it is empty, the legal document check in
        /// FrameStepUpdate is skipped.
        /// </summary>
        private string m_guid = null;

        private TnCClient m_tncClient;
        private LoginClient m_loginClient;
        /// <summary>
        /// Documents the user still has to accept. Null or empty means the login may proceed.
        /// </summary>
        private List<LegalDocument> m_userSpecificLegalDocuments;
        /// <summary>
        /// Connectivity text id, written by the connectivity check's callbacks and shown every
        /// frame.
        /// </summary>
        private LocalizedStringID m_connectivityStatus;
    
        #endregion
    }
}
