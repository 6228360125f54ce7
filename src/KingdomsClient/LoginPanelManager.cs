/*
 * Panel manager for the login screen. It forwards every panel request, and the options-visible
 * query, directly to the Login object it was built with, and gives its base class the login's
 * dynamic texture manager.
 */
using System.Collections.Generic;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{ 
    public class LoginPanelManager : PanelManager
    {
        private readonly Login m_login;
  
        /// <summary>
        /// The languageManager argument is neither stored nor used.
        /// </summary>
        public LoginPanelManager(Login login, LanguageManager languageManager) : base(login.DynamicTextureManager)
        {
            m_login = login;
        }

        public override bool AreOptionsPanelsVisible
        {
            get { return m_login.AreOptionsPanelsVisible; }
        }

        /// <summary>
        /// The body is empty, so nothing is updated per frame.
        /// </summary>
        public void FrameStepUpdate(float deltaTime)
        {

        }

        /// <summary>
        /// Here, hiding all panels only hides the current one.
        /// </summary>
        public override void HideAllPanels()
        {
            HideCurrentPanel();
        }

        public override void HideCurrentPanel()
        {
            m_login.HideCurrentPanel();
        }

        public override void ShowGameOptionsPanel()
        {
            m_login.ShowGameOptionsPanel();
        }

        public override void ShowTermsOfServicePanel(List<TermsOfServicePanel.TermsOfServiceSelectionType> type , int preseletedIndex)
        {
                     m_login.ShowTermsOfServicePanel(type, preseletedIndex);
        }

        public override void ShowGameMenuPanel()
        {
            m_login.ShowGameMenuPanel();
        }

        public override void ShowCreditsPanel()
        {
            m_login.ShowCreditsPanel();
        }

        public override void OnAcceptTermsAndConditions()
        {
            // The base handling runs before the login screen reacts.
            base.OnAcceptTermsAndConditions();
            m_login.OnAcceptTermsAndConditions();
        }

        public override void OnExitTermsAndConditions()
        {
            m_login.OnExitTermsAndConditions();
        }
    }
}
