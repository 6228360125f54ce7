/*
 * Shows a reconnect panel that the user must close, and freezes game time while it is visible.
 * While the panel is showing it adds one to GamePanelManager.ExclusivePanel, and while it is
 * hiding it takes that one away; m_show makes sure each change happens only once. Pressing
 * continue greys the button, takes a screenshot and restores the time scale. On each frame, once
 * the realm has a screen texture, that texture is stored for the reconnect and a reconnect is
 * requested.
 */
using UnityEngine;

namespace KingdomsClient {
	public class DisconnectPanel : GamePanel {
		public DisconnectPanel (GamePanelManager panelManager)
		: base(panelManager, GamePanelType.DisconnectPanel) {
			
			m_button = InitialiseButton("ConfirmReconnect", OnContinueClicked, null, LocalizedStringID.Continue_Action_Realm);
		}
		
		public override bool UserMustClose {
			get { return true; }
		}
		
		/// <summary>
		/// Always fades in, whatever the argument, after saving the realm camera.
		/// </summary>
		public override void Show (bool fade = false) {
			ClientRealmState.SaveRealmCamera();
			base.Show(true);
		}
		
		public override void PanelFrameStepUpdate(float deltaTime)
		{
			if (m_state == StateType.Visible) {
				// The time scale is forced to zero on every frame while the panel is visible; only
				// the continue handler sets it back to 1.
				Time.timeScale = 0f;
			} else if (m_state == StateType.Showing) {
				if (!m_show) {
					m_show = true;
					GamePanelManager.UIManager.SelectionHighlight.Hide();
					GamePanelManager.ExclusivePanel++;
				}
			} else if (m_state == StateType.Hiding) {
				if (m_show) {
					m_show = false;
					GamePanelManager.ExclusivePanel--;
				}
			}
			
			ClientRealm realm = Client.Instance.ActiveComponent as ClientRealm;
			if (realm.ScreenTexture != null) {
				Client.TextureReconnect = realm.ScreenTexture;
				m_clientRealm.TryReconnectRealm = true;
			} 
		}
		
		private void OnContinueClicked (GameObject button) {
			m_button.GetComponent<UISprite>().color = Color.grey;
			m_button.SetName(LocalizedStringID.Updating_Realm);
			m_clientRealm.TakeScreenShot();
			
			// Bloom and colour correction are turned off only when anti-aliasing is off.
			if (QualitySettings.antiAliasing == 0) {
				Bloom bloom  = Camera.main.GetComponent<Bloom>();
				if (bloom != null) {
					bloom.enabled = false;
				}
				
				ColorCorrectionLut2 lut = Camera.main.GetComponent<ColorCorrectionLut2>();
				if (lut != null) {
					lut.enabled = false;
				}
			}
			
			Time.timeScale = 1.0f;
		}
		
		private bool m_show;
		
		private readonly UIButton m_button;
	}
}
