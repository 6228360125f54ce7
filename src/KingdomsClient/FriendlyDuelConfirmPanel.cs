/*
 * Counts down the time left to answer a friend's duel request and sends the chosen answer, or
 * Timedout once the time is gone. Each answer goes through Answer, which issues the order and
 * hides this panel.
 */
using UnityEngine;

namespace KingdomsClient
{
    /// <summary>
    /// A friend asks for a duel: Accept or Decline answers, and no answer in time answers
    /// Timedout.
    /// </summary>
    public class FriendlyDuelConfirmPanel : GamePanel
    {
        private readonly UILabel m_timeLeftLabel;
        private float m_secondsLeft;

        public FriendlyDuelConfirmPanel(GamePanelManager panelManager)
            : base(panelManager, GamePanelType.FriendlyDuelConfirmPanel)
        {
            SetTitle(LocalizedStringID.FriendlyDuel_Title);
            InitialiseLabel("Message", LocalizedStringID.FriendlyDuel_Description);
            m_timeLeftLabel = GetLabel("TimeLeft");
            InitialiseButton("Accept", OnAcceptClicked, null, LocalizedStringID.FriendlyDuel_Action_Accept);
            InitialiseButton("Decline", OnDeclineClicked, null, LocalizedStringID.FriendlyDuel_Action_Decline);
        }

        public void Setup(int friendID, int duration)
        {
            // The countdown starts from the given duration in seconds.
            m_secondsLeft = duration;
        }

        public override void PanelFrameStepUpdate(float deltaTime)
        {
            base.PanelFrameStepUpdate(deltaTime);

            // Clamped at zero so the shown time never goes negative.
            m_secondsLeft = Mathf.Max(0.0f, m_secondsLeft - deltaTime);
            // Rounded up, so 2.3 seconds left shows 3, and only zero shows 0.
            m_timeLeftLabel.text = string.Format(LanguageManager.GetLocalizedString(LocalizedStringID.FriendlyDuel_TimeLeft), Mathf.CeilToInt(m_secondsLeft));

            // IsHiding stops a panel that is already on its way out from answering again on later
            // frames.
            if (m_secondsLeft <= 0.0f && !IsHiding)
            {
                Answer(FriendlyDuelResponseType.Timedout);
            }
        }

        private void OnAcceptClicked(GameObject button)
        {
            Answer(FriendlyDuelResponseType.Accept);
        }

        private void OnDeclineClicked(GameObject button)
        {
            Answer(FriendlyDuelResponseType.Decline);
        }

        private void Answer(FriendlyDuelResponseType response)
        {
            ClientRealmState.IssueOrderDuelRequestConfirm(response);
            GamePanelManager.HidePanel(PanelType);
        }
    }
}
