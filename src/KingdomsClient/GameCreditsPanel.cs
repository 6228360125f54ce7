using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// The credits, opened from the options in the realm and at login: the text of
    /// "CreditsLabel" scrolls up at a fixed speed and starts again at the end.
    /// </summary>
    public class GameCreditsPanel : GamePanel
    {
        private const float ScrollSpeed = 40.0f;

        private readonly UILabel m_creditsLabel;
        private readonly Vector3 m_startPosition;

        public GameCreditsPanel(PanelManager panelManager, DynamicTextureManager textureManager)
            : base(panelManager, GamePanelType.GameCreditsPanel)
        {
            SetTitle(LocalizedStringID.Options_Action_Credits);
            m_creditsLabel = GetLabel("CreditsLabel");
            m_startPosition = m_creditsLabel.transform.localPosition;
            InitialiseButton("Exit", OnExitClicked);
        }

        public override void Show(bool fade = false)
        {
            m_creditsLabel.transform.localPosition = m_startPosition;
            base.Show(fade);
        }

        public override void PanelFrameStepUpdate(float deltaTime)
        {
            base.PanelFrameStepUpdate(deltaTime);

            Vector3 position = m_creditsLabel.transform.localPosition + new Vector3(0.0f, ScrollSpeed * deltaTime, 0.0f);
            // Once the whole text has passed, the credits start again.
            if (position.y - m_startPosition.y > m_creditsLabel.height)
            {
                position = m_startPosition;
            }
            m_creditsLabel.transform.localPosition = position;
        }

        private void OnExitClicked(GameObject button)
        {
            m_panelManager.HideCurrentPanel();
            m_panelManager.ShowGameOptionsPanel();
        }
    }
}
