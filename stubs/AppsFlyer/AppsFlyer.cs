// Stand-in for the AppsFlyer Unity plugin (global class AppsFlyer): attribution is not reported, so the
// settings are taken and nothing is done.
using UnityEngine;

public class AppsFlyer : MonoBehaviour
{
    public static void setAppsFlyerKey(string key)
    {
    }

    public static void setAppID(string appleAppId)
    {
    }
}
