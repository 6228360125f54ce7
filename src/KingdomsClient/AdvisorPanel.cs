/*
 * Shows an advisor message with a dismiss button. Setup sets the text and can hide the button, and
 * clicking the button reports the dismissal to the panel manager. The panel can be set up again
 * while it is already showing, and it leaves the options panel visible.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class AdvisorPanel : GamePanel, IAdvisorPanel
    {
        public AdvisorPanel(PanelManager panelManager) : 
            base(panelManager, GamePanelType.AdvisorPanel)
        {
            m_dismissButton = InitialiseButton("AdvisorPanelDismiss", this.OnConfirmClicked);
        }

        public override bool CanInitialiseWhilstActive
        {
            get
            {
                return true;
            }
        }

        public override bool HideOptionsPanel
        {
            get
            {
                return false;
            }
        }

        public void Setup(string text, bool hideDismiss)
        {
            InitialiseLabel("Label", text);

            NGUITools.SetActive(m_dismissButton.gameObject, !hideDismiss);
        }

        private void OnConfirmClicked(GameObject button)
        {
            GamePanelManager.OnAdvicePanelDismissed(this);
        }

        private readonly UIButton m_dismissButton;
    }
}
