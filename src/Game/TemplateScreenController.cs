/*
 * A screen controller for the scene "TheScene" that is unloaded whenever it closes and forwards
 * button clicks from its view to a handler. Once the screen is loaded it keeps its view as a
 * TemplateScreenView. It listens to that view's click event only while controls are active.
 */
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using UnityEngine;

namespace Game
{
	public class TemplateScreenController: ScreenController
	{
		public override string SceneName { get { return "TheScene"; } }
		public override float AudioVolume { get { return 1.0f; } }
	    public override ScreenManager.PersistenceHint Persistence { get { return ScreenManager.PersistenceHint.UnloadAlways; } }

		TemplateScreenView _templateScreenView;
	    /// <summary>
	    /// Looks the instance up through the ScreenManager singleton on every access instead of
	    /// caching it.
	    /// </summary>
	    public static TemplateScreenController ScreenController { get { return ScreenManager.Instance.GetScreen<TemplateScreenController>(); } }

	    #region ScreenController

        public override void OnScreenLoaded()
        {
			base.OnScreenLoaded();

			// The as cast gives null when the view is of another type, and OnControlsActivate then
			// needs a non-null view.
			_templateScreenView = _screenView as TemplateScreenView;
        }

        public override void OnScreenClose()
        {
			base.OnScreenClose();
        }

        public override void OnScreenDestroy()
        {
            base.OnScreenDestroy();
        }

        public override void OnScreenActivate()
        {
            base.OnScreenActivate();
        }

		public override void OnScreenDeactivate()
        {
            base.OnScreenDeactivate();
        }

		public override void OnControlsActivate(bool isEnable)
		{
			base.OnControlsActivate(isEnable);

            if (isEnable)
            {
				// Removing before adding keeps a single subscription when controls are enabled
				// repeatedly.
				_templateScreenView.OnButtonClick -= OnScreenViewEvent;
				_templateScreenView.OnButtonClick += OnScreenViewEvent;
            }
            else
            {
				_templateScreenView.OnButtonClick -= OnScreenViewEvent;
            }
		}

		void OnScreenViewEvent()
        {

        }

        #endregion
    }
}
