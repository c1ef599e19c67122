using UnityEngine.EventSystems;

namespace TaldeNor.UI{
    /// <summary>
    /// Base tutorial step.
    /// All turorial steps should inherit from this
    /// </summary>
    public abstract class TutorialStep
    {
        #region Properties

        public TutorialTimeline Timeline {get;set;}
        public object CustomData {get;set;}

        #endregion

        #region Public methods

        public abstract void BeforeStep();
        public abstract void Execute(out bool hasFinished);
        public abstract void BeforeNextStep();

        #endregion
    }
}
