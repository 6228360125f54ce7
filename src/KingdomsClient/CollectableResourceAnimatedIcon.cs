/*
 * Keeps a resource sprite pinned to the bottom edge of a grid cell and makes it wiggle every so
 * often to draw the eye. Each Update moves the icon back to the cell's current position. It then
 * runs a three-second rotation burst that swells and fades, and afterwards holds the icon upright
 * for ten seconds before the next burst. Update always returns false, so the icon never reports
 * itself finished.
 */
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public class CollectableResourceAnimatedIcon : AnimatedIcon2D
    {
        private const float WiggleDelay = 10.0f;
        private const float WigglePeriod = 3.0f;
        /// <summary>
        /// Six wiggles per burst, which makes WiggleTime 3 / 6 = 0.5 seconds for one full
        /// back-and-forth rotation.
        /// </summary>
        private const float WiggleCount = 3.0f * 2.0f;
        private const float WiggleTime = WigglePeriod / WiggleCount;
        private const float WiggleRotation = 30.0f;
        float m_nextWiggleTime = 0.0f;
        private readonly ClientGridCell m_cell;

        public CollectableResourceAnimatedIcon(ResourceType resource, ClientGridCell cell, Vector3 offset, int iconIndex)
            : base(ClientRealm.RealmUISettings.GridCellIconPrefab)
        {
            m_cell = cell;
            // Delays the first burst by half a second per icon index, so several icons on one cell
            // don't wiggle in step.
            m_nextWiggleTime = Time.time + WiggleTime * iconIndex;
            m_gameObject.GetComponent<UISprite>().spriteName = resource.ToString();
            m_gameObject.transform.localScale *= 0.8f;
        }

        public override bool Update()
        {
            m_gameObject.transform.localPosition = m_cell.NGUIPosition(UIAnchor.Side.Bottom);

            float time = Time.time;
            float wiggleEndTime = m_nextWiggleTime + WigglePeriod;
            if(time >= m_nextWiggleTime && time < wiggleEndTime)
            {
                // t runs from 0 to 1 across the whole burst (elapsed / 0.5 / 6 = elapsed / 3), so
                // the envelope z peaks at 30 degrees 1.5 s in. r is the phase within the current
                // 0.5 s cycle. Example: at 1.625 s elapsed, t ≈ 0.54 and r = 0.25, giving about 30
                // · 0.99 · 1 ≈ 30 degrees.
                float t = (time - m_nextWiggleTime) / WiggleTime / WiggleCount;
                float r = ((time - m_nextWiggleTime) % WiggleTime) / WiggleTime;

                float z = WiggleRotation * Mathf.Sin(Mathf.PI * t);
                m_gameObject.transform.rotation = Quaternion.Euler(0, 0, z * Mathf.Sin(Mathf.PI * 2.0f * r));
            }
            else
            {
                // This branch also covers the time before the first burst: time − wiggleEndTime is
                // then negative, so the icon stays upright. On the frame that restarts the burst,
                // the rotation is left as it was.
                if(time - wiggleEndTime >= WiggleDelay)
                {
                    m_nextWiggleTime = Time.time;
                }
                else
                {
                    m_gameObject.transform.rotation = Quaternion.Euler(Vector3.zero);
                }
            }
            return false;
        }
    }
}
