using UnityEngine;


[RequireComponent(typeof(KingdomsClient.UIButtonClick) )]
public class UIButtonRepeat : MonoBehaviour
{
    public float InitialDelay      = 0.400f;
    public float MinDelay           = 0.005f;
    public float DelayReduceAmount = 0.050f;
    public float DelayReduceInterval= 0.300f;
    
    public int RepeatCount { get; set; }
    
    private float m_nextClick;
    private float m_lastDelay;
    private float m_nextDelay;
    private float m_nextDelayReduction;

    private void OnEnable()
    {
        Reset();
    }

    private void Update()
    {
        // Needs a UIButton on the same object, or this throws every frame.
        bool isPressed = GetComponent<UIButton>().IsPressed;

        if ( isPressed )
        {
            // Once the interval gets to zero, it will just make calls every frame.
            if ( Time.realtimeSinceStartup >= m_nextClick )
            {
                var uiButton = GetComponent<UIButton>();
                var buttonClick = GetComponent<KingdomsClient.UIButtonClick>();

                // Slow game due to low frame rate. Just execute enough to catch up. If they are on the same frame,
                // it will just execute the event once.
                //
                // Stop making calls if the button is disabled or this object is disabled.
                //
                int repeats = Mathf.Max( 1, (int)( ( Time.realtimeSinceStartup - m_nextClick ) / m_lastDelay ) );
                for ( int iRepeat = 0; iRepeat < repeats && uiButton.isEnabled; ++iRepeat )
                {
                    // Calls OnClicked directly, bypassing UIButtonClick's checks; a null handler
                    // throws.
                    buttonClick.OnClicked( gameObject );
                    RepeatCount++;
                }
                
                m_nextClick = Time.realtimeSinceStartup + m_nextDelay;
            }

            // The delay shrinks by DelayReduceAmount every DelayReduceInterval while held, down to
            // MinDelay. Scaled time is used here, but real time for click timing.
            m_nextDelayReduction -= Time.deltaTime;
            if ( m_nextDelayReduction <= 0.0f )
            {
                m_lastDelay = m_nextDelay;
                m_nextDelay = Mathf.Max( MinDelay, m_nextDelay - DelayReduceAmount );
                m_nextDelayReduction = DelayReduceInterval;
            }
        }
        else
        {
            Reset();
        }
	}

    private void Reset()
    {
        m_nextClick = Time.realtimeSinceStartup + InitialDelay;
        m_nextDelay = InitialDelay;
        m_lastDelay = InitialDelay;
        m_nextDelayReduction = DelayReduceInterval;
    }
}
