/*
 * A tutorial step that runs its callback when executed and reports itself finished straight away,
 * so the manager moves past it within the same frame.
 */
using UnityEngine.EventSystems;

namespace TaldeNor.UI
{
	public class TutorialStepExecute : TutorialStep
	{
		public delegate void ExecutionCallback(object customData);

		public TutorialStepExecute(ExecutionCallback executionCallback, object customData = null)
		{
			_executionCallback = executionCallback;
			CustomData = customData;
		}

		public override void BeforeStep()
		{
		}

		public override void Execute (out bool hasFinished)
		{
			_executionCallback (CustomData);
			hasFinished = true;
		}

		public override void BeforeNextStep()
		{
		}

		#region Private members

		ExecutionCallback _executionCallback;

		#endregion
	}
}
