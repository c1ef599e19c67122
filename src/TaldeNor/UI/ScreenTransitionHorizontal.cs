/*
 * Slides a screen along the world x axis, placing it (1 - t) times the given offset away from the
 * position ScreenManager reports for it. The last frame deactivates an outgoing screen and snaps
 * the controller back to that reference position.
 */
using UnityEngine;
using TaldeNor.DesignPatterns;

namespace TaldeNor.UI
{
    public class ScreenTransitionHorizontal : ScreenTransition
    {
        public ScreenTransitionHorizontal(int offset)
        {
            _offset = offset;
        }

        #region ScreenTransition

        public override void BeginTransition()
        {
            if (_isTransitionIn)
            {
                _screenController.ActivateScreen(true);
            }
        }

        public override void DoTransition(float t, bool lastFrame)
        {
            Vector3 referencePos = ScreenManager.Instance.GetInitialScreenPosition(_screenController);
            // With offset 800 and t 0.25 the screen sits 600 units along positive x from the
            // reference; a negative offset starts it on the opposite side.
            _screenController.transform.position = referencePos + new Vector3((1.0f - t) * _offset, 0.0f, 0.0f);

            if (lastFrame)
            {
                if (_isTransitionIn == false)
                {
                    _screenController.ActivateScreen(false);
                }

                _screenController.transform.position = referencePos;
            }
        }

        #endregion

        #region Private attributes

        private int _offset;

        #endregion
    }
}
