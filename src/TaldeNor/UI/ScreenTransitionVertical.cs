/*
 * Slides a screen along the world y axis, placing it (1 - t) times the offset away from the
 * position ScreenManager reports for it. The final frame deactivates an outgoing screen and
 * returns it to that position so it rests there.
 */
using UnityEngine;
using TaldeNor.DesignPatterns;

namespace TaldeNor.UI
{
    public class ScreenTransitionVertical : ScreenTransition
    {
		public ScreenTransitionVertical(int offset)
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
            // At t 1 the screen is at the reference position; at t 0 it is a full offset above it,
            // or below it for a negative offset.
            _screenController.transform.position = referencePos + new Vector3(0.0f, (1.0f - t) * _offset, 0.0f);
            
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
