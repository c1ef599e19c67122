/*
 * Drives the startup loading bar in two halves. While PoolManager reports loading steps, the bar
 * is filled from elapsed time plus pool progress. Once the pools finish, the bar is pinned at 0.5
 * and ScreenManager's screen-load events fill the rest in equal slices. When the expected number
 * of screens has loaded, OnAllLoaded is raised. After a one-second wait, the loading object
 * deactivates itself, releases the splash texture and unused assets, raises
 * OnLoadingScreenDeactivated, and is destroyed.
 */
using ClashOfClickers.Managers;
using ClashOfClickers.Tutorial;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace ClashOfClickers
{
    public class Loading : MonoBehaviour
    {
        /// <summary>
        /// Both events are static, so handlers attach to the class rather than to a particular
        /// instance.
        /// </summary>
        public delegate void AllLoadedEventHandler(Loading sender, EventArgs e);
        public static event AllLoadedEventHandler OnAllLoaded;

        public delegate void LoadingScreenDeactivated(Loading sender, EventArgs e);
        public static event LoadingScreenDeactivated OnLoadingScreenDeactivated;

        [SerializeField]
        Slider _slider = null;

        [SerializeField]
        Image _splash = null;

        /// <summary>
        /// Quantity of screens. Used to calculate its progress.
        /// </summary>
        const int NUM_TOTAL_SCREENS = 8;

        int _numberLoadedScreens = 0;

        int _loadingScreensCount = 0;

        /// <summary>
        /// Time the loading object woke, in unscaled seconds, so that time scale changes do not
        /// affect the time-based part of the bar.
        /// </summary>
        float _startTime;

        private void Awake()
        {
            _startTime = Time.unscaledTime;
        }

        private void Start()
        {
            Singleton<PoolManager>.Instance.OnPoolLoadingStepFinished += OnPoolLoadingStepFinishedHandler;
        }

        private void UpdateLoadingBar()
        {
            // The time term grows by 0.25 over 20 seconds and is capped there; pool progress adds
            // up to 0.25, so this half of the bar ends at 0.5. For example, 8 seconds in with pool
            // progress 0.4 gives 0.1 + 0.1 = 0.2.
            _slider.value = Mathf.Clamp(0.25f * (Time.unscaledTime - _startTime) / 20, 0, 0.25f) + Singleton<PoolManager>.Instance.GetLoadingProgress()/4;
        }

        private void OnPoolLoadingStepFinishedHandler(PoolManager poolManager, EventArgs e)
        {
            UpdateLoadingBar();
		
            if (Singleton<PoolManager>.Instance.LoadingFinished())
            {
                // Snaps the bar to exactly the midpoint, whatever the time term reached. For
                // example, if the pools finish 5 seconds in, the time term is only 0.0625. The
                // screen half must start from 0.5 for its slices to end at 1.
                _slider.value = 0.5f;
                Singleton<ScreenManager>.Instance.OnScreenLoadFinish += OnScreenLoadFinish;
            } 
        }

        private int _numTotalScenes = NUM_TOTAL_SCREENS;
        void OnScreenLoadFinish(ScreenController screenController)
        {
            if(_loadingScreensCount == 0)
            {
                // Fixed on the first screen event: 8 screens, or 9 while the tutorial is
                // unfinished. Each screen then adds 0.5/8 = 0.0625 or 0.5/9 ≈ 0.056, so the last
                // one brings the bar to 1.
                _loadingScreensCount = (!Singleton<CocTutorialManager>.Instance.IsTutorialFinished) ? _numTotalScenes + 1 : _numTotalScenes;
            }

            _slider.value += 0.5f/_loadingScreensCount;
            _numberLoadedScreens++;
            if (_numberLoadedScreens == _loadingScreensCount)
            {
                // Detaches once the count is reached, so later screen loads no longer move the bar
                // or the counter.
                Singleton<ScreenManager>.Instance.OnScreenLoadFinish -= OnScreenLoadFinish;
                StartCoroutine(Delay());
            }
        }

        IEnumerator Delay()
        {
            // Listeners are told everything is loaded before the one-second pause, while the
            // loading screen is still visible.
            NotifyAllLoaded();
            yield return new WaitForSeconds(1);
            gameObject.SetActive(false);

            // Free splash image memory.
            Resources.UnloadAsset(_splash.sprite.texture);

            //Free assets that are no longer being used.
            Resources.UnloadUnusedAssets();
            // Raised after the object is deactivated and assets are released, but before it is
            // destroyed.
            NotifyLoadingScreenDeactivated();

            Destroy(gameObject);
        }
        private void NotifyAllLoaded()
        {
            // An event with no subscribers is null, and invoking it would throw.
            if (OnAllLoaded != null)
            {
                OnAllLoaded(this, EventArgs.Empty);
            }
        }

        private void NotifyLoadingScreenDeactivated()
        {
            if (OnLoadingScreenDeactivated != null)
            {
                OnLoadingScreenDeactivated(this, EventArgs.Empty);
            }
        }
    }
}
