/*
 * Runs the builder scene: each frame it asks GameBuilderManager for its state and, while Playing,
 * raycasts player input and routes taps by the hit object's tag to totem resource generation, unit
 * production on buildings A, B and C, the merchant and crows, while in the other states it waits
 * for or advances the prefight and the pre- and post-transitions. OnScreenLoaded caches the view
 * and temple stage, OnScreenActivate refreshes the view and starts play, and OnControlsActivate
 * attaches or detaches the manager, booster, merchant and menu event handlers. Tap handling shares
 * timestamp fields that debounce crows, the merchant and building input, plus a units-per-tap rate
 * that doubles while input keeps hitting one building in one direction. Going to battle runs
 * StartPreTransition, then the cloud transition, then SwitchToBattleScene, which closes the
 * builder HUD screens and loads and configures the battle screen.
 */
using ClashOfClickers.Managers;
using ClashOfClickers.Pooling;
using ClashOfClickers.Tutorial;
using TaldeNor.Audio;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using PluginsTemplate.Managers;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Reports;
using ClashOfClickers.Documents;
using Facebook.Unity;
using Parse;

namespace ClashOfClickers.UI
{
    public class BuilderScreenController : ScreenController
    {
        /// <summary>
        /// Camera clip names for the move to the prefight view; OpenPrefight plays the IphoneX
        /// variant when ResolutionCocfigurator reports a super panoramic screen.
        /// </summary>
        const string BuilderToPrefightCamAnim = "BuilderToPrefight";
        const string BuilderToPrefightCamAnimIphoneX = "BuilderToPrefightIphonex";

        #region Event handler
        /// <summary>
        /// Raised through OnNotifyTapZone once for each tap counted on the totem tap zone, so a
        /// frame with three taps raises it three times.
        /// </summary>
        public delegate void TapZoneEventHandler();
        public static event TapZoneEventHandler OnTapZone;

        /// <summary>
        /// Raised by NotifyOnNoRewardBattle with EventArgs.Empty, only from CheckStart on a return
        /// to the builder, that is, not on the first activation.
        /// </summary>
        public delegate void NoRewardBattleEventHandler(object sender, EventArgs e);
        public static event NoRewardBattleEventHandler OnNoRewardBattle;

        /// <summary>
        /// Raised after each successful produce or unproduce on a building, never after a rejected
        /// one.
        /// </summary>
        public delegate void TapGenerateBuildingEventHandler();
        public static event TapGenerateBuildingEventHandler OnTapGenerateBuilding;

        /// <summary>
        /// Raised from OnScreenActivate with null event args, after the balance and prefight flags
        /// are reset and before the Horgr and start checks run.
        /// </summary>
        public delegate void BuilderScreenActivateEventHandler(object sender, EventArgs e);
        public static event BuilderScreenActivateEventHandler OnBuilderScreenActivate;
        #endregion Event handler

        /// <summary>
        /// Units moved per building tap. It starts at 1, SetProduceUnitRate doubles it,
        /// OnBuildingTap and OnUnproduceTap lower it one step at a time until the manager accepts
        /// it, and ResetProduceUnitRate puts it back to 1.
        /// </summary>
        private int _produceUnitRate = 1;
        /// <summary>
        /// Direction of the last building input, true for produce and false for unproduce; a change
        /// of direction makes SetProduceUnitRate restart the rate at 1.
        /// </summary>
        private bool _lastInputProducedUnits = true;
        /// <summary>
        /// Static, so it is shared by every instance of this screen: once CheckStart clears it,
        /// later activations take the return-to-builder path even after the scene is unloaded and
        /// loaded again.
        /// </summary>
        private static bool _isFirstTimeBuilder = true;

        /// <summary>
        /// Pending delayed render-element toggle, kept so OnSetUIModeEventHandler can cancel it
        /// when another UI mode arrives first.
        /// </summary>
        private Coroutine _delayedElementsActivationCoroutine;

        private BuilderScreenView _builderScreenView;

        /// <summary>
        /// Filled once by InitBuilderVillagersSpawnPositions with the first twelve villager
        /// positions from the view, and null until then.
        /// </summary>
        private List<Vector3> _builderVillagersSpawnPositions;
        public override string SceneName
        {
            get
            {
                return "SCR_Builder";
            }
        }

        public override ScreenManager.PersistenceHint Persistence
        {
            get
            {
                return ScreenManager.PersistenceHint.UnloadAlways;
            }
        }

        /// <summary>
        /// Looked up through the ScreenManager singleton on every access rather than cached, so it
        /// reflects whichever builder screen the manager currently holds.
        /// </summary>
        public static BuilderScreenController ScreenController
        {
            get { return TaldeNor.DesignPatterns.Singleton<TaldeNor.UI.ScreenManager>.Instance.GetScreen<BuilderScreenController>(); }
        }

        #region builder properties

        /// <summary>
        /// Uses the start point (t = 0) of the second A spline, while B and C use their first
        /// spline, so PathsBuildingA must hold at least two entries.
        /// </summary>
        public Vector3 InitialASpawnPosition
        {
            get { return PathsBuildingA[1].GetPoint(0f); }
        }

        public Vector3 InitialBSpawnPosition
        {
            get { return PathsBuildingB[0].GetPoint(0f); }
        }

        public Vector3 InitialCSpawnPosition
        {
            get { return PathsBuildingC[0].GetPoint(0f); }
        }

        /// <summary>
        /// This and the following properties forward to the view, so they are usable only after
        /// OnScreenLoaded has assigned _builderScreenView.
        /// </summary>
        public BezierSpline[] PathsBuildingA
        {
            get { return _builderScreenView.PathsBuildingA; }
        }

        public BezierSpline[] PathsBuildingB
        {
            get { return _builderScreenView.PathsBuildingB; }
        }

        public BezierSpline[] PathsBuildingC
        {
            get { return _builderScreenView.PathsBuildingC; }
        }

        public BezierSpline[] PathsCrow
        {
            get { return _builderScreenView.PathsCrow; }
        }

        /// <summary>
        /// Returns null until the first OnScreenActivate has run
        /// InitBuilderVillagersSpawnPositions.
        /// </summary>
        public List<Vector3> BuilderVillagersSpawnPositions
        {
            get { return _builderVillagersSpawnPositions; }
        }

        public BuilderScreenView.FacingInfo[] VillagersFacingInfo
        {
            get { return _builderScreenView.BuilderVillagersFacingInfo; }
        }

        public Transform TapZone
        {
            get { return _builderScreenView.TapZone; }
        }

        public Transform Totem
        {
            get { return _builderScreenView.Totem; }
        }

        public Transform TotemTransform
        {
            get { return _builderScreenView.TotemTransform; }
        }

        public Camera Camera
        {
            get { return _builderScreenView.Camera; }
        }

        public Animation CamAnim
        {
            get { return _builderScreenView.CamAnim; }
        }

        public Graphic[] BuildingSprites
        {
            get { return _builderScreenView.BuildingSprites; }
        }

        public Transform[] BuildingPoints
        {
            get { return _builderScreenView.BuildingPoints; }
        }

        public HorgrController HorgrController
        {
            get { return _builderScreenView.HorgrController; }
        }

        public float TempleAnimationDuration
        {
            get { return _builderScreenView.TempleAnimationDuration; }
        }

        public Graphic[] ProduceIconGraphic
        {
            get { return _builderScreenView.ProduceIconGraphic; }
        }

        public bool AnimatedTempleChanging
        {
            get { return _builderScreenView.AnimatedTempleChanging; }
        }
        #endregion builder properties

        #region Screen methods

        /// <summary>
        /// Runs before activation. It syncs the temple stage that is shown and prepares the colour
        /// used to hide empty unproduce buttons.
        /// </summary>
        public override void OnScreenLoaded()
        {
            base.OnScreenLoaded();

            _builderScreenView = _screenView as BuilderScreenView;

            // Outside the forced tutorial, a saved temple stage that lags behind the player's
            // stage catches up immediately, for example LastTempleStage 2 with Stage 4 becomes 4.
            // During the forced tutorial the older temple is kept, so UpdateTemple can animate the
            // change later.
            if (!CocTutorialManager.Instance.IsRunningForcedTutorial && UserManager.Instance.LastTempleStage < UserManager.Instance.Stage)
            {
                UserManager.Instance.LastTempleStage = UserManager.Instance.Stage;
            }

            _currentTempleStage = UserManager.Instance.LastTempleStage;
            // The second argument is true only while the player has done no prestige.
            _builderScreenView.SetTempleStage(_currentTempleStage, UserManager.Instance.NumPrestigeDone == 0);

            // White with alpha 0. CheckEnableUnproduceButtons assigns it to hide the unproduce
            // button of a unit type with no units.
            _transparentWhite = Color.white;
            _transparentWhite.a = 0;
        }

        public override void OnScreenClose()
        {
        }

        public override void OnScreenDestroy()
        {
        }

        /// <summary>
        /// Rebuilds per-visit state in order: analytics, building availability, spawn positions,
        /// counters, the activate event, Horgr, then the start check that decides which screens
        /// appear, then play, notifications and audio.
        /// </summary>
        public override void OnScreenActivate()
        {
            AnalyticsManager.Instance.SendScreen("BuilderScreen");
            BreadCrumbsReport.Log("BuilderScreen");

            _builderScreenView.SetBuildingGenerationState(UserManager.Instance.AllowBuildings);

            // Must run before anything reads BuilderVillagersSpawnPositions on this visit.
            InitBuilderVillagersSpawnPositions();

            // The balance countdown stays off until ActivateBalanceCountDown is called again.
            _balanceTime = 0f;
            _balanceCountDownActive = false;

            // Cleared so Update cannot start the prefight until OpenPrefight's load callback sets
            // it again.
            _prefightLoaded = false;

            if (OnBuilderScreenActivate != null)
                OnBuilderScreenActivate(this, null);

            HorgrController.SetupHorgr();

            // CheckStart either shows the reward screen, shows the HUD directly, or waits for the
            // cloud transition to end before showing the HUD.
            CheckStart();

            // Hides the unproduce buttons for unit types whose saved amount is zero or less.
            CheckEnableUnproduceButtons();

            // Update routes input only while the manager's state is Playing.
            GameBuilderManager.Instance.StartPlaying();

            CallToActionManager.Instance.CheckGachaNotification();
            CallToActionManager.Instance.CheckPanelPrestigeNotifications();
            CallToActionManager.Instance.CheckHeroesNotification();
            CallToActionManager.Instance.CheckPackInShopNotification();

            // Crows are reset on every activation, so a crow from an earlier visit does not
            // persist.
            BuilderCrowRewardManager.Instance.ResetAllCrow();

            SetupSpritesAllowGenerationBuildings();

            AudioManager.Instance.PlayAudio(Sounds.AudioBuilderAmbient, true);

            _builderScreenView.ShipCustomizer.Init();

            // Pushes the three saved unit amounts to the view's counters.
            _builderScreenView.SetUnitRates(UserManager.Instance.UnitAAmount,
                                            UserManager.Instance.UnitBAmount,
                                            UserManager.Instance.UnitCAmount);

            _builderScreenView.DeactivateHorgrComboInfo();

            _builderScreenView.SetMerchandantMessageActive(!CocTutorialManager.Instance.IsRunningForcedTutorial);

            // With pending offers the merchant animation plays (in normal mode only) and the badge
            // shows the count; InitMerchandiseNotification below applies the same badge rule
            // again.
            if (OfferingManager.Instance.PendingOffersMerchandantCount > 0)
            {
                OnOffersRefreshedHandler(this, null);
                _builderScreenView.ActiveMerchantNotification(true, OfferingManager.Instance.PendingOffersMerchandantCount);
            }
            else
            {
                _builderScreenView.ActiveMerchantNotification(false, 0);
            }

            // Refreshes the combo display one frame later when the extra-combo booster is active
            // and a combo is running.
            UpdateComboLevelIfNecessary();

            InitMerchandiseNotification();
            // Removed before it is added, so repeated activations leave a single registration of
            // OnScreenTransitionEnd.
            ScreenManager.Instance.OnScreenTransitionEnd -= OnScreenTransitionEnd;
            ScreenManager.Instance.OnScreenTransitionEnd += OnScreenTransitionEnd;
        }

        /// <summary>
        /// Stops any running hold-to-remove coroutine so units are not removed while the screen is
        /// inactive; the stored handles are left as they are.
        /// </summary>
        public override void OnScreenDeactivate()
        {
            if (_holdRemoveUnitA != null)
                StopCoroutine(_holdRemoveUnitA);

            if (_holdRemoveUnitB != null)
                StopCoroutine(_holdRemoveUnitB);

            if (_holdRemoveUnitC != null)
                StopCoroutine(_holdRemoveUnitC);

            AudioManager.Instance.StopAudio(Sounds.AudioBuilderAmbient);

            HorgrController.ResetHorg();
        }
        #endregion Screen methods

        #region Screen controls activate
        /// <summary>
        /// In the enable branch every handler is removed before it is added, so enabling twice
        /// never leaves a handler attached twice. The disable branch detaches the manager,
        /// merchant, menu, UI-mode, booster and economy handlers.
        /// </summary>
        public override void OnControlsActivate(bool isEnable)
        {
            base.OnControlsActivate(isEnable);

            if (isEnable)
            {
                // Fired when the set of buildings allowed to generate changes; the handler
                // re-applies the building sprites.
                GameBuilderManager.Instance.OnAllowGenerationOnBuildings -= OnAllowGenerationOnBuildingsHandler;
                GameBuilderManager.Instance.OnAllowGenerationOnBuildings += OnAllowGenerationOnBuildingsHandler;

                GameBuilderManager.Instance.OnAllUnitsUnProduced -= OnAllUnitsUnProducedHandler;
                GameBuilderManager.Instance.OnAllUnitsUnProduced += OnAllUnitsUnProducedHandler;

                // OnComboLevelUp feeds two handlers: OnTotemComboLevelUp animates the totem and
                // OnComboLevelChanged, attached further down, refreshes the multiplier info.
                GameBuilderManager.Instance.ComboTotemManager.OnComboLevelUp -= OnTotemComboLevelUp;
                GameBuilderManager.Instance.ComboTotemManager.OnComboLevelUp += OnTotemComboLevelUp;

                OfferingManager.Instance.OfferingMerchant.OnOffersRefreshed -= OnOffersRefreshedHandler;
                OfferingManager.Instance.OfferingMerchant.OnOffersRefreshed += OnOffersRefreshedHandler;

                // Opening the HUD menu hides building graphics and merchant prompts, and closing
                // it restores them.
                BuilderHUDMenuScreenController.OnMenuOpened -= OnMenuOpenedHandler;
                BuilderHUDMenuScreenController.OnMenuOpened += OnMenuOpenedHandler;

                BuilderHUDMenuScreenController.OnMenuClosed -= OnMenuClosedHandler;
                BuilderHUDMenuScreenController.OnMenuClosed += OnMenuClosedHandler;

                // Each unproduce button maps a click to a single removal, tap-and-hold to a
                // repeating removal coroutine, and either pointer exit or pointer up to stopping
                // that coroutine.
                _builderScreenView.UnproduceUnitA.OnInputClickEvent -= OnRemoveUnitAButtonClick;
                _builderScreenView.UnproduceUnitA.OnInputClickEvent += OnRemoveUnitAButtonClick;
                _builderScreenView.UnproduceUnitA.OnInputTapAndHoldEvent -= OnStartHoldRemoveUnitAButtonClick;
                _builderScreenView.UnproduceUnitA.OnInputTapAndHoldEvent += OnStartHoldRemoveUnitAButtonClick;
                _builderScreenView.UnproduceUnitA.OnInputExitEvent -= OnEndHoldRemoveUnitAButtonClick;
                _builderScreenView.UnproduceUnitA.OnInputExitEvent += OnEndHoldRemoveUnitAButtonClick;
                _builderScreenView.UnproduceUnitA.OnInputUpEvent -= OnEndHoldRemoveUnitAButtonClick;
                _builderScreenView.UnproduceUnitA.OnInputUpEvent += OnEndHoldRemoveUnitAButtonClick;

                _builderScreenView.UnproduceUnitB.OnInputClickEvent -= OnRemoveUnitBButtonClick;
                _builderScreenView.UnproduceUnitB.OnInputClickEvent += OnRemoveUnitBButtonClick;
                _builderScreenView.UnproduceUnitB.OnInputTapAndHoldEvent -= OnStartHoldRemoveUnitBButtonClick;
                _builderScreenView.UnproduceUnitB.OnInputTapAndHoldEvent += OnStartHoldRemoveUnitBButtonClick;
                _builderScreenView.UnproduceUnitB.OnInputExitEvent -= OnEndHoldRemoveUnitBButtonClick;
                _builderScreenView.UnproduceUnitB.OnInputExitEvent += OnEndHoldRemoveUnitBButtonClick;
                _builderScreenView.UnproduceUnitB.OnInputUpEvent -= OnEndHoldRemoveUnitBButtonClick;
                _builderScreenView.UnproduceUnitB.OnInputUpEvent += OnEndHoldRemoveUnitBButtonClick;

                _builderScreenView.UnproduceUnitC.OnInputClickEvent -= OnRemoveUnitCButtonClick;
                _builderScreenView.UnproduceUnitC.OnInputClickEvent += OnRemoveUnitCButtonClick;
                _builderScreenView.UnproduceUnitC.OnInputTapAndHoldEvent -= OnStartHoldRemoveUnitCButtonClick;
                _builderScreenView.UnproduceUnitC.OnInputTapAndHoldEvent += OnStartHoldRemoveUnitCButtonClick;
                _builderScreenView.UnproduceUnitC.OnInputExitEvent -= OnEndHoldRemoveUnitCButtonClick;
                _builderScreenView.UnproduceUnitC.OnInputExitEvent += OnEndHoldRemoveUnitCButtonClick;
                _builderScreenView.UnproduceUnitC.OnInputUpEvent -= OnEndHoldRemoveUnitCButtonClick;
                _builderScreenView.UnproduceUnitC.OnInputUpEvent += OnEndHoldRemoveUnitCButtonClick;

                // UI mode changes decide whether the scene's render elements stay visible under
                // full-screen UI.
                CocScreenManager.Instance.OnSetUIMode -= OnSetUIModeEventHandler;
                CocScreenManager.Instance.OnSetUIMode += OnSetUIModeEventHandler;

                GameBuilderManager.Instance.ComboTotemManager.OnComboLevelUp -= OnComboLevelChanged;
                GameBuilderManager.Instance.ComboTotemManager.OnComboLevelUp += OnComboLevelChanged;

                GameBuilderManager.Instance.ComboTotemManager.OnComboLevelDown -= OnComboLevelDown;
                GameBuilderManager.Instance.ComboTotemManager.OnComboLevelDown += OnComboLevelDown;

                OfferingManager.Instance.OfferingMerchant.OnOfferConsumed -= OnMerchantOfferConsumedHandler;
                OfferingManager.Instance.OfferingMerchant.OnOfferConsumed += OnMerchantOfferConsumedHandler;

                OfferingManager.Instance.OfferingMerchant.OnOfferAdded -= OnMerchantOfferAddedHandler;
                OfferingManager.Instance.OfferingMerchant.OnOfferAdded += OnMerchantOfferAddedHandler;

                OfferingManager.Instance.OfferingMerchant.OnOfferRemoved -= OnMerchantOfferRemovedHandler;
                OfferingManager.Instance.OfferingMerchant.OnOfferRemoved += OnMerchantOfferRemovedHandler;

                // Booster events set and clear _blockMerchant, which gates merchant taps in
                // FilterData.
                BoosterManager.OnBoosterActivated -= OnBoosterActivatedHandler;
                BoosterManager.OnBoosterActivated += OnBoosterActivatedHandler;

                BoosterManager.OnBoosterDeactivated -= OnBoosterDeactivatedHandler;
                BoosterManager.OnBoosterDeactivated += OnBoosterDeactivatedHandler;

                // Ship level-ups refresh the unproduce buttons.
                EconomyManager.Instance.OnShipTryLevelUp -= OnShipTryLevelUpHandler;
                EconomyManager.Instance.OnShipTryLevelUp += OnShipTryLevelUpHandler;
            }
            else
            {
                GameBuilderManager.Instance.OnAllowGenerationOnBuildings -= OnAllowGenerationOnBuildingsHandler;
                GameBuilderManager.Instance.OnAllUnitsUnProduced -= OnAllUnitsUnProducedHandler;

                GameBuilderManager.Instance.ComboTotemManager.OnComboLevelUp -= OnTotemComboLevelUp;

                OfferingManager.Instance.OfferingMerchant.OnOffersRefreshed -= OnOffersRefreshedHandler;

                CocScreenManager.Instance.OnSetUIMode -= OnSetUIModeEventHandler;

                GameBuilderManager.Instance.ComboTotemManager.OnComboLevelUp -= OnComboLevelChanged;

                BuilderHUDMenuScreenController.OnMenuOpened -= OnMenuOpenedHandler;
                BuilderHUDMenuScreenController.OnMenuClosed -= OnMenuClosedHandler;

                GameBuilderManager.Instance.ComboTotemManager.OnComboLevelDown -= OnComboLevelDown;

                OfferingManager.Instance.OfferingMerchant.OnOfferAdded -= OnMerchantOfferAddedHandler;
                OfferingManager.Instance.OfferingMerchant.OnOfferConsumed -= OnMerchantOfferConsumedHandler;
                OfferingManager.Instance.OfferingMerchant.OnOfferRemoved -= OnMerchantOfferRemovedHandler;

                BoosterManager.OnBoosterActivated -= OnBoosterActivatedHandler;
                BoosterManager.OnBoosterDeactivated -= OnBoosterDeactivatedHandler;

                EconomyManager.Instance.OnShipTryLevelUp -= OnShipTryLevelUpHandler;
            }
        }

        #endregion Screen controls activate

        #region public methods

        /// <summary>
        /// Starts the accumulation in UpdateBalance; nothing in this class turns it off apart from
        /// OnScreenActivate.
        /// </summary>
        public void ActivateBalanceCountDown()
        {
            _balanceCountDownActive = true;
        }

        /// <summary>
        /// Restarts the balance timer without changing whether it is running.
        /// </summary>
        public void ResetBalanceTime()
        {
            _balanceTime = 0;
        }

        public void EnablePanelHiddenElements(bool enable)
        {
            _builderScreenView.EnablePanelHiddenElements(enable);
        }
        #endregion public methods

        #region private update methods

        /// <summary>
        /// Timestamp of the last accepted building input, shared by all three buildings and by the
        /// unproduce buttons, so one throttle interval covers every one of them together.
        /// </summary>
        float _lastInputBuilding = 0;
        float _lastInputBuildingB = 0;
        float _lastInputBuildingC = 0;
        private float _accumInputResource = 0f;
        /// <summary>
        /// Last raycast result, written by UpdateInput or UpdatePrefightInput. OnBuildingTap reads
        /// its Type to reject swipes, and FilterBuildingData reads its Object, so both depend on it
        /// having been set earlier in the same frame.
        /// </summary>
        private InputRaycastData _inputData;

        /// <summary>
        /// Dispatches per frame on the builder state; states without a branch do nothing here.
        /// </summary>
        private void Update()
        {
            GameBuilderManager.GameBuilderState state = GameBuilderManager.Instance.State;

            if (state == GameBuilderManager.GameBuilderState.Playing)
            {
                UpdateInput();
                // Input is handled before the manager's per-frame update, so taps from this frame
                // are counted in the same update.
                GameBuilderManager.Instance.UpdatePlaying(Time.deltaTime);
                UpdateBalance(Time.deltaTime);
                UpdateHorgrState();
            }
            else if (state == GameBuilderManager.GameBuilderState.GoToPrefight)
            {
                // Checked every frame while going to the prefight: the prefight starts only once
                // its prefab has loaded (flag set in OpenPrefight), the camera clip has finished,
                // and the prefight screen can be resolved.
                if (_prefightLoaded && CamAnim != null && !CamAnim.isPlaying && BuilderPrefightScreenController.ScreenController != null)
                {
                    GameBuilderManager.Instance.StartPrefight();
                }
            }
            else if (state == GameBuilderManager.GameBuilderState.Prefight)
            {
                // During the prefight only building taps are honoured; the totem, merchant and
                // crows are ignored.
                UpdatePrefightInput();
            }
            else if (state == GameBuilderManager.GameBuilderState.PreTransition)
            {
                GameBuilderManager.Instance.UpdatePreTransition(Time.deltaTime);
            }
            else if (state == GameBuilderManager.GameBuilderState.PostTransition)
            {
                GameBuilderManager.Instance.UpdatePostTransition(Time.deltaTime);
            }
        }

        /// <summary>
        /// Ignored while already in PreTransition, so a second call cannot start a second cloud
        /// transition.
        /// </summary>
        public void StartPreTransition()
        {
            if (GameBuilderManager.Instance.State != GameBuilderManager.GameBuilderState.PreTransition)
            {
                GameBuilderManager.Instance.StartPreTransition();
                // SwitchToBattleScene is passed to the cloud transition as its callback.
                FXScreenController.ScreenController.StartCloudTransition(TextsInGameData.Instance.TRANSITION_TO_BATTLE, SwitchToBattleScene);
            }
        }

        /// <summary>
        /// Adds a 0.2 second delay through a coroutine after the clouds have covered the screen.
        /// </summary>
        private void SwitchToBattleScene()
        {
            StartCoroutine(SwitchToBattleDelayed(0.2f));
        }

        /// <summary>
        /// Saves the player data, closes the prefight if it is visible, saves again, ends the
        /// builder game, closes the HUD, freemium bar and open menu, then loads the battle screen
        /// asynchronously.
        /// </summary>
        private IEnumerator SwitchToBattleDelayed(float seconds)
        {
            yield return new WaitForSeconds(seconds);

            UserManager.Instance.SavePlayerData(false);

            if (ScreenManager.Instance.IsScreenVisible<BuilderPrefightScreenController>())
            {
                CocScreenManager.Instance.CloseScreen((int)CocScreenManager.ScreenOrder.PREFIGHT_SCREEN, null, 0f);
                // Cleared together with the prefight close so Update cannot try to start the
                // prefight again.
                _prefightLoaded = false;
            }

            UserManager.Instance.SavePlayerData(false);

            BuilderHUDScreenController.ScreenController.SetActiveRootHUD(false);
            // The builder game is ended before its HUD screens are closed.
            GameBuilderManager.Instance.EndGame();
            CocScreenManager.Instance.CloseScreen(BuilderHUDScreenController.ScreenController, null, 0f);
            CocScreenManager.Instance.CloseScreen(BuilderHUDFreemiumBarScreenController.ScreenController, null, 0f);

            if (ScreenManager.Instance.IsScreenVisible<BuilderHUDMenuScreenController>())
            {
                CocScreenManager.Instance.CloseScreen(BuilderHUDMenuScreenController.ScreenController, null, 0f);
            }

            // The battle screen is configured only inside the load callback, once the prefab
            // exists; Ftue mode is picked when the builder manager is in Ftue mode and Normal
            // otherwise.
            CocScreenManager.Instance.LoadScreenPrefabAsync<BattleScreenController>(
                   delegate ()
                   {
                       if (GameBuilderManager.Instance.IsModeFtue())
                       {
                           BattleScreenController.ScreenController.ConfigureBattle(true, true, GameBattleManager.BattleMode.Ftue);
                       }
                       else {
                           BattleScreenController.ScreenController.ConfigureBattle(true, true, GameBattleManager.BattleMode.Normal);
                       }
                       CocScreenManager.Instance.ShowScreen(BattleScreenController.ScreenController);
                   });
        }


        #endregion private update methods

        #region private handler methods
        /// <summary>
        /// Re-applies the building sprites from the player's current AllowBuildings flags.
        /// </summary>
        private void OnAllowGenerationOnBuildingsHandler(object sender, EventArgs e)
        {
            SetupSpritesAllowGenerationBuildings();
        }

        /// <summary>
        /// Refreshes the three unit counters from the saved amounts; the recovered resource passed
        /// in is not shown.
        /// </summary>
        private void OnAllUnitsUnProducedHandler(CocDouble resource1Recovered)
        {
            _builderScreenView.SetUnitRates(UserManager.Instance.UnitAAmount,
                                UserManager.Instance.UnitBAmount,
                                UserManager.Instance.UnitCAmount);
        }

        /// <summary>
        /// Every combo level-up animates the totem, and reaching the last combo level also plays
        /// the max-level effect.
        /// </summary>
        private void OnTotemComboLevelUp(int comboLevel)
        {
            HorgrController.LevelUpTotem();
            if (GameBuilderManager.Instance.ComboTotemManager.LastCombo())
            {
                HorgrController.MaxLevelUpTotem();
            }
        }
        #endregion private handler methods

        #region public methods

        /// <summary>
        /// With no input this frame the produce rate resets, so lifting the finger between taps
        /// restarts doubling at 1. Input over a UI element is dropped so HUD taps never reach world
        /// objects.
        /// </summary>
        private void UpdateInput()
        {
            _inputData = InputManager.Instance.GetInputRaycast(Camera);
            if (_inputData != null)
            {
                if (!EventSystem.current.IsPointerOverGameObject(_inputData.FingerId))
                {
                    FilterData(_inputData);
                }
            }
            else
            {
                ResetProduceUnitRate();
            }
        }

        /// <summary>
        /// Same flow as UpdateInput, but it routes only building taps.
        /// </summary>
        private void UpdatePrefightInput()
        {
            _inputData = InputManager.Instance.GetInputRaycast(Camera);
            if (_inputData != null)
            {
                if (!EventSystem.current.IsPointerOverGameObject(_inputData.FingerId))
                {
                    FilterBuildingData();
                }
            }
            else
            {
                ResetProduceUnitRate();
            }
        }

        /// <summary>
        /// Routes a world hit by the tag of the hit object; unknown tags are ignored.
        /// </summary>
        void FilterData(InputRaycastData inputData)
        {
            switch (inputData.Object.transform.tag)
            {
                case "TapZone":
                    // Every tap counted in the last frame is handled separately, while a
                    // tap-and-hold on the zone generates nothing.
                    int numTaps = InputManager.Instance.GetLastFrameTaps(true);
                    if (inputData.Type != InputRaycastData.InputType.TapAndHold && numTaps > 0)
                    {
                        for(int i=0; i<numTaps; ++i)
                        {
                            // GenerateResourceTap is called only inside this HUD-visible branch,
                            // so a tap while the HUD is hidden still animates the totem and raises
                            // OnTapZone but generates no resource here.
                            if (CocScreenManager.Instance.IsScreenVisible<BuilderHUDScreenController>())
                            {
                                BuilderHUDScreenController.ScreenController.ShowNotificationElement(PoolObjType.NotificationElementOrb,
                                    BuilderHUDScreenController.ScreenController.TotemTransform.localPosition,
                                    "+" + GameBuilderManager.Instance.GenerateResourceTap().ToPrettyString(2));
                            }
                            // Throttled on unscaled time to one orb sound per 0.2 seconds; for
                            // example, five taps in one frame play a single sound.
                            if (Time.unscaledTime - _lastOrbSoundTime > 0.2f)
                            {
                                _lastOrbSoundTime = Time.unscaledTime;
                                AudioManager.Instance.PlayAudioNewInstance(Sounds.AudioTapOrbs);
                            }
                            HorgrController.AddGlow();
                            AnimTapTotem();
                            OnNotifyTapZone();
                        }
                    }
                    break;
                case "BuildingA":
                    // Building taps are ignored for 0.5 seconds after a crow tap, so tapping a
                    // crow over a building does not also produce units.
                    if(Time.time - _tLastCrowTap > 0.5f)
                    {
                        OnBuildingTap(GameBuilderManager.BuildingType.A, UserManager.Instance.UnitAWeight);
                    }
                    break;

                case "BuildingB":
                    if (Time.time - _tLastCrowTap > 0.5f)
                    {
                        OnBuildingTap(GameBuilderManager.BuildingType.B, UserManager.Instance.UnitBWeight);
                    }
                    break;

                case "BuildingC":
                    if (Time.time - _tLastCrowTap > 0.5f)
                    {
                        OnBuildingTap(GameBuilderManager.BuildingType.C, UserManager.Instance.UnitCWeight);
                    }
                    break;

                // Ship hits are taken here and do nothing, so they never reach another case.
                case "Ship":
                    break;

                case "Merchant":
                    // Opens the merchant only for a plain tap, when no booster blocks it, in
                    // normal mode, at least 2 seconds after the last opening and 0.5 seconds after
                    // both the last crow tap and the merchant screen closing.
                    if (inputData.Type == InputRaycastData.InputType.Tap
                        && !_blockMerchant
                        && GameBuilderManager.Instance.IsModeNormal()
                        && Time.time - _tLastMercTap > 2f
                        && Time.time - _tLastCrowTap > 0.5f
                        && Time.time - _tLastMercClose > 0.5f)
                    {
                        // Stamped before GoToMerchant so the 2 second guard holds even if the
                        // screen load is still pending.
                        _tLastMercTap = Time.time;
                        GoToMerchant();
                    }
                    break;

                case "Crow":
                    if (inputData.Type == InputRaycastData.InputType.Tap
                        && Time.time - _tLastCrowTap > 0.5f)
                    {
                        _tLastCrowTap = Time.time;
                        AudioManager.Instance.PlayAudio(Sounds.CrowTap);
                        // The Crow component sits on the tapped object itself, unlike the bag case
                        // below.
                        inputData.Object.GetComponent<Crow>().DropChest(true);
                    }
                    break;

                case "CrowBag":
                    if (inputData.Type == InputRaycastData.InputType.Tap
                        && Time.time - _tLastCrowTap > 0.5f)
                    {
                        _tLastCrowTap = Time.time;
                        // The bag collider sits two levels below its Crow in the hierarchy; a
                        // change to that nesting breaks this lookup.
                        Crow crow = inputData.Object.transform.parent.parent.GetComponent<Crow>();
                        GameBuilderManager.Instance.NotifyOnCrowEnd(crow, crow.DidUserTapCrow);
                    }
                    break;
            }
        }

        /// <summary>
        /// Reads the _inputData field rather than a parameter, so it assumes UpdatePrefightInput
        /// has just stored a non-null hit.
        /// </summary>
        public void FilterBuildingData()
        {
            switch (_inputData.Object.transform.tag)
            {
                case "BuildingA":
                    if (Time.time - _tLastCrowTap > 0.5f)
                    {
                        OnBuildingTap(GameBuilderManager.BuildingType.A, UserManager.Instance.UnitAWeight);
                    }

                    break;

                case "BuildingB":
                    if (Time.time - _tLastCrowTap > 0.5f)
                    {
                        OnBuildingTap(GameBuilderManager.BuildingType.B, UserManager.Instance.UnitBWeight);
                    }
                    break;

                case "BuildingC":
                    if (Time.time - _tLastCrowTap > 0.5f)
                    {
                        OnBuildingTap(GameBuilderManager.BuildingType.C, UserManager.Instance.UnitCWeight);
                    }
                    break;

            }

        }

        public bool IsLastTempleStageActive()
        {
            return (_builderScreenView.IsLastTempleStageActive());
        }

        /// <summary>
        /// Integer division of bought perks by the view's perks-per-level setting, for example 11
        /// perks with a setting of 5 gives stage 2.
        /// </summary>
        public int GetHorgrStage()
        {
            return UserManager.Instance.GetNumberOfBoughtPerks() / _builderScreenView.HorgrLevelUpEveryPerkBuyCount;
        }

        public int GetHorgrStateChange()
        {
            return 5;
        }

        void SetupSpritesAllowGenerationBuildings()
        {
            _builderScreenView.SetBuildingGenerationState(UserManager.Instance.AllowBuildings);
        }

        /// <summary>
        /// The merchant animation plays only in normal mode, but the badge with the pending count
        /// is shown in every mode.
        /// </summary>
        private void OnOffersRefreshedHandler(object sender, EventArgs e)
        {
            if (GameBuilderManager.Instance.IsModeNormal())
            {
                _builderScreenView.MerchandantAnim.Play();
            }
            _builderScreenView.ActiveMerchantNotification(true, OfferingManager.Instance.PendingOffersMerchandantCount);
        }

        /// <summary>
        /// Toggles the merchant object and its message bubble together.
        /// </summary>
        public void EnableMerchant(bool enable)
        {
            _builderScreenView.MerchandantAnim.gameObject.SetActive(enable);
            _builderScreenView.SetMerchandantMessageActive(enable);
        }

        #endregion public methods

        void OnNotifyTapZone()
        {
            if (OnTapZone != null)
                OnTapZone();
        }

        void OnNotifyTapGenerateBuilding()
        {
            if (OnTapGenerateBuilding != null)
                OnTapGenerateBuilding();
        }

        /// <summary>
        /// When a change is due, it animates the temple to the player's current stage and saves
        /// that stage as LastTempleStage so the next OnScreenLoaded shows it without animation.
        /// </summary>
        public void UpdateTemple()
        {
            if (HasToChangeTemple())
            {
                _builderScreenView.AnimateSetTempleStage(UserManager.Instance.Stage);
                _currentTempleStage = UserManager.Instance.Stage;
                UserManager.Instance.LastTempleStage = _currentTempleStage;
            }
        }

        /// <summary>
        /// True only when the final temple stage is not yet shown, no prestige has been done, and
        /// the shown stage differs from the player's stage.
        /// </summary>
        public bool HasToChangeTemple()
        {
            return (!IsLastTempleStageActive()
                        && UserManager.Instance.NumPrestigeDone == 0
                        && !(_currentTempleStage == UserManager.Instance.Stage));
        }

        #region Buttons Events
        /// <summary>
        /// A single click removes units once through OnUnproduceTap, which applies the shared
        /// throttle and rate.
        /// </summary>
        private void OnRemoveUnitAButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            OnUnproduceTap(GameBuilderManager.BuildingType.A, UserManager.Instance.UnitAWeight);
        }

        private void OnRemoveUnitBButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            OnUnproduceTap(GameBuilderManager.BuildingType.B, UserManager.Instance.UnitBWeight);
        }

        private void OnRemoveUnitCButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            OnUnproduceTap(GameBuilderManager.BuildingType.C, UserManager.Instance.UnitCWeight);
        }

        /// <summary>
        /// Each tap-and-hold overwrites the stored handle with a new coroutine; the exit and up
        /// events stop whichever handle is current.
        /// </summary>
        private void OnStartHoldRemoveUnitAButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            _holdRemoveUnitA = StartCoroutine(HoldRemoveUnit(GameBuilderManager.BuildingType.A, UserManager.Instance.UnitAWeight));
        }

        private void OnStartHoldRemoveUnitBButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            _holdRemoveUnitB = StartCoroutine(HoldRemoveUnit(GameBuilderManager.BuildingType.B, UserManager.Instance.UnitBWeight));
        }

        private void OnStartHoldRemoveUnitCButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            _holdRemoveUnitC = StartCoroutine(HoldRemoveUnit(GameBuilderManager.BuildingType.C, UserManager.Instance.UnitCWeight));
        }

        private void OnEndHoldRemoveUnitAButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            if (_holdRemoveUnitA != null)
                StopCoroutine(_holdRemoveUnitA);
        }

        private void OnEndHoldRemoveUnitBButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            if (_holdRemoveUnitB != null)
                StopCoroutine(_holdRemoveUnitB);
        }

        private void OnEndHoldRemoveUnitCButtonClick(IControlInput controlInput, PointerEventData eventData)
        {
            if (_holdRemoveUnitC != null)
                StopCoroutine(_holdRemoveUnitC);
        }

        Coroutine _holdRemoveUnitA;
        Coroutine _holdRemoveUnitB;
        Coroutine _holdRemoveUnitC;
        bool _prefightLoaded;
        bool _blockMerchant;

        /// <summary>
        /// Removes at once, then again every BuilderAllyProductionFreq seconds for as long as this
        /// GameObject is active. OnUnproduceTap applies its own throttle on the same interval, and
        /// since type and direction stay the same the rate keeps doubling: after holding for more
        /// than 1 second, each removal moves 2 units, then 4.
        /// </summary>
        IEnumerator HoldRemoveUnit(GameBuilderManager.BuildingType type, float unitWeight)
        {
            GameObject go = gameObject;
            while (go.activeSelf)
            {
                OnUnproduceTap(type, unitWeight);
                yield return new WaitForSeconds(EconomyManager.GlobalParameters.BuilderAllyProductionFreq);
            }
        }
        #endregion Buttons Events

        /// <summary>
        /// Cancels any pending delayed toggle first, so a later mode always wins over an earlier
        /// delayed one. NORMAL shows the elements and FULL_SCREEN hides them at once, while
        /// FULL_SCREEN_MENU hides them after 0.2 seconds.
        /// </summary>
        void OnSetUIModeEventHandler(CocScreenManager.UIMode mode)
        {
            if (_delayedElementsActivationCoroutine != null)
                StopCoroutine(_delayedElementsActivationCoroutine);

            switch (mode)
            {
                case CocScreenManager.UIMode.NORMAL:
                    _builderScreenView.SetRenderElementsActive(true);
                    break;
                case CocScreenManager.UIMode.FULL_SCREEN:
                    _builderScreenView.SetRenderElementsActive(false);
                    break;
                case CocScreenManager.UIMode.FULL_SCREEN_MENU:
                    _delayedElementsActivationCoroutine = StartCoroutine(DelayedElementsActivationCoroutine(false));
                    break;
            }
        }

        IEnumerator DelayedElementsActivationCoroutine(bool activate)
        {
            yield return new WaitForSeconds(0.2f);
            _builderScreenView.SetRenderElementsActive(activate);
        }

        /// <summary>
        /// Shows the manager's multiplier for this combo level and flags whether the extra-combo
        /// booster bonus is above zero.
        /// </summary>
        void OnComboLevelChanged(int level)
        {
            float multiplierValue = GameBuilderManager.Instance.ComboTotemResource1Multiplier(level);
            _builderScreenView.SetHorgrComboInfo(multiplierValue, BoosterManager.Instance.GetBonusValue(DocBooster.EnumType.ExtraComboGeneration) > 0);
        }

        /// <summary>
        /// Level 0 means the combo has ended, so the info is hidden rather than shown with a
        /// level-0 multiplier.
        /// </summary>
        void OnComboLevelDown(int level)
        {
            if (level == 0)
            {
                _builderScreenView.HideHorgrComboInfo();
            }
            else
            {
                OnComboLevelChanged(level);
            }
        }

        /// <summary>
        /// Restores what OnMenuOpenedHandler hid, but the merchant message stays hidden during the
        /// forced tutorial.
        /// </summary>
        void OnMenuClosedHandler()
        {
            _builderScreenView.ShowBuildingGraphics(true);
            _builderScreenView.ShowMerchantNotification(true);
            _builderScreenView.SetMerchandantMessageActive(!CocTutorialManager.Instance.IsRunningForcedTutorial);
        }

        void OnMenuOpenedHandler()
        {
            _builderScreenView.ShowBuildingGraphics(false);
            _builderScreenView.ShowMerchantNotification(false);
            _builderScreenView.SetMerchandantMessageActive(false);
        }

        /// <summary>
        /// Unproduce buttons are refreshed only when the level-up succeeded.
        /// </summary>
        private void OnShipTryLevelUpHandler(bool leveledUp)
        {
            if (leveledUp)
                CheckEnableUnproduceButtons();
        }

        #region Methods to change state

        /// <summary>
        /// Sets the builder mode and whether the prefight is enabled directly on the manager.
        /// </summary>
        public void ConfigureBuilder(GameBuilderManager.BuilderMode mode, bool enablePrefight)
        {

            GameBuilderManager.Instance.SetMode(mode);
            GameBuilderManager.Instance.EnablePrefight = enablePrefight;
        }

        public void PlayPrefightToSea()
        {
            _builderScreenView.CamAnim.Play("PrefightToSea");
        }

        /// <summary>
        /// Picks the panoramic-screen camera clip when needed and shows the merchant again on the
        /// way back.
        /// </summary>
        public void PlayPrefightToBuilder()
        {
            if (ResolutionCocfigurator.DeviceHasSuperPanoramicScreen())
            {
                _builderScreenView.CamAnim.Play("PrefightToBuilderIphonex");
            }
            else
            {
                _builderScreenView.CamAnim.Play("PrefightToBuilder");
            }
            EnableMerchant(true);
        }

        public void PlayBuilderToShipUpgrade()
        {
            _builderScreenView.CamAnim.Play("BuilderToShipUpgrade");
        }

        public void PlayShipUpgradeToBuilder()
        {
            _builderScreenView.CamAnim.Play("ShipUpgradeToBuilder");
        }

        /// <summary>
        /// Ignored while a screen transition or load is running; otherwise the merchant screen is
        /// pushed on top of the builder once its prefab has loaded.
        /// </summary>
        public void GoToMerchant()
        {
            if (!ScreenManager.Instance.IsInTransitionOrLoadingState())
            {
                CocScreenManager.Instance.LoadScreenPrefabAsync<BuilderMerchantScreenController>(
                    delegate ()
                    {
                        CocScreenManager.Instance.ShowScreen(BuilderMerchantScreenController.ScreenController, (int)CocScreenManager.ScreenOrder.BUILDER_MERCHANT_SCREEN, false, ScreenManager.ShowMode.Push);
                    }, false);
            }
        }
        /// <summary>
        /// Ignored during transitions. It clears the loaded flag, starts the asynchronous prefight
        /// load and switches the manager to going-to-prefight; Update then waits for the load and
        /// the camera clip before it starts the prefight.
        /// </summary>
        public void GoToPrefight()
        {
            if (!ScreenManager.Instance.IsInTransitionOrLoadingState())
            {
                _prefightLoaded = false;
                OpenPrefight();
                GameBuilderManager.Instance.StartGoToPrefight();
            }
        }

        /// <summary>
        /// Fades the temple mask to full opacity over the given duration.
        /// </summary>
        public void ActivateTempleMask(float duration)
        {
            _builderScreenView.SetTempleMaskAlpha(1f, duration);
        }

        public void DesativateTempleMask(float duration)
        {
            _builderScreenView.SetTempleMaskAlpha(0f, duration);
        }

        public void SetTempleMaskTutorialHeight()
        {
            _builderScreenView.SetTempleMaskTutorialHeight();
        }

        public void SetTempleMaskDefaultHeight()
        {
            _builderScreenView.SetTempleMaskDefaultHeight();
        }

        /// <summary>
        /// Inverts the flag: activating the ship-upgrade panel hides the merchant notification.
        /// </summary>
        public void ToggleButtonsForPanelShipUpgrades(bool activate)
        {
            ShowMerchantNotification(!activate);
        }

        /// <summary>
        /// Forwards the flag and delay to the view, passing true as its middle argument.
        /// </summary>
        public void ShowMerchantNotification(bool activate, float delay = 0)
        {
            _builderScreenView.ShowMerchantNotification(activate, true, delay);
        }

        /// <summary>
        /// The load callback sets _prefightLoaded before playing the camera clip, so Update's check
        /// in GoToPrefight waits for both this callback and the clip to finish.
        /// </summary>
        private void OpenPrefight()
        {
            CocScreenManager.Instance.LoadScreenPrefabAsync<BuilderPrefightScreenController>(
                   delegate ()
                   {
                       _prefightLoaded = true;

                       if (ResolutionCocfigurator.DeviceHasSuperPanoramicScreen())
                       {
                           _builderScreenView.CamAnim.Play(BuilderToPrefightCamAnimIphoneX);
                       }
                       else
                       {
                           _builderScreenView.CamAnim.Play(BuilderToPrefightCamAnim);
                       }

                       CocScreenManager.Instance.ShowScreen(BuilderPrefightScreenController.ScreenController, (int)CocScreenManager.ScreenOrder.PREFIGHT_SCREEN);
                   }, true);
        }

        #endregion Methods to change state

        /// <summary>
        /// Fills the list only on the first call and copies exactly twelve positions, so the view
        /// must provide at least twelve villager positions.
        /// </summary>
        void InitBuilderVillagersSpawnPositions()
        {
            if (_builderVillagersSpawnPositions == null)
            {
                _builderVillagersSpawnPositions = new List<Vector3>();

                int nVillagers = 12;
                List<Vector3> builderVillagerPositions = _builderScreenView.BuilderVillagerPositions;
                for (int i = 0; i < nVillagers; i++)
                {
                    _builderVillagersSpawnPositions.Add(builderVillagerPositions[i]);
                }
            }
        }


        #region screen camera handler

        /// <summary>
        /// Resets the camera's local position, then chooses the first-entry path or the path for a
        /// return to the builder.
        /// </summary>
        private void CheckStart()
        {
            Camera.transform.localPosition = Vector3.zero;

            if (_isFirstTimeBuilder)
            {
                _isFirstTimeBuilder = false;
                // With a reward pending, the reward screen replaces everything and the HUD waits
                // until OnCloseReward fires; otherwise the HUD is shown at once.
                if (UserManager.Instance.IsRewardPending)
                {
                    CocScreenManager.Instance.LoadAndShowScreenPrefabAsync<BuilderRewardScreenController>(
                        new ScreenManager.ShowParameters((int)CocScreenManager.ScreenOrder.BUILDER_REWARD, 0, 0, true, ScreenManager.ShowMode.ReplaceAll));

                    GameBuilderManager.Instance.OnCloseReward -= OnCloseRewardHandler;
                    GameBuilderManager.Instance.OnCloseReward += OnCloseRewardHandler;
                }
                else
                {
                    LoadAndShowHud();
                }
            }
            else
            {
                //Check for new offline earnings
                GameBuilderManager.Instance.CheckForOfflineEarnings(false);
                // On a return to the builder the no-reward event fires before the clouds clear,
                // and the HUD loads and the cloud analytics event is sent only in the
                // exit-transition callback.
                NotifyOnNoRewardBattle();
                FXScreenController.ScreenController.ExitCloudTransition(() => {
                    LoadAndShowHud();
                    AnalyticsManager.Instance.SendEventClouds(false, FXScreenController.ScreenController.TransitionDuration.ToString());
                });
            }
        }

        /// <summary>
        /// Loads and shows the HUD, the freemium bar and the HUD menu at their own screen-order
        /// slots.
        /// </summary>
        private void LoadAndShowHud()
        {
            CocScreenManager.Instance.LoadAndShowScreenPrefabAsync<BuilderHUDScreenController>(
                           new ScreenManager.ShowParameters((int)CocScreenManager.ScreenOrder.BUILDER_HUD, 0, 0, true, ScreenManager.ShowMode.Replace), () => { }, true);

            CocScreenManager.Instance.LoadAndShowScreenPrefabAsync<BuilderHUDFreemiumBarScreenController>(
                          new ScreenManager.ShowParameters((int)CocScreenManager.ScreenOrder.BUILDER_HUD_FREEMIUMBAR, 0, 0, true, ScreenManager.ShowMode.Replace), () => { }, true);

            CocScreenManager.Instance.LoadAndShowScreenPrefabAsync<BuilderHUDMenuScreenController>(new ScreenManager.ShowParameters((int)CocScreenManager.ScreenOrder.BUILDER_HUD_MENU, 0, 0, true, ScreenManager.ShowMode.Replace), null, false);

        }
        #endregion screen camera handler
        #region private update methods

        /// <summary>
        /// While active the timer grows by the frame time. Once it is at least 5 seconds and the
        /// HUD is showing the balance it returns to 0; for example at 5.02 seconds with the balance
        /// showing it resets, then gets this frame's time added.
        /// </summary>
        void UpdateBalance(float incSeconds)
        {
            if (_balanceCountDownActive)
            {
                if (_balanceTime >= 5f)
                {
                    if (BuilderHUDScreenController.ScreenController.IsBalanceShowing)
                    {
                        _balanceTime = 0f;
                    }
                }

                _balanceTime += incSeconds;
            }
        }


        /// <summary>
        /// Refreshes the combo info every frame while a combo runs and the extra-combo booster
        /// gives no bonus; with the booster, UpdateComboLevelIfNecessary and the combo events drive
        /// the display instead.
        /// </summary>
        void UpdateHorgrState()
        {
            if (GameBuilderManager.Instance.ComboTotemManager.ComboLv > 0 && BoosterManager.Instance.GetBonusValue(DocBooster.EnumType.ExtraComboGeneration) <= 0)
            {
                OnComboLevelChanged(GameBuilderManager.Instance.ComboTotemManager.ComboLv);
            }
        }

        /// <summary>
        /// Indexes BuildingSprites and ProduceIconGraphic by the building's enum value, so those
        /// arrays must follow the BuildingType order. Success pulses the building and icon to 1.1
        /// times their scale over 0.15 seconds, and failure shakes the building 0.5 units to the
        /// right over 0.05 seconds. A new tween is skipped while one is already running, so rapid
        /// taps do not stack.
        /// </summary>
        void AnimBuildingTap(int indexBuilding, bool canProduce)
        {
            if (canProduce)
            {

                if (!TweenManager.Instance.HasScaleCurve(BuildingSprites[indexBuilding]))
                {
                    float duration = 0.15f;
                    TweenManager.Instance.NewScaleCurve(BuildingSprites[indexBuilding], Vector3.one, 1.1f * Vector3.one, duration, TweenManager.Easing.EaseInOutQuad, 0.0f, TweenManager.LoopMode.PingPong, duration);
                    TweenManager.Instance.NewScaleCurve(ProduceIconGraphic[indexBuilding], Vector3.one, 1.1f * Vector3.one, duration, TweenManager.Easing.EaseInOutQuad, 0.0f, TweenManager.LoopMode.PingPong, duration);
                }
            }
            else
            {
                if (!TweenManager.Instance.HasPositionCurve(BuildingSprites[indexBuilding]))
                {
                    float duration = 0.05f;
                    TweenManager.Instance.NewPositionCurve(BuildingSprites[indexBuilding], BuildingSprites[indexBuilding].transform.localPosition,
                                                                                                        BuildingSprites[indexBuilding].transform.localPosition + 0.5f * Vector3.right,
                                                                                                        duration, TweenManager.Easing.EaseInOutQuad, 0.0f, TweenManager.LoopMode.PingPong, 4 * duration);
                }
            }
        }

        /// <summary>
        /// Pulses the totem graphic unless a pulse is already running, and adds runes matching the
        /// current combo level while a combo is active.
        /// </summary>
        void AnimTapTotem()
        {
            if (!TweenManager.Instance.HasScaleCurve(TotemTransform.GetComponent<Graphic>()))
            {
                float duration = 0.15f;
                TweenManager.Instance.NewScaleCurve(TotemTransform.GetComponent<Graphic>(), Vector3.one, 1.1f * Vector3.one, duration, TweenManager.Easing.EaseInOutQuad, 0.0f, TweenManager.LoopMode.PingPong, duration);
            }
            if (GameBuilderManager.Instance.ComboTotemManager.ComboLv > 0)
            {
                HorgrController.AddRunes(GameBuilderManager.Instance.ComboTotemManager.ComboLv);
            }
            
        }

        /// <summary>
        /// Restarts the rate at 1 when no streak is running, the building changed, or the direction
        /// flipped; otherwise it doubles the rate once more than 1 second has passed since the last
        /// change. For example, holding on building A gives 1, then 2 after just over a second,
        /// then 4 after another second.
        /// </summary>
        void SetProduceUnitRate(int buildingType, bool isProducingUnit)
        {
            if (_produceUnitIncreaseRateLastTime == 0f || _lastProduceUnitBuildingType != buildingType || isProducingUnit != _lastInputProducedUnits)
            {
                ResetProduceUnitRate();
                _produceUnitIncreaseRateLastTime = Time.time;
                _lastProduceUnitBuildingType = buildingType;
            }
            else if (Time.time - _produceUnitIncreaseRateLastTime > 1f)
            {
                _produceUnitRate *= 2;
                _produceUnitIncreaseRateLastTime = Time.time;
            }
        }

        /// <summary>
        /// A timestamp of 0 marks "no streak", so the next SetProduceUnitRate restarts the rate.
        /// </summary>
        void ResetProduceUnitRate()
        {
            _produceUnitIncreaseRateLastTime = 0;
            _produceUnitRate = 1;
        }

        /// <summary>
        /// _tLastMercClose is written by OnScreenTransitionEnd and read by the merchant guard in
        /// FilterData.
        /// </summary>
        float _produceUnitIncreaseRateLastTime = 0;
        int _lastProduceUnitBuildingType = 0;
        float _tLastCrowTap = 0;
        float _tLastMercTap = 0;
        float _tLastMercClose = 0;

        void NotifyOnNoRewardBattle()
        {
            if (OnNoRewardBattle != null)
                OnNoRewardBattle(this, EventArgs.Empty);
        }

        /// <summary>
        /// Records when the merchant screen finishes transitioning out, so FilterData ignores
        /// merchant taps for 0.5 seconds after that.
        /// </summary>
        private void OnScreenTransitionEnd(ScreenController screenController, bool isTransitionIn)
        {
            if(!isTransitionIn && screenController == BuilderMerchantScreenController.ScreenController)
            {
                _tLastMercClose = Time.time;
            }
        }

        /// <summary>
        /// Works only while the HUD is visible, because it calls HUD methods. Swipes, input inside
        /// the shared throttle interval and buildings not allowed to generate are ignored without
        /// feedback.
        /// </summary>
        void OnBuildingTap(GameBuilderManager.BuildingType buildingType, float unitWeight)
        {
            int indexBuilding = (int)buildingType;
            if(!CocScreenManager.Instance.IsScreenVisible<BuilderHUDScreenController>())
            {
                return;
            }
            if (_inputData.Type != InputRaycastData.InputType.Swipe
                && Time.time - _lastInputBuilding > EconomyManager.GlobalParameters.BuilderAllyProductionFreq
                && UserManager.Instance.AllowBuildings[indexBuilding])
            {
                SetProduceUnitRate(indexBuilding, true);
                _lastInputProducedUnits = true;

                // Steps the rate down until the manager accepts it, for example a rate of 4 that
                // is refused at 4 and 3 but accepted at 2 produces 2 units. The loop stops at 1
                // even if 1 is refused.
                while (_produceUnitRate != 1 && !GameBuilderManager.Instance.CanProduceUnit(UserManager.Instance.Ship.CurrentLevel, _produceUnitRate))
                {
                    _produceUnitRate--;
                }

                if (GameBuilderManager.Instance.CanProduceUnit(UserManager.Instance.Ship.CurrentLevel, _produceUnitRate))
                {
                    BuilderHUDScreenController.ScreenController.ShowNotificationUnitGlow(buildingType);
                    // Passes the building cost for the ship's current level along with the rate
                    // and the unit weight.
                    GameBuilderManager.Instance.ProduceUnit(buildingType, _produceUnitRate, EconomyManager.Instance.GetFinalBuildingCostAtLevel(UserManager.Instance.Ship.CurrentLevel), 1, unitWeight);
                    BuilderHUDScreenController.ScreenController.CheckEnableFightButton();
                    AnimBuildingTap(indexBuilding, true);
                    CheckEnableUnproduceButtons();
                    OnNotifyTapGenerateBuilding();

                    _builderScreenView.SetUnitRates(UserManager.Instance.UnitAAmount,
                        UserManager.Instance.UnitBAmount,
                        UserManager.Instance.UnitCAmount);

                    AudioManager.Instance.PlayAudio(Sounds.AudioTapHouse, false);
                }
                else
                {
                    AnimBuildingTap(indexBuilding, false);
                    // Picks the refusal message: with enough resources the limit is the ship's
                    // capacity, otherwise orbs are short.
                    if (GameBuilderManager.Instance.HaveResourcesToProduceUnit(UserManager.Instance.Ship.CurrentLevel))
                    {
                        BuilderHUDScreenController.ScreenController.ShowNotificationElement(
                            PoolObjType.NotificationElementText,
                            BuilderHUDScreenController.ScreenController.ShipIsFullTransform.localPosition,
                            TextsInGameData.Instance.NO_MORE_TROOPS_BUILDER);
                    }
                    else
                    {
                        BuilderHUDScreenController.ScreenController.ShowNotificationElement(
                            PoolObjType.NotificationElementText,
                            BuilderHUDScreenController.ScreenController.ShipIsFullTransform.localPosition,
                            TextsInGameData.Instance.NOT_ENOUGH_ORBS);
                    }

                    AudioManager.Instance.PlayAudio(Sounds.AudioTapNoUnits, false);
                }

                // Stamped on both success and refusal, so a refused tap also starts a new throttle
                // interval.
                _lastInputBuilding = Time.time;
            }
        }

        /// <summary>
        /// Mirrors OnBuildingTap for removal, but it has no HUD or swipe check and gives no
        /// feedback when removal is refused. The rate steps down the same way with
        /// CanUnProduceUnit.
        /// </summary>
        void OnUnproduceTap(GameBuilderManager.BuildingType buildingType, float unitWeight)
        {
            int indexBuilding = (int)buildingType;
            if (Time.time - _lastInputBuilding > EconomyManager.GlobalParameters.BuilderAllyProductionFreq && UserManager.Instance.AllowBuildings[indexBuilding])
            {
                SetProduceUnitRate(indexBuilding, false);

                _lastInputProducedUnits = false;

                while (_produceUnitRate != 1 && !GameBuilderManager.Instance.CanUnProduceUnit(buildingType, _produceUnitRate))
                {
                    _produceUnitRate--;
                }

                if (GameBuilderManager.Instance.CanUnProduceUnit(buildingType, _produceUnitRate))
                {
                    GameBuilderManager.Instance.UnProduceUnit(buildingType, unitWeight, _produceUnitRate, true);
                    BuilderHUDScreenController.ScreenController.CheckEnableFightButton();
                    AnimBuildingTap(indexBuilding, true);
                    CheckEnableUnproduceButtons();
                    OnNotifyTapGenerateBuilding();

                    _builderScreenView.SetUnitRates(UserManager.Instance.UnitAAmount,
                        UserManager.Instance.UnitBAmount,
                        UserManager.Instance.UnitCAmount);

                    AudioManager.Instance.PlayAudio(Sounds.AudioTapHouse, false);
                }

                _lastInputBuilding = Time.time;
            }
        }


        /// <summary>
        /// Detaches itself first, so the HUD is loaded only once for each reward shown.
        /// </summary>
        void OnCloseRewardHandler(object sender, EventArgs e)
        {
            GameBuilderManager.Instance.OnCloseReward -= OnCloseRewardHandler;
            LoadAndShowHud();
        }
        #endregion private update methods

        #region private methods
        /// <summary>
        /// Sets the merchant badge from the pending offer count, hiding it at zero; every offer
        /// event runs this to stay in sync.
        /// </summary>
        void InitMerchandiseNotification()
        {
            if (OfferingManager.Instance.PendingOffersMerchandantCount > 0)
            {
                _builderScreenView.ActiveMerchantNotification(true, OfferingManager.Instance.PendingOffersMerchandantCount);
            }
            else
            {
                _builderScreenView.ActiveMerchantNotification(false, 0);
            }
        }

        private void OnMerchantOfferConsumedHandler(object sender, EventArgs e)
        {
            InitMerchandiseNotification();
        }

        private void OnMerchantOfferRemovedHandler(object sender, EventArgs e)
        {
            InitMerchandiseNotification();
        }

        private void OnMerchantOfferAddedHandler(object sender, EventArgs e)
        {
            InitMerchandiseNotification();
        }

        /// <summary>
        /// Set from whether the activated booster locks Horg; any booster deactivating clears it.
        /// </summary>
        void OnBoosterActivatedHandler(int boosterId)
        {
            _blockMerchant = BoosterManager.Instance.IsBoosterLockingHorg(boosterId);
        }

        void OnBoosterDeactivatedHandler(int boosterId)
        {
            _blockMerchant = false;
        }

        /// <summary>
        /// Deferred one frame through DelayedOnComboLevelChanged, then the combo info is shown with
        /// the current level.
        /// </summary>
        void UpdateComboLevelIfNecessary()
        {
            if (BoosterManager.Instance.IsBoosterTypeActive(DocBooster.EnumType.ExtraComboGeneration)
                && GameBuilderManager.Instance.ComboTotemManager.ComboLv > 0)
            {
                StartCoroutine(DelayedOnComboLevelChanged());
            }
        }

        private IEnumerator DelayedOnComboLevelChanged()
        {
            yield return null;
            OnComboLevelChanged(GameBuilderManager.Instance.ComboTotemManager.ComboLv);
        }

        /// <summary>
        /// Hiding only sets the button colour to transparent white; the click handlers stay
        /// attached, and OnUnproduceTap still checks CanUnProduceUnit before removing anything.
        /// </summary>
        private void CheckEnableUnproduceButtons()
        {
            _builderScreenView.UnproduceUnitAGraphic.color = UserManager.Instance.UnitAAmount <= 0 ? _transparentWhite : Color.white;
            _builderScreenView.UnproduceUnitBGraphic.color = UserManager.Instance.UnitBAmount <= 0 ? _transparentWhite : Color.white;
            _builderScreenView.UnproduceUnitCGraphic.color = UserManager.Instance.UnitCAmount <= 0 ? _transparentWhite : Color.white;
        }

        private Color _transparentWhite;
        /// <summary>
        /// Temple stage the scene currently shows; it can differ from the player's stage until
        /// UpdateTemple runs.
        /// </summary>
        private int _currentTempleStage;
        private bool _balanceCountDownActive;
        private float _balanceTime;
        /// <summary>
        /// Unscaled time of the last orb sound, used for the 0.2 second sound throttle in
        /// FilterData.
        /// </summary>
        private float _lastOrbSoundTime;


        #endregion private methods
    }
}
