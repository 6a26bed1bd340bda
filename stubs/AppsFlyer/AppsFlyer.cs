// Stand-in for the AppsFlyer SDK's AppsFlyer class: logs its set-up calls.
using UnityEngine;

public static class AppsFlyer
{
    public static void setAppsFlyerKey(string key) { Debug.Log("AppsFlyer.setAppsFlyerKey " + key); }

    public static void setAppID(string appId) { Debug.Log("AppsFlyer.setAppID " + appId); }

    public static void init(string devKey) { Debug.Log("AppsFlyer.init " + devKey); }
}
