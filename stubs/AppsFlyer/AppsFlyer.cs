// Stands in for the AppsFlyer Unity SDK (the v4 static AppsFlyer class). No tracking service is
// reached: the calls are logged with what they are given.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AppsFlyer
{
    public static void setAppID(string appleAppId)
    {
        Debug.Log("[AppsFlyer] setAppID " + appleAppId);
    }

    public static void init(string devKey)
    {
        Debug.Log("[AppsFlyer] init " + devKey);
    }

    public static void setGCMProjectNumber(string googleGCMNumber)
    {
        Debug.Log("[AppsFlyer] setGCMProjectNumber " + googleGCMNumber);
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        Debug.Log("[AppsFlyer] trackRichEvent " + eventName + " {" +
            string.Join(", ", eventValues.Select(kv => kv.Key + "=" + kv.Value)) + "}");
    }
}
