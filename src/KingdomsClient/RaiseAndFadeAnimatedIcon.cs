/*
 * Base class for icons that rise 20 world units above a start point and fade out over two seconds,
 * after an optional delay. The position is interpolated in world space and projected to UI
 * coordinates on every frame. Update destroys the object and returns true once the animation ends.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class RaiseAndFadeAnimatedIcon : AnimatedIcon2D
    {
        private const float AnimationTime = 2.0f;

        private readonly float m_startTime;
        private readonly Vector3 m_startPos;
        private readonly Vector3 m_targetPos;

        protected RaiseAndFadeAnimatedIcon(GameObject prefab, Vector3 startPos, float delay)
            : base(prefab)
        {
            m_startPos = startPos;
            m_targetPos = startPos + Vector3.up * 20.0f;
            m_startTime = Time.time + delay;
        }

        public override bool Update()
        {
            // Keeps the icon hidden, and not finished, until the delay has passed.
            m_gameObject.SetActive(Time.time >= m_startTime);
            if(Time.time < m_startTime)
            {
                return false;
            }

            float t = Mathf.Sin((Mathf.PI * 0.5f) * Mathf.Clamp01((Time.time - m_startTime) / AnimationTime));
            Vector3 pos = Vector3.Lerp(m_startPos, m_targetPos, t);

            Vector3 screenPos = Camera.main.WorldToScreenPoint(pos);
            // The screen position is divided by the realm render size before being centred. The
            // same projection in the other icons skips this step.
            screenPos.x /= Client.PlatformQualitySettings.RealmRenderSize.x;
            screenPos.y /= Client.PlatformQualitySettings.RealmRenderSize.y;
            screenPos -= new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0.0f);

            m_gameObject.transform.localPosition = new Vector3(screenPos.x, screenPos.y, -1f) / NGUIHelpers.UIScale;

            UIWidget widget = m_gameObject.GetComponent<UIWidget>();
            // Alpha falls as 1 − t³, so the icon stays mostly opaque at first and fades late. At t
            // = 0.5 the alpha is 0.875.
            widget.alpha = 1.0f - Mathf.Pow(t, 3.0f);

            bool isDone = t >= 1.0f;
            if(isDone)
            {
                Object.Destroy(m_gameObject);
            }
            return isDone;
        }
    }
}
