/*
 * Defines two kinds of tutorial step and a timeline that keeps steps in order along with named
 * positions in that order. Each step resets its state in BeforeStep, reports completion through
 * the hasFinished output of Execute, and may run a callback in BeforeNextStep. One step waits for
 * a click on a control looked up when the step begins; the other accumulates frame time until a
 * duration passes. The timeline gives each added step a reference back to itself and maps each
 * label to the index of the step added after it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// define tutorial steps with this
namespace TaldeNor.UI
{
    /// <summary>
    /// Completes once the control returned by the delegate is clicked; the control is fetched in
    /// BeforeStep rather than stored at construction, so each run of the step asks for it again.
    /// </summary>
    public class TutorialStepWaitControlInputDelegate : TutorialStep
    {
        public delegate ControlInput GetControlInputDelegate();
        public delegate void WaitControlInputClickCallback(ControlInput controlInput, string optionalText, object customData);

        private bool _controlClicked;
        private GetControlInputDelegate _getControlInputDelegate;
        private ControlInput _controlInput;
        private WaitControlInputClickCallback _waitControlInputCallback;
        private string _optionalText;
        private WaitControlInputClickCallback _onControlInputClicked;

        public TutorialStepWaitControlInputDelegate(GetControlInputDelegate getControlInputDelegate, WaitControlInputClickCallback waitControlInputCallback, string optionalText = null, WaitControlInputClickCallback onControlInputClicked = null, object customData = null)
        {
            _getControlInputDelegate = getControlInputDelegate;
            _waitControlInputCallback = waitControlInputCallback;
            _optionalText = optionalText;
            _onControlInputClicked = onControlInputClicked;
            CustomData = customData;
        }

        public override void BeforeStep()
        {
            // Resetting the flag lets the step be run again after an earlier click.
            _controlClicked = false;
            _controlInput = _getControlInputDelegate();
            // With no control there is no subscription, so _controlClicked stays false and Execute
            // keeps reporting unfinished.
            if (_controlInput == null)
                return;
            // This callback runs before the click handler is attached and receives the optional
            // text and custom data.
            if (_waitControlInputCallback != null)
                _waitControlInputCallback(_controlInput, _optionalText, CustomData);

            _controlInput.OnInputClickEvent += OnRegisteredControlClick;
        }

        public override void Execute(out bool hasFinished)
        {
            hasFinished = _controlClicked;
        }

        public override void BeforeNextStep()
        {
        }

        /// <summary>
        /// The cast throws InvalidCastException if the event source is not a ControlInput.
        /// </summary>
        private void OnRegisteredControlClick(IControlInput controlInputInterface, UnityEngine.EventSystems.PointerEventData eventData)
        {
            ControlInput controlInput = (ControlInput)controlInputInterface;
            // Detaching on the first click keeps later clicks from running the callback again.
            _controlInput.OnInputClickEvent -= OnRegisteredControlClick;
            if (_onControlInputClicked != null)
                _onControlInputClicked(controlInput, _optionalText, CustomData);
            // The flag is set after the callback, so Execute reports the step finished on its next
            // call.
            _controlClicked = true;
        }
    }

    public class TutorialStepWaitSeconds : TutorialStep
    {
        public delegate void ExecutionCallback(object customData);

        private float _timer;
        private float _secondsToWait;
        private bool _realtime;
        private ExecutionCallback _onBeginWait;
        private ExecutionCallback _onWaitFinished;

        public TutorialStepWaitSeconds(float secondsToWait, bool realtime, ExecutionCallback onBeginWait = null, ExecutionCallback onWaitFinished = null, object customData = null)
        {
            _secondsToWait = secondsToWait;
            _realtime = realtime;
            _onBeginWait = onBeginWait;
            _onWaitFinished = onWaitFinished;
            CustomData = customData;
        }

        public override void BeforeStep()
        {
            _timer = 0;
            if(_onBeginWait != null)
                _onBeginWait(CustomData);
        }

        public override void Execute(out bool hasFinished)
        {
            // With realtime set, unscaled time keeps counting when Time.timeScale is 0; without
            // it, a timeScale of 0 adds nothing. For example, 2 seconds at 60 frames per second
            // takes about 120 calls.
            _timer += _realtime == false ? Time.deltaTime : Time.unscaledDeltaTime;
            // Because the test is >=, a wait of zero or less finishes on the first Execute.
            hasFinished = _timer >= _secondsToWait;
        }

        public override void BeforeNextStep()
        {
            // The finish callback runs here, not in Execute.
            if (_onWaitFinished != null)
                _onWaitFinished(CustomData);
        }
    }

    public class TutorialTimeline
    {
        private string _name;
        private List<TutorialStep> _steps;
        /// <summary>
        /// Maps each label to an index into _steps.
        /// </summary>
        private Dictionary<string, int> _labels;

        public TutorialTimeline(string tutorialName)
        {
            _name = tutorialName;
            _steps = new List<TutorialStep>();
            _labels = new Dictionary<string, int>();
        }

        public string Name
        {
            get { return _name; }
        }

        public IList<TutorialStep> Steps
        {
            // The read-only wrapper means steps can only be added through AddTutorialStep, which
            // sets their Timeline.
            get { return _steps.AsReadOnly(); }
        }

        public void Clear()
        {
            // Labels are cleared with the steps, since their indices point into the old list.
            _steps.Clear();
            _labels.Clear();
        }

        public void AddTutorialStep(TutorialStep newStep)
        {
            newStep.Timeline = this;
            _steps.Add(newStep);
        }

        public void DefineLabel(string label)
        {
            // Records the index the next step will take: after 3 steps, a new label maps to 3.
            // Adding a label that already exists throws ArgumentException.
            _labels.Add(label, _steps.Count);
        }

        public int GetLabelStep(string label)
        {
            // Returns -1 for unknown labels; a null label throws ArgumentNullException.
            if (!_labels.ContainsKey(label))
                return -1;
            return _labels[label];
        }
    }
}
