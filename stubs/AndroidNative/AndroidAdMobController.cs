// Stands in for Android Native's AdMob client (GoogleMobileAdInterface, AndroidAdMobController).
// No ad network is reached; the client only keeps its editor-testing settings.
using UnityEngine;

public interface GoogleMobileAdInterface
{
    void InitEditorTesting(bool isEditorTestingEnabled, int fillRate);
}

public class AndroidAdMobController : SA.Common.Pattern.Singleton<AndroidAdMobController>, GoogleMobileAdInterface
{
    public bool IsEditorTestingEnabled { get; private set; }
    public int EditorFillRate { get; private set; }

    public void InitEditorTesting(bool isEditorTestingEnabled, int fillRate)
    {
        Debug.Log("[AdMob] InitEditorTesting " + isEditorTestingEnabled + " fill rate " + fillRate);
        IsEditorTestingEnabled = isEditorTestingEnabled;
        EditorFillRate = fillRate;
    }
}
