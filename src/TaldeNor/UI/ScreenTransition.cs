using UnityEngine;

namespace TaldeNor.UI
{
    /// <summary>
    /// Base for screen transitions. ConfigureTransition must run before BeginTransition, because
    /// subclasses read the controller and direction from the protected fields.
    /// </summary>
    public abstract class ScreenTransition
    {
        #region Properties

        public ScreenController Controller { get { return _screenController; } }
        public bool IsTransitionIn { get { return _isTransitionIn; } }

        #endregion

        #region Public/Internal methods

        public abstract void BeginTransition();
        /// <summary>
        /// t is the transition progress, where 0 is the start and 1 the end; lastFrame is true on
        /// the final call, which must leave the screen in its resting state.
        /// </summary>
        public abstract void DoTransition(float t, bool lastFrame);

        public void ConfigureTransition(ScreenController screenController, bool isTransitionIn)
        {
            _screenController = screenController;
            _isTransitionIn = isTransitionIn;
        }

        #endregion

        #region Protected atributes

        protected ScreenController _screenController;
        protected bool _isTransitionIn;

        #endregion
    }
}
