/*
 * Shows a bucket sprite shuttling along an arc between a burning cell and a water cell. Both
 * endpoints are projected to screen space again on every frame, so the animation follows the
 * camera. Update always returns false, so the icon loops until its owner removes it.
 */
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public class ExtinguishedStructureAnimatedIcon : AnimatedIcon2D
    {
        private readonly ClientGridCell m_cell;
        private readonly ClientGridCell m_water;

        public ExtinguishedStructureAnimatedIcon(ClientGridCell cell, ClientGridCell water)
            : base(ClientRealm.RealmUISettings.BonusCollected)
        {
            m_cell = cell;
            m_water = water;

            UISprite sprite = m_gameObject.GetComponentInChildren<UISprite>();
            sprite.spriteName = "RE_bucket";
        }

        public override bool Update()
        {
            float t = (Time.time % 1.0f);

            Vector3[] positions = new Vector3[]
            {
                Camera.main.WorldToScreenPoint(m_cell.Position) - new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0.0f),
                Camera.main.WorldToScreenPoint(m_water.Position) - new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0.0f)
            };

            // floor(time mod 2) alternates each second: 0 goes from the cell to the water, and 1
            // comes back. Example: at time 2.5, startIndex = 0 and t = 0.5, so the bucket is
            // halfway across and lifted by sin(π/2) · 100 = 100 pixels.
            int startIndex = (int)(Time.time % (float)positions.Length);
            Vector3 pos = Vector3.Lerp(positions[startIndex], positions[(startIndex + 1) % positions.Length], t);
            pos.y += Mathf.Sin(Mathf.PI * t) * 100.0f;

            m_gameObject.transform.localPosition = new Vector3(pos.x, pos.y, -1f) / NGUIHelpers.UIScale;

            // The tilt eases as t²: on the way to the water it falls from 60 to 0 degrees, and on
            // the way back it rises from 0 to 60. At t = 0.5 the tilt is 45 degrees going out and
            // 15 degrees coming back.
            float r = t * t;
            if(startIndex == 0)
            {
                r = 1.0f - r;
            }
            m_gameObject.transform.localRotation = UnityEngine.Quaternion.Euler(0.0f, 0.0f, 60.0f * r);

            return false;
        }
    }
}
