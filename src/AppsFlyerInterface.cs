/*
 * Starts AppsFlyer launch tracking, then passes the AppsFlyer user ID to the ClientRealm on the
 * main camera as the device identifier. The device-identifier callback has an empty body.
 */
using KingdomsClient;
using UnityEngine;

public static class AppsFlyerInterface
{
    //-----------------------------------------------------------------//
    public static void Initialise()
    {
        AppsFlyer.setAppsFlyerKey ("YOUR_APPSFLYER_DEV_KEY" );

        AppsFlyer.setAppID ("YOUR_APP_ID");

        AppsFlyer.trackAppLaunch ();
        string UID = AppsFlyer.getAppsFlyerUID ();
        // This needs a main camera that carries a ClientRealm component.
        ClientRealm realm = ((ClientRealm)Camera.main.GetComponent(typeof(ClientRealm)));

        realm.SetUserDeviceIdentifier(UID);
    }

    //-----------------------------------------------------------------//
    public static void DeviceIdentifierReceivedCallback(string s)
    {
    }
}
