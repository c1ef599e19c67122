/*
 * Singleton around the Tapdaq ad SDK. Start hides the more-apps button and initializes AdManager.
 * When the SDK reports its configuration loaded, this requests the more-apps ad and interstitials
 * for the start and main-menu tags. SDK callbacks subscribed while enabled show the more-apps
 * button once that ad is available, pass interstitial availability tags and close events to public
 * delegates, and track whether an interstitial is on screen. The session start date and
 * cross-promotion flag are only stored here for other code to read and write.
 */
using System;
using Tapdaq;
using UnityEngine;

#pragma warning disable 0162

public class TapdaqController : TaldeNor.DesignPatterns.Singleton<TapdaqController>
{
    public const string Tag_Start = "start";
    public const string Tag_MainMenu = "main-menu";
    public const int CrossPromotionMinutesToWait = 7;

    private GameObject _showMoreAppsButton;
    /// <summary>
    /// Remembers the requested visibility, so a button assigned later through MoreAppsButton picks
    /// it up.
    /// </summary>
    private bool _shouldEnableMoreApps;

    private bool _showingInterstitial;

    private DateTime? _sessionStartDate;
    private bool _hasCrossPromotionBeenDisplayed;

    /// <summary>
    /// Both delegates start as no-op lambdas, so they can be invoked without null checks.
    /// </summary>
    public Action<string> OnInterstitialAvailableDelegate = (a) => { };
    public Action OnInterstitialClosedDelegate = () => { };

    public bool MoreAppsEnabled
    {
        get
        {
            // Reports false whenever no button is assigned, even if the ad has been reported
            // available.
            return _showMoreAppsButton != null && _showMoreAppsButton.activeSelf;
        }
        set
        {
            _shouldEnableMoreApps = value;

            if (_showMoreAppsButton != null)
            {
                _showMoreAppsButton.SetActive(value);
            }   
        }
    }

    public GameObject MoreAppsButton
    {
        set
        {
            _showMoreAppsButton = value;

            // Applies the visibility already requested to the newly assigned button.
            MoreAppsEnabled = _shouldEnableMoreApps;
        }
    }

    public bool ShowingInterstitial
    {
        get
        {
            return _showingInterstitial;
        }
    }

    public DateTime? SessionStartDate
    {
        get
        {
            return _sessionStartDate;
        }
        set
        {
            _sessionStartDate = value;
        }
    }

    public bool HasCrossPromotionBeenDisplayed
    {
        get
        {
            return _hasCrossPromotionBeenDisplayed;
        }
        set
        {
            _hasCrossPromotionBeenDisplayed = value;
        }
    }

    private void Start()
    {
        // Keeps the button hidden until the SDK reports a more-apps ad available.
        MoreAppsEnabled = false;

        AdManager.Init();
    }

    private void OnEnable()
    {
        // Handlers are attached only while enabled and removed in OnDisable, so a disabled
        // controller receives no SDK callbacks.
        TDCallbacks.TapdaqConfigLoaded += OnTapdaqConfigLoaded;
        TDCallbacks.AdAvailable += OnAdAvailable;
        TDCallbacks.AdWillDisplay += OnInterstitialWillDisplay;
        TDCallbacks.AdClosed += OnInterstitialClosed;
    }

    private void OnDisable()
    {
        TDCallbacks.TapdaqConfigLoaded -= OnTapdaqConfigLoaded;
        TDCallbacks.AdAvailable -= OnAdAvailable;
        TDCallbacks.AdWillDisplay -= OnInterstitialWillDisplay;
        TDCallbacks.AdClosed -= OnInterstitialClosed;
    }

    public void ShowMoreApps()
    {
        AdManager.ShowMoreApps();
    }

    public void LoadInterstitial(string tag)
    {
        AdManager.LoadInterstitial(tag);
    }

    /// <summary>
    /// Returns false without requesting a load when the tag has no ready interstitial, so the
    /// caller must call LoadInterstitial to try again.
    /// </summary>
    public bool ShowInterstitial(string tag)
    {
        if (AdManager.IsInterstitialReady(tag))
        {
            AdManager.ShowInterstitial(tag);
            return true;
        }

        return false;
    }

    public bool IsMoreAppsReady()
    {
        return AdManager.IsMoreAppsReady();
    }

    private void OnTapdaqConfigLoaded()
    {
        LoadMoreApps();
        // Both interstitial tags are preloaded as soon as the configuration arrives.
        LoadInterstitial(Tag_Start);
        LoadInterstitial(Tag_MainMenu);
    }

    private void OnAdAvailable(TDAdEvent e)
    {
        if (e.IsInterstitialEvent())
        {
            OnInterstitialAvailableDelegate(e.tag);
        }

        // More-apps availability is detected by comparing adType with the literal "MORE_APPS".
        if (e.adType == "MORE_APPS")
        {
            MoreAppsEnabled = true;
        }
    }

    private void OnInterstitialWillDisplay(TDAdEvent e)
    {
        if (e.IsInterstitialEvent())
        {
            // Stays true from the will-display callback until the matching close callback.
            _showingInterstitial = true;
        }
    }

    private void OnInterstitialClosed(TDAdEvent e)
    {
        if (e.IsInterstitialEvent())
        {
            _showingInterstitial = false;

            OnInterstitialClosedDelegate();
        }
    }

    private void LoadMoreApps()
    {
        // The more-apps ad is requested with a default, unmodified config.
        TDMoreAppsConfig config = new TDMoreAppsConfig();
        AdManager.LoadMoreAppsWithConfig(config);
    }
}
