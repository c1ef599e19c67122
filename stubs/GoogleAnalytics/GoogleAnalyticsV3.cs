// Stands in for the Google Analytics Plugin for Unity (v3): the GoogleAnalyticsV3 component and its
// hit builders (EventHitBuilder, AppViewHitBuilder). No analytics service is reached: sessions,
// screens, events and transactions are logged with what they are given.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
    public string bundleVersion;

    /// <summary>
    /// Only writes bundleVersion to the log; the plugin's StartSession starts a Google Analytics
    /// session for the hits that follow, and nothing here does.
    /// </summary>
    public void StartSession()
    {
        Debug.Log("[GoogleAnalytics] StartSession " + bundleVersion);
    }

    public void LogScreen(AppViewHitBuilder builder)
    {
        Debug.Log("[GoogleAnalytics] screen " + builder.GetScreenName() + builder.DimensionsText());
    }

    public void LogEvent(EventHitBuilder builder)
    {
        Debug.Log("[GoogleAnalytics] event " + builder.GetEventCategory() + " / " + builder.GetEventAction() + " / " +
            builder.GetEventLabel() + builder.DimensionsText());
    }

    /// <summary>
    /// Sends nothing and only logs the values; the plugin sends them to Google Analytics as a
    /// transaction hit.
    /// </summary>
    public void LogTransaction(string transID, string affiliation, double revenue, double tax, double shipping, string currencyCode)
    {
        Debug.Log("[GoogleAnalytics] transaction " + transID + " " + affiliation + " revenue " + revenue + " tax " + tax +
            " shipping " + shipping + " " + currencyCode);
    }

    public void LogItem(string transID, string name, string sku, string category, double price, long quantity, string currencyCode)
    {
        Debug.Log("[GoogleAnalytics] item " + transID + " " + name + " (" + sku + ", " + category + ") " + quantity + " x " +
            price + " " + currencyCode);
    }
}

public abstract class HitBuilder<T> where T : HitBuilder<T>
{
    private readonly SortedDictionary<int, string> _customDimensions = new SortedDictionary<int, string>();

    public T SetCustomDimension(int dimensionNumber, string value)
    {
        _customDimensions[dimensionNumber] = value;
        return (T)this;
    }

    internal string DimensionsText()
    {
        return _customDimensions.Count == 0 ? string.Empty
            : " [" + string.Join(", ", _customDimensions.Select(kv => "cd" + kv.Key + "=" + kv.Value)) + "]";
    }
}

public class EventHitBuilder : HitBuilder<EventHitBuilder>
{
    private string _category = string.Empty;
    private string _action = string.Empty;
    private string _label = string.Empty;

    public EventHitBuilder SetEventCategory(string eventCategory)
    {
        _category = eventCategory;
        return this;
    }

    public EventHitBuilder SetEventAction(string eventAction)
    {
        _action = eventAction;
        return this;
    }

    public EventHitBuilder SetEventLabel(string eventLabel)
    {
        _label = eventLabel;
        return this;
    }

    public string GetEventCategory() { return _category; }
    public string GetEventAction() { return _action; }
    public string GetEventLabel() { return _label; }
}

public class AppViewHitBuilder : HitBuilder<AppViewHitBuilder>
{
    private string _screenName = string.Empty;

    public AppViewHitBuilder SetScreenName(string screenName)
    {
        _screenName = screenName;
        return this;
    }

    public string GetScreenName() { return _screenName; }
}
