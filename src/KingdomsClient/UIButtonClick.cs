using UnityEngine;

namespace KingdomsClient
{
    public class UIButtonClick : MonoBehaviour
    {
        private const float InputDelayTime = 0.1f;

        public bool HandlePress;
        public bool ParentProxy;

        public int ID { get; set; }

        public static bool WasAnyButtonClicked { get; set; }

        private float m_lastPendingMessageTime;


        // Set this boolean for whether clicks do anything (so clicks can be disabled during movies etc).
        public bool EnableClicks
        {
            // Throws if the object has no BoxCollider.
            set { gameObject.GetComponent<BoxCollider>().enabled = value; }
        }


        public delegate void Clicked( GameObject button );
        public Clicked OnClicked { get; set; }
        public Clicked OnClickedDisabled { get; set; }


        // Used to set the text on a button, e.g. in a tab.
        public void SetButtonName( string buttonName )
        {
            UILabel label = gameObject.transform.FindIncludingInactive( "Label" ).GetComponent<UILabel>();
            label.text = buttonName;
        }

        public void SetLocalizedButtonName(LocalizedStringID tabNameID)
        {
            if(tabNameID != LocalizedStringID.None)
            {
                SetButtonName(Client.Instance.LanguageManager.GetLocalizedString(tabNameID));
            }
        }

        private void Update()
        {
            var clientRealm = Camera.main != null ? Camera.main.GetComponent<ClientRealm>() : null;
            // Holds the current time for every frame a blocking message is pending and 0
            // otherwise, so it ends up as the last frame that message was still pending.
            m_lastPendingMessageTime = ( clientRealm != null && clientRealm.HasBlockingPendingMessage ) ? Time.time : 0;
        }

        #region Input

        public void OnPress( bool down )
        {
            if ( !HandlePress )
            {
                return;
            }

            // Forward the press to the parent as a press when this button is a parent proxy.
            if ( ParentProxy && transform.parent != null && transform.parent.gameObject.GetComponent<UIButtonClick>() != null )
            {
                transform.parent.gameObject.GetComponent<UIButtonClick>().OnPress( down );
                return;
            }

            var clientRealm = Camera.main != null ? Camera.main.GetComponent<ClientRealm>() : null;
            var clientRealmState = clientRealm != null ? clientRealm.ClientRealmState : null;

            if (clientRealmState != null)
            {
                clientRealmState.ClientRealm.OnPress(down);
            }
        }

        // Manages click events
        public void OnClick()
        {
            // If the button is restricted to being a child button only, allow parent to handle click.
            if (TryPassToParent)
            {
                return;
            }

            // Ignore the click if
            // 1. Input is still active
            // 2. Ignore if it's the start of a button repeat count (e.g. in iso panel)
            // 3. A pending server message is being handled
            // 4. It's not supposed to be used right now
            // 5. Waiting for the game panel to change
            if ( !IsValidTouch || TryStopRepeating || IsBeingIgnored || IsInputDelayed || WaitForPanelTransition )
            {
                return;
            }

            Execute();
        }

        // Called to directly execute the click logic - basically anything clicked does this
        // to make it easier to simulate clicks when tapping UI items
        //
        public virtual void Execute()
        {
            // The flag is set even when the button is disabled and no handler runs.
            WasAnyButtonClicked = true;

            UIButton uiButton = gameObject.GetComponent<UIButton>();

            // if it doesn't have a button, assume it's always enabled.
            if ( uiButton == null || uiButton.isEnabled )
            {
                if ( OnClicked != null )
                {
                    OnClicked( gameObject );
                }
            }
            else if ( OnClickedDisabled != null )
            {
                OnClickedDisabled( gameObject );
                // The disabled sound plays only when a disabled handler is set.
                SoundEngine.TriggerUISound("realm_ui_action_disabled_button_clicked");
            }

            // Called for every click, including a null uiButton when the object has none.
            Client.Instance.GlobalOnButtonClicked( uiButton );
        }

        #endregion

        #region Property Checks

        // Passes the click to the parent object when this button is a parent proxy.
        private bool TryPassToParent
        {
            get
            {
                // If the button is restricted to being a child button only, allow parent to handle click.
                if ( ParentProxy && transform.parent != null && transform.parent.gameObject.GetComponent<UIButtonClick>() != null )
                {
                    transform.parent.gameObject.GetComponent<UIButtonClick>().OnClick();
                    return true;
                }

                return false;
            }
        }

        // If this is a repeating button (only one that uses UIButtonRepeat script),
        // stop it repeating and ignore the click.
        private bool TryStopRepeating
        {
            get
            {
                UIButtonRepeat repeatButton = gameObject.GetComponent<UIButtonRepeat>();
                if ( repeatButton != null && repeatButton.RepeatCount > 0 )
                {
                    // Don't fire click - we don't want to trigger when the button is released
                    // after holding.
                    repeatButton.RepeatCount = 0;
                    return true;
                }

                return false;
            }
        }

        // Used for firing off an event when a panel main button has been pressed.
        private bool IsActivePanelButton
        {
            get
            {
                if ( NGUIHelpers.GetActive( gameObject )
                    && gameObject.GetComponent<UIButton>() != null
                    && gameObject.GetComponent<UIButton>().isEnabled )
                {
                    var clientRealm = Camera.main != null ? Camera.main.GetComponent<ClientRealm>() : null;
                    var clientRealmState = clientRealm != null ? clientRealm.ClientRealmState : null;
                    return clientRealmState != null && clientRealmState.UIManager.GamePanelManager.IsPanelButton(gameObject);
                }

                return false;
            }
        }

        // Ignore if we are in the initial delay after any pending server message.
        private bool IsInputDelayed
        {
            get
            {
                float musTime = Time.time;
                var clientRealm = Camera.main != null ? Camera.main.GetComponent<ClientRealm>() : null;
                // Clicks are blocked for 0.1 s after the last frame a message was pending, e.g.
                // pending until 5.00 blocks until 5.10.
                return clientRealm != null && m_lastPendingMessageTime > 0.0f
                        && ( musTime - m_lastPendingMessageTime ) < InputDelayTime;
            }
        }

        // Ignored if immobilising tutorial, and the button is not among the allowed ones.
        private bool IsBeingIgnored
        {
            get
            {
                var clientRealm = Camera.main != null ? Camera.main.GetComponent<ClientRealm>() : null;
                var clientRealmState = clientRealm != null ? clientRealm.ClientRealmState : null;

                return !enabled ||
                    ( clientRealmState != null && clientRealmState.TutorialActive && clientRealmState.UIManager.IsButtonDisabled( gameObject ) );
            }
        }

        // We are only interested in the left mouse button.
        private bool IsValidTouch
        {
            // With the mouse scheme, -1 is the left button; touch and controller input always
            // pass.
            get { return UICamera.currentScheme != UICamera.ControlScheme.Mouse || UICamera.currentTouchID == -1; }
        }

        // If the game panel is changing, don't allow any clicks.
        private bool WaitForPanelTransition
        {
            get
            {
                var clientRealm = Camera.main != null ? Camera.main.GetComponent<ClientRealm>() : null;
                var clientRealmState = clientRealm != null ? clientRealm.ClientRealmState : null;
                var uiManager = clientRealmState != null ? clientRealmState.UIManager : null;
                var gamePanelManager = uiManager != null ? uiManager.GamePanelManager : null;
                return gamePanelManager != null && gamePanelManager.IsButtonPanelTransitioning(GetComponent<UIButton>());
            }
        }


        #endregion
    }
}
