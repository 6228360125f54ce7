// Stand-in for the AppsFlyer install-tracking plug-in (not AppsFlyer itself): it sends nothing and
// keeps the key, the app id and the launches; the device's tracking id is made once per run.
public static class AppsFlyer
{
    public static string DevKey { get; private set; }
    public static string AppID { get; private set; }
    public static int LaunchesTracked { get; private set; }

    private static string ms_uid;

    public static void setAppsFlyerKey(string key)
    {
        DevKey = key;
    }

    public static void setAppID(string appID)
    {
        AppID = appID;
    }

    public static void trackAppLaunch()
    {
        LaunchesTracked++;
    }

    public static string getAppsFlyerUID()
    {
        if (ms_uid == null)
        {
            ms_uid = System.Guid.NewGuid().ToString();
        }
        return ms_uid;
    }
}
