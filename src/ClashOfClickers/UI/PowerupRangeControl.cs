/*
 * Shows a range indicator that follows a screen point and switches between OK, invalid and cancel
 * looks, then animates out. MoveTo converts a screen point into the parent's local space and
 * places the control there. The GoToState methods move a small state machine from NONE (hidden) to
 * OK, INVALID or CANCEL. Each of them snaps the range image to a starting look when coming from
 * NONE, then tweens its color and scale. AnimateDeactivation plays an exit that depends on the
 * state and sets the state back to NONE. Every tween goes through the TweenManager singleton. Each
 * Set and Animate helper first stops the running curve of the same kind on that graphic, so two
 * curves never drive one property.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;

namespace ClashOfClickers.UI
{
	public class PowerupRangeControl : MonoBehaviour
	{
		// Range graphic color
		[Header("Range Sprites")]
		[SerializeField] private Sprite _rangeSpriteDown;
		[SerializeField] private Sprite _rangeSpriteUp;
		[Header("Range graphic color")]
		[SerializeField] private Image _range;
        [SerializeField] private Color _rangeColorOK;
        [SerializeField] private Color _rangeColorInvalid;
        [SerializeField] private Color _rangeColorCancel;
		[SerializeField] private TaldeNor.UI.TweenManager.Easing   _rangeOKScaleOutEasing;
		[Header("Cancel Text")]
		[SerializeField] private Graphic _cancelTextGraphic;
		[Header("Fail Text")]
		[SerializeField] private Graphic _failTextGraphic;
		[Header("Alpha Loop")]
		[SerializeField] private float _alphaLoopMinValue = 0.7f;
		[SerializeField] private float _alphaLoopDuration = 0.4f;
		[SerializeField] private TaldeNor.UI.TweenManager.Easing  _alphaLoopEasing = TweenManager.Easing.EaseInOutQuad;

		[SerializeField] private float   _rangeFadeInDuration  = 0.1f;
		[SerializeField] private float   _rangeFadeOutDuration = 0.1f;

		// Range graphic scale
		[Header("Range graphic scale")]
		[SerializeField] private float _rangeScaleNormal   = 1.0f;
		[SerializeField] private float _rangeScaleCancel   = 0.6f;
		[SerializeField] private float _rangeScaleDuration = 0.3f;
		[SerializeField] private TaldeNor.UI.TweenManager.Easing   _rangeScaleEasing   = TweenManager.Easing.EaseOutElastic;
		[SerializeField] private float   _rangeOKScaleOutDuration = 0.2f;

		[SerializeField] private float   _cancelTextScaleDuration = 0.3f;
		[SerializeField] private TaldeNor.UI.TweenManager.Easing   _cancelTextScaleEasing   = TweenManager.Easing.EaseOutElastic;

		[SerializeField] private float   _failTextScaleDuration = 0.3f;
		[SerializeField] private TaldeNor.UI.TweenManager.Easing   _failTextScaleEasing   = TweenManager.Easing.EaseOutElastic;

		[SerializeField] private float   _failTextPosFinalY  = 200.0f;
		[SerializeField] private float   _failTextPosDuration = 0.5f;
		[SerializeField] private TaldeNor.UI.TweenManager.Easing   _failTextPosEasing   = TweenManager.Easing.EaseOutQuad;

        /// <summary>
        /// Each public transition returns early when the control is already in the target state, so
        /// repeated calls do not restart the running tweens.
        /// </summary>
        private States currentState = States.NONE;

        private RectTransform _rectTransform;
        private RectTransform _parentRectTransform;
        private CanvasGroup   _canvasGroup;

		private enum States
		{
			NONE,
			OK,
			INVALID,
			CANCEL,
		}

        public void MoveTo(Vector2 screenPoint)
        {
			Vector2 localPoint;
		    // Unity expects a null camera for a Screen Space - Overlay canvas. The point comes out
		    // in the parent's local space, so anchoredPosition puts the control under the pointer.
		    RectTransformUtility.ScreenPointToLocalPointInRectangle(_parentRectTransform, screenPoint, null, out localPoint);
		    _rectTransform.anchoredPosition = localPoint;
        }

        public void GoToStateOk()
        {
			if (currentState == States.OK)
				return;

			// From NONE the range starts fully transparent at normal scale, so the color tween
			// below fades it in over _rangeFadeInDuration.
			if (currentState == States.NONE)
			{
				_range.enabled = true;
                _range.sprite = _rangeSpriteDown;
				SetColor(_range,   _rangeColorOK);
                SetAlpha(_range,  0.0f);
                SetScale(_range,  _rangeScaleNormal);
				_failTextGraphic.enabled = false;
				_cancelTextGraphic.enabled = false;
			}

			// When leaving CANCEL, the cancel text fades out and is disabled once its fade ends.
			if (currentState == States.CANCEL)
			{ 
				AnimateAlpha(_cancelTextGraphic, 0.0f, _rangeFadeOutDuration, TweenManager.Easing.Linear, 0.0f, () =>
                {
					_cancelTextGraphic.enabled = false;
                });
			}

            // The pulse is delayed by the fade-in duration, so it starts after the range has
            // reached its color.
            StartAlphaLoop(_rangeFadeInDuration);
            AnimateColor(_range,   _rangeColorOK,       _rangeFadeInDuration, TweenManager.Easing.Linear, 0.0f);
            // When coming from CANCEL, the range grows back from the cancel scale to the normal
            // scale (0.6 to 1.0 by default) with elastic easing.
            AnimateScale(_range,   _rangeScaleNormal,  _rangeScaleDuration, _rangeScaleEasing, 0.0f);

            currentState = States.OK;
        }

        public void GoToStateInvalid()
        {
			if (currentState == States.INVALID)
				return;

			// Same entry as the OK state, but with the invalid color.
			if (currentState == States.NONE)
			{
				_range.enabled = true;
                _range.sprite = _rangeSpriteDown;
				SetColor(_range,   _rangeColorInvalid);
                SetAlpha(_range,  0.0f);
                SetScale(_range,  _rangeScaleNormal);
				_cancelTextGraphic.enabled = false;
			}

			if (currentState == States.CANCEL)
			{ 
				AnimateAlpha(_cancelTextGraphic, 0.0f, _rangeFadeOutDuration,  TweenManager.Easing.Linear, 0.0f, () =>
                {
					_cancelTextGraphic.enabled = false;
                });
			}

            StartAlphaLoop(_rangeFadeInDuration);
            AnimateColor(_range,   _rangeColorInvalid,  _rangeFadeInDuration, TweenManager.Easing.Linear, 0.0f);
            AnimateScale(_range,   _rangeScaleNormal,  _rangeScaleDuration, _rangeScaleEasing, 0.0f);

            currentState = States.INVALID;
        }

        public void GoToStateCancel()
        {
			if (currentState == States.CANCEL)
				return;

			// From NONE the range starts already at the cancel scale, so only its color and alpha
			// animate. From OK or INVALID it shrinks from the normal scale to the cancel scale.
			if (currentState == States.NONE)
			{
				_range.enabled = true;
                _range.sprite = _rangeSpriteDown;
				SetColor(_range,   _rangeColorCancel);
                SetAlpha(_range,  0.0f);
                SetScale(_range,  _rangeScaleCancel);
			}

            // Stops the pulse and resets the group alpha to 1, so the cancel look stays steady.
            StopAlphaLoop();
            AnimateColor(_range,   _rangeColorCancel,  _rangeFadeInDuration, TweenManager.Easing.Linear, 0.0f);
            AnimateScale(_range,   _rangeScaleCancel,  _rangeScaleDuration, _rangeScaleEasing, 0.0f);

			// Every time CANCEL is entered, the cancel text pops from scale 0 to 1 at full
			// opacity.
			SetScale(_cancelTextGraphic, 0.0f);
			SetAlpha(_cancelTextGraphic, 1.0f);
			_failTextGraphic.enabled = false;
			_cancelTextGraphic.enabled = true;
			AnimateScale(_cancelTextGraphic, 1.0f, _cancelTextScaleDuration, _cancelTextScaleEasing, 0.0f);

            currentState = States.CANCEL;
        }

		public void AnimateDeactivation()
		{
			if (currentState == States.OK)
			{
				// The OK exit swaps in the up sprite, then shrinks the range to zero and fades it
				// out at the same time.
				_range.sprite = _rangeSpriteUp;
				StopAlphaLoop();
				AnimateScale(_range, 0.0f, _rangeOKScaleOutDuration, _rangeOKScaleOutEasing);
				AnimateAlpha(_range, 0.0f, _rangeFadeOutDuration,  TweenManager.Easing.Linear, 0.0f, () =>
                {
                    // The state is already NONE when AnimateDeactivation returns. If a GoToState
                    // call runs before this fade ends, the check fails and the object stays
                    // active.
                    if (currentState == States.NONE)
                        gameObject.SetActive(false);
                });
			}

			// The INVALID exit pops the fail text, moves it up from y 0 to _failTextPosFinalY and
			// fades the range at once. The fail-text fade is delayed by _failTextScaleDuration, so
			// it starts after the pop. With the defaults the fade runs from 0.3 s to 0.4 s, the
			// rise lasts 0.5 s, and the deactivation is tied to the fade.
			if (currentState == States.INVALID)
			{
				_failTextGraphic.enabled = true;
				StopAlphaLoop();
				SetScale(_failTextGraphic, 0.0f);
				SetAlpha(_failTextGraphic, 1.0f);
				SetPosY (_failTextGraphic, 0.0f);
				AnimateScale(_failTextGraphic, 1.0f,  _failTextScaleDuration,  _failTextScaleEasing);
				AnimatePosY (_failTextGraphic, _failTextPosFinalY, _failTextPosDuration,  _failTextPosEasing);
				AnimateAlpha(_failTextGraphic, 0.0f, _rangeFadeOutDuration, TweenManager.Easing.Linear, _failTextScaleDuration, () =>
                {
                    if (currentState == States.NONE)
                        gameObject.SetActive(false);
                });

				AnimateAlpha (_range, 0.0f, _rangeFadeOutDuration, TweenManager.Easing.Linear, 0.0f);
			}

			// The CANCEL exit fades the cancel text and the range together. Only the range fade
			// can turn the object off.
			if (currentState == States.CANCEL)
			{
				StopAlphaLoop();
				AnimateAlpha(_cancelTextGraphic, 0.0f, _rangeFadeOutDuration,  TweenManager.Easing.Linear, 0.0f, () =>
                {
					_cancelTextGraphic.enabled = false;
                });
				AnimateAlpha(_range, 0.0f, _rangeFadeOutDuration, TweenManager.Easing.Linear, 0.0f, () =>
                {
                    if (currentState == States.NONE)
                        this.gameObject.SetActive(false);
                });
			}

			// The state is set here, before any tween ends. Calling this in NONE matches no
			// branch, so nothing animates and nothing is turned off.
			currentState = States.NONE;
		}

        /// <summary>
        /// Caches the components. If the CanvasGroup is missing or the parent is not a
        /// RectTransform, the alpha loop or MoveTo will hit a null reference.
        /// </summary>
        void Awake()
        {
            _canvasGroup = GetComponent<CanvasGroup>();
            _rectTransform = this.transform as RectTransform;
            _parentRectTransform = this.transform.parent as RectTransform;
		}

		/// <summary>
		/// Every graphic starts disabled, so the first GoToState after enabling decides what
		/// appears.
		/// </summary>
		void OnEnable()
		{
			_range.enabled = false;
			_cancelTextGraphic.enabled = false;
			_failTextGraphic.enabled = false;
		}

        private void StartAlphaLoop(float delay)
        {
			Singleton<TweenManager>.Instance.TryStopCanvasGroupAlphaCurve(_canvasGroup);
			_canvasGroup.alpha = 1.0f;
			// Loops the group alpha back and forth between 1 and _alphaLoopMinValue (0.7 by
			// default), each half taking _alphaLoopDuration.
			Singleton<TweenManager>.Instance.NewCanvasGroupAlphaCurve(_canvasGroup, 1.0f, _alphaLoopMinValue, _alphaLoopDuration, _alphaLoopEasing, delay, TweenManager.LoopMode.PingPong, 100000f, false, false, null);
        }

        private void StopAlphaLoop()
        {
			Singleton<TweenManager>.Instance.TryStopCanvasGroupAlphaCurve(_canvasGroup);
			_canvasGroup.alpha = 1.0f;
        }

        private void SetColor(Graphic g, Color c)
        {
			// Stopping the color curve first keeps a running tween from overwriting the value set
			// here.
			Singleton<TweenManager>.Instance.TryStopColorCurve(g);
			g.color = c;
        }

		private void AnimateColor(Graphic g, Color c, float duration, TweenManager.Easing easing, float delay, Action onFinished = null)
        {
			Singleton<TweenManager>.Instance.TryStopColorCurve(g);
			// The tween starts from the current color, so a curve cut off midway carries on from
			// where it was instead of jumping.
			Singleton<TweenManager>.Instance.NewColorCurve(g, g.color, c, duration, easing, delay, onFinishedCallback: onFinished);
        }

        private void SetAlpha(Graphic g, float a)
        {
			Singleton<TweenManager>.Instance.TryStopColorCurve(g);
			var c = g.color;
			c.a   = a;
			g.color = c;
        }

		private void AnimateAlpha(Graphic g, float a, float duration, TweenManager.Easing easing, float delay, Action onFinished = null)
        {
			Singleton<TweenManager>.Instance.TryStopColorCurve(g);
			// Only alpha is tweened, from its current value, so the RGB set by SetColor or
			// AnimateColor is kept.
			Singleton<TweenManager>.Instance.NewColorCurveAlpha(g, g.color.a, a, duration, easing, delay, onFinishedCallback: onFinished);
        }

        private void SetScale(Graphic g, float scale)
        {
			Singleton<TweenManager>.Instance.TryStopScaleCurve(g);
			g.transform.localScale = scale * Vector3.one;
        }

		private void AnimateScale(Graphic g, float scale, float duration, TweenManager.Easing easing, float delay = 0, Action onFinished = null)
        {
			Singleton<TweenManager>.Instance.TryStopScaleCurve(g);
			// The scale tween starts from the current local scale, so interrupting one scale tween
			// with another does not jump.
			Singleton<TweenManager>.Instance.NewScaleCurve(g, g.transform.localScale, scale * Vector3.one, duration, easing, delay, onFinishedCallback: onFinished);
        }

        private void SetPosY(Graphic g, float posY)
        {
			Singleton<TweenManager>.Instance.TryStopPositionCurve(g);
			Vector2 pos = g.rectTransform.anchoredPosition;
			pos.y = posY;
			g.rectTransform.anchoredPosition = pos;
        }

		private void AnimatePosY(Graphic g, float posY, float duration, TweenManager.Easing easing, float delay = 0, Action onFinished = null)
        {
			Singleton<TweenManager>.Instance.TryStopPositionCurve(g);
			// The target x is 0, not the current x, so the graphic also slides horizontally to x
			// 0.
			Singleton<TweenManager>.Instance.NewPositionCurve(g, g.rectTransform.anchoredPosition, new Vector2(0, posY), duration, easing, delay, onFinishedCallback: onFinished);
        }
    }
}
