// Stands in for the Facebook SDK for Unity (Facebook.Unity.FB: Init, ActivateApp). No Facebook
// service is reached: the calls are logged, and Init completes at once.
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            Debug.Log("[Facebook] Init");
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        public static void ActivateApp()
        {
            Debug.Log("[Facebook] ActivateApp");
        }
    }
}
