/*
 * Splash behaviour that moves the splash text near the bottom of the screen on Awake, then loads
 * the Login scene once WaitingTime runs out.
 */
using UnityEngine; using System; using System.Collections.Generic;

namespace KingdomsClient
{
    public class Splash : MonoBehaviour
    {
        public float WaitingTime = 3f;

        public Splash()
        {
        }

        public void Awake()
        {
            GUITexture splashCard = GameObject.Find("SplashText").GetComponent<GUITexture>();
            Rect insetRect = splashCard.pixelInset;
            insetRect.y = (-Screen.height / 2) + 10;
            splashCard.pixelInset = insetRect;
        }

        public void Update()
        {
            // Each frame counts for at most 0.1 seconds, so a 0.5-second hitch takes only 0.1 off
            // the wait.
            WaitingTime -= Mathf.Min(0.1f, Time.deltaTime);

			if (WaitingTime <= 0f)
			{
				Application.LoadLevel("Login");
			}
		}
    }
}
