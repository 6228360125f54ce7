/*
 * Passes the current value of the slider raising the change event, read from
 * UIProgressBar.current, to OnSliderChanged when set.
 */
using UnityEngine;

public class UISliderHandle: MonoBehaviour
{
    public delegate void SliderChanged( float newValue );
    public SliderChanged OnSliderChanged { get; set; }

    public void OnSliderChange()
    {
        if ( OnSliderChanged != null )
        {
            OnSliderChanged( UIProgressBar.current.value );
        }
    }
}
