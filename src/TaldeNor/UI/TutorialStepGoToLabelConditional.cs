/*
 * A tutorial step that asks a callback for a true or false answer each time it runs and jumps to
 * one of two labelled steps to match, calling the matching optional callback just before the jump.
 * It always reports that it is unfinished, because the jump sets the timeline's position and an
 * extra advance by the manager would skip the target step.
 */
using UnityEngine.EventSystems;
using TaldeNor.DesignPatterns;

namespace TaldeNor.UI
{
    public class TutorialStepGoToLabelConditional : TutorialStep
    {
        public delegate void BeforeJumpCallback(string label, object customData);
        public delegate bool ComparisonCallback(object customData);

        public TutorialStepGoToLabelConditional(ComparisonCallback comparisonCallback, string labelTrue, string labelFalse, BeforeJumpCallback beforeJumpCallbackTrue = null, BeforeJumpCallback beforeJumpCallbackFalse = null, object customData = null)
        {
            _comparisonCallback = comparisonCallback;
            _labelTrue = labelTrue;
            _labelFalse = labelFalse;
            _beforeJumpCallbackTrue = beforeJumpCallbackTrue;
            _beforeJumpCallbackFalse = beforeJumpCallbackFalse;
            CustomData = customData;
        }

        #region TutorialStep methods

        public override void BeforeStep()
        {
        }

        public override void Execute(out bool hasFinished)
        {
            hasFinished = false;

            // The callback is checked on every visit, so looping back to this step can take the
            // other branch once conditions change.
            if (_comparisonCallback(CustomData))
            {
                if(_beforeJumpCallbackTrue != null)
                {
                    _beforeJumpCallbackTrue(_labelTrue, CustomData);
                }

                // If GetLabelStep gives an index outside the steps, GoToLabel returns false and
                // the position stays here, so this step runs again on the next frame.
                TutorialManager.Instance.GoToLabel(Timeline, Timeline.GetLabelStep(_labelTrue));
            }
            else
            {
                if (_beforeJumpCallbackFalse != null)
                {
                    _beforeJumpCallbackFalse(_labelFalse, CustomData);
                }

                TutorialManager.Instance.GoToLabel(Timeline, Timeline.GetLabelStep(_labelFalse));
            }
        }

        public override void BeforeNextStep()
        {
        }

        #endregion

        #region Private members

        ComparisonCallback _comparisonCallback;
        string _labelTrue;
        string _labelFalse;
        BeforeJumpCallback _beforeJumpCallbackTrue;
        BeforeJumpCallback _beforeJumpCallbackFalse;

        #endregion
    }
}
