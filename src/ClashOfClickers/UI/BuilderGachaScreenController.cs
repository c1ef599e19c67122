/*
 * Runs a full-screen gacha reward sequence. It takes the first id from the user's pending rewards,
 * grants it through the gacha manager, reveals the granted rewards one per tap, and then shows a
 * summary. Clicks on the view's summon, skip and continue inputs move a small state machine held
 * in the reward counters and the summary flag. Continue either chains into the next pending gacha
 * or closes the screen. An optional coroutine triggers the summon by itself after a delay, and
 * static and instance events report entry, animation finish and deactivation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using PluginsTemplate.Managers;
using ClashOfClickers.Managers;
using TaldeNor.DesignPatterns;
using TaldeNor.Audio;
using TaldeNor.UI;
using ClashOfClickers.Documents;
using Reports;
using ClashOfClickers.Tutorial;
using ScreenManager = TaldeNor.UI.ScreenManager;

namespace ClashOfClickers.UI
{
    public class BuilderGachaScreenController : StackedScreenController
    {
        public delegate void GachaScreenActivateEventHandler(object sender, EventArgs e);
        /// <summary>
        /// Static, so listeners can subscribe without holding a screen instance; like the other
        /// events here, it is raised with null instead of EventArgs.
        /// </summary>
        public static event GachaScreenActivateEventHandler OnGachaScreenActivate;

        public delegate void GachaScreenDeactivateEventHandler(object sender, EventArgs e);
        public static event GachaScreenDeactivateEventHandler OnGachaScreenDeactivate;

        public delegate void GachaEnterEventHandler(object sender, EventArgs e);
        public event GachaEnterEventHandler OnGachaEnter;

        public delegate void GachaAnimationStartedEventHandler(object sender, EventArgs e);
        public event GachaAnimationStartedEventHandler OnGachaAnimationStarted;

        public delegate void GachaAnimationFinishedEventHandler(object sender, EventArgs e);
        public event GachaAnimationFinishedEventHandler OnGachaAnimationFinished;

        // Private vars
        private BuilderGachaScreenView _builderGachaScreenView;
        /// <summary>
        /// The gacha id removed from the front of the pending list and passed to GiveGacha.
        /// </summary>
        private int _currentSelectedGachaIndex;
        /// <summary>
        /// Counts down the rewards not yet revealed; ShowReward decrements it before calling the
        /// view, so the view receives the count left after the current reward.
        /// </summary>
        private int _remainingRewardsToShow;
        /// <summary>
        /// Position of the next reward to reveal; it starts at 0 and advances after each reveal.
        /// </summary>
        private int _rewardToShowIndex;
        /// <summary>
        /// Set by each GivePendingGachas call and cleared once the summary is shown, so continue
        /// shows the summary only once per gacha.
        /// </summary>
        private bool _showSummary = false;
        /// <summary>
        /// Handle for the auto-summon coroutine, kept so a manual tap or a restart can stop it.
        /// </summary>
        private Coroutine _waitAnim;

        //---------------------------------------
        // ScreenController mthods
        public override string SceneName
        {
            get { return "SCR_BuilderGacha"; }
        }

        public override ScreenManager.PersistenceHint Persistence
        {
            get { return ScreenManager.PersistenceHint.UnloadAlways; }
        }

        public static BuilderGachaScreenController ScreenController
        {
            get { return Singleton<ScreenManager>.Instance.GetScreen<BuilderGachaScreenController>(); }
        }

        public override void OnScreenLoaded ()
        {
            base.OnScreenLoaded ();
            // If the view is not a BuilderGachaScreenView, 'as' yields null, and every later use
            // of the view depends on this cast succeeding.
            _builderGachaScreenView = _screenView as BuilderGachaScreenView;
        }

        public override void OnScreenClose ()
        {
        }

        public override void OnScreenDestroy ()
        {
        }

        public override void OnScreenActivate ()
        {
            _builderGachaScreenView.Init ();
            // Full-screen mode set here is replaced by the shop-menu or normal mode in the close
            // branch of the continue handler.
            CocScreenManager.Instance.SetUIMode (CocScreenManager.UIMode.FULL_SCREEN);

            AnalyticsManager.Instance.SendScreen ("MenuGacha");
            BreadCrumbsReport.Log ("MenuGacha");

            AudioManager.Instance.PlayAudioNewInstance (Sounds.AudioUIPanelEnter);

            // Raises both the static activate event and the per-instance enter event.
            NotifyGachaEnter ();
        }

        public override void OnScreenDeactivate ()
        {
        }

        public override void OnControlsActivate (bool isEnable)
        {
            base.OnControlsActivate (isEnable);

            if (isEnable)
            {
                // Each handler is removed before it is added, so repeated activation never
                // registers it twice; removing a handler that is absent does nothing.
                _builderGachaScreenView.TapToSummonControlInput.OnInputClickEvent -= OnTapToSummonButtonClick;
                _builderGachaScreenView.TapToSummonControlInput.OnInputClickEvent += OnTapToSummonButtonClick;

                _builderGachaScreenView.TapToSkipControlInput.OnInputClickEvent -= OnTapToSkipButtonClick;
                _builderGachaScreenView.TapToSkipControlInput.OnInputClickEvent += OnTapToSkipButtonClick;

                _builderGachaScreenView.ContinueControlInput.OnInputClickEvent -= OnContinueButtonClick;
                _builderGachaScreenView.ContinueControlInput.OnInputClickEvent += OnContinueButtonClick;
            }
            else
            {
                _builderGachaScreenView.TapToSummonControlInput.OnInputClickEvent -= OnTapToSummonButtonClick;
                _builderGachaScreenView.TapToSkipControlInput.OnInputClickEvent -= OnTapToSkipButtonClick;
                _builderGachaScreenView.ContinueControlInput.OnInputClickEvent -= OnContinueButtonClick;
            }
        }

        public override void OnTransitionEnd (bool isTransitionIn)
        {
            // Hides the animation panel at the end of both incoming and outgoing transitions.
            _builderGachaScreenView.ActivateGachaAnimationPanel (false);
        }

        //---------------------------------------
        // Public methods
        public void GivePendingGachasDelayed (float delay)
        {
            StartCoroutine (GivePendingGachasDelayedCoroutine (delay));
        }

        private IEnumerator GivePendingGachasDelayedCoroutine (float delay)
        {
            yield return new WaitForSeconds (delay);
            GivePendingGachas ();
        }

        public void GivePendingGachas ()
        {
            _builderGachaScreenView.Reset ();
            _builderGachaScreenView.TapToSummonControlInput.Enabled = false;
            // The summary flag is raised before any reward is shown, so continue reaches the
            // summary only after the reward counter drops to zero.
            _showSummary = true;			// Show summary in next frame
            _builderGachaScreenView.GachaAnimationCocPanel.Show (true, true, OnInAnimationFinished);

            // Get first pending gacha
            _currentSelectedGachaIndex = UserManager.Instance.PendingRewards [0];
            UserManager.Instance.PendingRewards.RemoveAt (0);

            // Give gacha to user
            List<DocGachaReward> rewards = GachaManager.Instance.GiveGacha (_currentSelectedGachaIndex);
            // With 3 rewards, the counter becomes 3 and the index 0. If GiveGacha returns null,
            // the counters keep their earlier values and the panel is not shown, but the summary
            // flag is still set.
            if (rewards != null)
            {
                _remainingRewardsToShow = rewards.Count;
                _rewardToShowIndex = 0;
                // If shop is opened, update it
                if (ClashOfClickers.Managers.CocScreenManager.Instance.IsScreenVisible<BuilderShopMainScreenController> ())
                {
                    ClashOfClickers.UI.BuilderShopMainScreenController.ScreenController.Refresh ();
                }
                _builderGachaScreenView.ShowGachaAnimationPanel (true, _remainingRewardsToShow);
            }

            // Activate automatic tap to start after some seconds
            if (CocTutorialManager.Instance.UnlockedAutomaticReward)
            {
                StartWaitAnim ();
            }
        }

        public void PlayHeroAudio ()
        {
            _builderGachaScreenView.PlayHeroAudio ();
        }

        public void NotifyGachaEnter ()
        {
            // The null check skips the call when nobody has subscribed.
            if (OnGachaScreenActivate != null)
            {
                OnGachaScreenActivate(this, null);
            }

            if (OnGachaEnter != null)
            {
                OnGachaEnter(this, null);
            }
        }

        public void NotifyGachaAnimationStarted()
        {
            if (OnGachaAnimationStarted != null)
            {
                OnGachaAnimationStarted(this, null);
            }
        }

        public void NotifyGachaAnimationFinished()
        {
            if (OnGachaAnimationFinished != null)
            {
                OnGachaAnimationFinished(this, null);
            }
        }

        public void NotifyGachaDeactivate()
        {
            if (OnGachaScreenDeactivate != null)
            {
                OnGachaScreenDeactivate(this, null);
            }
        }

        //---------------------------------------
        // Private Methods
        private void StartGachaSpinAnimation ()
        {
            // The manager is notified before the chest animation starts. The open-chest callback
            // is empty, so the first reward is shown at once rather than after the animation.
            GachaManager.Instance.NotifyOnGachaTappedToSpin ();

            _builderGachaScreenView.ActivateOpenChestAnimation (() =>
            {
                
            });
            ShowReward ();
        }

        private void ShowReward ()
        {
            // Trace with 3 rewards: the calls show index 0 with 2 left, then index 1 with 1 left,
            // then index 2 with 0 left; any further call does nothing.
            if (_remainingRewardsToShow > 0)
            {
                _remainingRewardsToShow--;
                _builderGachaScreenView.StartGachaSpinAndShowReward (_rewardToShowIndex, _remainingRewardsToShow);
                _rewardToShowIndex++;
            }
        }

        //---------------------------------------
        // Events management
        private void OnTapToSummonButtonClick (IControlInput controlInput, PointerEventData eventData)
        {
            // Stopping the timer first keeps a manual tap and the auto-summon from both starting a
            // spin.
            StopWaitAnim ();
            StartGachaSpinAnimation ();
        }

        private void OnTapToSkipButtonClick (IControlInput controlInput, PointerEventData eventData)
        {
            // The panel is shown again with false as the second argument and no callback, so
            // OnInAnimationFinished is not invoked from here.
            _builderGachaScreenView.GachaAnimationCocPanel.Show (true, false);
        }

        private void OnContinueButtonClick (IControlInput controlInput, PointerEventData eventData)
        {
            // Gacha button click was raised from input manager
            if (_remainingRewardsToShow > 0)
            {
                // Show next reward
                ShowReward ();
            }
            else if (_showSummary)
            {
                // Show summary
                _builderGachaScreenView.ContinueControlInput.Enabled = false;
                // Continue stays disabled while the summary plays and is re-enabled only through
                // the EnableTapToContinue callback, so taps can't skip past the summary.
                _builderGachaScreenView.ShowRewardsSummary (EnableTapToContinue);
                // Cleared so the next continue moves on to the next pending gacha or to closing.
                _showSummary = false;
            }
            else if (UserManager.Instance.IsRewardPending)
            {
                // Give next pending rewards if any
                GivePendingGachas ();
            }
            else
            {
                AudioManager.Instance.PlayAudio (Sounds.AudioUIPanelClose, fadeDuration: 0);			// Full Screen Chest panel button Close
                // Closes the screen with a 0.2-second alpha transition; the value 65 is passed to
                // CloseScreen as it stands.
                CocScreenManager.Instance.CloseScreen (65, new ScreenTransitionAlpha (), 0.2f);

                // The UI mode is restored only when the reward screen isn't showing: shop-menu
                // mode if the shop is open, otherwise normal.
                if (!CocScreenManager.Instance.IsScreenVisible <BuilderRewardScreenController> ())
                {
                    if (CocScreenManager.Instance.IsScreenVisible<BuilderShopMainScreenController> ())
                    {
                        CocScreenManager.Instance.SetUIMode (CocScreenManager.UIMode.FULL_SCREEN_MENU);
                    }
                    else
                    {
                        CocScreenManager.Instance.SetUIMode (CocScreenManager.UIMode.NORMAL);
                    }
                }

                NotifyGachaDeactivate ();
            }
        }

        //---------------------------------------
        // Private methods
        private void OnInAnimationFinished ()
        {
            _builderGachaScreenView.InAnimationFinished ();
        }

        private void EnableTapToContinue ()
        {
            // Runs when the summary finishes; it unlocks continue and raises the
            // animation-finished event.
            _builderGachaScreenView.ContinueControlInput.Enabled = true;
            NotifyGachaAnimationFinished ();
        }

        //---------------------------------------
        // Auto spin animation
        private void StartWaitAnim ()
        {
            // Stopping any earlier timer first means at most one auto-summon coroutine runs at a
            // time.
            StopWaitAnim ();
            _waitAnim = StartCoroutine (WaitAnimCoroutine ());
        }

        private void StopWaitAnim ()
        {
            if (_waitAnim != null)
            {
                StopCoroutine (_waitAnim);
                _waitAnim = null;
            }
        }

        private IEnumerator WaitAnimCoroutine ()
        {
            // Waits for the view's configured number of seconds, then spins exactly as a summon
            // tap would, but without the StopWaitAnim call.
            yield return new WaitForSeconds (_builderGachaScreenView.SecondsToStartAnim);
            StartGachaSpinAnimation ();
        }
    }
}
