/*
 * Tweens a UI element's anchored position, rotation, scale and color, or the alpha of a
 * CanvasGroup over its children, between serialized start and end values through TweenManager,
 * keyed on the element's Graphic. Play stops running curves, snaps each channel to its start value
 * and starts a curve only where start and end differ, counting them in _runningTweeners. Each
 * finished curve decrements that count, and the caller's callback runs when it reaches zero.
 * AnimationType decides who calls Play: CocPanel, CocAnimator, or the component itself on enable.
 */
using System;
using System.Collections.Generic;
using TaldeNor.Audio;
using TaldeNor.UI;
using UnityEngine;
using UnityEngine.UI;

namespace ClashOfClickers.UI
{
	public class CocAnimation : MonoBehaviour
	{
		/// <summary>
		/// PANEL_IN and PANEL_OUT are collected by CocPanel and the ANIMATOR_ values by
		/// CocAnimator. AUTO_LOOPABLE plays itself from OnEnable using AutoLoopMode, and every
		/// other type plays once.
		/// </summary>
		public enum AnimationTypes
		{
			PANEL_IN,
			PANEL_OUT,
			ANIMATOR_ONENABLE,
			ANIMATOR_CUSTOM,
			AUTO_LOOPABLE,
			ANIMATOR_CUSTOM_IN,
			ANIMATOR_CUSTOM_OUT
		}

		public AnimationTypes AnimationType;

		[Header("POSITION")]
		public Vector3 PosStart;
		public Vector3 PosEnd;

		public TweenManager.Easing PosEasing;
		public float PosDuration;
		public float PosDelay;

		[Header("ROTATION")]
		public Vector3 RotStart;
		public Vector3 RotEnd;

		public TweenManager.Easing RotEasing;
		public float RotDuration;
        public float RotDelay;

		[Header("SCALE")]
		public Vector3 ScaleStart = Vector3.one;
		public Vector3 ScaleEnd = Vector3.one;
		public TweenManager.Easing ScaleEasing;
		public float ScaleDuration;
		public float ScaleDelay;

		[Header("COLOR")]
		public bool ApplyColorAnimationToAllChildren;
		public Color ColorStart = Color.white;
		public Color ColorEnd = Color.white;
		public TweenManager.Easing ColorEasing;
		public float ColorDuration;
		public float ColorDelay;

		[Header("AUTO LOOPABLE MODE")]
		public TweenManager.LoopMode AutoLoopMode;

		private bool _initAnimation;
		private Animation _animation;
		private RectTransform _rectTransform;
		private Graphic _graphic;
		private CanvasGroup _canvasGroup;
		/// <summary>
		/// Number of curves started by the current Play that have not yet reported completion.
		/// </summary>
		private int _runningTweeners;

		private Action _onAnimationFinishedCallback;

		public bool IsAutoLoop
		{
			get { return AnimationType == AnimationTypes.AUTO_LOOPABLE; }
		}

		private void Awake()
		{
			Init();
		}

		private void OnEnable()
		{
			if (IsAutoLoop)
			{
				Play();
			}
		}

		private void OnDisable()
		{
			StopAllTweeners();
		}

		/// <summary>
		/// Unity calls Reset when the component is added or reset in the editor. Seeding each start
		/// and end with the current values means no channel animates until one of them is edited.
		/// </summary>
		private void Reset()
		{
			Init();

			PosStart = _rectTransform.anchoredPosition;
			PosEnd = _rectTransform.anchoredPosition;

			RotStart = _rectTransform.localEulerAngles;
			RotEnd = _rectTransform.localEulerAngles;

			ScaleStart = _rectTransform.localScale;
			ScaleEnd = _rectTransform.localScale;

			ColorStart = _graphic.color;
			ColorEnd = _graphic.color;
		}

		/// <summary>
		/// Caches components once. A NonDrawingGraphic is added when the object has no Graphic
		/// because every TweenManager call here is keyed on _graphic.
		/// </summary>
		public void Init()
		{
			if (!_initAnimation)
			{
				_rectTransform = GetComponent<RectTransform>();
				_animation = GetComponent<Animation>();
				_graphic = GetComponent<Graphic>();

				if (_graphic == null)
				{
					_graphic = gameObject.AddComponent<NonDrawingGraphic>();
				}

				// The CanvasGroup is only fetched or added here, so
				// ApplyColorAnimationToAllChildren must already be true at the first Init for the
				// color paths that use _canvasGroup.
				if (ApplyColorAnimationToAllChildren)
				{
					_canvasGroup = GetComponent<CanvasGroup>();
					if (_canvasGroup == null)
					{
						_canvasGroup = gameObject.AddComponent<CanvasGroup>();
					}
				}

				_initAnimation = true;
			}
		}

		/// <summary>
		/// A legacy Animation component on the object is disabled while tweening. Only
		/// AnimationFinished enables it again, and that runs only when a callback was passed and
		/// all curves complete.
		/// </summary>
		public void Play(Action onAnimationFinishedCallback = null, bool useRotations = true)
		{
			Init();

			if (_animation != null)
			{
				_animation.enabled = false;
			}

			_onAnimationFinishedCallback = onAnimationFinishedCallback;

			// Curves from an earlier run are stopped and the counter restarted at zero, so only
			// this run's curves are counted.
			if (_runningTweeners != 0)
			{
				StopAllTweeners();
			}

			_runningTweeners = 0;

			PlayPositionAnimation();
			PlayRotationAnimation(useRotations);
			PlayScaleAnimation();
			PlayColorAnimation();

			// When every channel has equal start and end values nothing was tweened, and the
			// callback runs synchronously inside Play. Callers that count finishes must tally them
			// before calling Play.
			if (_runningTweeners == 0 && onAnimationFinishedCallback != null)
			{
				onAnimationFinishedCallback();
			}
		}

		/// <summary>
		/// Returns only the animating channels to their start values. A channel whose start equals
		/// its end keeps its current value.
		/// </summary>
		public void ResetToBeginning()
		{
			Init();

			StopAllTweeners();

			if (PosStart != PosEnd)
			{
				_rectTransform.anchoredPosition = PosStart;
			}
			if (RotStart != RotEnd)
			{
				_rectTransform.localRotation = Quaternion.Euler(RotStart);
			}
			if (ScaleStart != ScaleEnd)
			{
				_rectTransform.localScale = ScaleStart;
			}
			if (ColorStart != ColorEnd)
			{
				if (ApplyColorAnimationToAllChildren)
				{
					_canvasGroup.alpha = ColorStart.a;
				}
				else
				{
					_graphic.color = ColorStart;
				}
			}
		}

		/// <summary>
		/// Groups every CocAnimation on the object and its descendants by AnimationType; inactive
		/// children are skipped by the default overload. Types with no components get no key.
		/// </summary>
		public static Dictionary<AnimationTypes, List<CocAnimation>> GetAnimationsOf(GameObject gameObject)
		{
			Dictionary<AnimationTypes, List<CocAnimation>> animationsDict = new Dictionary<AnimationTypes, List<CocAnimation>>();

			CocAnimation[] animationsArray = gameObject.GetComponentsInChildren<CocAnimation>();
			foreach (CocAnimation cocAnimation in animationsArray)
			{
				if (!animationsDict.ContainsKey(cocAnimation.AnimationType))
				{
					animationsDict[cocAnimation.AnimationType] = new List<CocAnimation>();
				}

				animationsDict[cocAnimation.AnimationType].Add(cocAnimation);
			}

			return animationsDict;
		}

		private void PlayPositionAnimation()
		{
			TweenManager.Instance.TryStopPositionCurve(_graphic);
			_rectTransform.anchoredPosition = PosStart;

			if (PosStart != PosEnd)
			{
				TweenManager.Instance.NewPositionCurve(_graphic, PosStart, PosEnd, PosDuration, PosEasing, PosDelay, GetLoopMode(), 100000, false, false, TweenerFinished);
				_runningTweeners++;
			}
		}

		private void PlayRotationAnimation(bool useRotations = true)
		{
			TweenManager.Instance.TryStopRotationCurve(_graphic);

			_rectTransform.localEulerAngles = RotStart;

			if (useRotations)
			{
				if (RotStart != RotEnd)
				{
					TweenManager.Instance.NewRotationCurve(_graphic, RotStart, RotEnd, RotDuration, RotEasing, RotDelay, GetLoopMode(), 100000, false, false, TweenerFinished);
					_runningTweeners++;
				}
			}
			else
			{
				// With rotations off, the element is forced to a zero world rotation and RotEnd is
				// overwritten with zero. That zero then stays in RotEnd for later plays and for
				// ResetToBeginning.
				RotEnd = Vector3.zero;
				_graphic.rectTransform.rotation = Quaternion.Euler(RotEnd.x, RotEnd.y, RotEnd.z);
			}
		}

		private void PlayScaleAnimation()
		{
			TweenManager.Instance.TryStopScaleCurve(_graphic);

			_rectTransform.localScale = ScaleStart;

			if (ScaleStart != ScaleEnd)
			{
				TweenManager.Instance.NewScaleCurve(_graphic, ScaleStart, ScaleEnd, ScaleDuration, ScaleEasing, ScaleDelay, GetLoopMode(), 100000, false, false, TweenerFinished);
				_runningTweeners++;
			}
		}

		private void PlayColorAnimation()
		{
			TweenManager.Instance.TryStopColorCurve(_graphic);
			if (_canvasGroup != null)
			{
				TweenManager.Instance.TryStopCanvasGroupAlphaCurve(_canvasGroup);
			}

			if (ColorStart != ColorEnd)
			{
				// In children mode only the alpha values reach the CanvasGroup, so an RGB-only
				// difference still starts a curve, from one alpha to the same alpha. For example,
				// (1,1,1,0) to (1,1,1,1) fades the whole subtree in.
				if (ApplyColorAnimationToAllChildren)
				{
					_canvasGroup.alpha = ColorStart.a;
					TweenManager.Instance.NewCanvasGroupAlphaCurve(_canvasGroup, ColorStart.a, ColorEnd.a, ColorDuration, ColorEasing, ColorDelay,
						                                               GetLoopMode(), 100000, false, false, TweenerFinished);
				}
				else
				{
					_graphic.color = ColorStart;
					TweenManager.Instance.NewColorCurve(_graphic, ColorStart, ColorEnd, ColorDuration, ColorEasing, ColorDelay,
						                                GetLoopMode(), 100000, false, false, TweenerFinished);
				}

				_runningTweeners++;
			}
			else if (ApplyColorAnimationToAllChildren)
			{
				_canvasGroup.alpha = ColorStart.a;
			}
		}

		private void StopAllTweeners()
		{
			// Does nothing when TweenManager.Instance is null. It leaves _runningTweeners as it
			// is; Play zeroes the counter itself.
			if (TweenManager.Instance != null)
			{
				TweenManager.Instance.TryStopPositionCurve(_graphic);
				TweenManager.Instance.TryStopRotationCurve(_graphic);
				TweenManager.Instance.TryStopScaleCurve(_graphic);
				TweenManager.Instance.TryStopColorCurve(_graphic);
				if (_canvasGroup != null)
				{
					TweenManager.Instance.TryStopCanvasGroupAlphaCurve(_canvasGroup);
				}
			}
		}

		/// <summary>
		/// Completion handler for every curve. The last curve to finish calls AnimationFinished,
		/// but only if Play was given a callback.
		/// </summary>
		private void TweenerFinished()
		{
			_runningTweeners--;
			if (_runningTweeners == 0 && _onAnimationFinishedCallback != null)
			{
				AnimationFinished();
			}
		}

		private void AnimationFinished()
		{
			if (_animation != null)
			{
				_animation.enabled = true;
			}

			_onAnimationFinishedCallback();
		}

		private TweenManager.LoopMode GetLoopMode()
		{
			return IsAutoLoop ? AutoLoopMode : TweenManager.LoopMode.None;
		}
	}
}
