/*
 * Shows a message text in a panel that the user must dismiss. Setup stores the text and a
 * callback, and clicking Accept hides the current panel before invoking that callback.
 */
namespace KingdomsClient {
	public class MotdPanel : GamePanel {
		private readonly UILabel m_textLabel;
		private UIButtonClick.Clicked m_onAccept;

		public MotdPanel(PanelManager panelManager) : base(panelManager, GamePanelType.MotdPanel) {
			SetTitle(LocalizedStringID.KingdomNews_Title);
			InitialiseButton("Accept", OnAcceptClicked, null, LocalizedStringID.Structure_Action_Accept);
			m_textLabel = GetLabel("Info");
		}

		public override bool UserMustClose {
			get { return true; }
		}

		public void Setup(string text, UIButtonClick.Clicked onAccept) {
			m_onAccept = onAccept;
			m_textLabel.text = text;
		}

		private void OnAcceptClicked(UnityEngine.GameObject button) {
			this.GamePanelManager.HideCurrentPanel();
			// Setup must have run first, because this invokes the stored callback.
			m_onAccept(button);			
		}
	}
}
