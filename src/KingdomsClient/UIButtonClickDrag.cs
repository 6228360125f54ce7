/*
 * Adds drag forwarding to the click component. On each drag, while the component is enabled, it
 * calls OnDragged when the button is usable, or OnDraggedWhenDisabled when its UIButton is
 * disabled.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class UIButtonClickDrag : UIButtonClick
    {
        public delegate void Dragged( GameObject button );
        public Dragged OnDragged { get; set; }
        public Dragged OnDraggedWhenDisabled { get; set; }

        public void OnDrag()
        {
            if ( enabled )
            {
                UIButton uiButton = gameObject.GetComponent<UIButton>();

                // if it doesn't have a button, assume it's always enabled.
                if ( uiButton == null || uiButton.isEnabled )
                {
                    if ( OnDragged != null )
                    {
                        OnDragged( gameObject );
                        // The global click notification fires only when a drag handler exists. It
                        // receives null when the object has no UIButton.
                        Client.Instance.GlobalOnButtonClicked( uiButton );
                    }
                }
                else if ( OnDraggedWhenDisabled != null )
                {
                    OnDraggedWhenDisabled( gameObject );
                }
            }
        }
    }
}
