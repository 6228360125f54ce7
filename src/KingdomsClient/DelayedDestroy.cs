/*
 * Destroys its GameObject once TimeLeft, counted down by frame time from a default of 6 seconds,
 * reaches zero.
 */
using UnityEngine;

namespace KingdomsClient
{
    public class DelayedDestroy : MonoBehaviour
    {
        public float TimeLeft = 6.0f;

        public void Update()
        {
            TimeLeft -= Time.deltaTime;
            if (TimeLeft <= 0.0f)
            {
                Object.Destroy(this.gameObject);
            }
        }
    }
}
