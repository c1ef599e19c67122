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
        /// t is how far the screen is shown: an in-transition runs it from 0 up to 1, an
        /// out-transition from 1 down to 0. lastFrame is true on the final call, which must leave
        /// the screen in its resting state.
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
