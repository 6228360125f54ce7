/*
 * Shows one localized advisor message on a battle panel with a continue button. The button can be
 * hidden, and if the panel was built with flashing enabled it flashes while the panel is shown.
 * Hide stops that flash before the base hide runs.
 */
using UnityEngine;

namespace KingdomsClient
{
	/// <summary>
	/// Battle panel showing a single advisor message with a button to continue.
	/// </summary>
	internal class AdvisorBattlePanel : BattlePanel
	{
		private readonly UILabel m_messageLabel;
		private readonly FlashingButton m_button;
		private readonly bool m_flashButton;

		public AdvisorBattlePanel(GameObject panelObject, bool flashButton, UIButtonClick.Clicked buttonClickedCallback) : base(panelObject)
		{
			m_button = InitialiseButton("Button", buttonClickedCallback).gameObject.GetComponent<FlashingButton>();
			m_messageLabel = InitialiseLabel("Message");
			m_flashButton = flashButton;
		}

		public void Show(LocalizedStringID messageID, bool showButton = true)
		{
			m_messageLabel.text = LanguageManager.GetLocalizedString(messageID);
			NGUITools.SetActive(m_button.gameObject, showButton);
			// Flashing starts even when showButton is false, because only m_flashButton is checked
			// here.
			if (m_flashButton)
			{
				m_button.StartTutorialFlash();
			}
			base.Show();
		}

		public override void Hide()
		{
			if (m_flashButton)
			{
				m_button.StopTutorialFlash();
			}
			base.Hide();
		}
	}
}
