/*
 * Asks the player to verify an email address. The constructor fills the localised texts and wires
 * the resend and back buttons. Setup must run before resend is pressed, because resend uses the
 * stored Login and address. Both buttons close the panel through the panel manager; resend first
 * asks Login to send the verification again.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class VerifyEmailPanel : GamePanel
    {
        private Login m_login;
        private string m_originalEmail;
        private readonly UILabel m_emailLabel;

        public VerifyEmailPanel(PanelManager panelManager)
            : base(panelManager, GamePanelType.VerifyEmailPanel)
        {
            UILabel title = Transform.FindIncludingInactive("TitleLabel").GetComponent<UILabel>();
            title.text = LanguageManager.GetLocalizedString(LocalizedStringID.VerifyEmail_Title);

            UILabel message = Transform.FindIncludingInactive("MessageLabel").GetComponent<UILabel>();
            message.text = LanguageManager.GetLocalizedString(LocalizedStringID.VerifyEmail_Description);

            m_emailLabel = Transform.FindIncludingInactive("EmailLabel").GetComponent<UILabel>();

            UIButton resendButton = Transform.FindIncludingInactive("ResendButton").GetComponent<UIButton>();
            resendButton.GetLabel("ResendLabel").text = LanguageManager.GetLocalizedString(LocalizedStringID.VerifyEmail_Action);
            resendButton.GetComponent<UIButtonClick>().OnClicked = OnResendEmailButtonClicked;
            // The resend button is made active each time the panel is built.
            NGUITools.SetActive(resendButton.gameObject, true);

            Transform backButton = Transform.FindIncludingInactive("BackButton");
            backButton.GetComponent<UIButtonClick>().OnClicked = OnBackButtonClicked;
        }

        public void Setup(Login login, string email)
        {
            m_login = login;
            // m_originalEmail keeps the address passed here, and resend sends this value rather
            // than reading the label.
            m_originalEmail = m_emailLabel.text = email;
        }

        private void OnResendEmailButtonClicked(GameObject button)
        {
            m_login.ResendEmailVerification(m_originalEmail);
            m_panelManager.HideCurrentPanel();
        }

        private void OnBackButtonClicked(GameObject button)
        {
            m_panelManager.HideCurrentPanel();
        }
    }
}
