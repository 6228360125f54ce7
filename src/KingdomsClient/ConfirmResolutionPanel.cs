/*
 * Asks the player to keep a new screen resolution and reverts it unless it is confirmed within 15
 * seconds. Exit and the timeout both hide the panel and revert; Confirm hides it and keeps the
 * change.
 */
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public class ConfirmResolutionPanel : GamePanel
    {
        private const int CountDownSeconds = 15;

        private readonly UILabel m_countdownLabel;

        private float m_remainingTime;

        public ConfirmResolutionPanel(PanelManager panelManager) : base(panelManager, GamePanelType.ConfirmResolutionPanel)
        {
            SetTitle(LocalizedStringID.Options_Header_ScreenResolution);

            InitialiseLabel("Message", LocalizedStringID.Options_ScreenResolution_Description);

            InitialiseButton("Exit", OnExitClicked);
            InitialiseButton("Confirm", OnConfirmClicked);

            m_countdownLabel = GetLabel("CountDown");
        }

        public void Setup()
        {
            // Must run each time the panel is shown; with the timer at zero, the first frame
            // update would revert at once.
            m_remainingTime = CountDownSeconds;
        }

        public override void PanelFrameStepUpdate(float deltaTime)
        {
            base.PanelFrameStepUpdate(deltaTime);

            m_remainingTime = Mathf.Max(0.0f, m_remainingTime - Time.deltaTime);
            // Rounded up so the label counts down from 15 and keeps showing 1 until time runs out,
            // e.g. 0.3 seconds left shows 1.
            m_countdownLabel.text = Mathf.CeilToInt(m_remainingTime).ToString();
            if (m_remainingTime <= 0.0f)
            {
                OnExitClicked(null);
            }
        }

        private void OnExitClicked(GameObject button)
        {
            m_panelManager.HideCurrentPanel();
            Client.Instance.RevertResolutionChanges();
        }

        private void OnConfirmClicked(GameObject button)
        {
            m_panelManager.HideCurrentPanel();
            Client.Instance.ConfirmResolutionChanges();
        }
    }
}
