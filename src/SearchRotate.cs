/*
 * Shows the attached sprite only while an opponent search is active. It turns the sprite one full
 * circle every RotateTime seconds, and leaves it unrotated when RotateTime is not positive.
 */
using UnityEngine;
using KingdomsClient;

public class SearchRotate : MonoBehaviour
{
    private ClientRealm m_clientRealm;

    public float RotateTime = 2.0f;

    void Start()
    {
        m_clientRealm = Camera.main.GetComponent<ClientRealm>();
    }

    void Update()
    {
        if (m_clientRealm != null && m_clientRealm.ClientRealmState != null)
        {
            var clientRealmState = m_clientRealm.ClientRealmState;
            var visible = clientRealmState.HasActiveOpponentSearch;

            GetComponent<UISprite>().enabled = visible;

            if (visible)
            {
                // With RotateTime 2 at time 0.5, the angle is 360 - 360 * 0.25 = 270, falling
                // toward 0 within each period.
                transform.localRotation = new Quaternion { eulerAngles = (RotateTime > 0 ? new Vector3(0, 0, 360 - 360 * ((Time.time % RotateTime) / RotateTime)) : Vector3.zero) };
            }
        }
    }
}
