/*
 * Screen controller for the always-kept FX layer, which handles cloud transitions, reward feedback
 * animations, particles and a flash image by passing calls to its FXScreenView. OnScreenLoaded
 * must run first: it fetches the view, hands it the flash callback, and builds the two horizontal
 * transitions. Activation subscribes to the builder animation event, and control activation
 * subscribes or unsubscribes the crow and merchant offer events. Each of these events ends in a
 * view call.
 */
using System;
using System.Collections;
using ClashOfClickers.Event;
using ClashOfClickers.Managers;
using TaldeNor.Audio;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using UnityEngine;

namespace ClashOfClickers.UI
{
    public class FXScreenController : ScreenController
    {
        /// <summary>
        /// Signature for listeners told when the view's flash image reaches its peak.
        /// </summary>
        public delegate void FlashImageOnPeekEventHandler ();

        /// <summary>
        /// Typed view, cached in OnScreenLoaded; every view call below depends on it being set.
        /// </summary>
        FXScreenView _fxScreenView;

        ScreenTransitionHorizontal _transitionIn;
        ScreenTransitionHorizontal _transitionOut;
        float _transitionTime;
        /// <summary>
        /// Time.time value set when a cloud transition starts, or set from outside through
        /// TransitionBeginT.
        /// </summary>
        float _transitionBeginT;

        #region Properties
        public override string SceneName
        {
            get { return "SCR_FX"; }
        }
        public override ScreenManager.PersistenceHint Persistence
        {
            get { return ScreenManager.PersistenceHint.KeepAlways; }
        }
        public static FXScreenController ScreenController
        {
            get { return ScreenManager.Instance.GetScreen<FXScreenController>(); }
        }
        public float TransitionDuration
        {
            // Seconds elapsed since the recorded start, e.g. start 10.0 and current time 10.35
            // give 0.35.
            get { return Time.time - _transitionBeginT; }
        }
        public float TransitionBeginT
        {
            set { _transitionBeginT = value; }
        }
        public ScreenTransitionHorizontal TransitionIn
        {
            get { return _transitionIn; }
        }
        public ScreenTransitionHorizontal TransitionOut
        {
            get { return _transitionOut; }
        }
        public float TransitionTime
        {
            get { return _transitionTime; }
        }

        public RectTransform NotificationsCanvasTransform
        {
            get { return _fxScreenView.NotificationsCanvasTransform; }
        }
        #endregion

        /// <summary>
        /// Starts with an empty handler so OnFlashImageOnPeekHandler can invoke it even when nobody
        /// has subscribed.
        /// </summary>
        public event FlashImageOnPeekEventHandler OnFlashImageOnPeek = () => {

        };

        #region Screen Methods
        public override void OnScreenLoaded()
        {
            base.OnScreenLoaded();

            // `as` yields null for any other view type, so Init on the next line requires the
            // loaded view to be an FXScreenView.
            _fxScreenView = _screenView as FXScreenView;
            _fxScreenView.Init(OnFlashImageOnPeekHandler);

            // The two transitions take opposite signs of the screen width, e.g. -1080 and 1080 for
            // a 1080-pixel screen. The width is read only once here, at load.
            _transitionIn = new ScreenTransitionHorizontal(-Screen.width);
            _transitionOut = new ScreenTransitionHorizontal(Screen.width);

            _transitionTime = 0.2f;
        }

        public override void OnScreenClose()
        {
        }

        public override void OnScreenDestroy()
        {
        }

        public override void OnScreenActivate()
        {
            // Removed before it is added, so each activation keeps one handler.
            GameBuilderManager.Instance.OnChangeHorgrAnimationBegin -= OnChangeHorgrAnimationBeginHandler;
            GameBuilderManager.Instance.OnChangeHorgrAnimationBegin += OnChangeHorgrAnimationBeginHandler;
        }

        public override void OnScreenDeactivate()
        {
        }
        #endregion

        public override void OnControlsActivate(bool isEnable)
        {
            base.OnControlsActivate(isEnable);

            // Removing before adding keeps at most one subscription per handler however often
            // controls are enabled. Disabling removes both handlers.
            if (isEnable)
            {
                OfferingManager.Instance.OfferingCrow.OnNewCrow -= OnNewCrow;
                OfferingManager.Instance.OfferingCrow.OnNewCrow += OnNewCrow;

                OfferingManager.Instance.OfferingMerchant.OnOfferConsumed -= OnMerchantOfferConsumed;
                OfferingManager.Instance.OfferingMerchant.OnOfferConsumed += OnMerchantOfferConsumed;
            }
            else
            {
                OfferingManager.Instance.OfferingCrow.OnNewCrow -= OnNewCrow;

                OfferingManager.Instance.OfferingMerchant.OnOfferConsumed -= OnMerchantOfferConsumed;
            }
        }

        #region Transitions
        public void StartCloudTransition (string text, Action onFinishedCallback = null)
        {
            // Sets the start time that TransitionDuration counts from. ExitCloudTransition leaves
            // it unchanged.
            _transitionBeginT = Time.time;
            _fxScreenView.CloseClouds(text, onFinishedCallback);

            // The close sound starts with the view's own delay so it can line up with the cloud
            // animation.
            AudioManager.Instance.PlayAudio(Sounds.AudioTransitionClose, false, 1, _fxScreenView.CloudsCloseSoundDelay);
        }

        public void ExitCloudTransition(Action onFinishedCallback = null)
        {
            Action openClouds = delegate
            {
                _fxScreenView.OpenClouds(onFinishedCallback);
            };

            // Opening the clouds waits one frame in a coroutine, while the open sound below is
            // scheduled immediately with its own delay.
            this.StartCoroutine(DelayAFrame (openClouds));

            AudioManager.Instance.PlayAudio(Sounds.AudioTransitionOpen, false, 1, _fxScreenView.CloudsOpenSoundDelay);
        }

        IEnumerator DelayAFrame (Action action)
        {
            yield return null;
            action.Invoke ();
        }
        #endregion

        #region Public Methods

        public void ConfigureFeedbackInformation(int offerIndex, int subType = 0, RectTransform initialTransform = null)
        {
            // A RectTransform tests false when it is null or destroyed, so in that case the zero
            // vector is used as the start position.
            _fxScreenView.ConfigureFeedbackInformation (offerIndex, subType, initialTransform
                ? initialTransform.position
                : new Vector3());
        }

        public void StartFeedbackAnimation (RectTransform initialTransform = null, Action onFinishedCallback = null, Action onFirstStepCallback = null, OfferingManager.RewardInfo rewardInfo = null)
        {
            // Uses the same null-to-zero position fallback as ConfigureFeedbackInformation, then
            // forwards the callbacks and reward info unchanged.
            _fxScreenView.StartFeedbackAnimation (initialTransform
                ? initialTransform.position
                : new Vector3(), onFinishedCallback, onFirstStepCallback, rewardInfo);
        }

        public void PlayParticles (UIParticleSystemSpawner.ParticleType particleSystemType, RectTransform particlesPosition, Vector3 scale)
        {
            _fxScreenView.UIParticleSystemSpawner.PlayParticles (particleSystemType, particlesPosition, scale);
        }

        #endregion

        #region Event Handlers
        void OnChangeHorgrAnimationBeginHandler (object sender, EventArgs e)
        {
            _fxScreenView.PlayFlashImageAnimation ();
        }

        void OnFlashImageOnPeekHandler ()
        {
            // Passes the view's peak callback on to this controller's public event.
            OnFlashImageOnPeek ();
        }

        void OnNewCrow (object sender, NewCrowEventArgs e)
        {
            // Uses the offer kind as the offer index with subType 0 and no transform, so the
            // feedback starts from the zero position.
            ConfigureFeedbackInformation (e.Offering.DocOffer.OfferKind);
        }

        void OnMerchantOfferConsumed (object sender, MerchantOfferEventArgs e)
        {
            // Merchant consumption configures feedback the same way, keyed by the consumed offer's
            // kind.
            ConfigureFeedbackInformation (e.OfferKind);
        }

        #endregion
    }
}
