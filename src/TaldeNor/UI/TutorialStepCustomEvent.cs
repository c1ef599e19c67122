/*
 * A tutorial step that subscribes to an outside event when it is entered and unsubscribes when it
 * is left, through one callback given a flag. It never finishes by itself, so the timeline moves
 * on only when some other code calls NextStep or GoToLabel.
 */
using UnityEngine.EventSystems;

namespace TaldeNor.UI
{
    /// <summary>
    /// Tutorial step to execute a custom event.
    /// </summary>
    public class TutorialStepCustomEvent : TutorialStep
    {
        public delegate void CustomEventSubscribeCallback(bool subscribe, object customData);

        public TutorialStepCustomEvent(CustomEventSubscribeCallback subscribeCallback, object customData = null)
        {
            _subscribeCallback = subscribeCallback;
            CustomData = customData;
        }

        public override void BeforeStep()
        {
            _subscribeCallback(true, CustomData);
        }

        public override void Execute(out bool hasFinished)
        {
            hasFinished = false;
        }

        public override void BeforeNextStep()
        {
            _subscribeCallback(false, CustomData);
        }

        #region Private members

        CustomEventSubscribeCallback _subscribeCallback;

        #endregion
    }
}
