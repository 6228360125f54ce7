/*
 * Builds the in-game menu and shows or hides its buttons for the current context. The constructor
 * wires each named child button to a click handler, and `Setup` then decides which buttons are
 * visible from the tutorial state, the caller's flags, the platform and gated content, before
 * laying out the grid again. The handlers open other panels through the panel manager, open an
 * external page, or save the realm camera and hide every panel before logging out or quitting.
 */
using System.Collections.Generic;
using UnityEngine;

namespace KingdomsClient
{
    public class GameMenuPanel : GamePanel
    {
        public GameMenuPanel(PanelManager panelManager) : base(panelManager, GamePanelType.GameMenuPanel)
        {
            SetTitle(LocalizedStringID.GameMenu_Title);

            // The register button goes into the tutorial-hidden list like the others, but `Setup`
            // sets its visibility again afterwards.
            m_registerButton = InitialiseButton("0Register", OnRegisterClicked, null, LocalizedStringID.GameMenu_Action_Register);
            m_nonTutorialButtons.Add(m_registerButton);

            m_nonTutorialButtons.Add(InitialiseButton("1Options", OnOptionsClicked, null, LocalizedStringID.GameMenu_Action_Options));
            m_nonTutorialButtons.Add(InitialiseButton("2Forums", OnForumsClicked, null, LocalizedStringID.GameMenu_Action_Forums));
            m_nonTutorialButtons.Add(InitialiseButton("3Help", OnHelpClicked, null, LocalizedStringID.GameMenu_Action_Help));

            // The rate-us child is optional in the panel hierarchy, so it is wired and added to
            // the tutorial list only when the search finds it.
            m_rateUsButton = TransformHelpers.FindIncludingInactive(Transform, "4RateUs");
            if(m_rateUsButton != null)
            {
                m_nonTutorialButtons.Add(InitialiseButton("4RateUs", OnRateClicked, null, LocalizedStringID.GameMenu_Action_RateTheGame));
            }

            // Logout
            m_logoutButton = InitialiseButton("5LogOut", OnLogOutClicked, null, LocalizedStringID.GameMenu_Action_LogOut);

            // Exit button
            m_exitButton = InitialiseButton("6ExitGame", OnExitGameClicked, null, LocalizedStringID.GameMenu_Action_ExitGame);

            //Close button
            InitialiseButton("Exit", OnExitClicked);

            m_grid = TransformHelpers.FindIncludingInactive(Transform, "Buttons").GetComponent<UIGridExtended>();
        }

        /// <summary>
        /// Must run after construction, because it reads the fields the constructor filled;
        /// `ClientRealmState` may be null, for example when no realm is loaded.
        /// </summary>
        public void Setup(bool showRegisterButton, bool showLogoutButton)
        {
            foreach(UIButton button in m_nonTutorialButtons)
            {
                // With no realm state these buttons are shown; they are hidden only when a realm
                // state exists and its tutorial is active.
                button.gameObject.SetActive(ClientRealmState == null || !ClientRealmState.TutorialActive);
            }

            // Runs after the loop, so for the register button `showRegisterButton` decides, even
            // during a tutorial.
            NGUITools.SetActive(m_registerButton.gameObject, showRegisterButton);
            NGUITools.SetActive(m_logoutButton.gameObject, showLogoutButton);
            NGUITools.SetActive(m_exitButton.gameObject, !Client.IsIos); //The exit game button is hidden on iOS

            if(m_rateUsButton != null)
            {
                // Shown only when a realm state exists and the RateUs gated content is unlocked.
                NGUITools.SetActive(m_rateUsButton.gameObject,
                                    ClientRealmState != null && ClientRealmState.GatedContent.IsUnlocked(GatedContentType.RateUs));
            }

            // Lays out the grid again after all visibility changes, so the layout reflects only
            // the buttons that are now active.
            m_grid.Reposition();
        }

        private readonly UIButton m_logoutButton;
        private readonly Transform m_rateUsButton;
        private readonly List<UIButton> m_nonTutorialButtons = new List<UIButton>();
        private readonly UIButton m_registerButton;
        private readonly UIButton m_exitButton;
        private readonly UIGridExtended m_grid;

        private void OnForumsClicked(GameObject button)
        {
            Application.OpenURL("http://forums.game-studio.example/forumdisplay.php/208-Battles-KINGDOM");
        }

        private void OnHelpClicked(GameObject button)
        {
            Application.OpenURL("https://support.game-publisher.example/categories/20114382-Battles-Kingdom");
        }

        private void OnRateClicked(GameObject button)
        {
            // When `GamePanelManager` is null the click does nothing; otherwise the menu is hidden
            // before the rate-us panel is requested.
            if(GamePanelManager != null)
            {
                GamePanelManager.HideCurrentPanel();
                GamePanelManager.TryShowRateUsPanel(true);
            }
        }

        private void OnOptionsClicked(GameObject button)
        {
            m_panelManager.ShowGameOptionsPanel();
        }

        private void OnRegisterClicked(GameObject button)
        {
            // Same pattern as rate-us: hide this menu first, then ask for the registration panel.
            if(GamePanelManager != null)
            {
                GamePanelManager.HideCurrentPanel();
                GamePanelManager.TryShowRegistrationPanel();
            }
        }

        private void OnExitClicked(GameObject button)
        {
            m_panelManager.HideCurrentPanel();
        }

        private void OnLogOutClicked(GameObject button)
        {
            // The camera is saved only when a realm state exists; all panels are then hidden
            // before the `Logout` flag is raised on `m_clientRealm`.
            if(ClientRealmState != null)
            {
                ClientRealmState.SaveRealmCamera();
            }
            m_panelManager.HideAllPanels();
            m_clientRealm.Logout = true;
        }

        private void OnExitGameClicked(GameObject button)
        {
            // Saves the camera and clears every panel before `Application.Quit`, matching the
            // logout path.
            if(ClientRealmState != null)
            {
                ClientRealmState.SaveRealmCamera();
            }
            m_panelManager.HideAllPanels();
            Application.Quit();
        }
    }
}
