namespace KingdomsClient
{
	using System.Collections.Generic;



	using UnityEngine;

	/// <summary>
	/// The Terms Of Service panel displays the Terms Of Service information and allows the user to choose
	/// each of the documents to display, EULA, Privacy and ToS
	/// </summary>
	public class TermsOfServicePanel : GamePanel
	{
		/// <summary>
		/// Types of ToS allowed
		/// </summary>
		public enum TermsOfServiceSelectionType
		{
			/// <summary>
			/// Values 0 to 2 are the selectable documents; Count is 3, so it equals Unknown and
			/// excludes it from any count of real documents.
			/// </summary>
			TermsOfService = 0,
			EndUserLicenseAgreement,
			PrivacyPolicy,
			Unknown,
			Count = 3
		}

		#region members

		private TermsOfServiceSelectionType m_selection = TermsOfServiceSelectionType.TermsOfService;
		private readonly UILabel m_headerTitle;
		private readonly Transform m_textGrid;
		private readonly UIGridExtended m_buttonsGrid;
		private readonly UILabel m_textContentLabel;

		/// <summary>
		/// Filled by Setup in display order, and read by SelectType to colour the active button
		/// white and the others blue.
		/// </summary>
		private readonly Dictionary<TermsOfServiceSelectionType, Transform> m_buttons = new Dictionary<TermsOfServiceSelectionType, Transform>();

		private readonly Transform m_exitButton;

		private string m_contentString;

		private class ContentItem
		{
			public Transform Transform;
			public UILabel Label;
		}

		private readonly List<ContentItem> m_contentList = new List<ContentItem>();
		/// <summary>
		/// Instance IDs of the spawned row containers, gathered as each one is created.
		/// </summary>
		private readonly HashSet<int> m_contentIDsSet = new HashSet<int>();

		/// <summary>
		/// Reset to 0 by Setup, so the relayout in PanelFrameStepUpdate runs again for each new
		/// setup.
		/// </summary>
		private int m_frames;

		private readonly UIScrollBar m_scrollBar;

		// Line split
		private string[] m_lines;

		// Line drag
		private Vector3 m_mouseDragInitialPosition;
		private bool m_draggingText;
		private float m_clickedBarValue;

        private bool m_realmInvoked;

        private readonly TnCClient m_tncClient;

        private List<LegalDocument> m_tosDocumentsToAccept;

		#endregion

        /// <summary>
        /// Constructs an instance of this class.
        /// </summary>
        public TermsOfServicePanel(PanelManager panelManager) : base( panelManager, GamePanelType.TermsOfServicePanel )
        {
            this.m_lines = null;

            // The document list is fetched lazily in Setup, not here, so building the panel makes
            // no request.
            this.m_tncClient = new BELLATIATnCClient();
            // Setup fixed objects
            this.m_headerTitle = this.Transform.FindIncludingInactive("HeaderTitle").GetComponent<UILabel>();

            // Retrieves base grid and label get its total height to create containers of a specific size
            this.m_textGrid = this.Transform.FindIncludingInactive("Grid");

            // Only used as a template for containers
            this.m_textContentLabel = this.Transform.FindIncludingInactive("0Content").GetComponent<UILabel>();

            this.m_buttonsGrid = this.Transform.FindIncludingInactive("TopButtons").GetComponent<UIGridExtended>();
            this.m_buttonsGrid.Reposition();

            // Scroll bar - adds callbacks when the bar position changes
            this.m_scrollBar = this.Transform.FindIncludingInactive("Bar").GetComponent<UIScrollBar>();
            this.m_scrollBar.barSize = 0.2f;

			// Handling this repositions is not applicable for this panel (scroll is set in code)
			EventDelegate.Add( this.m_scrollBar.onChange, OnBarChanged );

			this.m_exitButton = this.Transform.FindIncludingInactive( "BackButton" );

            // The value passed as the active state is the same GameObject, so the button is active
            // only when that object is truthy.
            NGUITools.SetActive(this.m_exitButton.gameObject, this.m_exitButton.gameObject);
            this.m_exitButton.GetComponent<UIButtonClick>().OnClicked = OnBackOrExitClicked;

            // Cleanup things
            var transformsToDestroy = new List<Transform>();
            // Children are collected first and destroyed afterwards so the loop never walks a
            // child list that shrinks under it.
            for( int i = 0; i < this.m_textGrid.childCount; i++ )
            {
                var child = this.m_textGrid.GetChild( i );
                if( child.name != "0Title" && child.name != "0Content" )
                {
                    transformsToDestroy.Add( child );
                }
            }

            foreach( var child in transformsToDestroy )
            {
                NGUITools.Destroy( child.gameObject );
            }

            // Create containers based on total widget height to fit all avaliable height.

            this.m_contentList.Clear();
            // One row per font-size step of the grid height, so a grid 400 high with font size 20
            // gets 20 rows; if the grid is shorter than the font size, no rows are made and
            // OnBarChanged does nothing.
            for( int i = 0; i < this.m_textGrid.GetComponent<UIWidget>().height / this.m_textContentLabel.fontSize; i++ )
            {
                // Spawn container to contain label for a given row space
                Transform t = NGUITools.AddChild(this.m_textGrid.gameObject, this.m_textContentLabel.gameObject ).transform;
	            
                // Pressing any row starts a drag scroll through OnContentPress.
                t.GetComponent<UIButtonCustomOnPress>().Setup(OnContentPress);

                // Activate it to allow displaying it in scene
                NGUITools.SetActive( t.gameObject, true );

                // Label it
                t.name = ( i + 1 ).ToString( "D2" ) + "Content";
                var item = new ContentItem();
                item.Transform = t;
                item.Label = t.GetComponent<UILabel>();
                item.Label.text = string.Empty;
                item.Label.UpdateAnchors();

                this.m_contentList.Add( item );
                this.m_contentIDsSet.Add( item.Transform.GetInstanceID() );
            }

			// Deactivate copied label
            NGUITools.SetActive(this.m_textContentLabel.gameObject, false);
        }

        public override bool UserMustClose {
            get {
                return true;
            }
        }

        #region methods

        /// <summary>
        /// Shows the ToS panel
        /// </summary>
        /// <param name="fade">Whether to fade when showing</param>
        public override void Show( bool fade = false )
        {
            base.Show(fade);
            // Being opened under a game panel manager decides both the exit sprite and which
            // manager OnBackOrExitClicked hides through.
            this.m_realmInvoked = this.GamePanelManager != null;
            this.m_exitButton.GetComponent<UISprite>().spriteName = this.m_realmInvoked ? "RE_menu_button_back" : "RE_panel_cancel_button";
        }

        /// <summary>
        /// Updates the ToS panel
        /// </summary>
        public override void PanelFrameStepUpdate( float deltaTime )
        {
            this.m_frames++;

            // Update labels constantly for the first 10 frames as placement is flaky
            if( this.m_frames < 10 )
            {
                // Toggling the grid off and on forces NGUI to lay out its children again; this
                // runs for the first 9 frames after Setup.
                NGUITools.SetActive( this.m_textGrid.gameObject, false );
                NGUITools.SetActive( this.m_textGrid.gameObject, true );

                UpdateColliders();
            }

            // Capture the mouse up to disable scrolling
            if( Input.GetMouseButtonUp(0) )
            {
                this.m_draggingText = false;
            }

            // Track scroll position based on scroll size and the label's calculations
            float jump = 1.0f / Mathf.Max( 1, this.m_lines.Length );

            // Mouse Scroll
            float mouseScrollDelta = Input.GetAxis("Mouse ScrollWheel");
            // Only the sign of the wheel is used, so one notch moves exactly one line whatever its
            // magnitude, and scrolling up lowers the bar value.
            this.m_scrollBar.value -= ( mouseScrollDelta > 0 ? 1 : ( mouseScrollDelta < 0 ? -1 : 0 ) ) * jump;

            // Drag
            if( this.m_draggingText )
            {
                var delta = this.m_mouseDragInitialPosition - Input.mousePosition;
                // The drag distance is turned into lines by dividing by one label's printed
                // height, and the result is measured from the value at press time rather than
                // added each frame.
                this.m_scrollBar.value = Mathf.Clamp( this.m_clickedBarValue - ( delta.y / this.m_textContentLabel.printedSize.y ) * jump, 0, 1 );
            }

            // Handle change explicitly as handling it once changed seems to be unreliable when using onChange.
            OnBarChanged();

            this.m_buttonsGrid.Reposition();

            base.PanelFrameStepUpdate(deltaTime);
        }

        #endregion

        /// <summary>
        /// Setup the Panel depending on the elements passed in
        /// </summary>
        public void Setup(List<TermsOfServiceSelectionType> showingElements, int preselected)
        {
            // Documents are fetched only once; a later Setup reuses them unless the earlier fetch
            // came back null or empty.
            if(this.m_tosDocumentsToAccept == null || this.m_tosDocumentsToAccept.Count == 0)
            {
                this.m_tosDocumentsToAccept = this.m_tncClient.GetLatestTnCForClient();
            }

            TermsOfServiceSelectionType selected = TermsOfServiceSelectionType.TermsOfService;

            int showingButtonsCount = 0;

            m_buttons.Clear();

            // Setup buttons for elements
            var titleString = string.Empty;
            foreach( var documentType in showingElements )
            {
                // Get display GO
                var buttonTransform = this.Transform.FindIncludingInactive(showingButtonsCount + "Button");
                NGUITools.SetActive(buttonTransform.gameObject, true);
                
                // Set Title and callback for click
                var title = TermsOfServicePanel.GetTitle(documentType, this.LanguageManager);
                buttonTransform.GetComponent<UILabel>().text = "[u]" + title + "[/u]";
                // All titles are joined with spaces so the button grid can be sized from their
                // combined printed width.
                titleString += " " + title + " ";
                buttonTransform.GetComponent<UIButtonClick>().OnClicked = GetCallback(documentType);

                // Keep for swapping
                this.m_buttons.Add(documentType, buttonTransform);

                // Check preselected
                if( showingButtonsCount == preselected )
                {
                    selected = documentType;
                }

                showingButtonsCount++;
            }

            // Deactivate unused buttons
            var scrollBarWidth = this.Transform.FindIncludingInactive("0Button").GetComponent<UILabel>().CalculatePrintedSize(titleString).x;
            this.m_buttonsGrid.GetComponent<UIWidget>().width = (int)scrollBarWidth;

            // Five is the number of numbered button slots expected in the prefab.
            for( int i = showingButtonsCount; i < 5; i++ )
            {
                var buttonTransform = this.Transform.FindIncludingInactive( i + "Button" );
                NGUITools.SetActive( buttonTransform.gameObject, false );
            }
            this.m_buttonsGrid.Reposition();

            // SelectType splits the text into lines before the frame counter is reset, so the
            // per-frame relayout then applies to the new content.
            SelectType(selected);
            OnBarChanged();

            UpdateColliders();

            // Hack: Changing the anchor and forcing the grid to reposition seemed to do its job of updating all elements, but it bugged up.
            NGUITools.SetActive(this.m_textGrid.gameObject, false);
            NGUITools.SetActive(this.m_textGrid.gameObject, true);

            this.m_frames = 0;
        }

        #region member functions

        /// <summary>
        /// Callback when the content has been pressed
        /// </summary>
        private void OnContentPress(bool pressed)
        {
            this.m_mouseDragInitialPosition = Input.mousePosition;
            this.m_draggingText = true;
            this.m_clickedBarValue = this.m_scrollBar.value;
        }

        /// <summary>
        /// Change whenever bar value changes.
		/// Updates each container to contain the line the bar value represents.
        /// </summary>
        private void OnBarChanged()
        {
            if( this.m_lines != null && this.m_contentList.Count > 0 )
            {
                int barIndex = 0;
                // if this number falls in between divisions, truncate it to the nearest less one. Otherwise it'll repeat
                float barToLines = this.m_scrollBar.value * ( this.m_lines.Length - this.m_contentList.Count );
                if( barToLines > 0 )
                {
                    barIndex = (int)barToLines;
                }

                // Update containers
                int index = 0;
                foreach( var pair in this.m_contentList )
                {
                    // Activate
                    NGUITools.SetActive( pair.Transform.gameObject, true );
                    // Update text to display or empty
                    pair.Label.text = barIndex + index < this.m_lines.Length ? this.m_lines[barIndex + index] : string.Empty;

                    index++;
                }
            }
        }

        /// <summary>
		/// Forces the elements onscreen to update with a resize to make up for possible lost positioning.
        /// </summary>
        private void UpdateColliders()
        {
            foreach( var item in this.m_contentList )
            {
                item.Label.autoResizeBoxCollider = true;
                item.Label.ResizeCollider();
                item.Label.MarkAsChanged();
                item.Label.UpdateAnchors();
                item.Label.Update();
            }

            this.m_textGrid.GetComponent<UIGridExtended>().Reposition();
        }

        /// <summary>
        /// Change the display to the selected panel to show
        /// </summary>
        private void SelectType(TermsOfServiceSelectionType selectionType)
        {
            this.m_selection = selectionType;

			// Header title with correct localized title
			this.m_headerTitle.text = TermsOfServicePanel.GetTitle(this.m_selection, this.LanguageManager );

			// Text grid's scroll bar
            this.m_scrollBar.value = 0.0f;

			// Show text

            this.m_contentString = GetContent(selectionType);
            // Lines are split with the template label so its font and width decide the wrapping;
            // GetContent returns null when no fetched document matches the type.
            m_lines = m_textContentLabel.SplitToLines(m_contentString);
            OnBarChanged();

            // Set button state
            foreach( var item in this.m_buttons )
            {
                // The selected document's button is white and the others are blue; the same colour
                // is used for normal and hover so hovering does not change it.
                var color = item.Key == this.m_selection ? Color.white : new Color( 0, 0.5f, 1, 1 );
                item.Value.GetComponent<UIWidget>().color = color;
                item.Value.GetComponent<UIButton>().defaultColor = color;
                item.Value.GetComponent<UIButton>().hover = color;
                item.Value.GetComponent<UIButton>().isEnabled = true;
            }
        }

        /// <summary>
        /// Returns the localized title for the given document type
        /// </summary>
        public static string GetTitle(TermsOfServiceSelectionType selectionType, LanguageManager languageManager)
        {
            LocalizedStringID localisedStringID = LocalizedStringID.None;
            switch (selectionType)
            {
                case TermsOfServiceSelectionType.TermsOfService:
                    localisedStringID = LocalizedStringID.Registration_Title_TermsOfService;
                    break;
                case TermsOfServiceSelectionType.EndUserLicenseAgreement:
                    localisedStringID = LocalizedStringID.Options_Action_EULA;
                    break;
                case TermsOfServiceSelectionType.PrivacyPolicy:
                    localisedStringID = LocalizedStringID.Options_EULA_PrivacyPolicy;
                    break;
                default:
                    break;
            }

            // Types other than the three documents look up LocalizedStringID.None.
            return languageManager.GetLocalizedString(localisedStringID);
        }

        private string GetContent(TermsOfServiceSelectionType selectionType)
        {
            // Setup may create the realm UI settings here so they exist even when the panel is
            // opened outside a realm.
            if (ClientRealm.RealmUISettings == null)
            {
                ClientRealm.CreateSetup();
            }

            // The first fetched document whose type matches is shown.
            foreach(var legalDocument in this.m_tosDocumentsToAccept)
            {
                if(legalDocument.Type == selectionType)
                    return legalDocument.Content;
            }

            return null;
        }

        /// <summary>
        /// Returns the click callback for the given document type
        /// </summary>
        private UIButtonClick.Clicked GetCallback(TermsOfServiceSelectionType type)
        {
            switch( type )
            {
                case TermsOfServiceSelectionType.TermsOfService:
                    return OnTermsOfServiceClicked;
                case TermsOfServiceSelectionType.EndUserLicenseAgreement:
                    return OnEULAClicked;
                case TermsOfServiceSelectionType.PrivacyPolicy:
                    return OnPrivacyClicked;
            }

            return null;
		}

		/// <summary>
		/// Callback for terms of service clicked
		/// </summary>
		private void OnTermsOfServiceClicked(GameObject button)
		{
			if( this.m_selection != TermsOfServiceSelectionType.TermsOfService )
			{
				SelectType( TermsOfServiceSelectionType.TermsOfService );
			}
        }

        /// <summary>
        /// Callback for EULA button clicked
        /// </summary>
        private void OnEULAClicked(GameObject button)
        {
            if( this.m_selection != TermsOfServiceSelectionType.EndUserLicenseAgreement )
            {
                SelectType(TermsOfServiceSelectionType.EndUserLicenseAgreement);
            }
        }

        /// <summary>
        /// Callback for privacy button clicked
        /// </summary>
        private void OnPrivacyClicked(GameObject button)
        {
            if( this.m_selection != TermsOfServiceSelectionType.PrivacyPolicy )
            {
                SelectType(TermsOfServiceSelectionType.PrivacyPolicy);
            }
        }

        private void OnBackOrExitClicked(GameObject button)
        {
            if (!this.m_realmInvoked)
            {
                this.m_panelManager.HideCurrentPanel();
            }
            else
            {
                this.GamePanelManager.ShowPreviousPanel();
            }
        }

        #endregion
    }
}
