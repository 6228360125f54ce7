/*
 * Drives a sign-up and sign-in panel: the constructor localizes and wires the UI, two nested form
 * sections validate input, and Register or Login requests go through a login client whose results
 * are polled every frame. A successful Register or Login is followed by a Link call that binds the
 * current session. Link's result stores the account guid and updates the profile. It then either
 * opens a terms panel for pending legal documents or shows a success message. UpdateButtonStates
 * runs after each poll and locks all input while a register request is outstanding or a message
 * box is open. m_panelState and m_previousLoginCallType carry context from one polled result to
 * the next.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text.RegularExpressions;



namespace KingdomsClient
{
    public class RegistrationPanel : GamePanel
    {
        /// <summary>
        /// Shared by form validation and TryRegister's message; a 7-character password fails, while
        /// 8 or more passes.
        /// </summary>
        private const int PasswordLengthMinimum = 8;

        /// <summary>
        /// One modal box reused for every error and success message; while it is active
        /// UpdateButtonStates disables the rest of the panel, and dismissing it may close the whole
        /// panel.
        /// </summary>
        private readonly UnityEngine.GameObject m_messageBox;
        private readonly UIToggle m_optInToggle;

        private readonly UIButton m_skipButton;
        private readonly UIButton m_exitButton;

        private readonly NewAccountSection m_newAccountSection;
        private readonly ExistingAccountSection m_existingAccountSection;

        /// <summary>
        /// Progress of the account flow: None until a request is sent, WaitingGuid while a sign-in
        /// is pending, then Registered or SignedIn once the first call succeeds and before the Link
        /// result arrives.
        /// </summary>
        private enum PanelState
        {
            None,
            Registered,
            WaitingGuid,
            SignedIn
        }

        /// <summary>
        /// Created in the constructor; used to fetch and accept the legal documents for m_guid.
        /// </summary>
        private readonly TnCClient m_tncClient;
        /// <summary>
        /// Created with the configured login address; polled each frame in PanelFrameStepUpdate,
        /// and each polled result goes to ParseLoginClientResult.
        /// </summary>
        private readonly LoginClient m_loginClient;

        /// <summary>
        /// Mirrors the opt-in toggle; read when the register button is clicked and used to decide
        /// whether the tick sprite is recoloured.
        /// </summary>
        private bool m_acceptsMarketing;

        /// <summary>
        /// True from a register request until its Link result or any failure arrives; holds all
        /// controls disabled in between.
        /// </summary>
        private bool m_waitingResponse = false;

        /// <summary>
        /// Account guid returned by the Link call; passed to the terms client both when fetching
        /// and when accepting documents.
        /// </summary>
        private string m_guid;
        /// <summary>
        /// Email from the last submitted form, written to the profile once Link succeeds.
        /// </summary>
        private string m_username;
        private PanelState m_panelState;

        /// <summary>
        /// Operation of the previously parsed result, used on a Link failure to tell whether the
        /// flow began with Login or Register.
        /// </summary>
        private LoginClient.OperationType m_previousLoginCallType;
        /// <summary>
        /// Pending legal documents for m_guid, replaced by FetchLatestLegalDocumentsForUser with
        /// whatever the terms client returns.
        /// </summary>
        private List<LegalDocument> m_userSpecificLegalDocuments = new List<LegalDocument>();

        /// <summary>
        /// Finds every control by child name under the panel Transform and sets its localized text;
        /// the two sections are built here and read the panel's Transform and LanguageManager.
        /// </summary>
        public RegistrationPanel(GamePanelManager panelManager)
            : base(panelManager, GamePanelType.RegistrationPanel)
        {

            m_tncClient = new BELLATIATnCClient();
            m_loginClient = new BELLATIALoginClient(KingdomsClient.Client.ClientSettings.LoginBoxAddress);
            
            var headerTitle = TransformHelpers.FindIncludingInactive(Transform, "HeaderTitle").GetComponent<UILabel>();
            headerTitle.text = LanguageManager.GetLocalizedString(LocalizedStringID.Registration_Title_Registration);

            m_newAccountSection = new NewAccountSection(this);
            m_existingAccountSection = new ExistingAccountSection(this);

            m_exitButton = TransformHelpers.FindIncludingInactive(Transform, "Exit").GetComponent<UIButton>();
            m_exitButton.transform.GetComponent<UIButtonClick>().OnClicked = OnExitClicked;

            m_skipButton = TransformHelpers.FindIncludingInactive(Transform, "SkipButton").GetComponent<UIButton>();
            m_skipButton.transform.GetComponent<UIButtonClick>().OnClicked = OnSkipClicked;

            UILabel skipButtonLabel = TransformHelpers.FindIncludingInactive(Transform, "SkipButtonLabel").GetComponent<UILabel>();
            skipButtonLabel.text = LanguageManager.GetLocalizedString(LocalizedStringID.Registration_Skip);

            m_messageBox = TransformHelpers.FindIncludingInactive(Transform, "MessageBox").gameObject;
            // Starts hidden so the forms are enabled on the first update.
            NGUITools.SetActive(m_messageBox, false);

            var okButton = TransformHelpers.FindIncludingInactive(m_messageBox.transform, "OKButton");
            okButton.GetComponent<UIButtonClick>().OnClicked = OnMessageBoxOKClicked;

            TransformHelpers.FindIncludingInactive(okButton, "OKLabel").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.MainMenu_ConnectionErrorOK);
            TransformHelpers.FindIncludingInactive(Transform, "OR").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.Registration_Or);

            var governedByLeft = TransformHelpers.FindIncludingInactive(Transform, "GovernedByLeft");
            governedByLeft.GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.Registration_Text_TermsOfService);

            var governedByRight = TransformHelpers.FindIncludingInactive(Transform, "GovernedByRight");
            governedByRight.GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.Registration_Text_TermsOfService_Policies);
            // Only the right-hand label is clickable; it opens the terms panel through
            // OnLegalClicked.
            governedByRight.GetComponent<UIButtonClick>().OnClicked = this.OnLegalClicked;


            m_optInToggle = TransformHelpers.FindIncludingInactive(Transform, "OptInToggle").GetComponent<UIToggle>();
            m_optInToggle.GetComponent<UIToggleClick>().OnToggleClicked = this.OnOptInToggled;

            TransformHelpers.FindIncludingInactive(Transform, "OptInText").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.Registration_OptIn);

            m_panelState = PanelState.None;
        }

        public void OnExitTermsAndConditions()
        {
        }

        /// <summary>
        /// Accepts each pending document for m_guid, then closes the current panel. In the tutorial
        /// the registration panel is shown again so the success box can appear on it; that box's OK
        /// click then closes the panel because the state is Registered or SignedIn.
        /// </summary>
        public void OnAcceptTermsAndConditions()
        {
            foreach (LegalDocument document in m_userSpecificLegalDocuments)
            {
                m_tncClient.AcceptLegalDocument(m_guid, document);
            }
            GamePanelManager.HideCurrentPanel();
            if (ClientRealmState.TutorialActive)
            {
                GamePanelManager.TryShowRegistrationPanel();
                if (m_panelState == PanelState.SignedIn)
                {
                    ShowTutorialSignInSuccessfull();
                }
                else if (m_panelState == PanelState.Registered)
                {
                    ShowTutorialRegistrationSuccessfull();
                }
            }
        }

        public override void PanelFrameStepUpdate(float deltaTime)
        {
            base.PanelFrameStepUpdate(deltaTime);

            // Looked up and reformatted every frame with the second entry of GoldAwardedToPlayers.
            var pleaseRegisterLabel = TransformHelpers.FindIncludingInactive(Transform, "PleaseRegisterLabel").GetComponent<UILabel>();

            pleaseRegisterLabel.text = string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Registration_Text_Register), m_clientRealm.BattleSystemSettings.GoldAwardedToPlayers[1]);

            if (m_loginClient != null)
            {
                // A null result means nothing new arrived; each non-null result is parsed once.
                LoginClient.LoginCallResult result = m_loginClient.Update();

                if (result != null)
                {
                    ParseLoginClientResult(result);
                }
            }

            // Runs after parsing so any state change from a result shows in the same frame.
            UpdateButtonStates();
        }

        public override void Show(bool fade = false)
        {
            base.Show(fade);

            // The tutorial shows Skip and hides Exit; outside the tutorial it is the reverse.
            NGUITools.SetActive(m_exitButton.gameObject, !ClientRealmState.TutorialActive);
            NGUITools.SetActive(m_skipButton.gameObject, ClientRealmState.TutorialActive);
        }

        public override void Hide(bool fade = false)
        {
            // Base Hide runs only when the panel state is not None.
            if (m_state != GamePanel.StateType.None)
            {
                base.Hide(fade);
            }
        }


        #region Private Methods

        private bool IsMessageBoxActive
        {
            get { return NGUITools.GetActive(m_messageBox); }
        }

        private void OnOptInToggled(bool on)
        {
            m_acceptsMarketing = on;
        }

        /// <summary>
        /// Handles one polled result. Successful Register and Login each start a Link with the
        /// session id: Register passes its new guid as the third argument, Login passes its session
        /// guid as the second. The Link success then finishes the flow. m_previousLoginCallType is
        /// written last, so while a Link result is parsed it still holds Register or Login.
        /// </summary>
        private void ParseLoginClientResult(LoginClient.LoginCallResult result)
        {
            if (result.Result == LoginClient.ReturnCode.Success)
            {
                switch (result.LastOperation)
                {
                    case LoginClient.OperationType.Register:
                        var guid = result.ReturnValue;

                        ClientComponent.TWASID = guid;
                        m_panelState = PanelState.Registered;
                        // Registration is not finished here; the Link result handled below
                        // completes it.
                        m_loginClient.Link(Client.ClientSettings.SessionID, null, guid);
                        break;

                    case LoginClient.OperationType.Login:
                        var sessionGuid = result.ReturnValue;
                        m_panelState = PanelState.SignedIn;
                        m_loginClient.Link(Client.ClientSettings.SessionID, sessionGuid, null);
                        break;

                    case LoginClient.OperationType.Link:
                        m_guid = result.ReturnValue;
                        ClientProfile.ClearTrialData();
                        ClientProfile.SetLoginData(m_username, string.Empty, false);
                        ClientRealmState.IssueAccountRegisteredOrder();

                        // With an empty guid no terms panel or success box appears, although the
                        // profile has already been updated above.
                        if (string.IsNullOrEmpty(m_guid) == false)
                        {
                            // If terms must be accepted, the success message waits for
                            // OnAcceptTermsAndConditions; otherwise it is shown now, with
                            // Registered getting the registration text and any other state the
                            // sign-in text.
                            if (TryShowAcceptTermsAndConditions() == false)
                            {
                                if (m_panelState == PanelState.Registered)
                                {
                                    ShowTutorialRegistrationSuccessfull();
                                }
                                else
                                {
                                    ShowTutorialSignInSuccessfull();
                                }
                            }
                        }
                        // Only a Link success clears the wait among successes, so a register
                        // request keeps the controls disabled through both calls.
                        m_waitingResponse = false;
                        break;

                    case LoginClient.OperationType.ResendActivationEmail:
                        ShowMessageBox
                            (
                            LanguageManager.GetLocalizedString(LocalizedStringID.MainMenu_Email),
                            LanguageManager.GetLocalizedString(LocalizedStringID.Registration_Text_Congratulations)
                            );
                        break;
                }
            }
            else
            {
                // Every failed operation other than Login, ResendActivationEmail included, gets
                // the unable-to-register title.
                string header = result.LastOperation == LoginClient.OperationType.Login ? LanguageManager.GetLocalizedString(LocalizedStringID.Registration_Title_UnableToSignIn)
                : LanguageManager.GetLocalizedString(LocalizedStringID.Registration_Title_UnableToRegister);

                // A Link failure takes its title from the call that started the flow; for example,
                // Login followed by a failed Link gives the unable-to-sign-in title.
                if (result.LastOperation == LoginClient.OperationType.Link)
                {
                    header = m_previousLoginCallType == LoginClient.OperationType.Login ? LanguageManager.GetLocalizedString(LocalizedStringID.Registration_Title_UnableToSignIn)
                           : LanguageManager.GetLocalizedString(LocalizedStringID.Registration_Title_UnableToRegister);
                }

                m_waitingResponse = false;
                ShowMessageBox
                    (
                        header,
                        result.GetErrorMessage(LanguageManager)
                    );

            }
            m_previousLoginCallType = result.LastOperation;
        }

        /// <summary>
        /// Returns true only when m_guid is set and at least one document still needs acceptance,
        /// in which case the terms panel is opened with their types.
        /// </summary>
        private bool TryShowAcceptTermsAndConditions()
        {
            if (!string.IsNullOrEmpty(m_guid))
            {
                var documentsToAccept = FetchDocumentTypesToAccept();
                if (documentsToAccept.Count > 0)
                {
                    GamePanelManager.TryShowAcceptConditionsPanel(documentsToAccept);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Refreshes m_userSpecificLegalDocuments as a side effect and returns their types in list
        /// order; the list is empty when the fetch yields nothing.
        /// </summary>
        private List<TermsOfServicePanel.TermsOfServiceSelectionType> FetchDocumentTypesToAccept()
        {
            var documents = new List<TermsOfServicePanel.TermsOfServiceSelectionType>();

            if (FetchLatestLegalDocumentsForUser())
            {
                foreach (var document in m_userSpecificLegalDocuments)
                {
                    documents.Add(document.Type);
                }
            }
            return documents;
        }

        private void OnMessageBoxOKClicked(UnityEngine.GameObject button)
        {
            NGUITools.SetActive(m_messageBox, false);

            // After a successful Register or Login, dismissing the box also closes the panel; in
            // None or WaitingGuid the panel stays open for another attempt.
            if (m_panelState == PanelState.Registered || m_panelState == PanelState.SignedIn)
            {
                GamePanelManager.HideCurrentPanel();
            }
        }

        /// <summary>
        /// The acceptsMarketing argument is always false from the sign-in form. Unlike
        /// registration, m_waitingResponse is not set here.
        /// </summary>
        private void TrySignIn(string email, string password, bool acceptsMarketing)
        {
            // A bad email and a short password both produce the same bad-credentials message.
            if (!IsUserEmailValid(email, email) || PasswordTooShort(password))
            {
                ShowMessageBox
                    (
                        LanguageManager.GetLocalizedString(LocalizedStringID.Registration_Title_UnableToSignIn),
                        LanguageManager.GetLocalizedString(LocalizedStringID.Login_Message_Resp_BadCredentials)
                    );
                return;
            }

            m_panelState = PanelState.WaitingGuid;
            m_username = email;
            var accDetails = new AccountDetails(email, password, acceptsMarketing);

            m_loginClient.Login(accDetails, false);
        }

        /// <summary>
        /// The check order picks the message shown: mismatched emails first, then email format
        /// (shown with the username-too-short text), then password length, with
        /// PasswordLengthMinimum inserted into the text. Register is sent only when all three pass.
        /// </summary>
        private void TryRegister(string email, string confirmedEmail, string password, bool acceptsMarketing)
        {
            if (email != confirmedEmail)
            {
                ShowMessageBox
                    (
                        LanguageManager.GetLocalizedString(LocalizedStringID.Registration_Title_UnableToRegister),
                        LanguageManager.GetLocalizedString(LocalizedStringID.CreateAccount_Message_EmailDiffer)
                    );
                return;
            }

            if (!IsUserEmailValid(email, confirmedEmail))
            {
                ShowMessageBox
                    (
                        LanguageManager.GetLocalizedString(LocalizedStringID.Registration_Title_UnableToRegister),
                        LanguageManager.GetLocalizedString(LocalizedStringID.CreateAccount_Message_UserNameTooShort)
                    );
                return;
            }

            if (PasswordTooShort(password))
            {
                ShowMessageBox
                    (
                        LanguageManager.GetLocalizedString(LocalizedStringID.Registration_Title_UnableToRegister),
                        string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.CreateAccount_Message_PasswordTooShort), PasswordLengthMinimum)
                    );
                return;
            }

            m_username = email;
            
            var accDetails = new AccountDetails(email, password, acceptsMarketing);
            m_loginClient.Register(accDetails);
            // Set after the call; from the next UpdateButtonStates the forms stay disabled until
            // the Link result or a failure arrives.
            m_waitingResponse = true;
        }


        /// <summary>
        /// Outside the tutorial no message is shown and the panel simply hides. Inside it, the
        /// box's OK later hides the panel through OnMessageBoxOKClicked.
        /// </summary>
        private void ShowTutorialSignInSuccessfull()
        {
            if (ClientRealmState.TutorialActive)
            {

                ShowMessageBox
                    (
                    LanguageManager.GetLocalizedString(LocalizedStringID.Association_Success_Title),
                    string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Association_Success_Body), m_clientRealm.BattleSystemSettings.GoldAwardedToPlayers[1])
                    );
            }
            else
            {
                this.HideCurrentPanel();
            }
        }

        private void ShowTutorialRegistrationSuccessfull()
        {
            if (ClientRealmState.TutorialActive)
            {
                ShowMessageBox
                    (
                    LanguageManager.GetLocalizedString(LocalizedStringID.Registration_Title_RegistrationComplete),
                    string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.Registration_Text_Congratulations), m_clientRealm.BattleSystemSettings.GoldAwardedToPlayers[1])
                    );
            }
            else
            {
                this.HideCurrentPanel();
            }
        }

        /// <summary>
        /// Closes this panel before opening the terms panel with three document types.
        /// </summary>
        private void OnLegalClicked(GameObject button)
        {
            GamePanelManager.HideCurrentPanel();
            GamePanelManager.ShowTermsOfServicePanel(new List<TermsOfServicePanel.TermsOfServiceSelectionType> {
                TermsOfServicePanel.TermsOfServiceSelectionType.TermsOfService,
                TermsOfServicePanel.TermsOfServiceSelectionType.EndUserLicenseAgreement,
                TermsOfServicePanel.TermsOfServiceSelectionType.PrivacyPolicy}, 0);
        }

        private void OnExitClicked(UnityEngine.GameObject button)
        {
            this.GamePanelManager.HideCurrentPanel();
        }

        private void OnSkipClicked(UnityEngine.GameObject button)
        {
            // Tells the realm state that registration was skipped before the panel closes.
            ClientRealmState.SkipRegistration();
            this.GamePanelManager.HideCurrentPanel();
        }

        /// <summary>
        /// Compares the character count with PasswordLengthMinimum: 7 gives true, 8 gives false.
        /// </summary>
        private bool PasswordTooShort(string password1)
        {
            return password1.Length < PasswordLengthMinimum;
        }

        /// <summary>
        /// Only the first argument's format is checked; confirmedEmail is not read.
        /// </summary>
        private bool IsUserEmailValid(string email, string confirmedEmail)
        {
            return CheckValidEmailAddress(email);
        }

        protected bool CheckValidEmailAddress(string email)
        {
            var emailPattern = new Regex(@"[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?",
                                         RegexOptions.IgnoreCase);
            return emailPattern.IsMatch(email);
        }

        /// <summary>
        /// Runs every frame. Controls are enabled only when no register request is pending and no
        /// message box is open. The sections' Enabled setter turns on every button inside them, so
        /// the submit buttons are afterwards set to match field validity. While disabled, they stay
        /// off from Enabled.
        /// </summary>
        private void UpdateButtonStates()
        {
            bool enable = !m_waitingResponse && !IsMessageBoxActive;
            m_existingAccountSection.Enabled = m_newAccountSection.Enabled = m_skipButton.isEnabled = enable;
            m_exitButton.isEnabled = enable;
            m_optInToggle.GetComponent<BoxCollider>().enabled = enable;

            // Disabled controls are tinted grey and enabled ones white; the tick is recoloured
            // only while it is checked.
            TransformHelpers.FindIncludingInactive(m_optInToggle.transform, "Background").GetComponent<UISprite>().color = !enable ? Color.grey : Color.white;

            if (m_acceptsMarketing)
            {
                TransformHelpers.FindIncludingInactive(m_optInToggle.transform, "Tick").GetComponent<UISprite>().color = !enable ? Color.grey : Color.white;
            }

            TransformHelpers.FindIncludingInactive(m_optInToggle.transform, "BackgroundDark").GetComponent<UISprite>().color = !enable ? Color.grey : Color.white;

            if (enable)
            {
                m_newAccountSection.SubmitEnabled = m_newAccountSection.AllFieldsValid;
                m_existingAccountSection.SubmitEnabled = m_existingAccountSection.AllFieldsValid;
            }
        }

        /// <summary>
        /// Shows the box and overwrites its title and message; a box that is already open is
        /// replaced, not queued.
        /// </summary>
        private void ShowMessageBox(string title, string message)
        {
            NGUITools.SetActive(m_messageBox, true);

            TransformHelpers.FindIncludingInactive(m_messageBox.transform, "HeaderTitle").GetComponent<UILabel>().text = title;
            TransformHelpers.FindIncludingInactive(m_messageBox.transform, "MessageLabel").GetComponent<UILabel>().text = message;
        }

        /// <summary>
        /// Replaces the stored list with the latest documents for m_guid; returns false when the
        /// result is null or empty.
        /// </summary>
        private bool FetchLatestLegalDocumentsForUser()
        {
            m_userSpecificLegalDocuments = m_tncClient.GetLatestTnCForUser(m_guid);
            return m_userSpecificLegalDocuments != null && m_userSpecificLegalDocuments.Count > 0;
        }

        #endregion
        #region Account Sections

        /// <summary>
        /// Common base for the two forms: finds EmailInput and PasswordInput under its section,
        /// exposes their text and an Enabled switch, and leaves validity and the submit button to
        /// subclasses.
        /// </summary>
        private abstract class AccountSection
        {
            protected readonly UnityEngine.GameObject m_emailField;
            protected readonly UnityEngine.GameObject m_passwordField;

            protected AccountSection(RegistrationPanel registrationPanel, Transform section)
            {
                SectionTransform = section;
                RegistrationPanel = registrationPanel;
                m_emailField = TransformHelpers.FindIncludingInactive(section, "EmailInput").gameObject;
                m_passwordField = TransformHelpers.FindIncludingInactive(section, "PasswordInput").gameObject;
            }

            public bool Enabled
            {
                set
                {
                    // Affects every UIButton and BoxCollider under the section, including the
                    // submit button and the input colliders.
                    var buttons = SectionTransform.GetComponentsInChildren<UIButton>();
                    foreach (UIButton button in buttons)
                    {
                        button.isEnabled = value;
                    }

                    var boxColliders = SectionTransform.GetComponentsInChildren<BoxCollider>();
                    foreach (BoxCollider boxCollider in boxColliders)
                    {
                        boxCollider.enabled = value;
                    }
                }
            }

            public string Email
            {
                get { return m_emailField.GetComponent<UIInput>().value.Replace("|", string.Empty); }
            }

            protected string Password
            {
                get { return m_passwordField.GetComponent<UIInput>().value.Replace("|", string.Empty); }
            }

            public abstract bool AllFieldsValid { get; }

            public abstract bool SubmitEnabled { set; }


            protected Transform SectionTransform { get; private set; }

            protected RegistrationPanel RegistrationPanel { get; private set; }

            protected LanguageManager LanguageManager
            {
                get { return RegistrationPanel.LanguageManager; }
            }
        }

        /// <summary>
        /// Register form with an extra confirm-email field; keeps its own parent reference so it
        /// can read the opt-in flag.
        /// </summary>
        private class NewAccountSection : AccountSection
        {
            private readonly UnityEngine.GameObject m_confirmEmailField;
            private readonly RegistrationPanel m_parentPanel;

            public NewAccountSection(RegistrationPanel parentPanel)
                : base(parentPanel, TransformHelpers.FindIncludingInactive(parentPanel.Transform, "NewAccount"))
            {
                m_parentPanel = parentPanel;

                TransformHelpers.FindIncludingInactive(TransformHelpers.FindIncludingInactive(SectionTransform, "Heading"), "Label").GetComponent<UILabel>().text = parentPanel.LanguageManager.GetLocalizedString(LocalizedStringID.Registration_Header_RegisterNewAccount);

                m_confirmEmailField = TransformHelpers.FindIncludingInactive(SectionTransform, "ConfirmEmailInput").gameObject;

                m_emailField.GetComponent<UIInput>().label.text = parentPanel.LanguageManager.GetLocalizedString(LocalizedStringID.Registration_Email);
                m_confirmEmailField.GetComponent<UIInput>().label.text = parentPanel.LanguageManager.GetLocalizedString(LocalizedStringID.Registration_ConfirmEmail);
                m_passwordField.GetComponent<UIInput>().label.text = parentPanel.LanguageManager.GetLocalizedString(LocalizedStringID.Registration_Password);
                var registerLabel = TransformHelpers.FindIncludingInactive(SectionTransform, "RegisterLabel").GetComponent<UILabel>();
                registerLabel.text = parentPanel.LanguageManager.GetLocalizedString(LocalizedStringID.Registration_Register);
                TransformHelpers.FindIncludingInactive(SectionTransform, "RegisterButton").GetComponent<UIButtonClick>().OnClicked = OnRegisterClicked;
                // Wired for the disabled state too, so clicking the greyed button still runs
                // TryRegister, which shows why the input was rejected.
                TransformHelpers.FindIncludingInactive(SectionTransform, "RegisterButton").GetComponent<UIButtonClick>().OnClickedDisabled = OnRegisterClicked;
                TransformHelpers.FindIncludingInactive(SectionTransform, "PasswordQuery").GetComponent<UIButtonClick>().OnClicked = OnPasswordQueryClicked;

            }

            public override bool AllFieldsValid
            {
                get
                {
                    return !(string.IsNullOrEmpty(Email)
                        || !RegistrationPanel.CheckValidEmailAddress(Email)
                        || string.IsNullOrEmpty(ConfirmedEmail)
                        || ConfirmedEmail != Email
                        || string.IsNullOrEmpty(Password)
                        || RegistrationPanel.PasswordTooShort(Password));
                }
            }

            public override bool SubmitEnabled
            {
                set
                {
                    TransformHelpers.FindIncludingInactive(SectionTransform, "RegisterButton").GetComponent<UIButton>().isEnabled = value;
                }
            }

            private void OnPasswordQueryClicked(UnityEngine.GameObject button)
            {
                RegistrationPanel.ShowMessageBox
                    (
                    LanguageManager.GetLocalizedString(LocalizedStringID.MainMenu_Password),
                    LanguageManager.GetLocalizedString(LocalizedStringID.Registration_Message_PasswordRules)
                    );
            }

            private void OnRegisterClicked(UnityEngine.GameObject button)
            {
                RegistrationPanel.TryRegister(Email, ConfirmedEmail, Password, m_parentPanel.m_acceptsMarketing);
            }

            private string ConfirmedEmail
            {
                get { return m_confirmEmailField.GetComponent<UIInput>().value.Replace("|", string.Empty); }
            }
        }

        /// <summary>
        /// Sign-in form with email and password only; it never passes the opt-in flag.
        /// </summary>
        private class ExistingAccountSection : AccountSection
        {
            public ExistingAccountSection(RegistrationPanel parentPanel)
                : base(parentPanel, TransformHelpers.FindIncludingInactive(parentPanel.Transform, "ExistingAccount"))
            {
                TransformHelpers.FindIncludingInactive(TransformHelpers.FindIncludingInactive(SectionTransform, "Heading"), "Label").GetComponent<UILabel>().text = parentPanel.LanguageManager.GetLocalizedString(LocalizedStringID.Registration_Header_SignIn);
                TransformHelpers.FindIncludingInactive(SectionTransform, "RegisterLabel").GetComponent<UILabel>().text = parentPanel.LanguageManager.GetLocalizedString(LocalizedStringID.Registration_SignIn);

                m_emailField.GetComponent<UIInput>().label.text = parentPanel.LanguageManager.GetLocalizedString(LocalizedStringID.Registration_Email);
                m_passwordField.GetComponent<UIInput>().label.text = parentPanel.LanguageManager.GetLocalizedString(LocalizedStringID.Registration_EnterPassword);

                var forgotPassword = TransformHelpers.FindIncludingInactive(SectionTransform, "ForgotPassword").GetComponent<UILabel>();
                // Wraps the localized text in NGUI colour and underline tags.
                forgotPassword.text = "[0066FF][u]" + parentPanel.LanguageManager.GetLocalizedString(LocalizedStringID.MainMenu_ForgotPassword) + "[/u][-]";

                TransformHelpers.FindIncludingInactive(SectionTransform, "SignInButton").GetComponent<UIButtonClick>().OnClicked = OnSignInClicked;
                // As with register, clicking the disabled button still calls TrySignIn, which then
                // reports the bad-credentials message.
                TransformHelpers.FindIncludingInactive(SectionTransform, "SignInButton").GetComponent<UIButtonClick>().OnClickedDisabled = OnSignInClicked;
                TransformHelpers.FindIncludingInactive(SectionTransform, "ForgotPassword").GetComponent<UIButtonClick>().OnClicked = OnForgotPasswordClicked;

            }

            public override bool AllFieldsValid
            {
                get
                {
                    return !(string.IsNullOrEmpty(Email)
                        || !RegistrationPanel.CheckValidEmailAddress(Email)
                        || string.IsNullOrEmpty(Password)
                        || RegistrationPanel.PasswordTooShort(Password));
                }
            }

            public override bool SubmitEnabled
            {
                set
                {
                    TransformHelpers.FindIncludingInactive(SectionTransform, "SignInButton").GetComponent<UIButton>().isEnabled = value;
                }
            }

            private void OnSignInClicked(UnityEngine.GameObject button)
            {
                RegistrationPanel.TrySignIn(Email, Password, false);
            }

            private void OnForgotPasswordClicked(UnityEngine.GameObject button)
            {
                // Opens the forgot-password page through Application.OpenURL.
                Application.OpenURL("http://account.game.example/auth/forgot-password");
            }
        }
        #endregion
    }
}
