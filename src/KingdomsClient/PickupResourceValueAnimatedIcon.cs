/*
 * Floats a resource's value text up from a world position and fades it out, with no start delay,
 * using the shared raise-and-fade behaviour.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class PickupResourceValueAnimatedIcon : RaiseAndFadeAnimatedIcon
    {
        public PickupResourceValueAnimatedIcon(int value, Vector3 startPos) : base(
            ClientRealm.RealmUISettings.PickupResouceValuePrefab, startPos, 0.0f)
        {
            UILabel label = m_gameObject.transform.FindIncludingInactive("Value").GetComponent<UILabel>();
            label.text = value.ToString();
        }
    }
}
