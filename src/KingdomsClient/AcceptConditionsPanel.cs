/*
 * Shows a prompt that asks the player to read and accept up to four agreement documents, with an
 * accept button and an optional exit button. The constructor finds the labelled children and wires
 * their click handlers. Setup must then be called to store the agreement order and build the terms
 * text. Each frame, both buttons are disabled while options panels are visible. Clicking the terms
 * text opens the terms panel at the first stored agreement, while accept and exit report to the
 * panel manager and hide this panel.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


namespace KingdomsClient
{
    public class AcceptConditionsPanel : GamePanel
    {
        /// <summary>
        /// The terms label itself is wired as a clickable control, so clicking the text opens the
        /// terms panel.
        /// </summary>
        public AcceptConditionsPanel(PanelManager panelManager) : 
            base(panelManager, GamePanelType.AcceptConditionsPanel)
        {
            // Terms label
            m_termsLabel = TransformHelpers.FindIncludingInactive(Transform, "AcceptTermsLabel").GetComponent<UILabel>();

            // Add listener
            m_termsLabel.GetComponent<UIButtonClick>().OnClicked = new UIButtonClick.Clicked(OnShowTermsClicked);

            // Accept label
            UILabel acceptLabel = TransformHelpers.FindIncludingInactive(Transform, "AcceptButtonLabel").GetComponent<UILabel>();
            acceptLabel.text = this.LanguageManager.GetLocalizedString(LocalizedStringID.Structure_Action_Accept);

            // Accept button
            m_acceptButton = TransformHelpers.FindIncludingInactive(Transform, "AcceptButton").GetComponent<UIButton>();

            // Exit button
            m_exitButton = TransformHelpers.FindIncludingInactive(Transform, "ExitButton").GetComponent<UIButton>();

            // Add listeners
            m_acceptButton.GetComponent<UIButtonClick>().OnClicked = new UIButtonClick.Clicked(OnAcceptConditionsClicked);
            m_exitButton.GetComponent<UIButtonClick>().OnClicked = new UIButtonClick.Clicked(OnExitClicked);
        }

        public override bool UserMustClose
        {
            get
            {
                return true;
            }
        }

        public override void PanelFrameStepUpdate(float deltaTime)
        {
            // Disable buttons whilst options are visible
            m_exitButton.isEnabled = m_acceptButton.isEnabled = !m_panelManager.AreOptionsPanelsVisible;
        }

        /// <summary>
        /// The exit button is shown only when canExit is true, so the player can leave without
        /// accepting only when the caller allows it.
        /// </summary>
        public void Setup(bool canExit, List<TermsOfServicePanel.TermsOfServiceSelectionType> list)
        {
            m_agreementOrder = list;

            // Exit button
            NGUITools.SetActive(m_exitButton.gameObject, canExit);

            LocalizedStringID id = LocalizedStringID.None;

            // The message template is chosen by how many agreements are listed; a count outside 1
            // to 4 leaves the id as None.
            switch(list.Count)
            {
                case 1:
                    id = LocalizedStringID.MainMenu_ReadAndAccept1;
                    break;

                case 2:
                    id = LocalizedStringID.MainMenu_ReadAndAccept2;
                    break;
                case 3:
                    id = LocalizedStringID.MainMenu_ReadAndAccept3;
                    break;

                case 4:
                    id = LocalizedStringID.MainMenu_ReadAndAccept4;
                    break;
            }
            
            string msg = this.LanguageManager.GetLocalizedString(id);

            int index = 0;
            // Numbered placeholders are filled in list order, so with two types the first title
            // replaces {0} and the second replaces {1}. Each title is wrapped in NGUI markup that
            // colours it blue and underlines it.
            foreach(TermsOfServicePanel.TermsOfServiceSelectionType type in list)
            {
                msg = msg.Replace("{" + index + "}", "[0066FF][u]" + TermsOfServicePanel.GetTitle(type, this.LanguageManager) + "[/u][-]");
                ++index;
            }

            m_termsLabel.text = msg;
        }

        private void OnShowTermsClicked(GameObject button)
        {
            // Index 0 opens the terms panel on the first agreement in the order given to Setup.
            m_panelManager.ShowTermsOfServicePanel(m_agreementOrder, 0);
        }

        private void OnAcceptConditionsClicked(GameObject button)
        {
            m_panelManager.HideCurrentPanel();
            m_panelManager.OnAcceptTermsAndConditions();
        }

        private void OnExitClicked(GameObject button)
        {
            m_panelManager.OnExitTermsAndConditions();
            m_panelManager.HideCurrentPanel();
        }

        private readonly UIButton m_acceptButton;
        private readonly UIButton m_exitButton;
        private readonly UILabel m_termsLabel;

        private List<TermsOfServicePanel.TermsOfServiceSelectionType> m_agreementOrder;
    }
}
