/*
 * Drives the builder mode's pre-battle screen. Once loaded it keeps a typed reference to its view.
 * Each activation sends analytics, fills the view's texts and starts the staggered hero-card
 * setup. While controls are enabled it listens to card clicks, deck and hero-level changes, unit
 * production and refunds, and UI-mode and screen-animation events, and pushes each change into the
 * view or the builder HUD's balance signal. The in and out animations show and hide the prefight
 * panel. GameBuilderManager is told the prefight is active only after the in animation ends.
 * OnScreenLoaded must run before activation or control handling, since both use the view reference
 * it sets.
 */
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using UnityEngine.EventSystems;

using PluginsTemplate.Managers;
using ClashOfClickers.Managers;
using Reports;

namespace ClashOfClickers.UI
{
    public class BuilderPrefightScreenController : AnimatedScreenController
    {
        #region VARIABLES

        /// <summary>
        /// Set in OnScreenLoaded through an as cast, so it stays null until then, and also if the
        /// loaded view is of another type.
        /// </summary>
        private BuilderPrefightScreenView _builderPrefightScreenView;

        #endregion VARIABLES

        #region PROPERTIES

        public override string SceneName { get { return "SCR_BuilderPrefight"; } }
        public override ScreenManager.PersistenceHint Persistence { get { return ScreenManager.PersistenceHint.UnloadAlways; } }

        /// <summary>
        /// Each access asks the ScreenManager singleton again rather than caching the result, so it
        /// always returns whatever instance the manager currently holds.
        /// </summary>
        public static BuilderPrefightScreenController ScreenController
        {
            get
            {
                return Singleton<ScreenManager>.Instance.GetScreen<BuilderPrefightScreenController>();
            }
        }
        #endregion PROPERTIES

        #region INIT_METHODS

        public override void OnScreenLoaded()
        {
            base.OnScreenLoaded();
            // The view is cast once here so every other method can reach the prefight-specific
            // members without casting again.
            _builderPrefightScreenView = _screenView as BuilderPrefightScreenView;
        }

        public override void OnScreenClose()
        {
        }

        public override void OnScreenDestroy()
        {

        }

        public override void OnScreenActivate()
        {
            //Analytics
            AnalyticsManager.Instance.SendScreen("PrefightScreen");
            BreadCrumbsReport.Log("PrefightScreen");

            // Init must come before InitCards because it builds the click delegate list that
            // SetupAllyDeckCard attaches to each ally card. It also sets the enemy unit
            // percentages and the affinity markers, which need no cards.
            _builderPrefightScreenView.Init();
            _builderPrefightScreenView.UpdatePowerMarker();
            // Starts a coroutine, so the cards appear over the following frames rather than before
            // this method returns.
            _builderPrefightScreenView.InitCards();

            //We subscribe the click of the button of the gamebuilder just in case. (Should be already subscribed)
            BuilderHUDScreenController.ScreenController.SubscribeFightButtonForBattle();
        }

        public override void OnScreenDeactivate()
        {
        }

        #endregion INIT_METHODS

        #region INPUT

        public override void OnControlsActivate(bool isEnable)
        {
            base.OnControlsActivate(isEnable);
            // Each subscription is removed before it is added. Removing a handler that is not
            // attached does nothing in C#, so repeated enables leave exactly one copy of each
            // handler instead of firing it twice. The disabling branch removes every handler added
            // here.
            if (isEnable)
            {
                // Back Input
                _builderPrefightScreenView.BackControlInput.OnInputClickEvent -= OnBackButtonClick;
                _builderPrefightScreenView.BackControlInput.OnInputClickEvent += OnBackButtonClick;
                // Info Input
                _builderPrefightScreenView.InfoBtt.OnInputClickEvent -= OnInfoBttHandler;
                _builderPrefightScreenView.InfoBtt.OnInputClickEvent += OnInfoBttHandler;
                _builderPrefightScreenView.DeckModifyControlInput.OnInputClickEvent -= OnDeckModifyButtonClick;
                _builderPrefightScreenView.DeckModifyControlInput.OnInputClickEvent += OnDeckModifyButtonClick;

                HeroesManager.Instance.OnDeckUpdated -= OnDeckUpdatedHandler;
                HeroesManager.Instance.OnDeckUpdated += OnDeckUpdatedHandler;

                HeroesManager.Instance.OnHeroAscended -= OnHeroLevelModifiedHandler;
                HeroesManager.Instance.OnHeroAscended += OnHeroLevelModifiedHandler;
                HeroesManager.Instance.OnHeroLeveledUp -= OnHeroLevelModifiedHandler;
                HeroesManager.Instance.OnHeroLeveledUp += OnHeroLevelModifiedHandler;

                // OnTapGenerateBuilding is a static event, so this handler stays reachable from it
                // until the disabling branch removes it.
                BuilderScreenController.OnTapGenerateBuilding -= OnUnitsProducedHandler;
                BuilderScreenController.OnTapGenerateBuilding += OnUnitsProducedHandler;
                GameBuilderManager.Instance.OnAllUnitsUnProduced-=OnAllUnitsUnProducedHandler;
                GameBuilderManager.Instance.OnAllUnitsUnProduced+=OnAllUnitsUnProducedHandler;
                GameBuilderManager.Instance.OnUnproduceUnits -= OnUnitsUnProducedHandler;
                GameBuilderManager.Instance.OnUnproduceUnits += OnUnitsUnProducedHandler;
                
                // Full Screen
                CocScreenManager.Instance.OnSetUIMode -= OnSetUIModeEventHandler;
                CocScreenManager.Instance.OnSetUIMode += OnSetUIModeEventHandler;
                // Lets the heroes panel's out transition trigger a power refresh, handled in
                // OnScreenAnimationBeginHandler.
                CocScreenManager.Instance.OnScreenAnimationBegin -= OnScreenAnimationBeginHandler;
                CocScreenManager.Instance.OnScreenAnimationBegin += OnScreenAnimationBeginHandler;
            }
            else
            {
                // Removes the same handlers as the enabling branch in a different order; the order
                // of removal has no effect.
                _builderPrefightScreenView.BackControlInput.OnInputClickEvent -= OnBackButtonClick;
                _builderPrefightScreenView.DeckModifyControlInput.OnInputClickEvent -= OnDeckModifyButtonClick;

                HeroesManager.Instance.OnDeckUpdated -= OnDeckUpdatedHandler;
                HeroesManager.Instance.OnHeroLeveledUp -= OnHeroLevelModifiedHandler;
                HeroesManager.Instance.OnHeroAscended -= OnHeroLevelModifiedHandler;

                _builderPrefightScreenView.InfoBtt.OnInputClickEvent -= OnInfoBttHandler;

                BuilderScreenController.OnTapGenerateBuilding -= OnUnitsProducedHandler;
                GameBuilderManager.Instance.OnAllUnitsUnProduced-=OnAllUnitsUnProducedHandler;
                GameBuilderManager.Instance.OnUnproduceUnits -= OnUnitsUnProducedHandler;

                CocScreenManager.Instance.OnSetUIMode -= OnSetUIModeEventHandler;
                CocScreenManager.Instance.OnScreenAnimationBegin -= OnScreenAnimationBeginHandler;
            }
        }

        /// <summary>
        /// This back request closes the prefight through the HUD's ClosePrefight. The back
        /// control's click takes another path: it calls GoBackFromPrefight and then closes the
        /// screen by its order value.
        /// </summary>
        public override void OnBackButtonClicked()
        {
            BuilderHUDScreenController.ScreenController.ClosePrefight();
        }

        #endregion INPUT

        #region ANIMATIONS

        protected override void PlayInAnimation(bool useRotations, System.Action onFinishedCallback)
        {
            // The completion callback first reports the finished animation to the caller. Only
            // then does it notify GameBuilderManager, so listeners hear of the prefight once the
            // panel is fully shown.
            _builderPrefightScreenView.PrefightPanel.Show(true, true, () =>
            {
                onFinishedCallback();
                GameBuilderManager.Instance.NotifyOnPrefightActive();
            }, true);
        }
        protected override void PlayOutAnimation(System.Action onFinishedCallback)
        {
            // Hides the panel and hands the caller's callback straight to it; nothing extra is
            // notified on the way out.
            _builderPrefightScreenView.PrefightPanel.Show(false, true, onFinishedCallback, true);
        }

        #endregion ANIMATIONS

        #region EVENT_HANDLERS

        private void OnDeckModifyButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            Singleton<TaldeNor.Audio.AudioManager>.Instance.PlayAudio(Sounds.AudioUIButtonSelectMenu);
            BuilderHUDMenuScreenController.ScreenController.OpenOrCloseHeroesMenu(false);
        }

        private void OnDeckUpdatedHandler(HeroesManager sender, System.EventArgs e)
        {
            UpdateDeck();
        }

        /// <summary>
        /// Ascending and levelling up both end here and trigger the same full deck rebuild as a
        /// deck change.
        /// </summary>
        private void OnHeroLevelModifiedHandler(object sender, System.EventArgs e)
        {
            UpdateDeck();
        }

        private void OnBackButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            BuilderHUDScreenController.ScreenController.GoBackFromPrefight();
            // The HUD is told first, and then this screen is closed by its PREFIGHT_SCREEN order
            // value.
            CocScreenManager.Instance.CloseScreen((int)CocScreenManager.ScreenOrder.PREFIGHT_SCREEN);
        }

        private void OnInfoBttHandler(IControlInput controlInput, PointerEventData eventData)
        {
            Singleton<TaldeNor.Audio.AudioManager>.Instance.PlayAudioNewInstance(Sounds.AudioUIButtonSelectMenu);
            PopupsScreenController.GetAndShowPopup(PopupsScreenController.PrefightInfoPopup);
        }

        private void OnFightButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
        }

        private void OnAllUnitsUnProducedHandler(CocDouble resources1Recovered)
        {
            // Only a positive refund shows a notification; zero shows nothing. For a refund of
            // 1500, the orb shows "+" followed by the ToPrettyString of 1500, at the local
            // position of the unit B refund anchor.
            if (resources1Recovered > 0)
            {
                BuilderHUDScreenController.ScreenController.ShowNotificationElement(ClashOfClickers.Pooling.PoolObjType.NotificationElementOrb, _builderPrefightScreenView.UnitBRefundSpawnTransform.localPosition,
                                        "+" + resources1Recovered.ToPrettyString(), null);
            }
        }

        private void OnUnitsProducedHandler()
        {
            // Producing and unproducing units refresh the same two things: the HUD balance signal
            // and both strength texts on the view.
            UpdateBalanceSignal();
            _builderPrefightScreenView.UpdatePowerMarker();
        }

        private void OnUnitsUnProducedHandler()
        {
            UpdateBalanceSignal();
            _builderPrefightScreenView.UpdatePowerMarker();
        }
        private void OnSetUIModeEventHandler(CocScreenManager.UIMode mode)
        {
            // NORMAL enables every canvas of this view, and both full screen modes disable them.
            // Any other mode leaves the canvases unchanged.
            switch (mode)
            {
                case CocScreenManager.UIMode.NORMAL:
                    this._screenView.EnableAllCanvas(true);
                    break;
                case CocScreenManager.UIMode.FULL_SCREEN:
                    this._screenView.EnableAllCanvas(false);
                    break;
                case CocScreenManager.UIMode.FULL_SCREEN_MENU:
                    this._screenView.EnableAllCanvas(false);
                    break;
            }
        }
        /// <summary>
        /// Public so other code can ask this screen for a refresh; the builder HUD controller does
        /// the actual work.
        /// </summary>
        public void UpdateBalanceSignal()
        {
            BuilderHUDScreenController.ScreenController.UpdateBalanceSignal();
        }

        private void GoToBattle()
        {
        }

        public void NotifyOnBattleBegin()
        {
        }

        /// <summary>
        /// Same computation as the view's UpdatePowerMarker. The first ref argument becomes the
        /// player's strength text and the second the enemy's.
        /// </summary>
        private void UpdatePowerMarker()
        {
            CocDouble power1 = CocDouble.Zero;
            CocDouble power2 = CocDouble.Zero;

            EconomyManager.Instance.GetPowerInBattle(ref power1, ref power2);

            _builderPrefightScreenView.CurrentStrength.text = power1.ToPrettyString();
            _builderPrefightScreenView.EnemyStrength.text = power2.ToPrettyString();
        }

        private void OnScreenAnimationBeginHandler(ScreenController screenController, bool isTransitionIn)
        {
            // Reacts only when the heroes panel begins its out transition. Its in transition and
            // every other screen's animations are ignored.
            if(screenController == BuilderPanelHeroesScreenController.ScreenController && !isTransitionIn)
            {
                UpdatePowerMarker();
            }
        }

        /// <summary>
        /// Rebuilds every ally card from the current deck ids, then the affinity markers, then the
        /// HUD balance signal. This relies on InitCards having already filled the ally card array.
        /// </summary>
        private void UpdateDeck()
        {
            _builderPrefightScreenView.SetupAllyDeckCards();
            _builderPrefightScreenView.RefreshAffinities();
            UpdateBalanceSignal();
        }
        #endregion EVENT_HANDLERS
    }
}
