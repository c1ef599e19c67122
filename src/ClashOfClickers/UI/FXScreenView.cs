/*
 * Drives full-screen effects over the game: a cloud curtain with ribbon and water graphics that
 * slides shut and open again, a flash image that fades in and out, and a reward icon that flies
 * from a screen point to a HUD element. Init must run first, because it builds the table of HUD
 * targets, hides every effect and computes the inner and outer positions all cloud tweens use.
 * CloseClouds and OpenClouds stop the four position tweens before starting new ones. Reward
 * feedback takes two calls: ConfigureFeedbackInformation composes the sprite and sets the end
 * point, then StartFeedbackAnimation plays a one- or two-step path, fires particles, resets and
 * notifies the economy manager.
 */
using TaldeNor.UI;
using UnityEngine;
using UnityEngine.UI;
using TaldeNor.Audio;
using System;
using System.Collections.Generic;
using ClashOfClickers.Managers;
using TaldeNor.DesignPatterns;

namespace ClashOfClickers.UI
{
    /// <summary>
    /// Positions below are anchored positions in canvas units, and most values are set in the
    /// inspector.
    /// </summary>
    public class FXScreenView : ScreenView
    {
        [Header("Clouds")]
        [SerializeField] private Canvas _cloudsCanvas = null;
        /// <summary>
        /// Vertical distance of the open, off-screen cloud position: the upper clouds rest at (0,
        /// Y), the lower clouds at (0, -Y), the ribbon is shifted down by Y and the water up by Y.
        /// With 1650 the clouds sit at (0, 1650) and (0, -1650).
        /// </summary>
        [SerializeField] private float _cloudsOuterPosY = 1650.0f;
        [SerializeField] private Graphic _cloudsUp = null;
        [SerializeField] private Graphic _cloudsDown = null;
        [SerializeField] private Graphic _ribbonDown = null;
        [SerializeField] private Graphic _waterUp = null;
        /// <summary>
        /// Ribbon position while the curtain is closed; Init derives its open position as Y minus
        /// _cloudsOuterPosY, so 857 - 1650 gives -793.
        /// </summary>
        [SerializeField] private float _ribbonInnerPosX = -2.4f;
        [SerializeField] private float _ribbonInnerPosY = 857.0f;
        /// <summary>
        /// Water position while the curtain is closed; its open Y is this plus _cloudsOuterPosY, so
        /// -1287.5 + 1650 gives 362.5.
        /// </summary>
        [SerializeField] private float _waterInnerPosX = -253.5601f;
        [SerializeField] private float _waterInnerPosY = -1287.5f;
        [SerializeField] private Text _text = null;
        /// <summary>
        /// Cached endpoints computed in Init; they stay at zero until Init runs.
        /// </summary>
        private Vector3 _cloudsOuterPos;
        private Vector3 _cloudsInnerPos;
        private Vector3 _ribbonOuterPos;
        private Vector3 _ribbonInnerPos;
        private Vector3 _waterOuterPos;
        private Vector3 _waterInnerPos;
        [Header("- Open")]
        [SerializeField] private float _cloudsOpenDuration = 0.5f;
        [SerializeField] private float _cloudsOpenDelay = 0.0f;
        [SerializeField] private TweenManager.Easing _cloudsOpenEasing = TweenManager.Easing.EaseInOutSine;
        /// <summary>
        /// Only exposed through CloudsOpenSoundDelay; this class never plays the sound itself.
        /// </summary>
        [SerializeField] private float _cloudsOpenSoundDelay = 0.0f;
        [Header("- Close")]
        [SerializeField] private float _cloudsCloseDuration = 0.5f;
        /// <summary>
        /// Applied to all four close tweens, so every curtain piece starts moving together after
        /// this delay.
        /// </summary>
        [SerializeField] private float _cloudsCloseDelay = 0.17f;
        [SerializeField] private TweenManager.Easing _cloudsCloseEasing = TweenManager.Easing.EaseInOutSine;
        [SerializeField] private float _cloudsCloseSoundDelay = 0.0f;
        [Header("Prestige")]
        [SerializeField] private Image _flashImage = null;
        [SerializeField] private TweenManager.Easing _flashImageAnimationEasing;
        [SerializeField] private float _flashImageAnimationDuration;
        /// <summary>
        /// Set in Init to half of _flashImageAnimationDuration: the fade-in and fade-out each take
        /// one half, so a duration of 1 gives 0.5 + 0.5.
        /// </summary>
        private float _flashImageAnimationHalfDuration;
        /// <summary>
        /// Invoked when the flash reaches full opacity; it is called without a null check, so Init
        /// must receive a handler before PlayFlashImageAnimation is used.
        /// </summary>
        private FXScreenController.FlashImageOnPeekEventHandler _onFlashImageOnPeekCallback = null;
        /// <summary>
        /// Kept in a field because the tween completion handler takes no parameters; a later
        /// OpenClouds call replaces it.
        /// </summary>
        private System.Action _openCloudsFinishedCallback;
        [Header("Rewards Feedback")]
        [SerializeField] private RectTransform _rewardFeedbackRectTransform = null;
        /// <summary>
        /// Parent into which RewardsAssetsManager composes the reward sprite for the current offer.
        /// </summary>
        [SerializeField] private RectTransform _rewardFeedbackPlaceholderRectTransform = null;
        /// <summary>
        /// Holds the start and end position and scale settings that _rewardFeedbackAnimator plays;
        /// ConfigureRewardFeedbackAnimation rewrites them before each play.
        /// </summary>
        [SerializeField] private CocAnimation _rewardFeedbackAnimation = null;
        [SerializeField] private CocAnimator _rewardFeedbackAnimator = null;
        #region [SINGLE ANIMATION] Animation values
        [Header("One Step Animation Values")]
        [SerializeField] private TweenManager.Easing _singleAnimPosEasing = TweenManager.Easing.EaseOutExpo;
        [SerializeField] private float _singleAnimPosDuration = 0.7f;
        [SerializeField] private float _singleAnimPosDelay = 0.1f;
        /// <summary>
        /// With these defaults the one-step icon shrinks from 1.5 to nothing while it travels.
        /// </summary>
        [SerializeField] private Vector3 _singleAnimScaleStart = Vector3.one * 1.5f;
        [SerializeField] private Vector3 _singleAnimScaleEnd = Vector3.zero;
        [SerializeField] private TweenManager.Easing _singleAnimScaleEasing = TweenManager.Easing.EaseInElastic;
        [SerializeField] private float _singleAnimScaleDuration = 0.7f;
        [SerializeField] private float _singleAnimScaleDelay = 0.1f;
        #endregion
        #region [TWO STEPS ANIMATION] Animation values
        /// <summary>
        /// Shown only during the two-step animation, faded in during step one and back out during
        /// step two.
        /// </summary>
        [SerializeField] private Image _opacityMask = null;
        [Header("Two Steps Animation Values - Step 1")]
        [SerializeField] private TweenManager.Easing _stepOnePosEasing = TweenManager.Easing.EaseOutExpo;
        [SerializeField] private float _stepOnePosDuration = 0.7f;
        [SerializeField] private float _stepOnePosDelay = 0.1f;
        /// <summary>
        /// Step one grows the icon from zero to full size while it moves to the local origin of the
        /// feedback rect.
        /// </summary>
        [SerializeField] private Vector3 _stepOneScaleStart = Vector3.zero;
        [SerializeField] private Vector3 _stepOneScaleEnd = Vector3.one;
        [SerializeField] private TweenManager.Easing _stepOneScaleEasing = TweenManager.Easing.EaseOutExpo;
        [SerializeField] private float _stepOneScaleDuration = 0.7f;
        [SerializeField] private float _stepOneScaleDelay = 0.1f;
        [Header("Opacity Mask Animation Values (mask is displayed in the two step animation)")]
        [SerializeField] private float _opacityMaskAnimAlphaStart;
        [SerializeField] private float _opacityMaskAnimAlphaEnd;
        [SerializeField] private float _opacityMaskAnimDuration;
        [SerializeField] private float _opacityMaskAnimDelayIn;
        [SerializeField] private float _opacityMaskAnimDelayOut;
        [SerializeField] private TweenManager.Easing _opacityMaskAnimEasing;
        [Header("Two Steps Animation Values - Step 2")]
        [SerializeField] private TweenManager.Easing _stepTwoPosEasing = TweenManager.Easing.EaseOutExpo;
        [SerializeField] private float _stepTwoPosDuration = 0.7f;
        [SerializeField] private float _stepTwoPosDelay = 0.1f;
        /// <summary>
        /// Step two scales from _stepOneScaleEnd to this value; no separate step-two start scale
        /// exists.
        /// </summary>
        [SerializeField] private Vector3 _stepTwoScaleEnd = Vector3.one;
        [SerializeField] private TweenManager.Easing _stepTwoScaleEasing = TweenManager.Easing.EaseOutExpo;
        [SerializeField] private float _stepTwoScaleDuration = 0.7f;
        [SerializeField] private float _stepTwoScaleDelay = 0.1f;
        #endregion
        /// <summary>
        /// Maps an offer index to a factory for the HUD element the icon flies to; the lambdas look
        /// the element up at call time, not when Init fills the table.
        /// </summary>
        private Dictionary<int, Func<RectTransform>> feedbackFinalTransform;
        /// <summary>
        /// Set by ConfigureFeedbackInformation only when the offer index has a target, and cleared
        /// by ResetFeedbackAnimation, so each configuration allows one play.
        /// </summary>
        private bool _playFeedbackAnimation = false;
        /// <summary>
        /// Non-null selects the two-step animation; ResetFeedbackAnimation leaves it alone, and it
        /// is replaced on the next ConfigureFeedbackInformation.
        /// </summary>
        private FXRewardCustomControl _fxRewardCustomControl = null;
        [Header("Notifications")]
        [SerializeField] private RectTransform _notificationCanvasTransform = null;
        public float CloudsOpenSoundDelay { get { return _cloudsOpenSoundDelay; } }
        public float CloudsCloseSoundDelay { get { return _cloudsCloseSoundDelay; } }
        public RectTransform NotificationsCanvasTransform { get { return _notificationCanvasTransform; } }
        [Header("Particles")]
        [SerializeField] private UIParticleSystemSpawner _UIParticleSystemSpawner = null;
        [SerializeField] private Vector3 _particlesUI_01Scale = Vector3.one;
        [SerializeField] private Vector3 _particlesUI_02Scale = Vector3.one;
        /// <summary>
        /// Wait before the second particle burst of the two-step animation, measured from its
        /// start.
        /// </summary>
        [SerializeField] private float _particlesUI_02DelayInSeconds = 0.2f;
        public UIParticleSystemSpawner UIParticleSystemSpawner { get { return _UIParticleSystemSpawner; } }
        /// <summary>
        /// Order matters: the target table is built first, the flash alpha is zeroed so its first
        /// fade starts transparent, and every curtain piece is placed at its open position so the
        /// curtain starts open.
        /// </summary>
        public void Init(FXScreenController.FlashImageOnPeekEventHandler onFlashImageOnPeekCallback)
        {
            InitFeedbackTransformsDictionary();
            _cloudsCanvas.enabled = false;
            _rewardFeedbackAnimation.gameObject.SetActive(false);
            var flashImageColor = _flashImage.color;
            flashImageColor.a = 0.0f;
            _flashImage.color = flashImageColor;
            _flashImage.enabled = false;
            _flashImageAnimationHalfDuration = _flashImageAnimationDuration * 0.5f;
            _onFlashImageOnPeekCallback = onFlashImageOnPeekCallback;
            _cloudsInnerPos = Vector3.zero;
            // Inner clouds sit at the origin; the outer position only moves along Y.
            _cloudsOuterPos = new Vector3(0.0f, _cloudsOuterPosY, 0.0f);
            _ribbonInnerPos = new Vector3(_ribbonInnerPosX, _ribbonInnerPosY, 0.0f);
            _ribbonOuterPos = new Vector3(_ribbonInnerPosX, -_cloudsOuterPosY + _ribbonInnerPosY, 0.0f);
            _waterInnerPos = new Vector3(_waterInnerPosX, _waterInnerPosY, 0.0f);
            _waterOuterPos = new Vector3(_waterInnerPosX, _cloudsOuterPosY + _waterInnerPosY, 0.0f);
            _cloudsUp.rectTransform.anchoredPosition = _cloudsOuterPos;
            // The lower clouds use the negated outer position, so they start below the screen.
            _cloudsDown.rectTransform.anchoredPosition = -_cloudsOuterPos;
            _ribbonDown.rectTransform.anchoredPosition = _ribbonOuterPos;
            _waterUp.rectTransform.anchoredPosition = _waterOuterPos;
        }
        /// <summary>
        /// Enables the canvas and sets the caption before the tweens start, so both are visible
        /// while the curtain closes.
        /// </summary>
        public void CloseClouds(string text, Action onFinishedCallback = null)
        {
            _cloudsCanvas.enabled = true;
            _text.text = text;
            // Stopping first keeps a close started during an open from running two curves on the
            // same graphic.
            TweenManager.Instance.TryStopPositionCurve(_cloudsUp);
            TweenManager.Instance.TryStopPositionCurve(_cloudsDown);
            TweenManager.Instance.TryStopPositionCurve(_ribbonDown);
            TweenManager.Instance.TryStopPositionCurve(_waterUp);
            TweenManager.Instance.NewPositionCurve(_cloudsUp, _cloudsOuterPos, _cloudsInnerPos, _cloudsCloseDuration, _cloudsCloseEasing, _cloudsCloseDelay);
            // Only the lower-cloud tween carries the finish callback; the other three share its
            // duration and delay, so they finish together.
            TweenManager.Instance.NewPositionCurve(_cloudsDown, -_cloudsOuterPos, _cloudsInnerPos, _cloudsCloseDuration, _cloudsCloseEasing, _cloudsCloseDelay, TweenManager.LoopMode.None, 100000.0f, false, false, onFinishedCallback);
            TweenManager.Instance.NewPositionCurve(_ribbonDown, _ribbonOuterPos, _ribbonInnerPos, _cloudsCloseDuration, _cloudsCloseEasing, _cloudsCloseDelay);
            TweenManager.Instance.NewPositionCurve(_waterUp, _waterOuterPos, _waterInnerPos, _cloudsCloseDuration, _cloudsCloseEasing, _cloudsCloseDelay);
        }
        /// <summary>
        /// Mirror of CloseClouds with inner and outer swapped and the open timing; the canvas is
        /// turned off in OnOpenCloudsFinished, not here.
        /// </summary>
        public void OpenClouds(Action onFinishedCallback = null)
        {
            _openCloudsFinishedCallback = onFinishedCallback;
            TweenManager.Instance.TryStopPositionCurve(_cloudsUp);
            TweenManager.Instance.TryStopPositionCurve(_cloudsDown);
            TweenManager.Instance.TryStopPositionCurve(_ribbonDown);
            TweenManager.Instance.TryStopPositionCurve(_waterUp);
            TweenManager.Instance.NewPositionCurve(_cloudsUp, _cloudsInnerPos, _cloudsOuterPos, _cloudsOpenDuration, _cloudsOpenEasing, _cloudsOpenDelay);
            // Completion goes through OnOpenCloudsFinished so the canvas is disabled before the
            // stored callback runs.
            TweenManager.Instance.NewPositionCurve(_cloudsDown, _cloudsInnerPos, -_cloudsOuterPos, _cloudsOpenDuration, _cloudsOpenEasing, _cloudsOpenDelay, TweenManager.LoopMode.None, 100000.0f, false, false, OnOpenCloudsFinished);
            TweenManager.Instance.NewPositionCurve(_ribbonDown, _ribbonInnerPos, _ribbonOuterPos, _cloudsOpenDuration, _cloudsOpenEasing, _cloudsOpenDelay);
            TweenManager.Instance.NewPositionCurve(_waterUp, _waterInnerPos, _waterOuterPos, _cloudsOpenDuration, _cloudsOpenEasing, _cloudsOpenDelay);
        }
        /// <summary>
        /// Fades the flash in over half the duration; the completion handler chains the fade-out
        /// and the peak callback.
        /// </summary>
        public void PlayFlashImageAnimation()
        {
            _flashImage.enabled = true;
            TweenManager.Instance.NewColorCurveAlpha(_flashImage, 0.0f, 1.0f, _flashImageAnimationHalfDuration, _flashImageAnimationEasing, 0.0f, TweenManager.LoopMode.None, 100000.0f, false, false, OnShowFlashImageAnimationFinishedHandler);
        }
        /// <summary>
        /// Stops and resets any running feedback before composing the new sprite, so a fresh
        /// configuration never inherits the old position or scale.
        /// </summary>
        public void ConfigureFeedbackInformation(int offerIndex, int subType, Vector3 initialPosition = new Vector3())
        {
            _rewardFeedbackAnimator.StopAndReset();
            ResetFeedbackAnimation();
            _fxRewardCustomControl = RewardsAssetsManager.Instance.AddRewardSpriteCompositionTo(_rewardFeedbackPlaceholderRectTransform, offerIndex, subType);
            // An index without a table entry (8, 10, or above 11) yields null, which disables the
            // animation; StartFeedbackAnimation then just invokes its callback.
            _playFeedbackAnimation = GetFeedbackFinalTransformForIndex(offerIndex) != null;
            if (_playFeedbackAnimation)
            {
                Vector2 finalPos;
                // The target's world position becomes a screen point with a null camera and then a
                // local point in _rewardFeedbackRectTransform, so PosEnd lives in that rect's
                // local space; the target factory is called a second time here.
                RectTransformUtility.ScreenPointToLocalPointInRectangle(_rewardFeedbackRectTransform, RectTransformUtility.WorldToScreenPoint(null, GetFeedbackFinalTransformForIndex(offerIndex).position), null, out finalPos);
                _rewardFeedbackAnimation.PosEnd = finalPos;
                // The default zero initialPosition maps to the local point of the screen origin.
                _rewardFeedbackAnimation.PosStart = GetFeedbackPosStartFromScreenPoint(initialPosition);
            }
        }
        /// <summary>If customControl is not set, plays one step animation. Plays two steps animation otherwise.
        /// PosStart is updated on every call if initialScreenPosition is different from a zero vector.</summary>
        public void StartFeedbackAnimation(Vector3 initialScreenPosition = new Vector3(), Action onFinishedCallback = null, Action onFirstStepCallback = null, OfferingManager.RewardInfo rewardInfo = null)
        {
            // Runs only after a successful ConfigureFeedbackInformation; the flag is cleared again
            // at the end by ResetFeedbackAnimation.
            if (_playFeedbackAnimation)
            {
                // A zero vector means keep the start set during configuration, so the screen
                // origin itself cannot be passed as a new start.
                if (initialScreenPosition != new Vector3())
                {
                    _rewardFeedbackAnimation.PosStart = GetFeedbackPosStartFromScreenPoint(initialScreenPosition);
                }
                _rewardFeedbackAnimation.gameObject.SetActive(true);
                if (_fxRewardCustomControl != null)
                {
                    // Runs as a coroutine on this component, so the second particle burst lands
                    // _particlesUI_02DelayInSeconds after step one begins.
                    StartCoroutine(Play2StepAnimParticlesDelayed());
                    AudioManager.Instance.PlayAudio(Sounds.AudioUIReward);
                    _opacityMask.gameObject.SetActive(true);
                    TweenManager.Instance.NewColorCurveAlpha(_opacityMask, _opacityMaskAnimAlphaStart, _opacityMaskAnimAlphaEnd, _opacityMaskAnimDuration, _opacityMaskAnimEasing, _opacityMaskAnimDelayIn);
                    _fxRewardCustomControl.ConfigureForAnimation(rewardInfo);
                    // Saved because step one overwrites PosEnd with the local origin; step two
                    // needs the real HUD target.
                    Vector3 finalPos = _rewardFeedbackAnimation.PosEnd;
                    ConfigureRewardFeedbackAnimation(_rewardFeedbackAnimation.PosStart, Vector3.zero, _stepOnePosEasing, _stepOnePosDuration, _stepOnePosDelay,
                        _stepOneScaleStart, _stepOneScaleEnd, _stepOneScaleEasing, _stepOneScaleDuration, _stepOneScaleDelay);
                    // The lambda passed to Play holds step two: it fires onFirstStepCallback,
                    // reveals the control's hidden objects, fades the mask back out and replays
                    // with new settings.
                    _rewardFeedbackAnimator.Play(null, () =>
                    {
                        if (onFirstStepCallback != null)
                        {
                            onFirstStepCallback();
                        }
                        _fxRewardCustomControl.RevealHiddenObjects();
                        TweenManager.Instance.NewColorCurveAlpha(_opacityMask, _opacityMaskAnimAlphaEnd, _opacityMaskAnimAlphaStart, _opacityMaskAnimDuration, _opacityMaskAnimEasing, _opacityMaskAnimDelayOut);
                        // Step two starts from PosEnd, which step one set to the origin, and flies
                        // to the saved HUD target, continuing the scale from _stepOneScaleEnd.
                        ConfigureRewardFeedbackAnimation(_rewardFeedbackAnimation.PosEnd, finalPos, _stepTwoPosEasing, _stepTwoPosDuration, _stepTwoPosDelay,
                        _stepOneScaleEnd, _stepTwoScaleEnd, _stepTwoScaleEasing, _stepTwoScaleDuration, _stepTwoScaleDelay);
                        // The animator is stopped and reset inside its own callback before it is
                        // replayed with the step-two settings.
                        _rewardFeedbackAnimator.StopAndReset();
                        _rewardFeedbackAnimator.Play(null, () =>
                        {
                            // Closing sequence: particles at the icon, reset hides it and clears
                            // the flag, the economy manager is notified, and the caller's callback
                            // runs last.
                            _UIParticleSystemSpawner.PlayParticles(UIParticleSystemSpawner.ParticleType.ParticlesUI_01, _rewardFeedbackRectTransform, _particlesUI_01Scale);
                            ResetFeedbackAnimation();
                            NotifyEconomy();
                            if (onFinishedCallback != null)
                            {
                                onFinishedCallback();
                            }
                        });
                    });
                }
                else
                {
                    // One step goes straight from start to HUD target with the single-animation
                    // settings.
                    ConfigureRewardFeedbackAnimation(_rewardFeedbackAnimation.PosStart, _rewardFeedbackAnimation.PosEnd, _singleAnimPosEasing, _singleAnimPosDuration, _singleAnimPosDelay,
                        _singleAnimScaleStart, _singleAnimScaleEnd, _singleAnimScaleEasing, _singleAnimScaleDuration, _singleAnimScaleDelay);
                    _rewardFeedbackAnimator.StopAndReset();
                    // Particles fire both here at the start and again when the animation
                    // completes.
                    _UIParticleSystemSpawner.PlayParticles(UIParticleSystemSpawner.ParticleType.ParticlesUI_01, _rewardFeedbackRectTransform, _particlesUI_01Scale);
                    _rewardFeedbackAnimator.Play(null, () => 
                    {
                        _UIParticleSystemSpawner.PlayParticles(UIParticleSystemSpawner.ParticleType.ParticlesUI_01, _rewardFeedbackRectTransform, _particlesUI_01Scale);
                        ResetFeedbackAnimation();
                        NotifyEconomy();
                        if (onFinishedCallback != null)
                        {
                            onFinishedCallback();
                        }
                    });
                }
            }
            else if (onFinishedCallback != null)
            {
                onFinishedCallback();
            }
        }
        /// <summary>
        /// At full opacity the fade-out starts first and the peak callback runs after, so the
        /// callback sees the flash at its brightest.
        /// </summary>
        private void OnShowFlashImageAnimationFinishedHandler() 
        {
            TweenManager.Instance.NewColorCurveAlpha(_flashImage, 1.0f, 0.0f, _flashImageAnimationHalfDuration, _flashImageAnimationEasing, 0.0f,
                TweenManager.LoopMode.None, 100000.0f, false, false, OnHideFlashImageAnimationFinishedHandler);
            _onFlashImageOnPeekCallback();
        }
        /// <summary>
        /// Returns the flash to the disabled state Init left it in.
        /// </summary>
        private void OnHideFlashImageAnimationFinishedHandler()
        {
            _flashImage.enabled = false;
        }
        /// <summary>
        /// Hides the cloud canvas before the stored callback, which may be null.
        /// </summary>
        private void OnOpenCloudsFinished()
        {
            _cloudsCanvas.enabled = false;
            if (_openCloudsFinishedCallback != null)
            {
                _openCloudsFinishedCallback();
            }
        }
        /// <summary>
        /// With a null camera the input is treated as a screen point: (540, 960, 0) becomes its
        /// local point in the feedback rect, and the returned Vector3 has z 0.
        /// </summary>
        private Vector3 GetFeedbackPosStartFromScreenPoint(Vector3 initialPosition)
        {
            var initialPosLocalPoint = new Vector2();
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_rewardFeedbackRectTransform, RectTransformUtility.WorldToScreenPoint(null, initialPosition), null, out initialPosLocalPoint);
            return initialPosLocalPoint;
        }
        /// <summary>
        /// Writes all ten settings every time, so nothing from the previous step carries over into
        /// the next.
        /// </summary>
        private void ConfigureRewardFeedbackAnimation(Vector3 posStart, Vector3 posEnd, TweenManager.Easing posEasing, float posDuration, float posDelay, 
            Vector3 scaleStart, Vector3 scaleEnd, TweenManager.Easing scaleEasing, float scaleDuration, float scaleDelay)
        {
            _rewardFeedbackAnimation.PosStart = posStart;
            _rewardFeedbackAnimation.PosEnd = posEnd;
            _rewardFeedbackAnimation.PosEasing = posEasing;
            _rewardFeedbackAnimation.PosDuration = posDuration;
            _rewardFeedbackAnimation.PosDelay = posDelay;
            _rewardFeedbackAnimation.ScaleStart = scaleStart;
            _rewardFeedbackAnimation.ScaleEnd = scaleEnd;
            _rewardFeedbackAnimation.ScaleEasing = scaleEasing;
            _rewardFeedbackAnimation.ScaleDuration = scaleDuration;
            _rewardFeedbackAnimation.ScaleDelay = scaleDelay;
        }
        /// <summary>
        /// Puts the icon back at scale one and the local origin, hides it and the mask, and clears
        /// the play flag.
        /// </summary>
        private void ResetFeedbackAnimation()
        {
            _rewardFeedbackRectTransform.localScale = Vector3.one;
            _rewardFeedbackRectTransform.anchoredPosition = Vector3.zero;
            _rewardFeedbackAnimation.gameObject.SetActive(false);
            _playFeedbackAnimation = false;
            _opacityMask.gameObject.SetActive(false);
        }
        private void NotifyEconomy()
        {
            EconomyManager.Instance.NotifyLastEconomyChange();
        }
        /// <summary>
        /// Invokes the factory only when the key exists and returns null otherwise.
        /// </summary>
        private RectTransform GetFeedbackFinalTransformForIndex(int offerIndex)
        {
            var transform = feedbackFinalTransform.ContainsKey(offerIndex) ? feedbackFinalTransform[offerIndex]() : null;
            return transform;
        }

        /// <summary>
        /// Keys 0 to 7, 9 and 11; several indices share the heroes control input as their target,
        /// and 8 and 10 have no entry.
        /// </summary>
        private void InitFeedbackTransformsDictionary()
        {
            feedbackFinalTransform = new Dictionary<int, Func<RectTransform>>();
            feedbackFinalTransform.Add(0, () => BuilderHUDFreemiumBarScreenController.ScreenController.OrbsImage.rectTransform);
            feedbackFinalTransform.Add(1, () => BuilderHUDMenuScreenController.ScreenController.HeroesControlInput.GetComponent<Graphic>().rectTransform);
            feedbackFinalTransform.Add(2, () => BuilderHUDMenuScreenController.ScreenController.HeroesControlInput.GetComponent<Graphic>().rectTransform);
            feedbackFinalTransform.Add(3, () => BuilderHUDFreemiumBarScreenController.ScreenController.ResourcesHCImage.rectTransform);
            feedbackFinalTransform.Add(4, () => BuilderHUDFreemiumBarScreenController.ScreenController.ResourcesC2Image.rectTransform);
            feedbackFinalTransform.Add(5, () => BuilderHUDMenuScreenController.ScreenController.HeroesControlInput.GetComponent<Graphic>().rectTransform);
            feedbackFinalTransform.Add(6, () => BuilderHUDMenuScreenController.ScreenController.HeroesControlInput.GetComponent<Graphic>().rectTransform);
            feedbackFinalTransform.Add(7, () => BuilderHUDMenuScreenController.ScreenController.HeroesControlInput.GetComponent<Graphic>().rectTransform);
            feedbackFinalTransform.Add(9, () => BuilderHUDMenuScreenController.ScreenController.HeroesControlInput.GetComponent<Graphic>().rectTransform);
            feedbackFinalTransform.Add(11, () => BuilderHUDFreemiumBarScreenController.ScreenController.ResourcesPPImage.rectTransform);
        }
        #region Particles
        /// <summary>
        /// Waits the configured delay, then plays the second particle type on the feedback rect.
        /// </summary>
        private System.Collections.IEnumerator Play2StepAnimParticlesDelayed()
        {
            yield return new WaitForSeconds(_particlesUI_02DelayInSeconds);
            _UIParticleSystemSpawner.PlayParticles(UIParticleSystemSpawner.ParticleType.ParticlesUI_02, _rewardFeedbackRectTransform, _particlesUI_02Scale);
        }
        #endregion
    }
}
