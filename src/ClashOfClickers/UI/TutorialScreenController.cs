/*
 * Drives the tutorial overlay screen. On load it keeps a typed reference to the tutorial view and
 * listens for the loading screen going away. Most public methods pass straight through to that
 * view for masks, pointer hands, messages, mission panels, input locks and object bring-to-front
 * effects. The tap-feedback part runs one coroutine at a time: while a tutorial timeline is
 * running, it hides the hand whenever the player taps or a condition fails. It shows the hand
 * again after tapWait idle seconds and counts how often the hand was shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static ClashOfClickers.Documents.User;
using ClashOfClickers.Managers;
using ClashOfClickers.Tutorial;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using UnityEngine;
using UnityEngine.UI;
using static TaldeNor.UI.ScreenManager;

namespace ClashOfClickers.UI
{
    /// <summary>
    /// Represents the tutorial overlay screen with masks, pointers and messages.
    /// </summary>
    public class TutorialScreenController : ScreenController
    {
        /// <summary>
        /// Assigned in OnScreenLoaded through an as-cast, so it is null before that point, or if
        /// the screen's view is not a TutorialScreenView. Every forwarding method needs it to be
        /// set.
        /// </summary>
        private TutorialScreenView _tutorialScreenView;
        private ScreenController _screenController;

        /// <summary>
        /// Handle to the running tap-feedback coroutine, or null when none is tracked. It lets a
        /// new start or EndTapFeedback stop the previous coroutine.
        /// </summary>
        private Coroutine _tapFeedbackCoroutine;
        /// <summary>
        /// Counts how many times the hand was shown by TapFeedbackUpdate. Both StartTapFeedback
        /// overloads reset it to 0.
        /// </summary>
        private int _tapFeedbackTimesCounter = 0;
        public int TapFeedbackTimesCounter { get { return _tapFeedbackTimesCounter; } }

        public override string SceneName
        {
            get { return "SCR_Tutorial"; }
        }

        public override float AudioVolume
        {
            get { return 1f; }
        }

        public override PersistenceHint Persistence
        {
            get { return PersistenceHint.UnloadAlways; }
        }

        /// <summary>
        /// Looks the screen up through ScreenManager on each access, so the value reflects whatever
        /// instance is currently registered.
        /// </summary>
        public static TutorialScreenController ScreenController
        {
            get { return ScreenManager.Instance.GetScreen<TutorialScreenController>(); }
        }

        public ControlInput TapHandPointTo
        {
            get { return _tutorialScreenView.TapHandPointTo; }
        }

        #region Monobehavior stack

        /// <summary>
        /// The base load runs first, because the view is read from _screenView after it.
        /// </summary>
        public override void OnScreenLoaded()
        {
            base.OnScreenLoaded();

            _tutorialScreenView = _screenView as TutorialScreenView;

            // Removing the handler before adding it stops it from being attached twice if the
            // screen is loaded again.
            Loading.OnLoadingScreenDeactivated -= OnLoadingScreenDeactivated;
            Loading.OnLoadingScreenDeactivated += OnLoadingScreenDeactivated;
        }

        public override void OnScreenDestroy()
        {
            // Detaches from the static Loading event, so a destroyed screen is not called back.
            Loading.OnLoadingScreenDeactivated -= OnLoadingScreenDeactivated;

        }

        #endregion

        /// <summary>
        /// Disables the pointer
        /// </summary>
        public void DisablePointer()
        {
            _tutorialScreenView.DisablePointer();
        }

        /// <summary>
        /// Shows tutorial mission
        /// </summary>
        public void ShowTutorialMission(System.Action callback = null)
        {
            _tutorialScreenView.ShowTutorialMission(callback);
        }

        /// <summary>
        /// Sets the mission progress to the specified text
        /// </summary>
        public void SetMissionProgress(string progress)
        {
            _tutorialScreenView.SetMissionProgress(progress);
        }

        /// <summary>
        /// Plays the hide animation on the mission panel, and passes the callback to the view.
        /// </summary>
        public void PlayHideMissionAnimaiton(System.Action callback = null)
        {
            _tutorialScreenView.PlayHideMissionAnimation(callback);
        }

        /// <summary>
        /// The progress text is set before the completion animation plays, so the animation shows
        /// the final value.
        /// </summary>
        public void SetMissionComplete(string progress, System.Action callback = null)
        {
            _tutorialScreenView.SetMissionProgress(progress);
            _tutorialScreenView.PlayMissionCompleteAnimation(callback);
        }

        /// <summary>
        /// Animates pointer timer properties
        /// </summary>
        public void AnimatePointerTimer(bool enable)
        {
            _tutorialScreenView.AnimatePointerTimer(enable);
        }

        /// <summary>
        /// Locks screen input
        /// </summary>
        public void LockInput()
        {
            _tutorialScreenView.ActivateScreenInputMask();
        }

        /// <summary>
        /// Unlocks screen input
        /// </summary>
        public void UnlockInput()
        {
            _tutorialScreenView.DisableScreenInputMask();
        }

        public void EnableBlackBackground()
        {
            _tutorialScreenView.EnableBlackBackground();
        }

        public void DisableBlackBackground()
        {
            _tutorialScreenView.DisableScreenBackground();
        }


        /// <summary>
        /// Shows a tutorial message to the user
        /// </summary>
        public void ShowMessage(string text, float offset)
        {
            _tutorialScreenView.ActivateMessageTutorial(text, offset);
        }

        /// <summary>
        /// Hides the tutorial message
        /// </summary>
        public void HideMessage()
        {
            _tutorialScreenView.DesactiveMessageTutorial(true);
        }

        /// <summary>
        /// Emphasises the specified control input
        /// </summary>
        public void PointControlInput(ControlInput controlInput, CocTutorialData.Pointer pointer, TutorialScreenView.PointerAnimationType pointerAnimation)
        {
            // The radius and angle from the tutorial pointer data set where the hand sits relative
            // to the target.
            _tutorialScreenView.PointControlInputAndFollow(controlInput, pointer.Radius, pointer.Angle, pointerAnimation);
        }

        /// <summary>
        /// Emphasises the specified graphic
        /// </summary>
        public void PointGraphic(Graphic graphic, CocTutorialData.Pointer pointer, TutorialScreenView.PointerAnimationType pointerAnimation = TutorialScreenView.PointerAnimationType.Tap)
        {
            _tutorialScreenView.PointGraphicAndFollow(graphic, pointer.Radius, pointer.Angle, pointerAnimation);
        }

        /// <summary>
        /// Masks the specified graphic
        /// </summary>
        public void MaskGraphic(Graphic graphic, Graphic visualMaskedGraphic = null, Graphic secondVisualMaskedGraphic = null, bool maskOnlyHalfScreen = false, bool useRoundMask = false, bool useVisualMask = true, float maskOffset = 0f)
        {
            _tutorialScreenView.MaskGraphicAndFollow(graphic, visualMaskedGraphic, secondVisualMaskedGraphic, maskOnlyHalfScreen, useRoundMask, useVisualMask, maskOffset);
        }

        /// <summary>
        /// Masks the specified control input
        /// </summary>
        public void MaskControlInput(ControlInput controlInput, Graphic visualMaskedGraphic = null, Graphic secondVisualMaskedGraphic = null, bool maskOnlyHalfScreen = false, bool useRoundMask = false, bool useVisualMask = true, float maskOffset = 0f)
        {
            _tutorialScreenView.MaskControlInputAndFollow(controlInput, visualMaskedGraphic, secondVisualMaskedGraphic, maskOnlyHalfScreen, useRoundMask, useVisualMask, maskOffset);
        }

        /// <summary>
        /// Disables all masks and pointers that may be active
        /// </summary>
        public void DisableMaskAndPointer()
        {
            // Clears both the pointer and the graphic mask. DisablePointer alone leaves the mask
            // active.
            _tutorialScreenView.DisablePointer();
            _tutorialScreenView.DisableGraphicMask();
        }

        public void InitTutorialMissionGraphic(string name, string progress)
        {
            _tutorialScreenView.InitTutorialMissionGraphic(name, progress);
        }

        #region Advanced C.T.A.s
        /// <summary>
        /// Passes one or two transforms to the view's BringObject. PerfectReturnObjectToOrigin
        /// undoes it with ReturnObject.
        /// </summary>
        public void PerfectBringObject(Transform t1, Transform t2 = null)
        {
            _tutorialScreenView.BringObject(t1, t2);
        }

        public void PerfectMaskControlInput(ControlInput c, Graphic graphicToMask = null)
        {
            // The view's BringObjectDummyGraphicToMask serves as the first visual mask, and the
            // optional graphic as the second.
            _tutorialScreenView.MaskControlInputAndFollow(c, _tutorialScreenView.BringObjectDummyGraphicToMask, graphicToMask);
        }

        public void PerfectMaskGraphic(Graphic g, Graphic graphicToMask = null)
        {
            _tutorialScreenView.MaskGraphicAndFollow(g, _tutorialScreenView.BringObjectDummyGraphicToMask, graphicToMask);
        }

        /// <summary>
        /// Runs three steps in order: bring the objects forward, mask the control using the dummy
        /// graphic, then point a tap hand at the same control.
        /// </summary>
        public void PerfectMaskAndPointControlInput(ControlInput c, CocTutorialData.Pointer p, Transform t1, Transform t2 = null)
        {
            _tutorialScreenView.BringObject(t1, t2);
            _tutorialScreenView.MaskControlInputAndFollow(c, _tutorialScreenView.BringObjectDummyGraphicToMask, null);
            _tutorialScreenView.PointControlInputAndFollow(c, p.Radius, p.Angle, TutorialScreenView.PointerAnimationType.Tap);
        }

        public void PerfectReturnObjectToOrigin(Transform t1, Transform t2 = null)
        {
            _tutorialScreenView.ReturnObject(t1, t2);
        }
        #endregion

        #region TapFeedback
        /// <summary>
        /// A condition that must hold for the tap hand to be shown. TapFeedbackUpdate checks it on
        /// every frame.
        /// </summary>
        public delegate bool ConditionCallback();
        public delegate void FirstCheckFreeTutorialCallback(object sender, EventArgs e);

        /// <summary>
        /// This overload passes no graphic, so the hand targets the view's TapHandPointTo in most
        /// states. handOffset and handAngle serve as the pointer radius and angle.
        /// </summary>
        public void StartTapFeedback(TutorialTimeline tutorial, ConditionCallback condition, float tapWait, float textOffset, float handOffset = 0f, float handAangle = 0f, TutorialScreenView.PointerAnimationType animationType = TutorialScreenView.PointerAnimationType.Tap)
        {
            // Any earlier feedback coroutine is stopped first, so only one loop drives the hand.
            // The counter is then reset for the new run.
            if (_tapFeedbackCoroutine != null)
            {
                StopCoroutine(_tapFeedbackCoroutine);
            }
            _tapFeedbackCoroutine = StartCoroutine(TapFeedbackUpdate(tutorial, condition, tapWait, null, handOffset, handAangle, animationType));
            _tapFeedbackTimesCounter = 0;
        }

        /// <summary>
        /// This overload takes the graphic to point at and reads radius and angle from the pointer
        /// settings. The graphic is used only in the recruit-units tutorial states.
        /// </summary>
        public void StartTapFeedback(TutorialTimeline tutorial, ConditionCallback condition, float tapWait, Graphic graphic, CocTutorialData.Pointer pointerSetings, TutorialScreenView.PointerAnimationType animationType = TutorialScreenView.PointerAnimationType.Tap)
        {
            if (_tapFeedbackCoroutine != null)
            {
                StopCoroutine(_tapFeedbackCoroutine);
            }
            _tapFeedbackCoroutine = StartCoroutine(TapFeedbackUpdate(tutorial, condition, tapWait, graphic, pointerSetings.Radius, pointerSetings.Angle, animationType));
            _tapFeedbackTimesCounter = 0;
        }

        /// <summary>
        /// Stops and forgets the coroutine if there is one, and always hides the pointer, even when
        /// no coroutine was running.
        /// </summary>
        public void EndTapFeedback()
        {
            if (_tapFeedbackCoroutine != null)
            {
                StopCoroutine(_tapFeedbackCoroutine);
                _tapFeedbackCoroutine = null;
            }
            _tutorialScreenView.DisablePointer();
        }

        private IEnumerator TapFeedbackUpdate(TutorialTimeline tutorial, ConditionCallback condition, float tapWait, Graphic graphic, float handOffset, float handAngle, TutorialScreenView.PointerAnimationType animationType = TutorialScreenView.PointerAnimationType.Tap)
        {
            // tapT is when the idle timer last restarted; it begins at the start of the coroutine.
            float tapT = Time.time;
            // showing starts as true. The hand is therefore first shown only after a tap or a
            // failed condition has hidden it and tapWait more seconds have passed.
            bool showing = true;

            CocDouble resources = UserManager.Instance.Resource1;
            int strength = UserManager.Instance.Strength;

            // The loop runs once per frame for as long as the given timeline is running, and ends
            // on its own when the timeline stops.
            while (TutorialManager.Instance.IsTutorialRunning(tutorial))
            {
                bool resetFeedback = false;

                //Check if has pressed a screen and if tutorial doesn't meet his conditions
                if (InputManager.Instance.GetLastFrameTaps(true) > 0 || !condition.Invoke())
                {
                    resetFeedback = true;
                }

                //Check if the tutorial demands a reset
                if (resetFeedback)
                {
                    // A reset restarts the idle timer and hides the hand if it was showing.
                    tapT = Time.time;
                    if (showing)
                    {
                        showing = false;
                        _tutorialScreenView.DisablePointer();
                    }
                }
                //Check if the time has passed and if the tutorial is in his correct conditions
                else if (Time.time - tapT > tapWait && !showing && condition.Invoke())
                {
                    showing = true;

                    //Check if the tutorial is on any of the views where is a graphic with the pointer
                    if (UserManager.Instance.CurrentTutorial == TutorialState.RECRUIT_UNITS_1 ||
                    UserManager.Instance.CurrentTutorial == TutorialState.RECRUIT_UNITS_2 ||
                    UserManager.Instance.CurrentTutorial == TutorialState.RECRUIT_UNITS_3 ||
                    UserManager.Instance.CurrentTutorial == TutorialState.RECRUIT_UNITS_4)
                    {
                        _tutorialScreenView.PointGraphicAndFollow(graphic, handOffset, handAngle, animationType);

                    }
                    else
                    {
                        _tutorialScreenView.PointControlInputAndFollow(_tutorialScreenView.TapHandPointTo, handOffset, handAngle, animationType);
                    }
                    _tapFeedbackTimesCounter++;
                }

                // Yields for one frame, the same as yield return null.
                yield return 0;
            }
        }

        /// <summary>
        /// When the loading screen goes away and a tutorial message is active, the message is
        /// turned off with false and then activated again without arguments.
        /// </summary>
        private void OnLoadingScreenDeactivated(Loading sender, EventArgs e)
        {
            if (_tutorialScreenView.IsMessageTutorialActive())
            {
                _tutorialScreenView.DesactiveMessageTutorial(false);
                _tutorialScreenView.ActivateMessageTutorial();
            }
        }

        #endregion
    }
}
