/*
 * Adds no visual effect. An incoming screen is activated at the start, and an outgoing one stays
 * visible until the final frame deactivates it.
 */
using UnityEngine;
using TaldeNor.DesignPatterns;

namespace TaldeNor.UI
{
	public class ScreenTransitionDelayed : ScreenTransition
	{
		public ScreenTransitionDelayed()
		{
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
			if (lastFrame && _isTransitionIn == false)
            {
				_screenController.ActivateScreen(false);
            }
		}

        #endregion
    }
}
