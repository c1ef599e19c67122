// Stands in for Android Native's AndroidNativeSettings asset: the settings the code reads, loaded
// from Resources/AndroidNativeSettings as in the plugin, or defaults when there is no such asset.
using UnityEngine;

public class AndroidNativeSettings : ScriptableObject
{
    private const string AssetName = "AndroidNativeSettings";
    private static AndroidNativeSettings _instance;

    public string base64EncodedPublicKey = string.Empty;
    public bool Is_Ad_EditorTestingEnabled = true;
    public int Ad_EditorFillRate = 100;

    public static AndroidNativeSettings Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = Resources.Load<AndroidNativeSettings>(AssetName);
                if (_instance == null) _instance = CreateInstance<AndroidNativeSettings>();
            }
            return _instance;
        }
    }
}
