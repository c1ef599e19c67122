/*
 * Controls a builder background that stays loaded and follows the UI mode: while controls are
 * enabled it listens to the screen manager's UI mode event and shows the background only in the
 * full-screen menu mode. The work of showing and hiding is done by the view.
 */
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using UnityEngine;
using UnityEngine.UI;

using ClashOfClickers.Managers;
using ClashOfClickers.Event;

namespace ClashOfClickers.UI
{
	public class BuilderBackgroundScreenController : ScreenController
	{
		#region members

		BuilderBackgroundScreenView _builderBackgroundScreenView;

		#endregion
		#region accesors
		public override string SceneName { get { return "SCR_BuilderBackground"; } }
		/// <summary>
		/// Kept loaded for good, so the mode subscription is managed through OnControlsActivate
		/// rather than on destruction.
		/// </summary>
		public override ScreenManager.PersistenceHint Persistence { get { return ScreenManager.PersistenceHint.KeepAlways; } }
		public static BuilderBackgroundScreenController ScreenController { get { return ScreenManager.Instance.GetScreen<BuilderBackgroundScreenController>(); } }
		#endregion
		#region methods

		public override void OnScreenLoaded()
		{
			base.OnScreenLoaded();
			_builderBackgroundScreenView = _screenView as BuilderBackgroundScreenView;
			// Applies the NORMAL mode state as soon as the view reference is set.
			OnSetUIModeEventHandler(CocScreenManager.UIMode.NORMAL);
		}

		public override void OnScreenClose() { }
		public override void OnScreenDestroy() { }

		public override void OnScreenActivate()
		{
			_builderBackgroundScreenView.Init();
		}
		

		public override void OnScreenDeactivate() { }

		public override void OnControlsActivate(bool isEnable)
		{
			base.OnControlsActivate(isEnable);
			if (isEnable) 
            {
                // Removing before adding avoids a duplicate subscription when controls are enabled
                // repeatedly.
                CocScreenManager.Instance.OnSetUIMode -= OnSetUIModeEventHandler;
                CocScreenManager.Instance.OnSetUIMode += OnSetUIModeEventHandler;
            }
            else 
            {
                CocScreenManager.Instance.OnSetUIMode -= OnSetUIModeEventHandler;
            }
		}

		public override void OnTransitionEnd(bool isTransitionIn)
		{
		}

		#endregion

		#region callbacks

		private void OnSetUIModeEventHandler(CocScreenManager.UIMode mode)
		{
			// Mode values not listed here leave the background unchanged.
			switch (mode) {
			case CocScreenManager.UIMode.NORMAL:
				_builderBackgroundScreenView.ShowBackground (false);
				break;
			case CocScreenManager.UIMode.FULL_SCREEN:
				_builderBackgroundScreenView.ShowBackground (false);
				break;
			case CocScreenManager.UIMode.FULL_SCREEN_MENU:
				_builderBackgroundScreenView.ShowBackground (true);
				break;
			}
		}


		#endregion

		#region auxiliary methods
		#endregion
	}
}
