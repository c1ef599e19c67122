/*
 * Shows and hides a panel by playing its PANEL_IN or PANEL_OUT child animations while tracking a
 * four-step State. Show(true) activates the object and moves from Closed to Opening, then to Open
 * once every in-animation has reported. Show(false) goes through Closing to Closed the same way.
 * Each direction keeps its own counter and callback, and starting one direction drops the other
 * direction's callback.
 */
using System;
using System.Collections.Generic;
using TaldeNor.UI;
using UnityEngine;

namespace ClashOfClickers.UI
{
	public class CocPanel : MonoBehaviour
	{
		public enum State
		{
			Closed = 0,
			Opening,
			Open,
			Closing
		}

		private bool _initPanel;

		private List<CocAnimation> _inAnimations;
		private List<CocAnimation> _outAnimations;

		private int _runningInAnimations;
		private int _runningOutAnimations;

		private Action _onInAnimationFinishedCallback;
		private Action _onOutAnimationFinishedCallback;

		public bool IsShowing
		{
			get { return PanelState == State.Opening || PanelState == State.Open; }
		}

		public State PanelState
		{
			get; protected set;
		}

		public virtual void Init()
		{
			if (!_initPanel)
			{
				_initPanel = true;

				_inAnimations = new List<CocAnimation>();
				_outAnimations = new List<CocAnimation>();

				CocAnimation[] animationsArray = gameObject.GetComponentsInChildren<CocAnimation>();
				for (int i = 0; i < animationsArray.Length; i++)
				{
					AddAnimation(animationsArray[i]);
				}

				PanelState = State.Closed;
			}
		}

		/// <summary>
		/// Calls Init first, so animations can be registered before the panel's own setup has run.
		/// Types other than the two panel types are ignored.
		/// </summary>
		public void AddAnimation(CocAnimation newAnimation)
		{
			Init();

			newAnimation.Init();

			if (newAnimation.AnimationType == CocAnimation.AnimationTypes.PANEL_IN)
			{
				_inAnimations.Add(newAnimation);
			}
			else if (newAnimation.AnimationType == CocAnimation.AnimationTypes.PANEL_OUT)
			{
				_outAnimations.Add(newAnimation);
			}
		}

		public void Show(bool show = true, bool animate = true, Action onFinishedCallback = null, bool useRotations = true)
		{
			Init();

			if (show)
			{
				gameObject.SetActive(true);

				_runningInAnimations = 0;
				_onInAnimationFinishedCallback = onFinishedCallback;
				// With the hide callback dropped, an out-sequence that is still finishing no
				// longer calls its caller back.
				_onOutAnimationFinishedCallback = null;

				if (_inAnimations.Count == 0)
				{
					PanelState = State.Open;
					if (onFinishedCallback != null)
					{
						onFinishedCallback();
					}
				}
				else
				{
					PanelState = State.Opening;
					// All counted before any Play since an animation with nothing to tween finishes
					// inside Play; counting one at a time would reach zero early and fire more than
					// once.
					_runningInAnimations = _inAnimations.Count;
					for (int i = 0; i < _inAnimations.Count; i++)
					{
						_inAnimations[i].Play(AnimationInFinished, useRotations);
					}
				}
			}
			else
			{
				// Hiding does not deactivate the object; that is left to the callback. Out
				// animations play with useRotations at its default of true.
				_runningOutAnimations = 0;
				_onOutAnimationFinishedCallback = onFinishedCallback;
				_onInAnimationFinishedCallback = null;

				if (_outAnimations.Count == 0)
				{
					PanelState = State.Closed;
					if (onFinishedCallback != null)
					{
						onFinishedCallback();
					}
				}
				else
				{
					PanelState = State.Closing;
					_runningOutAnimations = _outAnimations.Count;
					for (int i = 0; i < _outAnimations.Count; i++)
					{
						_outAnimations[i].Play(AnimationOutFinished);
					}
				}
			}
		}

		private void AnimationInFinished()
		{
			_runningInAnimations--;

			// State becomes Open only when the last in-animation reports.
			if (_runningInAnimations == 0)
			{
				PanelState = State.Open;

				if (_onInAnimationFinishedCallback != null)
				{
					_onInAnimationFinishedCallback();
				}
			}
		}

		private void AnimationOutFinished()
		{
			_runningOutAnimations--;

			if (_runningOutAnimations == 0)
			{
				PanelState = State.Closed;

				if (_onOutAnimationFinishedCallback != null)
				{
					_onOutAnimationFinishedCallback();
				}
			}
		}
	}
}
