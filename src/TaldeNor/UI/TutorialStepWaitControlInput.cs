/*
 * A tutorial step that waits for one click on a ControlInput. It runs an optional callback with
 * the control and optional text when entered, and another when the click arrives. Unlike the
 * message step, a missing control does not count as done: nothing sets the click flag then, so the
 * step can be left only through an outside NextStep or GoToLabel.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TaldeNor.UI;

namespace TaldeNor.UI
{
	/// <summary>
	/// Tutorial step that waits for a control input to be clicked.
	/// Also, an optional callback can be invoked when the tutorial is about to continue, useful for highlighting the selected button.
	/// </summary>
	public class TutorialStepWaitControlInput : TutorialStep
	{
		public delegate void WaitControlInputClickCallback(ControlInput controlInput, string optionalText, object customData);

		public TutorialStepWaitControlInput(ControlInput controlInput, WaitControlInputClickCallback waitControlInputCallback, string optionalText = null, WaitControlInputClickCallback onControlInputClicked = null, object customData = null)
		{
			_controlInput = controlInput;
			_waitControlInputCallback = waitControlInputCallback;			
			_optionalText = optionalText;
            _onControlInputClicked = onControlInputClicked;
            CustomData = customData;
		}

        #region TutorialStep

            public override void BeforeStep()
            {
				// Cleared on every entry, so a jump back here needs a fresh click.
				_controlClicked = false;

                if (_waitControlInputCallback != null)
                {
					_waitControlInputCallback(_controlInput, _optionalText, CustomData);
                }

                if (_controlInput != null)
                {
					_controlInput.OnInputClickEvent += OnRegisteredControlClick;
                }
            }

            public override void Execute(out bool hasFinished)
            {
				// Reads the flag set by the click handler; once it is true, the manager's next
				// Update advances the timeline.
				hasFinished = _controlClicked;
            }

            public override void BeforeNextStep()
            {
            }

        #endregion

		#region Private methods

		private void OnRegisteredControlClick(IControlInput controlInputInterface, PointerEventData eventData)
        {
            // The cast throws if the event's sender is not a ControlInput.
            ControlInput control = (ControlInput)controlInputInterface;
			// Only the first click after entering counts, because the handler removes itself.
			_controlInput.OnInputClickEvent -= OnRegisteredControlClick;

			if(_onControlInputClicked != null)
			{
				_onControlInputClicked(control, _optionalText, CustomData);
			}

            _controlClicked = true;
        }

        #endregion

        #region Private members

		ControlInput _controlInput;
		WaitControlInputClickCallback _waitControlInputCallback;
		string _optionalText;
        WaitControlInputClickCallback _onControlInputClicked;

		bool _controlClicked;

        #endregion
    }
}
