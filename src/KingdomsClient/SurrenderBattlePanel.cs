using UnityEngine;

namespace KingdomsClient
{
	/// <summary>
	/// Modal battle panel asking whether to surrender: "SurrenderButton" answers yes,
	/// "CancelButton" no. Either answer is reported through OnAction.
	/// </summary>
	public class SurrenderBattlePanel : BattlePanel
	{
		public delegate void ActionCallback(bool surrender);

		public event ActionCallback OnAction;

		public SurrenderBattlePanel(GameObject panelObject) : base(panelObject)
		{
			InitialiseLabel("Title", LocalizedStringID.Surrender_Title);
			InitialiseLabel("Description", LocalizedStringID.Surrender_Description);
			InitialiseButton("SurrenderButton", OnSurrenderClicked, null, LocalizedStringID.UI_Action_Surrender);
			InitialiseButton("CancelButton", OnCancelClicked);
		}

		private void OnSurrenderClicked(GameObject button)
		{
			OnAction(true);
		}

		private void OnCancelClicked(GameObject button)
		{
			OnAction(false);
		}
	}
}
