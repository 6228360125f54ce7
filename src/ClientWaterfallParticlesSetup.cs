using KingdomsClient;
using UnityEngine;

/// <summary>
/// Splash particles put at the foot of a waterfall, where it meets the receiving pool.
/// </summary>
public class ClientWaterfallParticlesSetup : MonoBehaviour
{
    public GameObject SplashPrefab;

    public float SplashOffset;

    /// <summary>
    /// The splash goes under the waterfall, at the receiving cell's edge and the pool's height.
    /// </summary>
    public void SetParticle(GameObject waterfall, ClientGridCell receivingCell, float level)
    {
        if (SplashPrefab == null)
            return;

        GameObject splash = (GameObject)Instantiate(SplashPrefab);
        splash.transform.parent = waterfall.transform;
        Vector3 position = waterfall.transform.position + waterfall.transform.right * SplashOffset;
        position.y = level;
        splash.transform.position = position;
    }
}
