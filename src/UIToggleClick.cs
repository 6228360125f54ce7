/*
 * Passes the new state of the toggle raising the event, read from UIToggle.current, to
 * OnToggleClicked when set.
 */
using UnityEngine;

public class UIToggleClick : MonoBehaviour
{
    public delegate void ToggleClicked( bool newValue );
    public ToggleClicked OnToggleClicked { get; set; }

    public void OnToggleClick()
    {
        if ( OnToggleClicked != null )
        {
            OnToggleClicked( UIToggle.current.value );
        }
    }
}
