/*
 * Runs the hero ascend screen. On load it takes the view and passes it the continue-tap handler.
 * Configure builds a copy of the hero one rank lower and hands both ranks, plus the hero's economy
 * data, to the view. Activation sets full-screen UI mode, logs the screen, plays a sound and
 * starts the view's animation. The continue tap refreshes the hero info panel, raises the
 * deactivate event and closes the screen. Configure depends on OnScreenLoaded having run first.
 */
using System;
using UnityEngine;
using ClashOfClickers.Managers;
using static ClashOfClickers.Documents.User;
using TaldeNor.UI;

namespace ClashOfClickers.UI
{
    public class BuilderHeroAscendScreenController : StackedScreenController 
    {
        public delegate void AscendScreenActivateEventHandler(object sender, EventArgs e);
        /// <summary>
        /// These events are static, so subscribers receive them from any instance. They are raised
        /// with null event args.
        /// </summary>
        public static event AscendScreenActivateEventHandler OnAscendScreenActivate;

        public delegate void AscendScreenDeactivateEventHandler(object sender, EventArgs e);
        public static event AscendScreenDeactivateEventHandler OnAscendScreenDeactivate;

        public delegate void AscendResultEventHandler(object sender, EventArgs e);
        /// <summary>
        /// Raised through NotifyAscendResult, which the view's skill coroutine calls once its start
        /// delay has passed.
        /// </summary>
        public static event AscendResultEventHandler OnAscendResult;

        private BuilderHeroAscendScreenView _builderHeroAscendScreenView;

        /// <summary>
        /// Kept so the continue handler can point the info panel at the same hero after this screen
        /// closes.
        /// </summary>
        private int _heroId;

        public override string SceneName
        {
            get
            {
                return "SCR_BuilderHeroAscend";
            }
        }

        public override ScreenManager.PersistenceHint Persistence
        {
            get
            {
                return ScreenManager.PersistenceHint.UnloadAlways;
            }
        }

        public static BuilderHeroAscendScreenController ScreenController
        {
            get
            {
                // Looked up through the screen manager on each access. The view uses it to reach
                // the controller.
                return CocScreenManager.Instance.GetScreen<BuilderHeroAscendScreenController>();
            }
        }

        public override void OnScreenLoaded()
        {
            base.OnScreenLoaded();

            // The scene's view must be a BuilderHeroAscendScreenView, or this cast throws.
            _builderHeroAscendScreenView = (BuilderHeroAscendScreenView)_screenView;
            _builderHeroAscendScreenView.Init(OnPlayerTappedContinueHandler);
        }

        public override void OnScreenClose()
        {

        }

        public override void OnScreenDestroy()
        {

        }

        public override void OnScreenActivate()
        {
            CocScreenManager.Instance.SetUIMode(CocScreenManager.UIMode.FULL_SCREEN);
            TaldeNor.DesignPatterns.Singleton<PluginsTemplate.Managers.AnalyticsManager>.Instance.SendScreen("MenuHeroAscend", true);
            Reports.BreadCrumbsReport.Log("MenuHeroAscend");

            TaldeNor.DesignPatterns.Singleton<TaldeNor.Audio.AudioManager>.Instance.PlayAudioNewInstance(Sounds.AudioUIPanelEnter, 1f, 0f, 1f);
            _builderHeroAscendScreenView.ActivateScreen();
        }

        public override void OnScreenDeactivate()
        {
            // Switches to menu mode for the screen that sits underneath.
            CocScreenManager.Instance.SetUIMode(CocScreenManager.UIMode.FULL_SCREEN_MENU);
        }

        public override void OnControlsActivate(bool isEnable)
        {
            base.OnControlsActivate(isEnable);
        }

        public override void OnTransitionEnd(bool isTransitionIn)
        {

        }

        /// <summary>
        /// The view field is assigned in OnScreenLoaded, so this must be called after loading.
        /// </summary>
        public void Configure(HeroData hero)
        {
            _heroId = hero.Id;
            HeroData previousHeroData = hero.DuplicateHero();
            // The copy describes the hero before ascending, capped at the top level of its earlier
            // rank. For example, Rank 2 gives a copy at Rank 1 with Level NumLevelsInRarity[1].
            // Rank must be at least 1 for this index to be valid.
            previousHeroData.Rank -= 1;
            previousHeroData.Level = GlobalConstants.NumLevelsInRarity[previousHeroData.Rank];
            _builderHeroAscendScreenView.Configure(hero, previousHeroData, TaldeNor.DesignPatterns.Singleton<EconomyManager>.Instance.GetHeroes((int)hero.Type));
        }

        public void NotifyAscendActivate()
        {
            // An event with no subscribers is null, so it is checked before being raised.
            if (OnAscendScreenActivate != null)
            {
                OnAscendScreenActivate(this, null);
            }
        }

        public void NotifyAscendDeactivate()
        {
            if (OnAscendScreenDeactivate != null)
            {
                OnAscendScreenDeactivate(this, null);
            }
        }

        public void NotifyAscendResult()
        {
            if (OnAscendResult != null)
            {
                OnAscendResult(this, null);
            }
        }

        private void OnPlayerTappedContinueHandler()
        {
            // The info panel is refreshed first so the screen revealed on close is already up to
            // date.
            BuilderHeroInfoScreenController.ScreenController.ConfigurePanel(_heroId);
            NotifyAscendDeactivate();
            CocScreenManager.Instance.CloseScreen((int)CocScreenManager.ScreenOrder.BUILDER_HERO_ASCEND, null, 0.0f);
        }
    }
}
