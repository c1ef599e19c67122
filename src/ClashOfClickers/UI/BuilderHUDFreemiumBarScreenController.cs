/*
 * Drives the HUD bar screen and its eight widgets: orbs, gold, gems, ship, stage, prestige points,
 * settings and missions. OnScreenLoaded caches the typed view, and every other member reads
 * through it, so it must run first. Each lifecycle call (load, activate, controls on/off) is
 * forwarded to the eight widgets in one fixed order. On activation it fills the labels, slides the
 * resources panel in and asks EconomyManager to check three economies. While controls are enabled,
 * it listens for UI-mode changes, which show or hide the canvases, and for localization events,
 * which refresh the labels.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using ClashOfClickers.Managers;

namespace ClashOfClickers.UI
{
	public class BuilderHUDFreemiumBarScreenController : ScreenController
	{
		#region fields

		/// <summary>
		/// Typed view, set in OnScreenLoaded and null before then; if _screenView is some other
		/// type, the `as` cast leaves it null and every later call here throws.
		/// </summary>
		private BuilderHUDFreemiumBarScreenView _builderHUDFreemiumBarScreenView;
		#endregion

		#region Getters and Setters

		public override string SceneName
		{
			get { return "SCR_BuilderHUDFreemiumBar"; }
		}

		public override ScreenManager.PersistenceHint Persistence
		{
			get { return ScreenManager.PersistenceHint.UnloadAlways; }
		}

		public static BuilderHUDFreemiumBarScreenController ScreenController
		{
			get { return Singleton<ScreenManager>.Instance.GetScreen<BuilderHUDFreemiumBarScreenController>(); }
		}

		/// <summary>
		/// Pass-throughs to widget images; note the pairing: C2 returns the gold widget's icon, HC
		/// the gems icon, PP the prestige points icon.
		/// </summary>
		public Image OrbsImage {
			get {
				return _builderHUDFreemiumBarScreenView.WidgetOrbs.OrbsImage;
			}
		}

		public Image ResourcesC2Image {
			get {
				return _builderHUDFreemiumBarScreenView.WidgetGold.GoldIcon;
			}
		}

		public Image ResourcesHCImage {
			get {
				return _builderHUDFreemiumBarScreenView.WidgetGems.GemsIcon;
			}
		}

		public Image ResourcesPPImage {
			get {
				return _builderHUDFreemiumBarScreenView.WidgetPrestigePoints.PrestigePointsIcon;
			}
		}

		public ControlInput OpenMissionsPanelButton {
			get {
				return _builderHUDFreemiumBarScreenView.WidgetMissions.OpenPanelButton;
			}
		}

		#endregion

		#region ScreenController

		public override void OnScreenLoaded()
		{
			base.OnScreenLoaded();

			// Must happen before any widget call below, since every widget is reached through this
			// cached view.
			_builderHUDFreemiumBarScreenView = _screenView as BuilderHUDFreemiumBarScreenView;

			_builderHUDFreemiumBarScreenView.WidgetOrbs.OnScreenLoaded();
			_builderHUDFreemiumBarScreenView.WidgetGold.OnScreenLoaded();
			_builderHUDFreemiumBarScreenView.WidgetGems.OnScreenLoaded();
			_builderHUDFreemiumBarScreenView.WidgetShip.OnScreenLoaded();
			_builderHUDFreemiumBarScreenView.WidgetStage.OnScreenLoaded();
			_builderHUDFreemiumBarScreenView.WidgetPrestigePoints.OnScreenLoaded();
			_builderHUDFreemiumBarScreenView.WidgetSettings.OnScreenLoaded();
			_builderHUDFreemiumBarScreenView.WidgetMissions.OnScreenLoaded();
		}

		public override void OnScreenClose()
		{
		}

		public override void OnScreenDestroy()
		{
		}

		public override void OnScreenActivate()
		{
			// Init refreshes the localized tooltip label before the widgets are activated.
			_builderHUDFreemiumBarScreenView.Init();

			_builderHUDFreemiumBarScreenView.WidgetOrbs.OnScreenActivate();
			_builderHUDFreemiumBarScreenView.WidgetGold.OnScreenActivate();
			_builderHUDFreemiumBarScreenView.WidgetGems.OnScreenActivate();
			_builderHUDFreemiumBarScreenView.WidgetShip.OnScreenActivate();
			_builderHUDFreemiumBarScreenView.WidgetStage.OnScreenActivate();
			_builderHUDFreemiumBarScreenView.WidgetPrestigePoints.OnScreenActivate();
			_builderHUDFreemiumBarScreenView.WidgetSettings.OnScreenActivate();
			_builderHUDFreemiumBarScreenView.WidgetMissions.OnScreenActivate();

			// Plays the slide-in tween of the resources panel from _animationOutY down to Y 0.
			ShowButtonsDefault();

			// Reload sprites if they changed:
			Singleton<EconomyManager>.Instance.CheckIfC2EconomyChanged();
			Singleton<EconomyManager>.Instance.CheckIfHCEconomyChanged();
			Singleton<EconomyManager>.Instance.CheckIfPPEconomyChanged();
		}

		public override void OnScreenDeactivate()
		{
		}

		public override void OnControlsActivate(bool isEnable)
		{
			base.OnControlsActivate(isEnable);

			if(isEnable){
				// Removing before adding keeps exactly one subscription even if controls are
				// enabled twice in a row; removing a handler that is not attached does nothing in
				// C#.
				CocScreenManager.Instance.OnSetUIMode -= OnSetUIModeEventHandler;
				CocScreenManager.Instance.OnSetUIMode += OnSetUIModeEventHandler;

				LocalizationManager.OnLocalizeEvent -= OnLocalizeEventHandler;
				LocalizationManager.OnLocalizeEvent += OnLocalizeEventHandler;

				_builderHUDFreemiumBarScreenView.WidgetOrbs.OnControlsActivate();
				_builderHUDFreemiumBarScreenView.WidgetGold.OnControlsActivate();
				_builderHUDFreemiumBarScreenView.WidgetGems.OnControlsActivate();
				_builderHUDFreemiumBarScreenView.WidgetShip.OnControlsActivate();
				_builderHUDFreemiumBarScreenView.WidgetStage.OnControlsActivate();
				_builderHUDFreemiumBarScreenView.WidgetPrestigePoints.OnControlsActivate();
				_builderHUDFreemiumBarScreenView.WidgetSettings.OnControlsActivate();
				_builderHUDFreemiumBarScreenView.WidgetMissions.OnControlsActivate();
			}
			else
			{
				// Unsubscribing on disable stops mode and language changes from reaching this
				// screen while its controls are off.
				CocScreenManager.Instance.OnSetUIMode -= OnSetUIModeEventHandler;

				LocalizationManager.OnLocalizeEvent -= OnLocalizeEventHandler;

				_builderHUDFreemiumBarScreenView.WidgetOrbs.OnControlsDeactivate();
				_builderHUDFreemiumBarScreenView.WidgetGold.OnControlsDeactivate();
				_builderHUDFreemiumBarScreenView.WidgetGems.OnControlsDeactivate();
				_builderHUDFreemiumBarScreenView.WidgetShip.OnControlsDeactivate();
				_builderHUDFreemiumBarScreenView.WidgetStage.OnControlsDeactivate();
				_builderHUDFreemiumBarScreenView.WidgetPrestigePoints.OnControlsDeactivate();
				_builderHUDFreemiumBarScreenView.WidgetSettings.OnControlsDeactivate();
				_builderHUDFreemiumBarScreenView.WidgetMissions.OnControlsDeactivate();
			}
		}

		public void ShowResources(bool activate)
		{
			_builderHUDFreemiumBarScreenView.ShowResources(activate);
		}

		public void ActivateResources(bool activate)
		{
			_builderHUDFreemiumBarScreenView.ActivateResources(activate);
		}

		public void UpdateProgress(bool animate)
		{
			// Reads the stage from UserManager at call time, so call this after the stage value
			// changes.
			_builderHUDFreemiumBarScreenView.WidgetStage.UpdateStage(Singleton<UserManager>.Instance.Stage, animate);
		}

		/// <summary>
		/// Orbs widget is never touched; e.g. orbsOnly true hides the other seven widgets, and
		/// false shows them again, with animation by default.
		/// </summary>
		public void ShowOrbsOnly(bool orbsOnly, bool animate = true)
		{
			_builderHUDFreemiumBarScreenView.WidgetGold.Show(!orbsOnly, animate);
			_builderHUDFreemiumBarScreenView.WidgetGems.Show(!orbsOnly, animate);
			_builderHUDFreemiumBarScreenView.WidgetShip.Show(!orbsOnly, animate);
			_builderHUDFreemiumBarScreenView.WidgetStage.Show(!orbsOnly, animate);
			_builderHUDFreemiumBarScreenView.WidgetPrestigePoints.Show(!orbsOnly, animate);
			_builderHUDFreemiumBarScreenView.WidgetSettings.Show(!orbsOnly, animate);
			_builderHUDFreemiumBarScreenView.WidgetMissions.Show(!orbsOnly, animate);
		}

		/// <summary>
		/// Only gems, prestige points, settings and missions are toggled; gold, ship, stage and
		/// orbs keep whatever state they had.
		/// </summary>
		public void ShowOrbsAndBattleStuff(bool showOrbsAndBattleStuff, bool animate = true)
		{
			_builderHUDFreemiumBarScreenView.WidgetGems.Show(!showOrbsAndBattleStuff, animate);
			_builderHUDFreemiumBarScreenView.WidgetPrestigePoints.Show(!showOrbsAndBattleStuff, animate);
			_builderHUDFreemiumBarScreenView.WidgetSettings.Show(!showOrbsAndBattleStuff, animate);
			_builderHUDFreemiumBarScreenView.WidgetMissions.Show(!showOrbsAndBattleStuff, animate);
		}

		#endregion

		#region Private methods

		/// <summary>
		/// FULL_SCREEN turns the HUD canvases off, while NORMAL and FULL_SCREEN_MENU turn them on;
		/// any other mode leaves them as they are, since there is no default branch.
		/// </summary>
		private void OnSetUIModeEventHandler(CocScreenManager.UIMode mode)
		{
			switch (mode)
			{
				case CocScreenManager.UIMode.NORMAL:
					_builderHUDFreemiumBarScreenView.EnableAllCanvas(true);
					break;
				case CocScreenManager.UIMode.FULL_SCREEN:
					_builderHUDFreemiumBarScreenView.EnableAllCanvas(false);
					break;
				case CocScreenManager.UIMode.FULL_SCREEN_MENU:
					_builderHUDFreemiumBarScreenView.EnableAllCanvas(true);
					break;
			}
		}

		private void OnLocalizeEventHandler()
		{
			_builderHUDFreemiumBarScreenView.UpdateLocalizedLabels();
		}

		/// <summary>
		/// Default layout is simply the resources panel shown (slid in).
		/// </summary>
		private void ShowButtonsDefault()
		{
			ShowResources(true);
		}

		private void ShowShopMenu() {
			BuilderHUDMenuScreenController.ScreenController.OpenOrCloseShopMenu(false);
		}
		#endregion
	}
}
