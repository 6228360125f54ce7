/*
 * Lets the user type a voucher code and redeem it. Each frame, while the shop is not busy, it
 * checks the shape of the typed code and enables the redeem button only for a valid shape; Return
 * or keypad Enter also submits a valid code. Redeeming issues the order with the input's value and
 * closes the panel, and a click on the disabled button shows an invalid-code message instead.
 */
using KingdomsRealm;

namespace KingdomsClient
{
	public class ShopVoucherPanel : GamePanel
	{
		private readonly UnityEngine.Transform m_body;
		private readonly UnityEngine.Transform m_unavailable;
		private readonly UnityEngine.Transform m_codeEntry;
		private readonly UnityEngine.Transform m_redeemButton;
		private readonly UnityEngine.Transform m_backgroundMessage;

		public ShopVoucherPanel(GamePanelManager panelManager)
			: base(panelManager, GamePanelType.ShopVoucherPanel)
		{
			m_body = TransformHelpers.FindIncludingInactive(Transform, "Body");
			m_unavailable = TransformHelpers.FindIncludingInactive(Transform, "UnavailableLabel");
			InitialiseButton("Exit", OnExitClicked);

			m_backgroundMessage	= TransformHelpers.FindIncludingInactive(Transform, "BackgroundMessage");
			m_codeEntry = TransformHelpers.FindIncludingInactive(Transform, "CodeEntry");
			m_redeemButton = TransformHelpers.FindIncludingInactive(Transform, "RedeemCodeButton");
			TransformHelpers.FindIncludingInactive(m_redeemButton, "Label").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.Shop_Action_RedeemCode);
			m_redeemButton.GetComponent<UIButtonClick>().OnClicked = OnRedeemCodeClicked;
			m_redeemButton.GetComponent<UIButtonClick>().OnClickedDisabled = OnRedeemCodeClickedDisabled;

			TransformHelpers.FindIncludingInactive(Transform, "Title").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.Shop_Action_RedeemCode);
			TransformHelpers.FindIncludingInactive(Transform, "Message").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.RedeemCode_Description);
			m_backgroundMessage.GetComponent<UILabel>().text = LanguageManager.GetLocalizedString(LocalizedStringID.RedeemCode_EnterCode);
		}

		public void Setup()
		{
		}

		public override void Show(bool fade = false)
		{
			base.Show(fade);
			m_codeEntry.GetComponent<UIInput>().value = string.Empty;
		}

		public override void PanelFrameStepUpdate(float deltaTime)
		{
			// While the shop is busy, the body is replaced by the unavailable label, and no
			// validation or key handling runs.
			var available = !ClientRealmState.ClientRealm.Shop.Busy;

			NGUITools.SetActive(m_body.gameObject, available);
			NGUITools.SetActive(m_unavailable.gameObject, !available);

			if (!available) {
				return;
			}

			// Validation reads the input label's text, while OnRedeemCodeClicked submits
			// UIInput.value.
			var voucherCode = m_codeEntry.GetComponent<UIInput>().label.text;
			NGUITools.SetActive(m_backgroundMessage.gameObject, voucherCode.Length == 0);

			var validVoucherCode = false;
			// Only lengths are checked. "ABCDE12345" (one part of 10) and "ABCDE-12345" (two parts
			// of 5) pass, while "ABCDE-1234" or three parts fail. An empty string splits into one
			// empty part and fails.
			var parts = voucherCode.Split('-');
			switch (parts.Length) {
				case 1:
					validVoucherCode = parts[0].Length == 10;
					break;

				case 2:
					validVoucherCode = parts[0].Length == 5 && parts[1].Length == 5;
					break;
			}

			m_redeemButton.GetComponent<UIButton>().isEnabled = validVoucherCode;

			if (validVoucherCode) {
				// If we can redeem the voucher, allow the Enter key to submit (the Return key is separate from the keypad).
				// Because there is no proper submission mechanism available for UIInput fields, which will do magic things in this case
				// (normally deactivating selection), we'll just submit the Return keypress ourselves.
				if (UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.Return) || UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.KeypadEnter)) {
					// The handler ignores its argument, so null is passed for the key press.
					OnRedeemCodeClicked(null);
				}
			}
		}

		private void OnRedeemCodeClicked(UnityEngine.GameObject button)
		{
			var validationString = m_codeEntry.GetComponent<UIInput>().value;
			ClientRealmState.IssueRedeemVoucherCodeOrder(validationString);

			// The panel closes as soon as the order is issued.
			GamePanelManager.HideCurrentPanel();
		}

		private void OnRedeemCodeClickedDisabled(UnityEngine.GameObject button)
		{
			ClientRealmState.ShowMessage(LanguageManager.GetLocalizedString(LocalizedStringID.RedeemCode_Message_InvalidCode), false);
		}

		private void OnExitClicked(UnityEngine.GameObject button)
		{
			GamePanelManager.HideCurrentPanel();
		}
	}
}
