// Stands in for the Tapdaq Unity SDK (Tapdaq.AdManager, TDCallbacks, TDAdEvent, TDMoreAppsConfig).
// No ad network is reached: Init reports the config loaded, an ad that is asked for loads at once,
// and showing a loaded ad raises its display and close callbacks. The calls are logged.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Tapdaq
{
    public static class AdManager
    {
        private static readonly HashSet<string> _loadedInterstitials = new HashSet<string>();
        private static bool _moreAppsLoaded;

        public static void Init()
        {
            Debug.Log("[Tapdaq] Init");
            TDCallbacks.RaiseConfigLoaded();
        }

        public static void LoadInterstitial(string tag)
        {
            Debug.Log("[Tapdaq] LoadInterstitial " + tag);
            _loadedInterstitials.Add(tag);
            TDCallbacks.RaiseAdAvailable(new TDAdEvent(TDAdEvent.Interstitial, "loaded", tag));
        }

        public static bool IsInterstitialReady(string tag)
        {
            return _loadedInterstitials.Contains(tag);
        }

        /// <summary>Shows a loaded interstitial once: it displays, closes and must be loaded again.</summary>
        public static void ShowInterstitial(string tag)
        {
            Debug.Log("[Tapdaq] ShowInterstitial " + tag);
            if (!_loadedInterstitials.Remove(tag)) return;
            var e = new TDAdEvent(TDAdEvent.Interstitial, "shown", tag);
            TDCallbacks.RaiseShownAndClosed(e);
        }

        public static void LoadMoreAppsWithConfig(TDMoreAppsConfig config)
        {
            Debug.Log("[Tapdaq] LoadMoreAppsWithConfig");
            _moreAppsLoaded = true;
            TDCallbacks.RaiseAdAvailable(new TDAdEvent(TDAdEvent.MoreApps, "loaded"));
        }

        public static bool IsMoreAppsReady()
        {
            return _moreAppsLoaded;
        }

        public static void ShowMoreApps()
        {
            Debug.Log("[Tapdaq] ShowMoreApps");
            if (!_moreAppsLoaded) return;
            var e = new TDAdEvent(TDAdEvent.MoreApps, "shown");
            TDCallbacks.RaiseShownAndClosed(e);
        }
    }

    public static class TDCallbacks
    {
        public static event Action TapdaqConfigLoaded;
        public static event Action<TDAdEvent> AdAvailable;
        public static event Action<TDAdEvent> AdWillDisplay;
        public static event Action<TDAdEvent> AdClosed;

        internal static void RaiseConfigLoaded()
        {
            if (TapdaqConfigLoaded != null) TapdaqConfigLoaded();
        }

        internal static void RaiseAdAvailable(TDAdEvent e)
        {
            if (AdAvailable != null) AdAvailable(e);
        }

        internal static void RaiseShownAndClosed(TDAdEvent e)
        {
            if (AdWillDisplay != null) AdWillDisplay(e);
            if (AdClosed != null) AdClosed(e);
        }
    }

    public class TDAdEvent
    {
        internal const string Interstitial = "INTERSTITIAL";
        internal const string MoreApps = "MORE_APPS";

        public string adType;
        public string message;
        public string tag;

        public TDAdEvent(string adType, string message, string tag = null)
        {
            this.adType = adType;
            this.message = message;
            this.tag = tag;
        }

        public bool IsInterstitialEvent()
        {
            return adType == Interstitial;
        }
    }

    /// <summary>The look of the more-apps panel; the defaults are kept.</summary>
    public class TDMoreAppsConfig
    {
        public string headerText = "More Games";
    }
}
