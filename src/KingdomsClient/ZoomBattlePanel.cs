using UnityEngine;

namespace KingdomsClient
{
	/// <summary>
	/// Battle panel holding the zoom button ("ZoomButton"), which takes the camera back out to the
	/// whole battlefield.
	/// </summary>
	public class ZoomBattlePanel : BattlePanel
	{
		public ZoomBattlePanel(GameObject panelObject, UIButtonClick.Clicked zoomButtonClicked) : base(panelObject)
		{
			ZoomButton = InitialiseButton("ZoomButton", zoomButtonClicked).GetComponent<BattleButton>();
		}

		public BattleButton ZoomButton { get; private set; }
	}
}
