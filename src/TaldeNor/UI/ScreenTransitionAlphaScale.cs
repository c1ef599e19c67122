/*
 * Fades a screen's canvases the same way as the alpha transition, and also scales them between a
 * given factor and 1 through Canvas.scaleFactor. BeginTransition collects the CanvasGroups and
 * sets the starting alpha and scale. DoTransition sets alpha to t and interpolates the scale on
 * each frame, and the last frame deactivates an outgoing screen and restores alpha 1 and scale 1.
 */
using System.Collections.Generic;
using UnityEngine;
using TaldeNor.DesignPatterns;

namespace TaldeNor.UI
{
    public class ScreenTransitionAlphaScale : ScreenTransition
    {
        /// <summary>
        /// scale is the scaleFactor used where t is 0, the fully hidden end of the transition.
        /// </summary>
        public ScreenTransitionAlphaScale(float scale)
        {
            _canvasGroups = new List<CanvasGroup>();
            _scale = scale;
        }

        #region ScreenTransition

        public override void BeginTransition()
        {
            foreach (Canvas canvas in _screenController.View.GetCanvasList())
            {
                CanvasGroup cg = canvas.gameObject.GetComponent<CanvasGroup>();

                // Groups are chosen as in the alpha transition: new groups are always faded, and
                // existing ones are faded unless the canvas carries IgnoreCanvasGroup.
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
                _screenController.ActivateScreen(true);
                SetAlpha(0.0f);
                SetScale(_scale);
            }
            else
            {
                SetAlpha(1.0f);
                SetScale(1.0f);
            }
        }

        public override void DoTransition(float t, bool lastFrame)
        {
            SetAlpha(t);
            // With scale 0.8 and t 0.5 the factor is 0.9; Mathf.Lerp clamps t to the range 0 to 1.
            SetScale(Mathf.Lerp(_scale, 1.0f, t));

            if (lastFrame)
            {
                if (_isTransitionIn == false)
                {
                    _screenController.ActivateScreen(false);
                }

                SetAlpha(1.0f);
                SetScale(1.0f);
            }
        }

        #endregion

        #region Private methods

        private void SetAlpha(float alpha)
        {
            foreach (CanvasGroup cg in _canvasGroups)
            {
                cg.alpha = alpha;
            }
        }

		private void SetScale(float scale)
		{
            // Scaling covers every canvas of the view, including those whose groups were left out
            // of the fade.
            foreach (Canvas canvas in _screenController.View.GetCanvasList())
            {
				canvas.scaleFactor = scale;
            }
		}

        #endregion

        #region Private attibutes

        private List<CanvasGroup> _canvasGroups;
		private float _scale;

        #endregion
    }
}
