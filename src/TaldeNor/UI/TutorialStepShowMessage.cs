/*
 * A tutorial step that shows a message through a callback when entered, then either finishes at
 * once or waits for one click on a given ControlInput. The click handler unsubscribes itself, runs
 * the optional click callback and sets a flag that Execute reports on the manager's next Update.
 */
using UnityEngine.EventSystems;

namespace TaldeNor.UI
{
    /// <summary>
    /// Tutorial step to show a message.
    /// It is non-blocking if no ControlInput is provided, but it is blocking if at least one is passed.
    /// </summary>
    public class TutorialStepShowMessage : TutorialStep
    {
        public delegate void ShowMessageCallback(string message, object customData);
        public delegate void WaitControlInputClickCallback(ControlInput controlInput, object CustomData);

        public TutorialStepShowMessage(string message, ControlInput controlInput, ShowMessageCallback showMessageCallback, WaitControlInputClickCallback onControlInputClicked = null, object customData = null)
        {
            _message = message;
            _controlInput = controlInput;
            _showMessageCallback = showMessageCallback;
            _onControlInputClicked = onControlInputClicked;
            CustomData = customData;
        }

        public override void BeforeStep()
        {
            // Reset on every entry, so coming back to this step through a jump waits for a new
            // click.
            _controlClicked = false;
            _showMessageCallback(_message, CustomData);

            if (_controlInput != null)
            {
                _controlInput.OnInputClickEvent += OnRegisteredControlClick;
            }
        }

        public override void Execute(out bool hasFinished)
        {
            // Without a control the step finishes on its first Execute, right after the message
            // has been shown.
            hasFinished = _controlInput == null || _controlClicked;
        }

        public override void BeforeNextStep()
        {
        }

        #region Private methods

        private void OnRegisteredControlClick(IControlInput controlInputInterface, PointerEventData eventData)
        {
            // The cast assumes the event comes from a ControlInput and throws otherwise.
            ControlInput control = (ControlInput)controlInputInterface;
            // Unsubscribing here means only the first click counts for each visit.
            _controlInput.OnInputClickEvent -= OnRegisteredControlClick;

            if (_onControlInputClicked != null)
            {
                _onControlInputClicked(control, CustomData);
            }

            _controlClicked = true;
        }

		#endregion

		#region Private members

		string _message;
		ControlInput _controlInput;
		ShowMessageCallback _showMessageCallback;
        WaitControlInputClickCallback _onControlInputClicked;

		bool _controlClicked;

        #endregion
    }
}
