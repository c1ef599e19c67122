/*
 * Boots the game and drives its loading chain. Awake sets the frame rate, starts the Facebook,
 * AppsFlyer and Tapdaq SDKs and records a start time. Start initialises the economy, user and
 * analytics managers, subscribes to events and logs the load screen, then starts the economy data
 * load one frame later. The rest is a chain of events: EconomyManager.OnLoadDataFinish starts the
 * pool, and PoolManager.OnPoolInitialized runs LoadGameScenes. LoadGameScenes initialises the
 * remaining managers in a fixed order, queues the UI screens and subscribes to Loading events.
 * Those two handlers start either the tutorial or the normal builder, and each one unsubscribes
 * itself.
 */
using UnityEngine;

using AlleTro;
using TaldeNor.DesignPatterns;
using PluginsTemplate.Managers;
using ClashOfClickers.Managers;
using System;
using Facebook.Unity;
using ClashOfClickers.Tutorial;
using static ClashOfClickers.Documents.User;
using Parse;
using System.Collections;
using Tapdaq;
using TaldeNor.UI;

namespace ClashOfClickers
{
    /// <summary>
    /// Start calls DontDestroyOnLoad on this component, so its event subscriptions keep working
    /// after scene changes while the asynchronous loading chain finishes.
    /// </summary>
    public class Startup : MonoBehaviour
    {
        /// <summary>
        /// Start hides this alert.
        /// </summary>
        [SerializeField] GameObject _slowConnectionAlert;
        /// <summary>
        /// Start hands this spreadsheet reference to EconomyManager.Init before any economy data is
        /// loaded.
        /// </summary>
        [SerializeField] GoogleSpreadsheet _googleSpreadSheet;

        /// <summary>
        /// Captured in Awake from UnbiasedTime rather than the device clock.
        /// </summary>
        DateTime _initDateTime;

        //--------------------------
        bool tokenSent = false;

        //--------------------------
        private void Awake()
        {
            // Asks Unity to render at 60 frames per second.
            Application.targetFrameRate = 60;

            // Facebook
            FB.Init(() =>
            {
                // Runs inside the FB.Init callback, so app activation is reported only once the
                // Facebook SDK has finished initialising.
                FB.ActivateApp();
            });

            // AppsFlyer
            AppsFlyer.setAppID(Application.identifier);
            AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY");
            AppsFlyer.setGCMProjectNumber("YOUR_GCM_PROJECT_NUMBER");


            // Tapdaq starts in Awake, before any Start method runs.
            Tapdaq.AdManager.Init();


            // Init Time
            _initDateTime = UnbiasedTime.Instance.Now();
        }

        //--------------------------
        private void Start()
        {
            // Keeps this object alive across scene loads. LoadGameScenes and the Loading handlers
            // fire after scenes and screens have loaded, and they must still find their
            // subscriber.
            DontDestroyOnLoad(this);

            // The alert starts hidden.
            _slowConnectionAlert.SetActive(false);

            //Economy
            EconomyManager.Instance.Init(_googleSpreadSheet);
            //User
            UserManager.Instance.Init();
            //Analytics
            AnalyticsManager.Instance.Init();
            // Listeners
            AddListeners();

            // These load-screen analytics calls come after AnalyticsManager.Init, which the calls
            // rely on being done first.
            AnalyticsManager.Instance.SendScreen("LoadScreen");
            AnalyticsManager.Instance.SendEventLoadScreen();

            AppsFlyerManager.Instance.SendCustomRichEvent("af_LoadScreen");
            Reports.BreadCrumbsReport.Log("LoadScreen");

            // Sound data is loaded while the economy load is still pending.
            Sounds.LoadData();

            // Start
            StartCoroutine(StartGameCoroutine());
        }

        //--------------------------
        IEnumerator StartGameCoroutine()
        {
            // Waits one frame, so the data load starts on the frame after the Start calls of this
            // frame.
            yield return null;
            LoadGameData();
        }

        //--------------------------
        void LoadGameData()
        {
            //Economy
            EconomyManager.Instance.LoadData();
        }

        //--------------------------
        #region Listeners
        void AddListeners()
        {
            // Each subscription removes the handler before adding it. If AddListeners runs more
            // than once, each handler is still attached only once, and removing a handler that is
            // not attached has no effect on a C# event.
            PoolManager.Instance.OnPoolInitialized -= OnPoolInitializedHandler;
            PoolManager.Instance.OnPoolInitialized += OnPoolInitializedHandler;

            EconomyManager.Instance.OnLoadDataFinish -= OnLoadDataFinishHandler;
            EconomyManager.Instance.OnLoadDataFinish += OnLoadDataFinishHandler;
            EconomyManager.Instance.OnNewDataDownloaded -= OnNewDataDownloadedHandler;
            EconomyManager.Instance.OnNewDataDownloaded += OnNewDataDownloadedHandler;
        }

        void RemoveListeners()
        {
            PoolManager.Instance.OnPoolInitialized -= OnPoolInitializedHandler;
            EconomyManager.Instance.OnLoadDataFinish -= OnLoadDataFinishHandler;
        }
        #endregion

        //--------------------------
        #region Handlers
        void OnLoadDataFinishHandler()
        {
            // Second link of the chain: the pool initialises only after economy data has finished
            // loading.
            PoolManager.Instance.Init();
        }

        void OnNewDataDownloadedHandler()
        {
        }

        /// <summary>
        /// Last link of the chain: pool initialisation triggers manager setup and screen loading.
        /// </summary>
        void OnPoolInitializedHandler(PoolManager sender, EventArgs e)
        {
            LoadGameScenes();
        }
        #endregion

        //--------------------------
        void LoadGameScenes()
        {
            // The post-document inits run first, because both economy and user documents exist by
            // now. They run before the caches and before the managers that follow.
            EconomyManager.Instance.InitPostDocumentLoad();
            UserManager.Instance.InitPostDocumentLoad();

            //Load Caches
            EconomyManager.Instance.InitCaches();

            //Events
            EventManager.Instance.Init();

            //Behaviour Modifiers
            BehaviourModifiersManager.Instance.Init();

            //Gacha
            GachaManager.Instance.Init();

            //Builder
            GameBuilderManager.Instance.Init();

            //Battle
            GameBattleManager.Instance.Init();

            OfferingManager.Instance.Init();

            //Boosters
            BoosterManager.Instance.Init();

            //Heroes
            HeroesManager.Instance.Init();

            //MetaSkills
            MetaSkillManager.Instance.Init();

            //Crow Rewards
            BattleRewardManager.Instance.Init();
            BuilderCrowRewardManager.Instance.Init();

            //Powerups
            PowerupManager.Instance.Init();
            FastForwardManager.Instance.Init();

            //LeaderboardsAchievemnts
            LeaderboardAchievementsManager.Instance.Init();

            RateManager.Instance.Init();

            // Runs after every manager above has been initialised and before purchases are set up.
            UserManager.Instance.InitPostManagersLoad();

            //Purchases
            PurchasesManager.Instance.Init();
            InAppsManager.Instance.Init();

            // These three computations run after all of the managers above are initialised, so
            // they see every registered modifier, resource and hero.
            BehaviourModifiersManager.Instance.ComputeGlobalModifiers();
            EconomyManager.Instance.UpdateGlobalResourcesProductionRatio();
            HeroesManager.Instance.ComputePowerUps();

            //Mission System
            MissionSystemManager.Instance.Init();
            //CallToActionManager
            CallToActionManager.Instance.Init();

            //Audio
            TaldeNor.DesignPatterns.Singleton<TaldeNor.Audio.AudioManager>.Instance.VolumeSoundFX = (UserManager.Instance.SoundOn) ? 1 : 0;
            // Volumes are all-or-nothing: 1 when the user's flag is on and 0 when it is off, with
            // no level in between.
            TaldeNor.DesignPatterns.Singleton<TaldeNor.Audio.AudioManager>.Instance.VolumeMusic = (UserManager.Instance.MusicOn) ? 1 : 0;

            //Load Tutorial
            if (!CocTutorialManager.Instance.IsTutorialFinished)
            {
                // The tutorial screen is loaded only while the tutorial is unfinished, but it is
                // not shown here.
                CocScreenManager.Instance.LoadScreenPrefabAsync<UI.TutorialScreenController>(null, false);
            }
            //Load Builder
            CocScreenManager.Instance.LoadScreenPrefabAsync<UI.BuilderScreenController>();
            // Of these screens, only the background, popups and FX screens are loaded and shown at
            // once. The others are only loaded, and the builder screen is shown later in
            // OnLoadingScreenDeactivatedHandler.
            CocScreenManager.Instance.LoadAndShowScreenPrefabAsync<UI.BuilderBackgroundScreenController>(new ScreenManager.ShowParameters(20));
            //Load HUD
            CocScreenManager.Instance.LoadScreenPrefabAsync<UI.BuilderHUDScreenController>();
            CocScreenManager.Instance.LoadScreenPrefabAsync<UI.BuilderHUDFreemiumBarScreenController>();
            CocScreenManager.Instance.LoadScreenPrefabAsync<UI.BuilderHUDMenuScreenController>();
            //Load Popup Screen
            CocScreenManager.Instance.LoadAndShowScreenPrefabAsync<UI.PopupsScreenController>(new ScreenManager.ShowParameters(75), null, false);
            //Load FX UI Screen
            CocScreenManager.Instance.LoadAndShowScreenPrefabAsync<UI.FXScreenController>(new ScreenManager.ShowParameters(95));
            //Preload the Hero Info Screen
            CocScreenManager.Instance.LoadScreenPrefabAsync<UI.BuilderHeroInfoScreenController>(null, false, CocScreenManager.ScreenAssetType.CollectSmall, CocScreenManager.ScreenAssetType.Skills);
            // Config Prestige Manager
            PrestigeManager.Instance.Init();

            //We listen to Loading.OnAllLoaded to finish the loading of the game and start the game
            Loading.OnAllLoaded += OnAllLoadedHandler;
            // These subscriptions are made here rather than in AddListeners, so they attach only
            // once the pool is ready. Both handlers remove themselves when they first run.
            Loading.OnLoadingScreenDeactivated += OnLoadingScreenDeactivatedHandler;
            
        }

        void OnAllLoadedHandler(Loading sender, EventArgs e)
        {
            // The handler unsubscribes itself first, so its body runs once per subscription.
            Loading.OnAllLoaded -= OnAllLoadedHandler;
            //If the tutorial is not completed we start the tutorial if not we start the base normally
            if (!CocTutorialManager.Instance.IsTutorialFinished)
            {
                CocTutorialManager.Instance.Init();
            }
            else
            {
                // Finished-tutorial path: saving is enabled and builder features are opened. The
                // flag arrays hold 3 entries for generation, 5 for the builder menu, 3 for the
                // freemium bar and 5 notification flags, all set to false.
                UserManager.Instance.ActiveSave = true;
                GameBuilderManager.Instance.AllowGenerationOnBuildings(new bool[] { true, true, true }, true);
                GameBuilderManager.Instance.AllowBuilderMenu(new bool[] { true, true, true, true, true }, true);
                GameBuilderManager.Instance.AllowFremiumBar(new bool[] { true, true, true });
                GameBuilderManager.Instance.NotificationBuilderMenu(new bool[] { false, false, false, false, false });
            }
        }

        /// <summary>
        /// The builder screen is shown whether or not the tutorial is finished. ConfigureBuilder is
        /// called only on the finished path; otherwise the builder is shown as it is and the
        /// tutorial takes over.
        /// </summary>
        void OnLoadingScreenDeactivatedHandler(Loading sender, EventArgs e)
        {
            //We remove the listener and show the builder screen
            Loading.OnLoadingScreenDeactivated -= OnLoadingScreenDeactivatedHandler;
            //We configure the builder as required depending if we are on tutorial or not
            UI.BuilderScreenController builderScreenController = CocScreenManager.Instance.GetScreen<UI.BuilderScreenController>();
            if (CocTutorialManager.Instance.IsTutorialFinished)
            {
                // Normal mode is applied only when the tutorial is finished.
                builderScreenController.ConfigureBuilder(GameBuilderManager.BuilderMode.Normal, true);
            }
            //We show the builder screen
            CocScreenManager.Instance.ShowScreen(builderScreenController, new ScreenManager.ShowParameters(0));
        }


    }
}
