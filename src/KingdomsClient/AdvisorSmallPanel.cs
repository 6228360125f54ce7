/*
 * Shows a short advisor message with a focus button that calls the panel manager's advisor focus
 * handler. Setup sets the text and always shows the button. UpdateFocus then shows the button only
 * while the tutorial is waiting for a world selection and has a focus cell set.
 */
using System;
using UnityEngine;

namespace KingdomsClient
{
    public class AdvisorSmallPanel : GamePanel, IAdvisorPanel
    {
        public AdvisorSmallPanel(PanelManager panelManager) : 
            base(panelManager, GamePanelType.AdvisorSmallPanel)
        {
            m_label = GetLabel("Label");
            m_focusButton = InitialiseButton("AdvisorPanelFocus", this.OnAdvicePanelFocus);
        }

        public override bool CanInitialiseWhilstActive
        {
            get
            {
                return true;
            }
        }

        public string Text
        {
            get
            {
                // Gives an empty string when the label was not found.
                return m_label != null ? m_label.text : String.Empty;
            }
        }

        public void Setup(string text, bool unused = false)
        {
            m_label.text = text;

            NGUITools.SetActive(m_focusButton.gameObject, true);
        }

        public void UpdateFocus(bool enableFocus)
        {
            // Outside the tutorial, the button's visibility is left as it is.
            if (!ClientRealmState.TutorialActive)
            {
                // No tutorial active
                return;
            }

            bool currentFocus = ClientRealmState.ClientRealmTutorial.IsWaitingForWorldSelection && ClientRealmState.ClientRealmTutorial.FocusCell != null;
            m_focusButton.gameObject.SetActive(currentFocus);
        }

        private void OnAdvicePanelFocus(GameObject button)
        {
            GamePanelManager.OnAdvisorSmallFocus();
        }

        private readonly UILabel m_label;
        private readonly UIButton m_focusButton;
    }
}
