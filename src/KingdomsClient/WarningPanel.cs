/*
 * Modal warning dialog that the user must close. Setup stores accept and cancel callbacks and sets
 * the text, optionally followed by a blank line and a localised message. Which buttons appear
 * depends on which callbacks are given, and at least one button always shows. Either button hides
 * the current panel before running its callback, if there is one.
 */
using UnityEngine;

namespace KingdomsClient
{
	public class WarningPanel : GamePanel
	{
		private UIButtonClick.Clicked m_onAccept;
		private UIButtonClick.Clicked m_onCancel;
		
		private readonly UILabel m_textLabel;
		private readonly UIButton m_acceptButton;
		private readonly UIButton m_cancelButton;

		public WarningPanel(PanelManager panelManager)
            : base(panelManager, GamePanelType.WarningPanel)
		{
            SetTitle(LocalizedStringID.Warning_Title);

            m_textLabel = GetLabel("Info");
			m_acceptButton = InitialiseButton("Accept", OnAcceptClicked, null, LocalizedStringID.Structure_Action_Accept);
            m_cancelButton = InitialiseButton("Cancel", OnCancelClicked);
		}

		#region Properties

        public override bool UserMustClose { get { return true; } }

		#endregion

        public void Setup(string text, UIButtonClick.Clicked onAccept, UIButtonClick.Clicked onCancel = null, LocalizedStringID message = LocalizedStringID.None)
		{
            m_onAccept = onAccept;
            m_onCancel = onCancel;

            if (message != LocalizedStringID.None)
            {
                // Text "Sell?" with a message id gives "Sell?", a blank line, then the localised
                // message.
                text = text + "\n\n" + this.LanguageManager.GetLocalizedString(message);
            }

            m_textLabel.text = text;

            NGUITools.SetActive(m_acceptButton.gameObject, (onAccept != null));
            // With an accept callback only, just Accept shows; with both, both show; with neither,
            // only Cancel shows, and it just closes the panel.
            NGUITools.SetActive(m_cancelButton.gameObject, (onAccept == null || onCancel != null));
		}

        public void Setup(LocalizedStringID text, UIButtonClick.Clicked onAccept, UIButtonClick.Clicked onCancel = null, LocalizedStringID message = LocalizedStringID.None)
        {
            // Localises the text id, then delegates to the string overload.
            Setup(this.LanguageManager.GetLocalizedString(text), onAccept, onCancel, message);
        }

		private void OnAcceptClicked(GameObject button)
		{
            // Hiding first means the callback runs after this panel has closed.
            GamePanelManager.HideCurrentPanel();
            if (m_onAccept != null)
            {
                m_onAccept.Invoke(button);
            }
		}
		
		private void OnCancelClicked(GameObject button)
		{
            GamePanelManager.HideCurrentPanel();
            if (m_onCancel != null)
            {
                m_onCancel.Invoke(button);
            }
		}
	}
}
