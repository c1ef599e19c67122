/*
 * Plays groups of CocAnimation children as one sequence. Init sorts children with ANIMATOR_ types
 * into four lists. Play or PlayLooped then resets the chosen list, activates the object and starts
 * every member, counting finishes in _runningAnimations so one callback fires when all are done.
 * In looped mode each completed round starts the same list again, until StopAndReset, OnDisable or
 * a non-looped Play clears _looping. OnEnable starts the on-enable list, looped when
 * _loopOnEnableAnimations is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ClashOfClickers.UI
{
	public class CocAnimator : MonoBehaviour
	{
		[SerializeField]
		private bool _loopOnEnableAnimations;

		private bool _initAnimator;

		private List<CocAnimation> _onEnableAnimations;
		private List<CocAnimation> _customAnimations;

		private List<CocAnimation> _customInAnimations;
		private List<CocAnimation> _customOutAnimations;

        private List<CocAnimation> _currentAnimationsList;

        private int _runningAnimations;
		private bool _looping;
		private Action _onAnimationFinishedCallback;

		private void Awake()
		{
			Init();
		}

		private void OnEnable()
		{
			if (_loopOnEnableAnimations)
			{
				PlayLooped(_onEnableAnimations);
			}
			else
			{
				Play(_onEnableAnimations);
			}
		}

		private void OnDisable()
		{
			_looping = false;
		}

		public void AddAnimation(CocAnimation newAnimation)
		{
			newAnimation.Init();

			if (newAnimation.AnimationType == CocAnimation.AnimationTypes.ANIMATOR_ONENABLE)
			{
				_onEnableAnimations.Add(newAnimation);
			}
			else if (newAnimation.AnimationType == CocAnimation.AnimationTypes.ANIMATOR_CUSTOM)
			{
				_customAnimations.Add(newAnimation);
			}
			else if (newAnimation.AnimationType == CocAnimation.AnimationTypes.ANIMATOR_CUSTOM_IN)
			{
				_customInAnimations.Add(newAnimation);
			}
			else if (newAnimation.AnimationType == CocAnimation.AnimationTypes.ANIMATOR_CUSTOM_OUT)
			{
				_customOutAnimations.Add(newAnimation);
			}
		}

		/// <summary>
		/// PANEL_ and AUTO_LOOPABLE types leave the list null, which StopAndReset and DoPlay treat
		/// as the custom list.
		/// </summary>
		public void Play(CocAnimation.AnimationTypes animationTypes, Action onFinishedCallback = null, bool useRotations = true)
		{
			List<CocAnimation> animationsList = null;
			if (animationTypes == CocAnimation.AnimationTypes.ANIMATOR_ONENABLE)
			{
				animationsList = _onEnableAnimations;
			}
			else if (animationTypes == CocAnimation.AnimationTypes.ANIMATOR_CUSTOM)
			{
				animationsList = _customAnimations;
			}
			else if (animationTypes == CocAnimation.AnimationTypes.ANIMATOR_CUSTOM_IN)
			{
				animationsList = _customInAnimations;
			}
			else if (animationTypes == CocAnimation.AnimationTypes.ANIMATOR_CUSTOM_OUT)
			{
				animationsList = _customOutAnimations;
			}

			Play(animationsList, onFinishedCallback, useRotations);
		}

		public void Play(List<CocAnimation> animationsList = null, Action onFinishedCallback = null, bool useRotations = true)
		{
			StopAndReset(animationsList);
			// If the object was inactive, activating it can run OnEnable, which starts the
			// on-enable list. DoPlay then replaces the shared counter, callback and current list.
			gameObject.SetActive(true);
			DoPlay(animationsList, onFinishedCallback, useRotations);
		}

		public void PlayLooped(List<CocAnimation> animationsList = null)
		{
			StopAndReset(animationsList);
			gameObject.SetActive(true);
			_looping = true;
			DoPlay(animationsList, AnimationLoopFinished);
		}

		/// <summary>
		/// Clearing _looping here ends a loop, because AnimationLoopFinished checks it before
		/// restarting. Play also passes through here, so its members get AnimationFinished instead.
		/// </summary>
		public void StopAndReset(List<CocAnimation> animationsList = null)
		{
			_looping = false;

			animationsList = animationsList ?? _customAnimations;

			if (animationsList != null)
			{
				foreach (CocAnimation cocAnimation in animationsList)
				{
					cocAnimation.ResetToBeginning();
				}
			}
		}

		private void DoPlay(List<CocAnimation> animationsList = null, Action onFinishedCallback = null, bool useRotations = true)
		{
			_runningAnimations = 0;
			_onAnimationFinishedCallback = onFinishedCallback;

            _currentAnimationsList = animationsList ?? _customAnimations;

            // An empty list with no callback falls through to the else branch, where a count of
            // zero starts nothing.
            if (_currentAnimationsList.Count == 0 && onFinishedCallback != null)
			{
				onFinishedCallback();
			}
			else
			{
				// Counted in full before any Play because Play can call back synchronously when an
				// animation has nothing to tween.
				_runningAnimations = _currentAnimationsList.Count;
				for (int i = 0; i < _currentAnimationsList.Count; i++)
				{
					if (_looping)
					{
						_currentAnimationsList[i].Play(AnimationLoopFinished, useRotations);
					}
					else
					{
						_currentAnimationsList[i].Play(AnimationFinished, useRotations);
					}
				}
			}
		}

		protected virtual void Init()
		{
			if (!_initAnimator)
			{
				_initAnimator = true;

				_onEnableAnimations = new List<CocAnimation>();
				_customAnimations = new List<CocAnimation>();
				_customInAnimations = new List<CocAnimation>();
				_customOutAnimations = new List<CocAnimation>();

				// Children inactive at this point are not found by the default
				// GetComponentsInChildren overload and stay unregistered unless added later
				// through AddAnimation.
				CocAnimation[] animationsArray = gameObject.GetComponentsInChildren<CocAnimation>();
				for (int i = 0; i < animationsArray.Length; i++)
				{
					AddAnimation(animationsArray[i]);
				}
			}
		}

		private void AnimationFinished()
		{
			_runningAnimations--;
			if (_runningAnimations == 0 && _onAnimationFinishedCallback != null)
			{
				_onAnimationFinishedCallback();
			}
		}

		private void AnimationLoopFinished()
		{
			_runningAnimations--;
			// Restarts only when this round's last member has finished, looping is still on and
			// the object is active. For an empty list, DoPlay calls this once directly, which
			// takes the count from 0 to -1, so the loop stops instead of recursing.
			if (_runningAnimations == 0 && _looping && gameObject.activeInHierarchy)
			{
				PlayLooped(_currentAnimationsList);
			}
		}
	}
}
