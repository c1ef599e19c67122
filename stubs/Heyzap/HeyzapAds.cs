// Stand-in for the Heyzap ads SDK (only what PluginsTemplate.Ads.HeyzapMediator calls).
// No ad network is reached: an ad that is fetched is available at once, and showing it
// reports "show" and then "hide" to the display listener (and, with automatic fetching, is
// fetched again), logging what it is given. Showing an ad that was not fetched reports "failed".
using System;
using System.Collections.Generic;

namespace Heyzap
{
    public static class HeyzapAds
    {
        public const int FLAG_NO_OPTIONS = 0;
        public const int FLAG_DISABLE_AUTOMATIC_FETCHING = 1;

        /// <summary>Unless FLAG_DISABLE_AUTOMATIC_FETCHING was given, a closed ad is fetched again.</summary>
        public static bool AutomaticFetching { get; private set; } = true;

        public static void Start(string publisherId, int options)
        {
            AutomaticFetching = (options & FLAG_DISABLE_AUTOMATIC_FETCHING) == 0;
            UnityEngine.Debug.Log("[Heyzap] Start " + publisherId + " options " + options);
        }

        public static void ShowMediationTestSuite()
        {
            UnityEngine.Debug.Log("[Heyzap] mediation test suite");
        }
    }

    public class HZShowOptions
    {
        public string Tag = "default";
    }

    /// <summary>The display listener and fetched tags of one ad format.</summary>
    public class HZAdFormat
    {
        private readonly string name;
        private readonly HashSet<string> fetched = new HashSet<string>();
        public Action<string, string> Listener;

        public HZAdFormat(string name) { this.name = name; }

        public void Fetch(string tag)
        {
            UnityEngine.Debug.Log("[Heyzap] fetch " + name + " " + tag);
            fetched.Add(tag);
            Listener?.Invoke("available", tag);
        }

        public void Show(HZShowOptions options)
        {
            UnityEngine.Debug.Log("[Heyzap] show " + name + " " + options.Tag);
            if (!fetched.Remove(options.Tag))
            {
                Listener?.Invoke("failed", options.Tag);
                return;
            }
            Listener?.Invoke("show", options.Tag);
            Listener?.Invoke("hide", options.Tag);
            if (HeyzapAds.AutomaticFetching) Fetch(options.Tag);
        }
    }

    public static class HZInterstitialAd
    {
        public delegate void AdDisplayListener(string state, string tag);
        private static readonly HZAdFormat format = new HZAdFormat("interstitial");
        public static void SetDisplayListener(AdDisplayListener listener) { format.Listener = (s, t) => listener(s, t); }
        public static void Fetch(string tag) { format.Fetch(tag); }
        public static void ShowWithOptions(HZShowOptions options) { format.Show(options); }
    }

    public static class HZVideoAd
    {
        public delegate void AdDisplayListener(string state, string tag);
        private static readonly HZAdFormat format = new HZAdFormat("video");
        public static void SetDisplayListener(AdDisplayListener listener) { format.Listener = (s, t) => listener(s, t); }
        public static void Fetch(string tag) { format.Fetch(tag); }
        public static void ShowWithOptions(HZShowOptions options) { format.Show(options); }
    }

    public static class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string state, string tag);
        private static readonly HZAdFormat format = new HZAdFormat("incentivized");
        public static void SetDisplayListener(AdDisplayListener listener) { format.Listener = (s, t) => listener(s, t); }
        public static void Fetch(string tag) { format.Fetch(tag); }
        public static void ShowWithOptions(HZShowOptions options) { format.Show(options); }
    }
}
