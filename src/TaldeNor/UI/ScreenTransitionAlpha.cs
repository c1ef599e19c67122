/*
 * Fades a screen's canvases in or out by driving CanvasGroup alpha with the transition progress.
 * BeginTransition gathers the groups to fade and sets the starting alpha. DoTransition then sets
 * alpha to t on each frame, and the last frame deactivates an outgoing screen and puts alpha back
 * to 1.
 */
using System.Collections.Generic;
using UnityEngine;
using TaldeNor.DesignPatterns;

namespace TaldeNor.UI
{
	public class ScreenTransitionAlpha : ScreenTransition
	{
		public ScreenTransitionAlpha()
		{
			_canvasGroups = new List<CanvasGroup>();
		}

        #region ScreenTransition

        public override void BeginTransition()
		{
            foreach (Canvas canvas in _screenController.View.GetCanvasList())
            {
                CanvasGroup cg = canvas.gameObject.GetComponent<CanvasGroup>();

                // A group added here is always faded; an existing group is skipped when its canvas
                // also carries IgnoreCanvasGroup.
                if (cg == null)
                {
                    cg = canvas.gameObject.AddComponent<CanvasGroup>();
                    _canvasGroups.Add(cg);
                }
                else
                {
                    if (canvas.gameObject.GetComponent<IgnoreCanvasGroup>() == null)
                    {
						_canvasGroups.Add(cg);
                    }
                }
            }

			if (_isTransitionIn)
            {
				// The screen is switched on before the fade so it can be seen as alpha rises from
				// 0.
				_screenController.ActivateScreen(true);
				SetAlpha(0.0f);
            }
			else
			{
				SetAlpha(1.0f);
			}
		}

		public override void DoTransition(float t, bool lastFrame)
		{
            // Alpha follows t directly, so an out-transition at t = 0.25 shows the screen at a
            // quarter of full opacity.
            SetAlpha(t);

            if (lastFrame)
            {
                if (_isTransitionIn == false)
                {
					_screenController.ActivateScreen(false);
                }

                // Alpha returns to 1 even after the screen is deactivated, so the hidden screen
                // rests fully opaque.
                SetAlpha(1.0f);
            }
		}

        #endregion

        #region Private methods

        void SetAlpha(float alpha)
		{
            foreach (CanvasGroup cg in _canvasGroups)
            {
				cg.alpha = alpha;
            }
		}

        #endregion

        #region Private attibutes

        private List<CanvasGroup> _canvasGroups;

		#endregion
    }
}
