/*
 * Drives the builder HUD: it shows and hides the fight, fast-forward, special-offer,
 * cross-promotion and booster controls, and reacts to economy, booster, merchant, tutorial and ad
 * events from the game's managers. The screen lifecycle sets up the wiring. Manager subscriptions
 * are added on load and removed on destroy, while input and gameplay subscriptions are toggled in
 * OnControlsActivate. Activation resets the per-visit state and decides which start-up popup to
 * open. Static flags carry popup and offer decisions across instances of this controller. The
 * fight button's click handler is swapped between the prefight and battle handlers as the player
 * moves between the builder and prefight.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ClashOfClickers.Documents;
using static ClashOfClickers.Documents.User;
using ClashOfClickers.Managers;
using ClashOfClickers.Pooling;
using ClashOfClickers.Tutorial;
using ClashOfClickers.UI;
using TaldeNor.Audio;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using PluginsTemplate.Managers;
using Reports;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ClashOfClickers.UI
{
	public class BuilderHUDScreenController : ScreenController
	{
		/// <summary>
		/// Static, so it survives reloads of this screen. CheckInitialPopups shows no start-up
		/// popup while it is false; it also goes to the offline earnings check.
		/// </summary>
		private static bool _shouldCheckInitialPopups = true;
		/// <summary>
		/// Alternates after each lost battle: when true and an offer is running, the special offer
		/// opens and this flips to false. The next loss then opens the merchant and sets it back to
		/// true.
		/// </summary>
		private static bool _showSpecialOfferAfterLostBattle = true;
		/// <summary>
		/// Cleared when the merchant popup opens. Set again only when a merchant offer is consumed
		/// or removed, so a full merchant opens on its own at most once between those events.
		/// </summary>
		private static bool _shouldShowMerchantWhenFill = true;
		/// <summary>
		/// Static, so offline earnings and the start interstitial run once per application run, not
		/// once per screen activation.
		/// </summary>
		private static bool _firstTimeInBuilderSinceStart = true;

		private BuilderHUDScreenView _builderHUDScreenView;
		/// <summary>
		/// When true, the small passive-orb notifications are suppressed. OnScreenActivate resets
		/// it to false.
		/// </summary>
		private bool _moreButtonState;
		private bool _isBalanceShowing = false;
		private bool _isFightButtonShowed = false;
		private ScreenTransitionHorizontal _transitionIn;
		private ScreenTransitionHorizontal _transitionOut;
		private float _transitionTime;
		/// <summary>
		/// Set to 10 while in the builder view, 5 while in prefight and 0 on deactivation; other
		/// screens read it through PanelSelectedIndex.
		/// </summary>
		private int _panelSelectedIndex;
		private Vector3 _notificationGlowPos = Vector3.zero;
		private GameObject _currentGlowA, _currentGlowB, _currentGlowC;
		private Coroutine _glowA, _glowB, _glowC;
		private float _glowAT, _glowBT, _glowCT;
		/// <summary>
		/// Incremented once per tap reported by the builder screen's tap-zone event.
		/// </summary>
		private int _tapsInInterval = 0;
		/// <summary>
		/// Holds the running countdown so CheckSpecialOffer can stop it before starting another,
		/// keeping a single countdown active.
		/// </summary>
		private Coroutine _specialOfferTimerCoroutine;
		/// <summary>
		/// True while a booster that locks Horg is active. The locking feedback is not shown at
		/// activation; StartOfferingFeedback applies it later, when the screen activates, a popup
		/// closes or the merchant screen transitions out.
		/// </summary>
		private bool _startOffering = false;

		#region Events

		public delegate void BattleBeginEventHandler(BuilderHUDScreenController sender, EventArgs e);
		public delegate void MenuClosedEventHandler();
		public delegate void MenuOpenEventHandler();

		/// <summary>
		/// These events are static, so subscribers receive them from whichever instance raises them
		/// and must unsubscribe themselves.
		/// </summary>
		public static event MenuClosedEventHandler OnMenuClosed;
		public static event MenuOpenEventHandler OnMenuOpen;
		public static event BattleBeginEventHandler OnBattleBegin;

		#endregion

		#region Properties

		public override string SceneName
		{
			get
			{
				return "SCR_BuilderHUD";
			}
		}

		/// <summary>
		/// The scene is unloaded whenever the screen closes, so instance fields start fresh on each
		/// load while static fields keep their values.
		/// </summary>
		public override ScreenManager.PersistenceHint Persistence
		{
			get { return ScreenManager.PersistenceHint.UnloadAlways; }
		}

		/// <summary>
		/// Looks the screen up through ScreenManager on every access rather than caching it.
		/// </summary>
		public static BuilderHUDScreenController ScreenController
		{
			get { return ScreenManager.Instance.GetScreen<BuilderHUDScreenController>(); }
		}

        public bool IsBalanceShowing
        {
            get
            {
                return _isBalanceShowing;
            }

            set
            {
                _isBalanceShowing = value;
            }
        }

		public Transform BuilderHUDScreenViewTransform
		{
			get
			{
				return _builderHUDScreenView.transform;
			}
		}

		public Transform TotemTransform
		{
			get
			{
				return _builderHUDScreenView.TotemTransform;
			}
		}

		public Transform ShipIsFullTransform
		{
			get
			{
				return _builderHUDScreenView.ShipIsFullTransform;
			}
		}

		public Transform NotEnoughUnitsTransform
		{
			get
			{
				return _builderHUDScreenView.NotEnoughUnityTransform;
			}
		}

		public Transform NotificationCanvasTransform
		{
			get
			{
				return _builderHUDScreenView.NotificationCanvasTransform;
			}
		}

		public int PanelSelectedIndex
		{
			get { return _panelSelectedIndex; }
		}

		public ScreenTransitionHorizontal TransitionIn
		{
			get { return _transitionIn; }
		}

		public ScreenTransitionHorizontal TransitionOut
		{
			get { return _transitionOut; }
		}

		public float TransitionTime
		{
			get { return _transitionTime; }
		}

		// For gameplay.
		public static bool FightButtonForcedHidden { get; set; }

		/// <summary>
		/// Other code can set this to false to skip the start-up popup chain in CheckInitialPopups.
		/// </summary>
		public static bool ShouldCheckInitialPopups
		{
			get { return _shouldCheckInitialPopups; }
			set { _shouldCheckInitialPopups = value; }
		}

		#endregion

		#region ScreenController Methods (Important)

		/// <summary>
		/// Each manager event is removed before it is added, so a repeated load never leaves a
		/// handler registered twice. OnScreenDestroy removes the same five handlers.
		/// </summary>
		public override void OnScreenLoaded()
		{
			base.OnScreenLoaded();

			// Later members use the typed view without casting again, so this must run before
			// activation or control wiring.
			_builderHUDScreenView = (BuilderHUDScreenView) _screenView;

			_builderHUDScreenView.WidgetChests.OnScreenLoaded();
			_builderHUDScreenView.WidgetItems.OnScreenLoaded();

			// Subscribe events.
			HeroesManager.Instance.OnDeckUpdated -= OnDeckUpdatedHandler;
			HeroesManager.Instance.OnDeckUpdated += OnDeckUpdatedHandler;

			GameBuilderManager.Instance.OnUnproduceUnits -= OnUnitsUnProducedHandler;
			GameBuilderManager.Instance.OnUnproduceUnits += OnUnitsUnProducedHandler;

			BuilderScreenController.OnNoRewardBattle -= OnNoRewardBattleHandler;
			BuilderScreenController.OnNoRewardBattle += OnNoRewardBattleHandler;

			FastForwardManager.Instance.OnFastForwardChange -= OnFastForwardChange;
			FastForwardManager.Instance.OnFastForwardChange += OnFastForwardChange;

			FastForwardManager.Instance.OnFastForwardPerformed -= OnFastForwardPerformedHandler;
			FastForwardManager.Instance.OnFastForwardPerformed += OnFastForwardPerformedHandler;
		}

		public override void OnScreenClose()
		{
		}

		public override void OnScreenDestroy()
		{
			// Unsubscribe events.
			HeroesManager.Instance.OnDeckUpdated -= OnDeckUpdatedHandler;
			GameBuilderManager.Instance.OnUnproduceUnits -= OnUnitsUnProducedHandler;
			BuilderScreenController.OnNoRewardBattle -= OnNoRewardBattleHandler;
			FastForwardManager.Instance.OnFastForwardChange -= OnFastForwardChange;
			FastForwardManager.Instance.OnFastForwardPerformed -= OnFastForwardPerformedHandler;
		}

		/// <summary>
		/// Rebuilds the per-visit state each time the screen becomes active. If a gacha reward is
		/// still pending, the start-up popups wait until the gacha screen deactivates.
		/// </summary>
		public override void OnScreenActivate()
		{
			_builderHUDScreenView.Init();

			_builderHUDScreenView.WidgetChests.OnScreenActivate();
			_builderHUDScreenView.WidgetItems.OnScreenActivate();

			// Init vars.
			_transitionOut = new ScreenTransitionHorizontal(Screen.width);
			// The in and out transitions use one screen width of offset in opposite directions,
			// computed from the current Screen.width.
			_transitionIn = new ScreenTransitionHorizontal(-Screen.width);
			
			_transitionTime = .2f;
			// 10 marks the plain builder view, the same value restored when prefight closes.
			_panelSelectedIndex = 10;
			_moreButtonState = false;

			// The balance bar is refreshed before ShowButtonsDefault, which calls ShowFightButton
			// and updates it again.
			UpdateBalanceSignal();
			RecoverAnimateMaximumUnits();
			ShowButtonsDefault();
			InitTapdaq();
			// Passes false so the special-offer button is set without animation on entry.
			CheckSpecialOffer(false);

			AudioManager.Instance.PlayAudio(Sounds.AudioBuilderMusic, true);
			UserManager.Instance.CalculateUnitsWeight();

			// While a reward is pending, popups are held back so they do not overlap the gacha
			// screen. The one-shot handler calls CheckInitialPopups once that screen deactivates.
			if (UserManager.Instance.IsRewardPending) {
				BuilderGachaScreenController.OnGachaScreenDeactivate -= OnGachaScreenDeactivateEventHandler;
				BuilderGachaScreenController.OnGachaScreenDeactivate += OnGachaScreenDeactivateEventHandler;
			} else {
				CheckInitialPopups();
			}

			// Call Fast-Forward button hide if C1 is insufficient.
			OnFastForwardChange(FastForwardManager.Instance.CheckCanFastForward());

			// UpdateTemporalOfferings may set _startOffering from the boosters already running,
			// which StartOfferingFeedback then applies, so these two calls must stay in this
			// order.
			UpdateTemporalOfferings();
			StartOfferingFeedback();
		}

		/// <summary>
		/// Resets the panel index and stops the builder music. Menu-closed listeners are then told,
		/// so they do not keep a menu-open state after the HUD leaves.
		/// </summary>
		public override void OnScreenDeactivate()
		{
			_panelSelectedIndex = 0;

			AudioManager.Instance.StopAudio(Sounds.AudioBuilderMusic);

			NotifyMenuClosed();
		}

		/// <summary>
		/// With isEnable true every handler is removed and added again to avoid duplicates; with
		/// false the same set is only removed. The chest and item widgets are forwarded the same
		/// toggle.
		/// </summary>
		public override void OnControlsActivate(bool isEnable)
		{
			base.OnControlsActivate(isEnable);

			if (isEnable) {
				_builderHUDScreenView.BlockingForegroundControlInput.OnInputClickEvent -= OnBlockingForegroundClick;
				_builderHUDScreenView.BlockingForegroundControlInput.OnInputClickEvent += OnBlockingForegroundClick;

				_builderHUDScreenView.FightButton.OnInputClickEvent -= OnButtonPlayPrefightClick;
				_builderHUDScreenView.FightButton.OnInputClickEvent += OnButtonPlayPrefightClick;

				_builderHUDScreenView.SpecialOfferControlInput.OnInputClickEvent -= OnSpecialOfferButtonClick;
				_builderHUDScreenView.SpecialOfferControlInput.OnInputClickEvent += OnSpecialOfferButtonClick;

				// Hero Sacrifice.
				EconomyManager.Instance.OnShipCanEvolve -= OnShipCanEvolveHandler;
				EconomyManager.Instance.OnShipCanEvolve += OnShipCanEvolveHandler;

				EconomyManager.Instance.OnShipTryLevelUp -= OnShipTryUpgradeHandler;
				EconomyManager.Instance.OnShipTryLevelUp += OnShipTryUpgradeHandler;

				// C1.
				EconomyManager.Instance.OnC1EconomyChange -= OnEconomyC1ChangeHandler;
				EconomyManager.Instance.OnC1EconomyChange += OnEconomyC1ChangeHandler;

				BuilderScreenController.OnTapZone -= OnTapZoneHandler;
				BuilderScreenController.OnTapZone += OnTapZoneHandler;

				GameBuilderManager.Instance.OnPassiveResourceProduced -= OnVisualGenerationOrbHandler;
				GameBuilderManager.Instance.OnPassiveResourceProduced += OnVisualGenerationOrbHandler;

				GameBuilderManager.Instance.OnBigOrbGeneration -= OnBigOrbGenerationHandler;
				GameBuilderManager.Instance.OnBigOrbGeneration += OnBigOrbGenerationHandler;

				GameBuilderManager.Instance.OnBigC2Generation -= OnBigC2GenerationHandler;
				GameBuilderManager.Instance.OnBigC2Generation += OnBigC2GenerationHandler;

				// Boosters.
				BoosterManager.OnBoosterActivated -= OnBoosterActivatedHandler;
				BoosterManager.OnBoosterActivated += OnBoosterActivatedHandler;

				BoosterManager.OnBoosterDeactivated -= OnBoosterDeactivatedHandler;
				BoosterManager.OnBoosterDeactivated += OnBoosterDeactivatedHandler;

				// Fast-forward.
				_builderHUDScreenView.FastForwardBtt.OnInputClickEvent -= OnFastForwardButtonClick;
				_builderHUDScreenView.FastForwardBtt.OnInputClickEvent += OnFastForwardButtonClick;

				_builderHUDScreenView.OpenQAControlInput.OnInputClickEvent -= OnOpenQAButtonClick;
				_builderHUDScreenView.OpenQAControlInput.OnInputClickEvent += OnOpenQAButtonClick;

				_builderHUDScreenView.TapdaqButtonControlInput.OnInputClickEvent -= OnTapdaqButtonClick;
				_builderHUDScreenView.TapdaqButtonControlInput.OnInputClickEvent += OnTapdaqButtonClick;

				CocScreenManager.Instance.OnSetUIMode -= OnSetUIModeEventHandler;
				CocScreenManager.Instance.OnSetUIMode += OnSetUIModeEventHandler;

				EventManager.OnSpecialOfferChange -= OnSpecialOfferChangeHandler;
				EventManager.OnSpecialOfferChange += OnSpecialOfferChangeHandler;

				PopupsScreenController.OnPopUpClosed -= OnPopUpClosedHandler;
				PopupsScreenController.OnPopUpClosed += OnPopUpClosedHandler;

				CocScreenManager.Instance.OnScreenTransitionEnd -= OnScreenTransitionEnd;
				CocScreenManager.Instance.OnScreenTransitionEnd += OnScreenTransitionEnd;

				BuilderHUDMenuScreenController.OnMenuClosed -= OnHUDMenuClose;
				BuilderHUDMenuScreenController.OnMenuClosed += OnHUDMenuClose;

				OfferingManager.Instance.OfferingMerchant.OnOfferRemoved -= OnMerchantOfferRemovedHandler;
				OfferingManager.Instance.OfferingMerchant.OnOfferRemoved += OnMerchantOfferRemovedHandler;
				
				OfferingManager.Instance.OfferingMerchant.OnOfferConsumed -= OnMerchantOfferConsumedHandler;
				OfferingManager.Instance.OfferingMerchant.OnOfferConsumed += OnMerchantOfferConsumedHandler;

				TaldeNor.UI.TutorialManager.Instance.OnTutorialFinished -= OnTutorialFinishedHandler;
				TaldeNor.UI.TutorialManager.Instance.OnTutorialFinished += OnTutorialFinishedHandler;
				// Widgets get their own control activation after the controller's handlers are in
				// place.
				_builderHUDScreenView.WidgetChests.OnControlsActivate();
				_builderHUDScreenView.WidgetItems.OnControlsActivate();
			} else {
				_builderHUDScreenView.BlockingForegroundControlInput.OnInputClickEvent -= OnBlockingForegroundClick;

				_builderHUDScreenView.FightButton.OnInputClickEvent -= OnButtonPlayPrefightClick;

				_builderHUDScreenView.SpecialOfferControlInput.OnInputClickEvent -= OnSpecialOfferButtonClick;

				EconomyManager.Instance.OnShipCanEvolve -= OnShipCanEvolveHandler;

				EconomyManager.Instance.OnShipTryLevelUp -= OnShipTryUpgradeHandler;

				EconomyManager.Instance.OnC1EconomyChange -= OnEconomyC1ChangeHandler;

				BuilderScreenController.OnTapZone -= OnTapZoneHandler;

				GameBuilderManager.Instance.OnPassiveResourceProduced -= OnVisualGenerationOrbHandler;

				GameBuilderManager.Instance.OnBigOrbGeneration -= OnBigOrbGenerationHandler;

				GameBuilderManager.Instance.OnBigC2Generation -= OnBigC2GenerationHandler;

				BoosterManager.OnBoosterActivated -= OnBoosterActivatedHandler;

				BoosterManager.OnBoosterDeactivated -= OnBoosterDeactivatedHandler;

				_builderHUDScreenView.FastForwardBtt.OnInputClickEvent -= OnFastForwardButtonClick;


				_builderHUDScreenView.OpenQAControlInput.OnInputClickEvent -= OnOpenQAButtonClick;
				_builderHUDScreenView.TapdaqButtonControlInput.OnInputClickEvent -= OnTapdaqButtonClick;

				CocScreenManager.Instance.OnSetUIMode -= OnSetUIModeEventHandler;

				CocScreenManager.Instance.OnScreenTransitionEnd -= OnScreenTransitionEnd;

				EventManager.OnSpecialOfferChange -= OnSpecialOfferChangeHandler;

				BuilderHUDMenuScreenController.OnMenuClosed -= OnHUDMenuClose;

				PopupsScreenController.OnPopUpClosed -= OnPopUpClosedHandler;

				OfferingManager.Instance.OfferingMerchant.OnOfferRemoved -= OnMerchantOfferRemovedHandler;

				OfferingManager.Instance.OfferingMerchant.OnOfferConsumed -= OnMerchantOfferConsumedHandler;

				TaldeNor.UI.TutorialManager.Instance.OnTutorialFinished -= OnTutorialFinishedHandler;
				_builderHUDScreenView.WidgetChests.OnControlsDeactivate();
				_builderHUDScreenView.WidgetItems.OnControlsDeactivate();
			}
		}

		#endregion

		/// <summary>
		/// Shows or hides the blocking foreground over the HUD. Clicking it closes any open HUD
		/// menu through OnBlockingForegroundClick.
		/// </summary>
		public void BlockInput(bool block, bool animate = true)
		{
			_builderHUDScreenView.ShowBlockingForeground(block, animate);
		}

		#region Ship stats, etc.

		public void RecoverAnimateMaximumUnits()
		{
		}

		/// <summary>
		/// Sets the fight button's ready look from CanMarkShipAsReady. _isFightButtonShowed is
		/// reset whenever the ship is not ready and set on the first call after it becomes ready,
		/// so it marks a first-time transition.
		/// </summary>
		public void CheckEnableFightButton()
		{
			var result = GameBuilderManager.Instance.CanMarkShipAsReady();

			_builderHUDScreenView.ShowFightButtonReady(result);

			if (!result)
				_isFightButtonShowed = false;

			if (!_isFightButtonShowed) {
				if (result) {
					// Notify at first time.
					_isFightButtonShowed = true;
				}
			}
		}

        #endregion

        #region Show Signal Balance Bar

        /// <summary>
        /// Asks GameBuilderManager to recompute the balance, then maps it onto the fight button's
        /// fill and difficulty text.
        /// </summary>
        public void UpdateBalanceSignal()
        {
            GameBuilderManager.Instance.UpdateBalancePercentage();


            // Divides by 100 to turn the 0–100 percentage into the fill range, so 75 fills three
            // quarters of the bar.
            _builderHUDScreenView.FightButtonDifficulty.fillAmount = GameBuilderManager.Instance.BalancePercentage / 100;  

            // The bands are tested from lowest to highest and the first match wins, so a value
            // exactly on ImpossibleLimit gets DIFFICULTY_4. With limits of 20, 50 and 80, a value
            // of 65 lands in the band above 50 and up to 80 and shows DIFFICULTY_2. Values below 0
            // or above 100 leave the text unchanged.
            if (GameBuilderManager.Instance.BalancePercentage >= 0 && GameBuilderManager.Instance.BalancePercentage <= EconomyManager.GlobalParameters.BalanceBar_ImpossibleLimit)
            {
                _builderHUDScreenView.FightButtonDifficultyText.text = TextsInGameData.Instance.DIFFICULTY_4;
            }
            else if (GameBuilderManager.Instance.BalancePercentage >= EconomyManager.GlobalParameters.BalanceBar_ImpossibleLimit && GameBuilderManager.Instance.BalancePercentage <= EconomyManager.GlobalParameters.BalanceBar_HardLimit)
            {
                _builderHUDScreenView.FightButtonDifficultyText.text = TextsInGameData.Instance.DIFFICULTY_3;
            }
            else if (GameBuilderManager.Instance.BalancePercentage > EconomyManager.GlobalParameters.BalanceBar_HardLimit && GameBuilderManager.Instance.BalancePercentage <= EconomyManager.GlobalParameters.BalanceBar_MediumLimit)
            {
                _builderHUDScreenView.FightButtonDifficultyText.text = TextsInGameData.Instance.DIFFICULTY_2;
            }
            else if (GameBuilderManager.Instance.BalancePercentage > EconomyManager.GlobalParameters.BalanceBar_MediumLimit && GameBuilderManager.Instance.BalancePercentage <= 100)
            {
                _builderHUDScreenView.FightButtonDifficultyText.text = TextsInGameData.Instance.DIFFICULTY_1;
            }
        }


        #endregion

        #region Show, hide, blocking Buttons

        /// <summary>
        /// Does nothing while FightButtonForcedHidden is set; otherwise refreshes the balance bar
        /// before the button appears.
        /// </summary>
        public void ShowFightButton(bool activate, bool animate = true, float delay = 0f)
		{
			if (!FightButtonForcedHidden) {
                UpdateBalanceSignal();
				_builderHUDScreenView.ShowFightButton(activate, animate, delay);
			}
		}

		/// <summary>
		/// Unlike ShowFightButton, this ignores FightButtonForcedHidden and only switches the
		/// button between its builder and prefight states.
		/// </summary>
		public void SetFightButtonForPrefight(bool isPrefight, float delay = 0f)
		{
		    UpdateBalanceSignal();
			_builderHUDScreenView.ToggleFightButtonPrefightState(isPrefight, delay: delay);
		}

		public void ShowFastForwardButton(bool activate, float delay = 0)
		{
			_builderHUDScreenView.ShowFastForwardButton(activate, true, delay);
		}

		/// <summary>
		/// Same forced-hidden rule as ShowFightButton, but without animation or a balance refresh.
		/// </summary>
		public void ActivateFightButton(bool activate)
		{
			if (!FightButtonForcedHidden) {
				_builderHUDScreenView.ShowFightButton(activate, false);
			}
		}

		public void ActivateFightButtonForPrefight(bool isPrefight)
		{
			_builderHUDScreenView.ToggleFightButtonPrefightState(isPrefight, animate: false);
		}

		public void ShowRootHUD(bool activate)
		{
			_builderHUDScreenView.ShowHUDRoot(activate);
		}

		public void SetActiveRootHUD(bool activate)
		{
			_builderHUDScreenView.SetActiveRootHUD(activate);
		}


		#endregion

		#region Notifications

		/// <summary>
		/// Spawns a pooled notification at iniPos, which is a local position in whichever canvas is
		/// picked.
		/// </summary>
		public void ShowNotificationElement(PoolObjType poolObjetType, Vector3 iniPos, string text, Sprite notificationSprite = null)
		{
			// During a forced tutorial that needs it, notifications go to the FX screen's canvas
			// so they draw above the tutorial mask; otherwise they use this HUD's canvas.
			Transform target = NotificationsHasToAppearOverTutorialMask() ? FXScreenController.ScreenController.NotificationsCanvasTransform : _builderHUDScreenView.NotificationCanvasTransform;
			GameBuilderManager.Instance.NotificationSpawnManager.SpawnNotification(poolObjetType, target, iniPos, text, notificationSprite);
		}

		#endregion

		#region Prefight

		/// <summary>
		/// The camera animation and click sound are skipped during a screen transition or load.
		/// Resuming play, restoring buttons, closing the prefight screen and resetting the panel
		/// index happen in every case.
		/// </summary>
		public void ClosePrefight()
		{
			if (!ScreenManager.Instance.IsInTransitionOrLoadingState()) {
				if (BuilderScreenController.ScreenController.CamAnim != null) {
					BuilderScreenController.ScreenController.PlayPrefightToBuilder();
				}

				AudioManager.Instance.PlayAudioNewInstance(Sounds.AudioUIButtonSelectMenu);
			}

			GameBuilderManager.Instance.ResumePlaying();
			ToggleButtonsForPreFight(false);

			// The screen manager takes the screen's order value as an int, hence the cast.
			CocScreenManager.Instance.CloseScreen((int) CocScreenManager.ScreenOrder.PREFIGHT_SCREEN);

			_panelSelectedIndex = 10;

			NotifyMenuClosed();
		}

		/// <summary>
		/// Moves the HUD into prefight. The fight button loses its prefight click handler here;
		/// SubscribeFightButtonForBattle or SubscribeFightButtonForPrefight decides what it does
		/// next.
		/// </summary>
		public void GoToPrefight()
		{
			ToggleButtonsForPreFight(true);

			_panelSelectedIndex = 5;

			UnsuscribeFightButton();

			NotifyMenuOpen();

			// With prefight enabled the camera goes to the prefight screen. Otherwise the battle
			// transition starts at once, but only when the user has units. The two sounds at the
			// end play in every case.
			if (GameBuilderManager.Instance.EnablePrefight) {
				// Do transition to prefight screen.
				BuilderScreenController.ScreenController.GoToPrefight();

				AudioManager.Instance.PlayAudio(Sounds.AudioUIButtonFight);
			} else {
				if (UserManager.Instance.HasUnits()) {
					// If does not exist character not cached, do transition without open prefight screen.
					BuilderScreenController.ScreenController.StartPreTransition();

					AudioManager.Instance.PlayAudio(Sounds.AudioUIButtonFight);
				}
			}

			AudioManager.Instance.PlayAudio(Sounds.AudioUIPanelEnter);
			AudioManager.Instance.PlayAudioNewInstance(Sounds.AudioUIButtonSelectMenu);
		}

		/// <summary>
		/// Returns from prefight to the builder and gives the fight button back its prefight
		/// handler. The panel index goes back to 10 and the screen is reported to analytics and
		/// breadcrumbs.
		/// </summary>
		public void GoBackFromPrefight()
		{
			if (BuilderScreenController.ScreenController.CamAnim != null) {
				BuilderScreenController.ScreenController.PlayPrefightToBuilder();
			}

			// Removes any battle handler first, so the fight button cannot start a battle from the
			// builder view.
			SubscribeFightButtonForPrefight();

			AudioManager.Instance.PlayAudioNewInstance(Sounds.AudioUIButtonSelectMenu);

			GameBuilderManager.Instance.ResumePlaying();

			ToggleButtonsForPreFight(false);

			_panelSelectedIndex = 10;

			NotifyMenuClosed();

			// GAnalytics.
			AnalyticsManager.Instance.SendScreen("BuilderScreen", true);

			// Bread crumbs.
			BreadCrumbsReport.Log("BuilderScreen");
		}

		/// <summary>
		/// On activate, creates timers for active boosters that lack one before showing them.
		/// </summary>
		public void ActivateOfferingWidget(bool activate)
		{
			if (activate) {
				StartBooster();
				_builderHUDScreenView.ShowActiveBoosters();
			} else {
				_builderHUDScreenView.HideAllBoosters();
			}
		}

		/// <summary>
		/// Adds the battle handler without removing the prefight one; GoToPrefight has already
		/// removed it before the player can use this handler.
		/// </summary>
		public void SubscribeFightButtonForBattle()
		{
			_builderHUDScreenView.FightButton.OnInputClickEvent -= OnButtonPlayBattleClick;
			_builderHUDScreenView.FightButton.OnInputClickEvent += OnButtonPlayBattleClick;
		}

		/// <summary>
		/// Runs the start-up checks, then at most one popup from a priority chain: new-rarity
		/// popup, then the lost-battle popup, then a full merchant, then the delayed
		/// cross-promotion interstitial.
		/// </summary>
		public void CheckInitialPopups() {
			if (_firstTimeInBuilderSinceStart) {
				// The flag is passed through so offline earnings also respect a request to skip
				// start-up popups.
				GameBuilderManager.Instance.CheckForOfflineEarnings(_shouldCheckInitialPopups);
				TryToShowStartAd();
				_firstTimeInBuilderSinceStart = false;

			}

			if (_shouldCheckInitialPopups) {
				// Shown only when the record stage unlocks a new rarity and the user still has
				// that popup pending.
				if (EconomyManager.Instance.IsNewRarityUnlockedAtStage(UserManager.Instance.RecordStage) && UserManager.Instance.PendingNewRarityPopup) {
					PopupsScreenController.GetAndShowPopup(PopupsScreenController.NewRarityUnlockedPopup);
				}
				else if (!GameBattleManager.Instance.LastGameWon) {
					// After a loss the special offer and the merchant alternate through the static
					// flag. With no running offer, the merchant opens every time.
					if (_showSpecialOfferAfterLostBattle && EventManager.Instance.RunningOffer != null) {
						OpenSpecialOffer("AfterLose");
						_showSpecialOfferAfterLostBattle = false;
					}
					else {
						OpenMerchantPopup();
						_showSpecialOfferAfterLostBattle = true;
					}
				}
				else if (_shouldShowMerchantWhenFill && OfferingManager.Instance.OfferingMerchant.IsFull()) {
					// Opens only once per fill, since OpenMerchantPopup clears
					// _shouldShowMerchantWhenFill.
					OpenMerchantPopup();
				}
				else if (ShouldShowCrossPromotionAfterDelay()) {
					// Marked as displayed before showing, so ShouldShowCrossPromotionAfterDelay
					// returns false from then on.
					TapdaqController.Instance.HasCrossPromotionBeenDisplayed = true;
					TapdaqController.Instance.ShowInterstitial("main-menu");
				}
			}
		}

		/// <summary>
		/// Waits delay seconds of scaled game time, then runs action. The coroutine lives on this
		/// component and stops if the component is destroyed first.
		/// </summary>
		private IEnumerator DelayAction(float delay, Action action) {
			yield return new WaitForSeconds(delay);

			action();
		}

		/// <summary>
		/// trigger is passed to the popup as custom data, for example AfterLose from
		/// CheckInitialPopups.
		/// </summary>
		private void OpenSpecialOffer(string trigger) {
			StartCoroutine(DelayAction(_builderHUDScreenView.SpecialOfferPopupAutoShowDelaySeconds, () => PopupsScreenController.GetAndShowPopup(PopupsScreenController.SpecialOfferPopup, customData: trigger)));
		}

		private void OpenMerchantPopup() {
			// Cleared at once, not after the delay, so a second check during the wait cannot queue
			// another merchant popup.
			_shouldShowMerchantWhenFill = false;
			StartCoroutine(DelayAction(_builderHUDScreenView.SpecialOfferPopupAutoShowDelaySeconds, () => BuilderScreenController.ScreenController.GoToMerchant()));
		}

		#endregion

		/// <summary>
		/// Maps each building type to its HUD transform. Any other value returns null, so callers
		/// must check the result.
		/// </summary>
		public Transform GetBuildingTransform(GameBuilderManager.BuildingType buildingType)
		{
			switch (buildingType)
			{
				case GameBuilderManager.BuildingType.A:
					return _builderHUDScreenView.BuildingATransform;

				case GameBuilderManager.BuildingType.B:
					return _builderHUDScreenView.BuildingBTransform;

				case GameBuilderManager.BuildingType.C:
					return _builderHUDScreenView.BuildingCTransform;

				default:
					return null;
			}
		}

		#region Event Methods

		// Fastforward Handler
		void OnFastForwardPerformedHandler()
		{
			// After a fast-forward, unit weights are recalculated before the balance bar reads
			// them, and then the freemium bar is refreshed.
			UserManager.Instance.CalculateUnitsWeight();
			UpdateBalanceSignal();
			BuilderHUDFreemiumBarScreenController.ScreenController.UpdateProgress(true);
		}

		/// <summary>
		/// Unsubscribes itself first so it runs once per pending reward. The delayed call uses the
		/// method name as a string, so renaming CheckInitialPopups would stop it without a compile
		/// error.
		/// </summary>
		void OnGachaScreenDeactivateEventHandler(object sender, EventArgs e) {
			BuilderGachaScreenController.OnGachaScreenDeactivate -= OnGachaScreenDeactivateEventHandler;

			// The start-up popups deferred in OnScreenActivate while a reward was pending.
			Invoke("CheckInitialPopups", 3f);
		}

		/// <summary>
		/// nBuilding indexes the builder screen's BuildingPoints and indCol picks the message. 0
		/// shows the strong message, 2 the weak one, and any other value shows nothing.
		/// </summary>
		private void ShowNotificationGlow(int nBuilding, int indCol)
        {
            // Projects the building's world position to a screen point with the builder camera,
            // then into the notification canvas's local space, so the notification appears over
            // the building.
            _notificationGlowPos = NotificationCanvasTransform.InverseTransformPoint(BuilderScreenController.ScreenController.Camera.WorldToScreenPoint(BuilderScreenController.ScreenController.BuildingPoints[nBuilding].position));

            if (indCol == 0) {
				ShowNotificationElement(PoolObjType.NotificationElementBuildingPowerGood, _notificationGlowPos, TextsInGameData.Instance.UNITS_MESSAGE_STRONG);
			}
			else if(indCol == 2) {
				ShowNotificationElement(PoolObjType.NotificationElementBuildingPowerBad, _notificationGlowPos, TextsInGameData.Instance.UNITS_MESSAGE_WEAK);
			}
        }
        #endregion

        #region Handlers

        private void OnBlockingForegroundClick(IControlInput controlInput, PointerEventData eventData)
		{
			CocScreenManager.Instance.GetScreen<BuilderHUDMenuScreenController>().CloseOpenMenu();
		}

		/// <summary>
		/// Ignored while a screen is transitioning or loading, so a double tap cannot start two
		/// prefight transitions.
		/// </summary>
		private void OnButtonPlayPrefightClick(IControlInput controlInput, PointerEventData eventData)
		{
			if (!ScreenManager.Instance.IsInTransitionOrLoadingState()) {
				GoToPrefight();
			}
		}

		/// <summary>
		/// Taps do nothing when no offer is running, even if the button is still visible.
		/// </summary>
		private void OnSpecialOfferButtonClick(IControlInput controlInput, PointerEventData eventData) {
			if (EventManager.Instance.RunningOffer != null) ShowSpecialOfferPopup();
		}

		private void OnButtonPlayBattleClick(IControlInput controlInput, PointerEventData eventData)
		{
			// The else branch covers both cases that fail the condition: a transition or load in
			// progress, and a user with no units. Both show the not-enough-units message and the
			// disabled sound.
			if (!ScreenManager.Instance.IsInTransitionOrLoadingState() && UserManager.Instance.HasUnits()) {
				GoToBattle();
			}
			else {
				ShowNotificationElement(PoolObjType.NotificationElementText, NotEnoughUnitsTransform.localPosition, TextsInGameData.Instance.NOT_ENOUGH_UNITS);  

				AudioManager.Instance.PlayAudio(Sounds.AudioUIButtonDisabled);
			}
		}

		private void OnFastForwardButtonClick(IControlInput controlInput, PointerEventData eventData)
		{
			AudioManager.Instance.PlayAudioNewInstance(Sounds.AudioUIButtonSelectMenu);
			PopupsScreenController.GetAndShowPopup(PopupsScreenController.ConfirmFastForwardPopup);
		}

		private void OnOpenQAButtonClick(IControlInput controlInput, PointerEventData eventData)
		{
			PopupsScreenController.GetAndShowPopup(PopupsScreenController.QATestPopup);
		}

		private void OnTapdaqButtonClick(IControlInput controlInput, PointerEventData eventData) {
			TapdaqController.Instance.ShowMoreApps();
		}

		#region Ship events

		/// <summary>
		/// Happends when Ship can be evolve.
		/// </summary>
		private void OnShipCanEvolveHandler(bool canShipEvolve)
		{
		}

		/// <summary>
		/// Happends when Ship try level up get a true/false value.
		/// </summary>
		private void OnShipTryUpgradeHandler(bool shipTryUpgrade)
		{
			// Only a successful level-up calls RecoverAnimateMaximumUnits; a failed attempt leaves
			// the HUD unchanged.
			if (shipTryUpgrade) {
				RecoverAnimateMaximumUnits();
			}
		}
		#endregion

		void OnVisualGenerationOrbHandler(CocDouble numberOrbs)
		{
			// Small passive-orb notifications are skipped while _moreButtonState is set or the
			// reward screen is active. The big orb and C2 notifications below have no such check.
			if (!_moreButtonState && !BuilderRewardScreenController.IsActive) {
				ShowNotificationElement(PoolObjType.NotificationElementSmallOrb, TotemTransform.localPosition, "+" + numberOrbs.ToPrettyString(2));
			}
		}

		void OnBigOrbGenerationHandler(CocDouble numberOrbs)
		{
			ShowNotificationElement(PoolObjType.NotificationElementOrbBig, TotemTransform.localPosition, "+" + numberOrbs.ToPrettyString(2));
		}

		void OnBigC2GenerationHandler(CocDouble numberOrbs)
		{
			ShowNotificationElement(PoolObjType.NotificationElementC2Big, TotemTransform.localPosition, "+" + numberOrbs.ToPrettyString(2));
		}

		#region Economy Events

		/// <summary>
		/// Any C1 change re-evaluates fast-forward, so the button appears, hides or changes colour
		/// as the balance moves.
		/// </summary>
		void OnEconomyC1ChangeHandler(object sender, EventArgs e) {
			OnFastForwardChange(FastForwardManager.Instance.CheckCanFastForward());
		}

		#endregion

		#region HeroesManager Events


		/// <summary>
		/// Deck changes alter the balance, so the bar is recomputed.
		/// </summary>
		private void OnDeckUpdatedHandler(HeroesManager sender, EventArgs e) {
			UpdateBalanceSignal();
		}

		#endregion

		private void OnNoRewardBattleHandler(object sender, EventArgs e)
		{
		}

        #endregion

        #region Methods for notification character glow
        public void ShowNotificationUnitGlow(GameBuilderManager.BuildingType type)
        {
            GameBuilderManager.UnitDifficulty difficulty = GameBuilderManager.Instance.GetUnitDifficulty(type);
            this.ShowNotificationGlow((int)type, (int)difficulty);
        }
        #endregion

        #region Event Trigger Methods

        /// <summary>
        /// Checks for subscribers before raising, since a static event with none is null.
        /// </summary>
        private void NotifyMenuClosed()
		{
            if (OnMenuClosed != null)
                OnMenuClosed();
        }

        private void NotifyMenuOpen()
        {
            if (OnMenuOpen != null)
                OnMenuOpen();
        }

		/// <summary>
		/// Raised before input is blocked and the pre-transition starts, so listeners run while the
		/// HUD is still in its builder state.
		/// </summary>
		private void NotifyOnBattleBegin()
		{
			if (OnBattleBegin != null)
				OnBattleBegin(this, EventArgs.Empty);
		}

		#endregion

		#region Ship events
		private void OnTapZoneHandler()
		{
			_tapsInInterval++;
		}
		#endregion

		/// <summary>
		/// Hides the fast-forward button when fast-forward is not possible. When it is, the colour
		/// and glow show whether it can be paid with C1 or with C3.
		/// </summary>
		private void OnFastForwardChange(bool canFastForward)
		{
			_builderHUDScreenView.FastForwardBtt.GameObject.SetActive(canFastForward);

			if (canFastForward) {
				// Either currency is enough to light the button; only when neither is enough does
				// it take the other colour and lose its glow.
				bool c1CostIsHighEnough = FastForwardManager.Instance.CanDoFastForwardSpendingC1() || FastForwardManager.Instance.CanDoFastForwardSpendingC3();
				_builderHUDScreenView.ChangeFastForwardButtonColor(c1CostIsHighEnough);
				_builderHUDScreenView.FastForwardGlow.SetActive(c1CostIsHighEnough);
			}
			else
				_builderHUDScreenView.FastForwardGlow.SetActive(false);

		}

		private void OnUnitsUnProducedHandler()
		{
			RecoverAnimateMaximumUnits();
			UpdateBalanceSignal();
		}

		/// <summary>
		/// Both full-screen modes hide every HUD canvas; NORMAL shows them again and any other mode
		/// changes nothing.
		/// </summary>
		private void OnSetUIModeEventHandler(CocScreenManager.UIMode mode)
		{
			switch (mode) {
				case CocScreenManager.UIMode.NORMAL:
					_builderHUDScreenView.EnableAllCanvas(true);
					break;
				case CocScreenManager.UIMode.FULL_SCREEN:
					_builderHUDScreenView.EnableAllCanvas(false);
					break;
				case CocScreenManager.UIMode.FULL_SCREEN_MENU:
					_builderHUDScreenView.EnableAllCanvas(false);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Offer changes re-run CheckSpecialOffer with animation, which also restarts the countdown
		/// for the new offer.
		/// </summary>
		private void OnSpecialOfferChangeHandler(object sender, EventArgs e) {
			CheckSpecialOffer(true);
		}

		/// <summary>
		/// After a menu closes, plays the feedback animation if a prestige was just completed.
		/// </summary>
		private void OnHUDMenuClose() {
			if (PrestigeManager.Instance.RecentPrestigeDone) {
				FXScreenController.ScreenController.StartFeedbackAnimation(null, null, null, null);
			}
		}

		/// <summary>
		/// Closing any popup is one of the points where pending locking-booster feedback is
		/// applied.
		/// </summary>
		private void OnPopUpClosedHandler() {
			StartOfferingFeedback();
		}

		private void OnScreenTransitionEnd(ScreenController screenController, bool isTransitionIn) {
			// Only the merchant screen's outbound transition triggers this, and only while a
			// locking booster is pending.
			if (screenController is BuilderMerchantScreenController && !isTransitionIn && _startOffering) {
				StartOfferingFeedback();
			}
		}

		/// <summary>
		/// Consuming or removing a merchant offer re-arms the automatic merchant popup for the next
		/// time it fills.
		/// </summary>
		private void OnMerchantOfferConsumedHandler(object sender, EventArgs e) {
			_shouldShowMerchantWhenFill = true;
		}

		private void OnMerchantOfferRemovedHandler(object sender, EventArgs e) {
			_shouldShowMerchantWhenFill = true;
		}

		private void OnTutorialFinishedHandler(TaldeNor.UI.TutorialTimeline tutorial) {
			// Tutorials are matched by name against the FINAL state's enum name. On finishing it,
			// the Tapdaq session clock starts and the more-apps button and widgets appear.
			if (tutorial.Name == ClashOfClickers.Documents.User.TutorialState.FINAL.ToString()) {
				TapdaqController.Instance.SessionStartDate = TimeUtil.Instance.Now();
				_builderHUDScreenView.TapdaqButtonControlInput.gameObject.SetActive(TapdaqController.Instance.IsMoreAppsReady());
				_builderHUDScreenView.WidgetChests.Show(true);
				_builderHUDScreenView.WidgetItems.Show(true);
			}
		}

		/// <summary>
		/// One switch for entering (true) or leaving (false) prefight. Most HUD controls are shown
		/// when leaving and hidden when entering.
		/// </summary>
		private void ToggleButtonsForPreFight(bool activate)
		{
			// Leaving prefight re-runs CheckSpecialOffer, so the special-offer button only returns
			// when an offer is running.
			SetFightButtonForPrefight(activate);

			// Hide or show Special Offer button.
			if (activate) {
				_builderHUDScreenView.ShowSpecialOffer(false);
			} else {
				CheckSpecialOffer(true);
			}

			// Hide or show CoC button.
			_builderHUDScreenView.ShowCrossPromoButton(!activate);

			// Hide or show Fastforward button.
			ShowFastForwardButton(!activate);

			// Hide or show buttons of offerings widget.
			ActivateOfferingWidget(!activate);

			// Hide or show MENU.
			BuilderHUDMenuScreenController hudMenuScreen = CocScreenManager.Instance.GetScreen<BuilderHUDMenuScreenController>();
			if (hudMenuScreen != null) {
				hudMenuScreen.ShowButtons(!activate);
			}

			// Fight button.
			if (_builderHUDScreenView.FightButton.gameObject.activeSelf) {

				// Ready state is only re-evaluated when the fight button's GameObject is active.
				CheckEnableFightButton();
			}

			BuilderScreenController.ScreenController.EnableMerchant(!activate);
			BuilderScreenController.ScreenController.ShowMerchantNotification(!activate);
			
			// The second argument is false during a forced tutorial, so the widgets change state
			// without the effect used outside it.
			_builderHUDScreenView.WidgetChests.Show(!activate, !ClashOfClickers.Tutorial.CocTutorialManager.Instance.IsRunningForcedTutorial);
			_builderHUDScreenView.WidgetItems.Show(!activate, !ClashOfClickers.Tutorial.CocTutorialManager.Instance.IsRunningForcedTutorial);
		}

		/// <summary>
		/// Mirrors ToggleButtonsForPreFight for locking-booster feedback. It uses ShowFightButton,
		/// so it respects FightButtonForcedHidden, and it leaves the booster widget alone.
		/// </summary>
		private void ToggleButtonsForOffering(bool offeringActive) {
			ShowFightButton(!offeringActive);

			// Hide or show Special Offer button.
			if (offeringActive) _builderHUDScreenView.ShowSpecialOffer(false);
			else CheckSpecialOffer(true);

			// Hide or show CoC button.
			_builderHUDScreenView.ShowCrossPromoButton(!offeringActive);

			// Hide or show Fastforward button.
			ShowFastForwardButton(!offeringActive);

			// Hide or show MENU.
			BuilderHUDMenuScreenController hudMenuScreen = CocScreenManager.Instance.GetScreen<BuilderHUDMenuScreenController>();
			if (hudMenuScreen != null) {
				hudMenuScreen.ShowButtons(!offeringActive);
			}

			// Fight button.
			if (_builderHUDScreenView.FightButton.gameObject.activeSelf) {

				CheckEnableFightButton();
			}

			BuilderScreenController.ScreenController.EnableMerchant(!offeringActive);
			BuilderScreenController.ScreenController.ShowMerchantNotification(!offeringActive);

			_builderHUDScreenView.WidgetChests.Show(!offeringActive);
			_builderHUDScreenView.WidgetItems.Show(!offeringActive);
		}

		/// <summary>
		/// Default entry layout: fight button shown and ready-checked, temporal offering timers
		/// cleared and rebuilt from active boosters.
		/// </summary>
		private void ShowButtonsDefault()
		{
			ShowFightButton(true);
			_builderHUDScreenView.DeactivateTemporalOfferings();
			ActivateOfferingWidget(true);
			CheckEnableFightButton();
			ActivateFightButton(true);

			// Widgets stay hidden while a forced tutorial is running and are shown without
			// animation otherwise.
			_builderHUDScreenView.WidgetChests.Show(!ClashOfClickers.Tutorial.CocTutorialManager.Instance.IsRunningForcedTutorial, false);
			_builderHUDScreenView.WidgetItems.Show(!ClashOfClickers.Tutorial.CocTutorialManager.Instance.IsRunningForcedTutorial, false);
		}

		private void ShowSpecialOfferPopup()
		{
			PopupsScreenController.GetAndShowPopup(PopupsScreenController.SpecialOfferPopup, customData: "PlayerTap");
			AudioManager.Instance.PlayAudioNewInstance(Sounds.AudioUIButtonSelectMenu);
		}

		private void ShowShopMenu()
		{
			BuilderHUDMenuScreenController.ScreenController.OpenOrCloseShopMenu(false);
		}

		// BoosterManager Events.
		private void OnBoosterActivatedHandler(int boosterId) {
			// Timers are created for every active booster first. A booster that locks Horg only
			// marks the feedback as pending; the others are shown at once.
			StartBooster();
			if (BoosterManager.Instance.IsBoosterLockingHorg(boosterId)) _startOffering = true;
			else {
				_builderHUDScreenView.ShowActiveBoosters();
			}
		}

		/// <summary>
		/// Any deactivation ends a pending lock and restores the controls, generation, mask and
		/// freemium bar. UpdateTemporalOfferings then sets _startOffering again if another active
		/// booster still locks Horg.
		/// </summary>
		private void OnBoosterDeactivatedHandler(int boosterId) {
			if (_startOffering) {
				_startOffering = false;
				HideControlsForOffering(offeringActive: false);
				_builderHUDScreenView.DisableOfferingMask();
				BuilderHUDFreemiumBarScreenController.ScreenController.ShowOrbsOnly(false, true);
				_builderHUDScreenView.ShowActiveBoosters();
			}

			UpdateTemporalOfferings();
		}

		/// <summary>
		/// Walks every booster slot the user has and adds a timer only where the booster is active
		/// and has no timer yet, so calling it repeatedly creates no duplicates.
		/// </summary>
		private void StartBooster() {
			int boostersSlots = UserManager.Instance.BoostersStatus.Boosters.Count;

			for (int i = 0; i < boostersSlots; i++) {
				if (BoosterManager.Instance.IsBoosterActive(i) && !_builderHUDScreenView.IsBoosterTimerActive(i)) {
					_builderHUDScreenView.ActivateTemporalOffering(i, UserManager.Instance.BoostersStatus.Boosters[i].BonusValue, null);
				}
			}
		}

		/// <summary>
		/// Refreshes timers that already exist, collects the active slots, and hides any timer
		/// whose slot is not in that list.
		/// </summary>
		private void UpdateTemporalOfferings()
		{
			int boostersSlots = UserManager.Instance.BoostersStatus.Boosters.Count;
			List<int> boostersState = new List<int>();
			for (int i = 0; i < boostersSlots; i++) {
				if (BoosterManager.Instance.IsBoosterActive(i)) {
					boostersState.Add(i);
					if (_builderHUDScreenView.IsBoosterTimerActive(i)) {
						_builderHUDScreenView.UpdateTemporalOffering(i, BoosterManager.Instance.GetBoosterRemainingTime(i));
					}

					// This can set _startOffering but never clears it; only
					// OnBoosterDeactivatedHandler does.
					if (BoosterManager.Instance.IsBoosterLockingHorg(i)) _startOffering = true;
				}
			}

			_builderHUDScreenView.HideFinishedTemporalOfferings(boostersState);
		}

		/// <summary>
		/// Runs every frame and pushes each active booster's remaining time to the view, so timers
		/// count down smoothly.
		/// </summary>
		private void Update()
		{
			int boostersSlots = UserManager.Instance.BoostersStatus.Boosters.Count;
			for (int i = 0; i < boostersSlots; i++) {
				if (BoosterManager.Instance.IsBoosterActive(i)) {
					_builderHUDScreenView.UpdateTemporalOffering(i, BoosterManager.Instance.GetBoosterRemainingTime(i));
				}
			}
		}

		/// <summary>
		/// Removes both handlers before adding the prefight one, so the button ends with exactly
		/// one handler whatever state it was in.
		/// </summary>
		private void SubscribeFightButtonForPrefight()
		{
			_builderHUDScreenView.FightButton.OnInputClickEvent -= OnButtonPlayBattleClick;
			_builderHUDScreenView.FightButton.OnInputClickEvent -= OnButtonPlayPrefightClick;
			_builderHUDScreenView.FightButton.OnInputClickEvent += OnButtonPlayPrefightClick;
		}

		private void UnsuscribeFightButton()
		{
			_builderHUDScreenView.FightButton.OnInputClickEvent -= OnButtonPlayPrefightClick;
		}

		/// <summary>
		/// Input is blocked without animation so the player cannot tap again during the
		/// pre-transition. The session date is stored at this moment.
		/// </summary>
		private void GoToBattle()
		{
			NotifyOnBattleBegin();
			BlockInput(true, false);

			// Do transition to prefight screen.
			BuilderScreenController.ScreenController.StartPreTransition();

			AudioManager.Instance.PlayAudio(Sounds.AudioUIButtonFight);

			UserManager.Instance.LastBuilderSessionDate = TimeUtil.Instance.Now();
		}

		/// <summary>
		/// Stopping the previous countdown first keeps at most one timer coroutine running.
		/// </summary>
		private void CheckSpecialOffer(bool animate) {
			if(_specialOfferTimerCoroutine != null) StopCoroutine(_specialOfferTimerCoroutine);

			bool eventActive = EventManager.Instance.RunningOffer != null;
			// The button is hidden in the Prefight state even when an offer is running, but the
			// countdown below still starts whenever an offer exists.
			bool showSpecialOffer = eventActive && GameBuilderManager.Instance.State != GameBuilderManager.GameBuilderState.Prefight;

			_builderHUDScreenView.ShowSpecialOffer(showSpecialOffer, animate);

			if (eventActive) { //Start counter
				_specialOfferTimerCoroutine = StartCoroutine(SpecialOfferTimerCoroutine(EventManager.Instance.RunningOffer));
			}
		}

		private IEnumerator SpecialOfferTimerCoroutine(EventManager.ISpecialOffer offer) {
			// End time is the offer's last start plus its duration in minutes. With a start 45
			// minutes ago and a 90-minute duration, the clock shows 45 minutes remaining. A
			// missing start time falls back to DateTime's default value.
			DateTime estimatedEndTime = offer.Data.LastTimeStarted.GetValueOrDefault().AddMinutes(offer.Doc.MinutesDuration);

			// Loops until CheckSpecialOffer stops it or the component is destroyed, refreshing the
			// clock once per second.
			while (true) {
				_builderHUDScreenView.SpecialOfferClockText.text = TimeUtil.FormatTimeSpan(estimatedEndTime - TimeUtil.Instance.Now(), 2);
				yield return new WaitForSeconds(1);
			}
		}

		/// <summary>
		/// Checks if HUD notifications must be pinned above the tutorial mask or not
		/// </summary>
		private bool NotificationsHasToAppearOverTutorialMask() {
			// Both tutorial conditions must hold; this picks the canvas in
			// ShowNotificationElement.
			return CocTutorialManager.Instance.IsRunningForcedTutorial && CocTutorialManager.Instance.IsRunningTutorialThatNeedsNotificationsOverMask;
		}

		private void HideControlsForOffering(bool offeringActive) {
			ToggleButtonsForOffering(offeringActive);
			// Turns passive generation off on all three buildings while the locking feedback is
			// shown and back on when it ends.
			GameBuilderManager.Instance.AllowGenerationOnBuildings(new bool[]{!offeringActive, !offeringActive, !offeringActive}, true);
		}

		/// <summary>
		/// Applies the pending lock: hides the controls, plays the offering mask, limits the
		/// freemium bar to orbs and hides the boosters that do not lock. It does nothing when no
		/// lock is pending.
		/// </summary>
		private void StartOfferingFeedback() {
			if (_startOffering) {
				HideControlsForOffering(offeringActive: true);
				_builderHUDScreenView.PlayOfferingMask();
				BuilderHUDFreemiumBarScreenController.ScreenController.ShowOrbsOnly(true, false);

				_builderHUDScreenView.HideAllNonLockingBoosters();
				AudioManager.Instance.PlayAudio(Sounds.AudioBoosterActivation);
			}
		}

		private void InitTapdaq() {
			// Before the final tutorial state the more-apps button is always hidden.
			if (UserManager.Instance.CurrentTutorial >= TutorialState.FINAL) {
				_builderHUDScreenView.TapdaqButtonControlInput.gameObject.SetActive(TapdaqController.Instance.IsMoreAppsReady());
				// Only the first activation after the tutorial sets the session start, so
				// re-entering the builder does not restart the cross-promotion delay.
				if (!TapdaqController.Instance.SessionStartDate.HasValue) {
					TapdaqController.Instance.SessionStartDate = TimeUtil.Instance.Now();
				}
			}
			else {
				_builderHUDScreenView.TapdaqButtonControlInput.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// True only when the tutorial finished in an earlier session, a session start exists, the
		/// cross-promotion has not been shown, and at least 7 minutes have passed.
		/// </summary>
		public bool ShouldShowCrossPromotionAfterDelay() {
			if (!WasTutorialCompletedInAPreviousSession()) {
				return false;
			}
			
			if (TapdaqController.Instance.SessionStartDate == null ||
			    TapdaqController.Instance.HasCrossPromotionBeenDisplayed) {
				return false;
			}

			// For a session started 8 minutes ago, TotalMinutes is 8, so this returns true; at 6.5
			// minutes it returns false.
			var duration = TimeUtil.Instance.Now() - TapdaqController.Instance.SessionStartDate.Value;

			return duration.TotalMinutes >= 7;
		}

		private bool WasTutorialCompletedInAPreviousSession() {
			return UserManager.Instance.SessionsSinceTutorialFinished > 0;
		}


		/// <summary>
		/// Shows the start interstitial at once if possible; otherwise it waits for the ad provider
		/// to report one available.
		/// </summary>
		private void TryToShowStartAd() {

			if (!WasTutorialCompletedInAPreviousSession()) {
				return;
			}
			
			// The handler is added only when showing fails, and it removes itself once the start
			// ad becomes available.
			if (!TapdaqController.Instance.ShowInterstitial("start")) {
				TapdaqController.Instance.OnInterstitialAvailableDelegate += OnInterstitialAvailableHandler;
			}

		}

		private void OnInterstitialAvailableHandler(string adTag) {
			// Availability for other tags is ignored and the handler stays subscribed until the
			// start tag arrives.
			if (adTag == "start") {
				TapdaqController.Instance.OnInterstitialAvailableDelegate -= OnInterstitialAvailableHandler;
				TapdaqController.Instance.ShowInterstitial("start");
			}
		}
	}
}
