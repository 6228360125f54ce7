/*
 * Shows a worker-count change rising and fading above a world position after a given delay, with
 * an icon for skilled or ordinary workers.
 */
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public class WorkerAdjustmentAnimatedIcon : RaiseAndFadeAnimatedIcon
    {
        public WorkerAdjustmentAnimatedIcon(int amount, bool skilled, Vector3 startPos, float delay) : base(
            ClientRealm.RealmUISettings.WorkerAddedPrefab, startPos, delay)
        {
            UISprite sprite = m_gameObject.transform.FindIncludingInactive("Icon").GetComponent<UISprite>();
            sprite.spriteName = skilled ? "RE_icon_worker_skilled" : "RE_icon_worker";

            UILabel label = m_gameObject.transform.FindIncludingInactive("Label").GetComponent<UILabel>();
            // Positive amounts get a "+" sign. Negative amounts keep their minus sign and show in
            // red. Zero shows as a white "0".
            label.text = amount > 0 ? "+" + amount : amount.ToString();
            label.color = amount < 0 ? Color.red : Color.white;
        }
    }
}
