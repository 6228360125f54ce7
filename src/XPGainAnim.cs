using UnityEngine;

/// <summary>
/// The "+N" that rises from the honour bar when honour is gained: it floats up, fades out and
/// removes itself.
/// </summary>
public class XPGainAnim : MonoBehaviour
{
    private const float Duration = 1.5f;
    private const float Rise = 60.0f;

    private float m_startTime;
    private Vector3 m_startPosition;
    private UILabel m_label;

    public void Play(int amount)
    {
        m_label = GetComponentInChildren<UILabel>();
        m_label.text = "+" + amount;
        m_startTime = Time.time;
        m_startPosition = transform.localPosition;
        NGUITools.SetActive(gameObject, true);
    }

    private void Update()
    {
        float t = Mathf.Clamp01((Time.time - m_startTime) / Duration);
        transform.localPosition = m_startPosition + new Vector3(0.0f, Rise * t, 0.0f);
        m_label.alpha = 1.0f - t;
        if (t >= 1.0f)
        {
            Destroy(gameObject);
        }
    }
}
