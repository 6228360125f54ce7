/*
 * Holds startup until the Google Play expansion files exist. Awake quits when no expansion path is
 * available, or starts a fetch when the main or patch file is absent. Update then polls each frame
 * and loads the Login level once both are found.
 */
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using KingdomsClient;


public class EnsureGooglePlayOBBs : MonoBehaviour
{
    private string m_expansionPath;

    public void Awake()
	{
        m_expansionPath = GooglePlayDownloader.GetExpansionFilePath();
        if(m_expansionPath == null)
        {
            UnityEngine.Debug.LogError("Google Play expansion file(s) path not available");
            Application.Quit();
        }
        else
        {
            if(MissingObbs == true)
            {
                GooglePlayDownloader.FetchOBB();
            }
        }
    }

	// Update is called once per frame
	public void Update()
    {
        if(MissingObbs == false)
        {
            Application.LoadLevel("Login");
        }

        // Blocks the main thread for 100 ms on every frame, which throttles the polling.
        Thread.Sleep(100);
	}

    private bool MissingObbs
    {
        get
        {
            string mainPath = GooglePlayDownloader.GetMainOBBPath(m_expansionPath);
            string patchPath = GooglePlayDownloader.GetPatchOBBPath(m_expansionPath);
            return mainPath == null || patchPath == null;
        }
    }
}
