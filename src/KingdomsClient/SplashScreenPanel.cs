/*
 * Panel with no behaviour of its own beyond GamePanel's constructor.
 */
namespace KingdomsClient {
	public class SplashScreenPanel : GamePanel
	{
		public SplashScreenPanel(GamePanelManager panelManager)
			: base(panelManager, GamePanelType.SplashScreenPanel)
		{
		}
	}
}
