/*
 * Bobs a tutorial arrow sprite above a grid cell, reusing the grid-cell icon prefab. The
 * constructor blanks its inner icon and hides its label. Update recomputes the bob every frame and
 * exposes its phase as Progress; the tutorial highlights read Progress and also set the arrow's
 * colour.
 */
using System;
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public class TutorialArrowAnimatedIcon : AnimatedIcon2D
    {
        private readonly ClientGridCell m_cell;

        public TutorialArrowAnimatedIcon(ClientGridCell cell) : base(ClientRealm.RealmUISettings.GridCellIconPrefab)
        {
            m_cell = cell;

            m_gameObject.GetComponent<UISprite>().spriteName = "RE_TutorialArrow";
            // Sets the "Icon" child's sprite to an empty name so only the arrow sprite on the root
            // object is shown.
            m_gameObject.transform.FindIncludingInactive("Icon").GetComponent<UISprite>().spriteName = string.Empty;
            m_gameObject.transform.localRotation = new Quaternion { eulerAngles = new Vector3(0,0,0) };

            m_gameObject.transform.FindIncludingInactive("Label").gameObject.SetActive(false);
        }

        public float Progress { get; private set; }
        public Color Color { set { m_gameObject.GetComponent<UISprite>().color = value; } }

        public override bool Update()
        {
            // Progress goes 0 → 1 → 0 once per second, so the arrow moves between 10 and 20 units
            // above the cell. At 0.5 s past a whole second, Progress is 1 and the height is 20.
            Progress = Mathf.Sin((Time.time % 1.0f) * Mathf.PI);
            Vector3 pos = m_cell.Position
                + new Vector3(0.0f, 10.0f  + (Progress * 10.0f), 0.0f);

            Vector3 screenPos = NGUIHelpers.WorldToScreenPosition(pos);

            m_gameObject.transform.localPosition = screenPos;

            return false;
        }
    }
}
