/*
 * Lets the player choose how many of a castle cell's assigned workers to train, in steps of ten,
 * and issue the order. Setup must run first to bind the castle cell, and until then the frame
 * update does nothing. Each frame the update recomputes button states and labels from m_trainCount
 * and the cell's WorkersAssigned. The more and less callbacks change the count, and the train
 * callback sends it to the realm state and closes the panel.
 */
namespace KingdomsClient
{
	using KingdomsClient;

	using UnityEngine;

	/// <summary>
	/// Panel for training peasants
	/// </summary>
	public class TrainWorkersPanel : GamePanel
	{
		#region members

		private KingdomsRealm.GridCell m_castleCell;

		/// <summary>
		/// Number of workers chosen to train; the callbacks keep it a multiple of ten, between 0
		/// and WorkersAssigned rounded down to a multiple of ten.
		/// </summary>
		private int m_trainCount;

		private readonly UIButton m_trainButton;
		private readonly UIButton m_lessButton;
		private readonly UIButton m_moreButton;

		private readonly UILabel m_inAmountLabel;
		private readonly UILabel m_outAmountLabel;
		private readonly UILabel m_peasantCountLabel;

		#endregion

		/// <summary>
		/// Constructs an instance of this class.
		/// </summary>
		public TrainWorkersPanel( GamePanelManager panelManager )
			: base( panelManager, GamePanelType.TrainWorkersPanel )
		{
			this.m_inAmountLabel = this.Transform.FindIncludingInactive( "InAmountLabel" ).GetComponent<UILabel>();
			this.m_outAmountLabel = this.Transform.FindIncludingInactive( "OutAmountLabel" ).GetComponent<UILabel>();
			this.m_peasantCountLabel = this.Transform.FindIncludingInactive( "PeasantCount" ).GetComponent<UILabel>();

			// Title
			this.Transform.FindIncludingInactive("Title").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString( LocalizedStringID.TrainPeasants_Title );
			// Subtitle
			this.Transform.FindIncludingInactive("WorkersAvailableText").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString( LocalizedStringID.TrainPeasants_Header_AvailablePeasants );
			// Subtitle
			this.Transform.FindIncludingInactive("SelectText").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString( LocalizedStringID.TrainPeasants_Header_SelectPeasants );
			// Subtitle
			this.Transform.FindIncludingInactive("ReceiveText").GetComponent<UILabel>().text = LanguageManager.GetLocalizedString( LocalizedStringID.TrainPeasants_Header_YouReceive );
			// Train
			this.Transform.FindIncludingInactive( "TrainLabel" ).GetComponent<UILabel>().text = LanguageManager.GetLocalizedString( LocalizedStringID.TrainPeasants_Action_Train );


			this.m_trainButton = this.Transform.FindIncludingInactive("TrainButton").GetComponent<UIButton>();
			var trainButtonClick = this.m_trainButton.GetComponent<UIButtonClick>();
			trainButtonClick.OnClicked = OnTrainClicked;
			trainButtonClick.OnClickedDisabled = OnTrainClickedDisabled;

			this.m_lessButton = this.Transform.FindIncludingInactive("LessButton").GetComponent<UIButton>();
			var lessTrainButtonClick = this.m_lessButton.GetComponent<UIButtonClick>();
			lessTrainButtonClick.OnClicked = OnLessClicked;
			lessTrainButtonClick.OnClickedDisabled = OnLessClickedDisabled;

			this.m_moreButton = this.Transform.FindIncludingInactive("MoreButton").GetComponent<UIButton>();
			var moreButtonClick = this.m_moreButton.GetComponent<UIButtonClick>();
			moreButtonClick.OnClicked = OnMoreClicked;
			moreButtonClick.OnClickedDisabled = OnMoreClickedDisabled;

			this.Transform.FindIncludingInactive("Exit").GetComponent<UIButtonClick>().OnClicked = OnExitClicked;
		}

		#region methods

		/// <summary>
		/// Displays the train worker panel for a given castle cell
		/// </summary>
		/// <param name="castleCell">Castle cell the workers belong to</param>
		public void Setup(KingdomsRealm.GridCell castleCell)
		{
			this.m_castleCell = castleCell;

			this.m_trainCount = 0;
			// Shows the full assigned count until the first frame update replaces it with the
			// count still left after the selection.
			this.m_peasantCountLabel.text = this.m_castleCell.WorkersAssigned.ToString();
			this.m_inAmountLabel.text = this.m_outAmountLabel.text = "0";
		}

		/// <summary>
		/// Updates the train worker panel
		/// </summary>
		public override void PanelFrameStepUpdate( float deltaTime )
		{
			// If it was closed midway, protect against exceptions
			if( this.m_castleCell == null )
			{
				return;
			}

			// Train and less are both disabled at zero, so clicks on them then reach the disabled
			// callbacks, which show a message.
			this.m_trainButton.isEnabled = this.m_trainCount > 0;
			this.m_lessButton.isEnabled = this.m_trainCount > 0;

			// Workers left after the current selection; more stays enabled only while at least ten
			// remain. For example, with 35 assigned, three clicks select 30, leave 5, and disable
			// more.
			var requirement = this.m_castleCell.WorkersAssigned - this.m_trainCount;
			this.m_moreButton.isEnabled = requirement >= 10;
			
			this.m_peasantCountLabel.text = requirement.ToString();
			this.m_inAmountLabel.text = this.m_trainCount.ToString();
			// Ten workers in give one out, by integer division, so 30 selected shows 3.
			this.m_outAmountLabel.text = (this.m_trainCount / 10).ToString();
		}

		#endregion

		#region callbacks

		/// <summary>
		/// Callback for less button clicks.
		/// </summary>
		private void OnLessClicked(GameObject button)
		{
			// The subtraction is written back before clamping, so from 0 the count goes to -10 and
			// Max brings it back to 0.
			this.m_trainCount = Mathf.Max( 0, this.m_trainCount -= 10 );
		}

		/// <summary>
		/// Callback for less button clicks - while disabled.
		/// </summary>
		private void OnLessClickedDisabled(GameObject button)
		{
			this.ClientRealmState.ShowMessage( LanguageManager.GetLocalizedString( LocalizedStringID.TrainPeasants_Message_CantSetLower ), false, 0f, true );
		}

		/// <summary>
		/// Callback for more button clicks.
		/// </summary>
		private void OnMoreClicked(GameObject button)
		{
			// Integer division rounds WorkersAssigned down to a multiple of ten, so 35 gives 30,
			// which caps the count after the increase.
			var maxFactor = this.m_castleCell.WorkersAssigned / 10 * 10;
			this.m_trainCount = Mathf.Min( maxFactor, this.m_trainCount += 10 );
		}

		/// <summary>
		/// Callback for more button clicked - while disabled
		/// </summary>
		private void OnMoreClickedDisabled(GameObject button)
		{
			this.ClientRealmState.ShowMessage( LanguageManager.GetLocalizedString( LocalizedStringID.TrainPeasants_Message_InsufficientPeasants ), false, 0f, true );
		}

		/// <summary>
		/// Callback for train button clicks.
		/// </summary>
		private void OnTrainClicked(GameObject button)
		{
			// The realm state receives the cell and the chosen count before the count is cleared
			// and the panel hides.
			this.ClientRealmState.IssueTrainWorkersOrder( this.m_castleCell, this.m_trainCount );
			this.m_trainCount = 0;

			HideCurrentPanel();
		}

		/// <summary>
		/// Callback for train button clicks - while disabled
		/// </summary>
		private void OnTrainClickedDisabled(GameObject button)
		{
			this.ClientRealmState.ShowMessage( LanguageManager.GetLocalizedString( LocalizedStringID.TrainPeasants_Message_InsufficientPeasants ), false, 0f, true );
		}

		/// <summary>
		/// Callback for exit button clicked
		/// </summary>
		private void OnExitClicked(GameObject button)
		{
			this.GamePanelManager.HideCurrentPanel();
		}

		#endregion
	}
}
