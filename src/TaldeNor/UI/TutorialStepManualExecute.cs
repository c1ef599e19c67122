/*
 * A tutorial step that runs its callback when the step is entered and then waits without
 * finishing, so the timeline moves on only when other code calls NextStep or GoToLabel.
 */
using UnityEngine.EventSystems;

namespace TaldeNor.UI
{
    public class TutorialStepManualExecute : TutorialStep
    {
        public delegate void ExecutionCallback(object customData);

        public TutorialStepManualExecute(ExecutionCallback executionCallback, object customData = null)
        {
            _executionCallback = executionCallback;
            CustomData = customData;
        }

        public override void BeforeStep()
        {
            _executionCallback(CustomData);
        }

        public override void Execute(out bool hasFinished)
        {
            hasFinished = false;
        }

        public override void BeforeNextStep()
        {
        }

        #region Private members

        ExecutionCallback _executionCallback;

        #endregion
    }
}
