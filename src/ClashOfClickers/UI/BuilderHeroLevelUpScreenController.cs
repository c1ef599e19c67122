/*
 * Controls the hero level-up popup. OnScreenLoaded caches the view and hands it the continue
 * handler. The caller then passes Configure the hero and its level before the upgrade, and it
 * looks up stats for both levels; since the view animates those stats, Configure should run before
 * activation. Activation switches the UI to FULL_SCREEN, which hides the HUD bar canvases, logs
 * the screen, plays a sound and starts the view's animation. On continue it refreshes the hero
 * panels, raises the static deactivate event and closes itself, and deactivation restores
 * FULL_SCREEN_MENU.
 */
using System;
using UnityEngine;
using TaldeNor.Audio;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using ClashOfClickers.Documents;
using ClashOfClickers.Managers;
using static ClashOfClickers.Documents.User;
using PluginsTemplate.Managers;
using Reports;

namespace ClashOfClickers.UI
{
	public class BuilderHeroLevelUpScreenController : StackedScreenController
	{
		#region Events

		public delegate void LevelUpScreenActivateEventHandler(System.Object sender, System.EventArgs e);                               //!< Delegate called when level up screen is activated
		public static event LevelUpScreenActivateEventHandler OnLevelUpScreenActivate;                                                  //!< Event called when level up screen is activated

		/// <summary>
		/// Null check is needed because invoking an event with no subscribers throws; the events
		/// are static, so subscribers hear every instance, and they receive null EventArgs.
		/// </summary>
		public void NotifyLevelUpActivate() {
			if (OnLevelUpScreenActivate != null)
			OnLevelUpScreenActivate(this, null);
		}

		public delegate void LevelUpScreenDeactivateEventHandler(System.Object sender, System.EventArgs e);                               //!< Delegate called when level up screen is deactivated
		public static event LevelUpScreenDeactivateEventHandler OnLevelUpScreenDeactivate;                                                  //!< Event called when level up screen is deactivated

		public void NotifyLevelUpDeactivate() {
			if (OnLevelUpScreenDeactivate != null)
			OnLevelUpScreenDeactivate(this, null);
		}

		#endregion

		#region fields

		private BuilderHeroLevelUpScreenView _builderHeroLevelUpScreenView;

		#endregion

		#region Getters and Setters

		public override string SceneName
		{
			get { return "SCR_BuilderHeroLevelUp"; }
		}

		public override ScreenManager.PersistenceHint Persistence
		{
			get { return ScreenManager.PersistenceHint.UnloadAlways; }
		}

		public static BuilderHeroLevelUpScreenController ScreenController
		{
			get { return CocScreenManager.Instance.GetScreen<BuilderHeroLevelUpScreenController>(); }
		}

		#endregion

		#region ScreenController

		public override void OnScreenLoaded()
		{
			base.OnScreenLoaded();

			_builderHeroLevelUpScreenView = _screenView as BuilderHeroLevelUpScreenView;

			_builderHeroLevelUpScreenView.Init(OnPlayerTappedContinueHandler);
		}

		public override void OnScreenClose()
		{
		}

		public override void OnScreenDestroy()
		{
		}

		public override void OnScreenActivate()
		{
			// Handled by the HUD bar controller above, which disables all its canvases in this
			// mode.
			CocScreenManager.Instance.SetUIMode(CocScreenManager.UIMode.FULL_SCREEN);

			// Analytics
			Singleton<AnalyticsManager>.Instance.SendScreen("MenuHeroLevelUp", true);
			BreadCrumbsReport.Log("MenuHeroLevelUp");

			// Audio
			Singleton<AudioManager>.Instance.PlayAudioNewInstance(Sounds.AudioUIPanelEnter);

			_builderHeroLevelUpScreenView.ActivateScreen();
		}

		public override void OnScreenDeactivate()
		{
			// FULL_SCREEN_MENU re-enables the HUD bar canvases through the same handler.
			CocScreenManager.Instance.SetUIMode(CocScreenManager.UIMode.FULL_SCREEN_MENU);
		}

		public override void OnControlsActivate(bool isEnable)
		{
			base.OnControlsActivate(isEnable);
		}

		public override void OnTransitionEnd(bool isTransitionIn)
		{
		}

		#endregion

		public void Configure(HeroData hero, int levelBeforeUpgrade)
		{
			// Same rank and type looked up at two levels; hero.Level is already the upgraded
			// level, e.g. 4 before and 5 now gives stats for 4 and 5.
			DocTierLevel previousStats = Singleton<EconomyManager>.Instance.GetDocTierHeroes(hero.Rank, (int)hero.Type, levelBeforeUpgrade);
			DocTierLevel currentStats = Singleton<EconomyManager>.Instance.GetDocTierHeroes(hero.Rank, (int)hero.Type, hero.Level);

			// The last argument is the rank's level cap, shown as the denominator of the "{0}/{1}"
			// level label.
			_builderHeroLevelUpScreenView.Configure(hero, previousStats, currentStats, levelBeforeUpgrade, GlobalConstants.NumLevelsInRarity[hero.Rank]);
		}

		#region Private methods

		private void OnPlayerTappedContinueHandler()
		{
			// Panels are refreshed before closing so the new level is visible underneath; the
			// heroes card view is refreshed only if that screen is visible.
			BuilderHeroInfoScreenController.ScreenController.RefreshPanel();

			if(CocScreenManager.Instance.IsScreenVisible<BuilderPanelHeroesScreenController>()){
				BuilderPanelHeroesScreenController.ScreenController.RefreshCardView();
			}

			NotifyLevelUpDeactivate();
			// Raising the deactivate event before closing lets listeners react while the screen is
			// still open.
			CocScreenManager.Instance.CloseScreen((int)CocScreenManager.ScreenOrder.BUILDER_HERO_LEVEL_UP);
		}

		#endregion
	}
}
