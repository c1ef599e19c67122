/*
 * A tutorial step that jumps to a labelled step of its timeline, optionally only a limited number
 * of times before falling through to the next step. It moves the position itself and reports that
 * it is unfinished, so the manager does not advance a second time.
 */
using UnityEngine.EventSystems;
using TaldeNor.DesignPatterns;

namespace TaldeNor.UI
{
    public class TutorialStepGoToLabel : TutorialStep
    {
        public delegate void BeforeJumpCallback(string label, object customData);

        public TutorialStepGoToLabel(string label, int maxLoops = -1, BeforeJumpCallback beforeJumpCallback = null, object customData = null)
        {
            _label = label;
            _maxLoops = maxLoops;
			_loopCounter = 0;
            _beforeJumpCallback = beforeJumpCallback;
            CustomData = customData;
        }

        public override void BeforeStep()
        {
        }

        public override void Execute(out bool hasFinished)
        {
            hasFinished = false;

            // A negative maxLoops jumps every time. With maxLoops 2 the step jumps twice and calls
            // NextStep on its third visit instead. The counter is never reset, so any later visit
            // also falls through.
            if (_loopCounter >= _maxLoops && _maxLoops >= 0)
            {
				TutorialManager.Instance.NextStep(Timeline);
				return;
			}

            if (_beforeJumpCallback != null)
            {
                _beforeJumpCallback(_label, CustomData);
            }

            _loopCounter++;

            TutorialManager.Instance.GoToLabel(Timeline, Timeline.GetLabelStep(_label));
        }

        public override void BeforeNextStep()
        {
        }

        #region Private members

        string _label;
        int _maxLoops;
        int _loopCounter;
        BeforeJumpCallback _beforeJumpCallback;

		#endregion
    }
}
