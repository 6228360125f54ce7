/*
 * Pops up the BonusCollected prefab showing a resource sprite and a number at a cell's bottom
 * edge. It then floats the prefab upward over one second with the same cubed-sine easing used by
 * the collected-resource icon. Update destroys the object and returns true once it arrives.
 */
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public class CollectedStructureAnimatedIcon : AnimatedIcon2D
    {
        private const float AnimationTime = 1.0f;

        private readonly float temp_startTime;
        private readonly Vector2 temp_startPos;
        private readonly Vector2 temp_targetPos;

        public CollectedStructureAnimatedIcon(ClientGridCell cell, ResourceType resource, int value)
            : base(ClientRealm.RealmUISettings.BonusCollected)
        {
            temp_startTime = Time.time;
            temp_startPos = cell.NGUIPosition(UIAnchor.Side.Bottom);
            // The 100-unit rise is divided by UIScale, so a larger UIScale gives a shorter rise in
            // local units.
            temp_targetPos = temp_startPos + new Vector2(0, 100.0f / NGUIHelpers.UIScale);

            UISprite sprite = m_gameObject.GetComponentInChildren<UISprite>();
            sprite.spriteName = resource.ToString();
            UILabel label = m_gameObject.transform.FindIncludingInactive("Value").GetComponent<UILabel>();
            label.text = value.ToString();

            // Places the icon at its start position right away, so it doesn't show anywhere else
            // before the first Update.
            m_gameObject.transform.localPosition = new Vector3(temp_startPos.x, temp_startPos.y, -1f);
        }

        public override bool Update()
        {
            float t = Mathf.Pow(Mathf.Sin((Mathf.PI * 0.5f) * Mathf.Clamp01((Time.time - temp_startTime) / AnimationTime)), 3.0f);
            Vector2 pos = Vector2.Lerp(temp_startPos, temp_targetPos, t);
            m_gameObject.transform.localPosition = new Vector3(pos.x, pos.y, -1f);

            bool isDone = t >= 1.0f;
            if (isDone)
            {
                UnityEngine.Object.Destroy(m_gameObject);
            }
            return isDone;
        }
    }
}
