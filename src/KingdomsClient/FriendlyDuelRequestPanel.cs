using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// Shown while a duel request to a friend waits for an answer; the request lapses when its
    /// time runs out, and Cancel withdraws it.
    /// </summary>
    public class FriendlyDuelRequestPanel : GamePanel
    {
        private readonly UILabel m_timeLeftLabel;
        private float m_secondsLeft;

        public FriendlyDuelRequestPanel(GamePanelManager panelManager)
            : base(panelManager, GamePanelType.FriendlyDuelRequestPanel)
        {
            SetTitle(LocalizedStringID.FriendlyDuel_Title);
            InitialiseLabel("Message", LocalizedStringID.FriendlyDuel_RequestDescription);
            m_timeLeftLabel = GetLabel("TimeLeft");
            InitialiseButton("Cancel", OnCancelClicked, null, LocalizedStringID.Structure_Action_Cancel);
        }

        public void Setup(int friendID, int duration)
        {
            m_secondsLeft = duration;
        }

        public override void PanelFrameStepUpdate(float deltaTime)
        {
            base.PanelFrameStepUpdate(deltaTime);

            m_secondsLeft = Mathf.Max(0.0f, m_secondsLeft - deltaTime);
            m_timeLeftLabel.text = string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.FriendlyDuel_TimeLeft), Mathf.CeilToInt(m_secondsLeft));

            // Without an answer in time the request is withdrawn.
            if (m_secondsLeft <= 0.0f && !IsHiding)
            {
                ClientRealmState.IssueOrderDuelRequestCancel();
                GamePanelManager.HidePanel(PanelType);
                ClientRealmState.ShowMessage(LocalizedStringID.FriendlyDuel_Message_NoResponse, true);
            }
        }

        private void OnCancelClicked(GameObject button)
        {
            ClientRealmState.IssueOrderDuelRequestCancel();
            GamePanelManager.HidePanel(PanelType);
        }
    }
}
