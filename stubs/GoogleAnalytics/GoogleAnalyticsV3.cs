// Stands in for the Google Analytics Plugin for Unity (v3) component, GoogleAnalyticsV3. No
// analytics service is reached: sessions, screens and events are logged with what they are given.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
    public string bundleVersion;

    public void StartSession()
    {
        Debug.Log("[GoogleAnalytics] StartSession " + bundleVersion);
    }

    public void LogScreen(string title)
    {
        Debug.Log("[GoogleAnalytics] screen " + title);
    }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Debug.Log("[GoogleAnalytics] event " + eventCategory + " / " + eventAction + " / " + eventLabel + " = " + value);
    }
}
