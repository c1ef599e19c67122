/*
 * Collects gameplay, economy, ad and purchase events and forwards them as category, action and
 * label strings to Google Analytics through AlleTro.Bridge; purchases and rewarded ads also go to
 * AppsFlyerManager. Awake sets the bundle version on the serialized component and asks for the
 * advertising identifier asynchronously. Init must then run before any event is logged, because it
 * starts the session and builds the four-entry custom dimension list that logging indexes into.
 * Almost every event passes through LogEventGoogleAnalytics, which by default refreshes those
 * dimensions from UserManager and EconomyManager state and appends "_ftue" for new or tutorial
 * players. Most Send methods return early while _isTutorial is set, and a coroutine samples frame
 * rates every 15 seconds for the third dimension.
 */
namespace PluginsTemplate.Managers
{
    using TaldeNor.DesignPatterns;
using TaldeNor.CustomExtensions;
using ClashOfClickers.Tutorial;
using System.Collections.Generic;
using ClashOfClickers;
using ClashOfClickers.Managers;
using ClashOfClickers.Documents;
using UnityEngine;
using static ClashOfClickers.Documents.User;
using System;
using System.Collections;

    public class AnalyticsManager : Singleton<AnalyticsManager>
    {
        /// <summary>
        /// Combined with a two-digit number in SendEventClaimAchievement, so achievement value 7
        /// becomes "A07".
        /// </summary>
        private const string AchievementIdFormat = "A{0}";

        /// <summary>
        /// Assigned in the Unity inspector; Awake writes its bundle version and Init hands it to
        /// the bridge to start the analytics session.
        /// </summary>
        [SerializeField] private GoogleAnalyticsV3 _googleAnalyticsComponent;
        /// <summary>
        /// Holds exactly four slots created by InitCustomDimensions and is null until Init runs, so
        /// Init must come before any event or screen is logged.
        /// </summary>
        private List<string> _customDimensions;
        /// <summary>
        /// Install moment: set and saved to PlayerPrefs on the first Init, parsed back from
        /// PlayerPrefs on later runs; _Ftue measures elapsed time from it.
        /// </summary>
        private DateTime _dateInstall;

        #region FPS

        /// <summary>
        /// Static baseline captured by RestartFPSCalculation; GetAverageFPSSinceRestart measures
        /// frames and unscaled seconds from it. Before the first restart both are zero, so the
        /// average then spans from startup.
        /// </summary>
        private static float _fpsCalculationFrameCount;
        private static float _fpsCalculationUnscaledTime;

        /// <summary>
        /// FPS actuales medidos cada cierto tiempo.
        /// </summary>
        private float _fps15;
        /// <summary>
        /// Averages over the 30, 60 and 120 second windows, written by UpdateFPS and each clamped
        /// to the range 0 to 60.
        /// </summary>
        private float _fps30;
        private float _fps60;
        private float _fps120;

        #endregion

        /// <summary>
        /// When true, most Send methods drop their event; Init copies it from CocTutorialManager
        /// and SetTutorialFlag can change it afterwards.
        /// </summary>
        private bool _isTutorial;

        /// <summary>
        /// Filled only by a successful advertising identifier callback and sent as the fourth
        /// custom dimension; it stays null until then or if the request reports an error.
        /// </summary>
        private string advertisingIdentifier;


        /// <summary>
        /// The bundle version is written before the base singleton Awake runs; the identifier
        /// request is asynchronous, so events logged before its callback carry a null fourth
        /// dimension.
        /// </summary>
        protected override void Awake()
        {
            // inicializo el analytics
            _googleAnalyticsComponent.bundleVersion = BuildData.Instance.BundleVersion;
            Application.RequestAdvertisingIdentifierAsync(OnRequestAdvertisingIdentifierCallback);

            base.Awake();
        }

        /// <summary>
        /// Initialize the analytics manager.
        /// </summary>
        public void Init()
        {
            // Initialize the component for analytics.
            AlleTro.Bridge.StartSessionGoogleAnalytics(_googleAnalyticsComponent);

            // Initialize the custom dimension list.
            InitCustomDimensions();

            // Instalation event.
            string dateInstallString = PlayerPrefs.GetString("dateInstallEvent", string.Empty);
            // An empty stored value means no install date was ever saved, so this run is treated
            // as the install and the Install event is sent once.
            if (string.IsNullOrEmpty(dateInstallString))
            {
                // Send instalation event
                _dateInstall = TimeUtil.Instance.Now();
                // _dateInstall is set just before this call, so _Ftue sees zero elapsed seconds
                // and the Install label becomes "-_ftue". Custom dimensions are refreshed here, so
                // UserManager and EconomyManager must already be usable when Init runs.
                LogEventGoogleAnalytics("Install", "-", "-", true);

                // Save install DateTime in pp
                PlayerPrefs.SetString("dateInstallEvent", _dateInstall.ToString());
                PlayerPrefs.Save();
            }
            else
            {
                // If parsing fails, TryParse leaves _dateInstall at DateTime.MinValue, so the
                // elapsed time in _Ftue is huge and only the forced tutorial check can add
                // "_ftue".
                System.DateTime.TryParse(dateInstallString, out _dateInstall);
            }

            // A snapshot taken at Init; later tutorial changes reach this manager only through
            // SetTutorialFlag.
            _isTutorial = Singleton<CocTutorialManager>.Instance.IsRunningForcedTutorial;

            // Starts the endless 15-second sampling loop that feeds _fps15 to _fps120.
            StartCoroutine(UpdateFPS());
        }

        /// <summary>
        /// Invoked by Application.RequestAdvertisingIdentifierAsync; a non-empty error only logs a
        /// warning and leaves advertisingIdentifier as it was.
        /// </summary>
        void OnRequestAdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string error)
        {
            if (!string.IsNullOrEmpty(error))
            {
                Debug.LogWarning("No puedo obtener el identificador del usuario. Error: " + error);
            }
            else
            {
                advertisingIdentifier = advertisingId;
            }
        }

        public void SendEventLoadScreen()
        {
            // Sent without refreshing custom dimensions, so it carries the values left by the last
            // refresh; it is also not gated by the tutorial flag.
            LogEventGoogleAnalytics("LoadScreen", "-", "-", false);
        }

        /// <summary>
        /// Event for starting, ending or completing a step in the tutorial.
        /// </summary>
        public void SendEventTutorial(string step, string label, bool restartFPSTimer = false)
        {
            // The label gets the average frame rate since the last restart, e.g. label "Start" at
            // 58.3 fps becomes "Start_FR58.30". The default false here keeps the same baseline
            // across tutorial steps, unlike GetAnalyticsFPSString's default of true.
            LogEventGoogleAnalytics("Tutorial", "Step" + step, label + GetAnalyticsFPSString(restartFPSTimer));
        }

        public void SendEventPostTutorial(string freeTutorial, bool start)
        {
            // Like SendEventTutorial, this is sent even while the tutorial flag is set; start
            // selects "Start" or "End" as the label.
            LogEventGoogleAnalytics("PostTutorial", freeTutorial, start ? "Start" : "End");
        }

        /// <summary>
        /// Event for every hero upgrade. Event called after hero upgrade.
        /// </summary>
        public void SendEventUpgrade(int numMejora, int lvMejora)
        {
            if (_isTutorial)
                return;

            if (Singleton<UserManager>.Instance.NumPrestigeDone > 0)
            {
                if (lvMejora != 1 && lvMejora % 50 == 0)
                {
                }
            }
        }

        /// <summary>
        /// Event for every perk upgrade. Event called after perk upgrade.
        /// </summary>
        public void SendEventPerk(int lvVentaja, int numMejora)
        {
            if (_isTutorial)
                return;

            // Category "Ventaja", with the perk level as action and the upgrade number as label.
            LogEventGoogleAnalytics("Ventaja", lvVentaja.ToString(), numMejora.ToString());
        }

        /// <summary>
        /// Event for every ship level up.
        /// </summary>
        public void SendEventShipLevelUp(int nivelLv)
        {
            if (_isTutorial)
                return;

            LogEventGoogleAnalytics("Barco_Nivel", nivelLv.ToString(), "-");
        }

        /// <summary>
        /// Event for starting or finishing a battle. It's called always when the battle starts.
        /// </summary>
        public void SendEventClouds(bool batallaIn, string label)
        {
            if (_isTutorial)
                return;
        }

        // Cant remove this event bc we need it for Analytics
        public void SendEventEndBattle(GameBattleManager.GameBattleState state, int stage, int enemyLv,
            int allyLv, int heroesUsed, int stageTries, int spawnedAlliesA, int maxAlliesA,
            int spawnedAlliesB, int maxAlliesB, int spawnedAlliesC, int maxAlliesC, int firstHeroState,
            int firstHeroLevel, int firstHeroRarity, int secondHeroState, int secondHeroLevel,
            int secondHeroRarity, int thirdHeroState, int thirdHeroLevel, int thirdHeroRarity, int spawnedEnemiesA, int maxEnemiesA,
            int spawnedEnemiesB, int maxEnemiesB, int spawnedEnemiesC, int maxEnemiesC, float battleDuration, string frameRateAvarage)
        {
            if (_isTutorial)
                return;

            // The action encodes outcome, stage and 1-based levels and tries: a Win at stage 12
            // with enemyLv 4, allyLv 3, 2 heroes and stageTries 0 gives "Win_12_5_4_2_1". Any
            // state other than Win takes the "Lose_" prefix, but the per-hero block
            // (state/level/1-based rarity) appears only for Lost. The value is the duration to two
            // decimals followed by frameRateAvarage.
            LogEventGoogleAnalytics(
                (state == GameBattleManager.GameBattleState.Win ? "Win_" : "Lose_") +
                stage + "_" + (enemyLv + 1) + "_" + (allyLv + 1) + "_" + heroesUsed + "_" + (stageTries + 1),
                spawnedAlliesA + "/" + maxAlliesA + "_" +
                spawnedAlliesB + "/" + maxAlliesB + "_" +
                spawnedAlliesC + "/" + maxAlliesC + "_" +
                (state == GameBattleManager.GameBattleState.Lost ?
                    firstHeroState + "/" + firstHeroLevel + "/" + (firstHeroRarity + 1) + "_" +
                    secondHeroState + "/" + secondHeroLevel + "/" + (secondHeroRarity + 1) + "_" +
                    thirdHeroState + "/" + thirdHeroLevel + "/" + (thirdHeroRarity + 1) + "_" :
                    string.Empty) +
                spawnedEnemiesA + "/" + maxEnemiesA + "_" +
                spawnedEnemiesB + "/" + maxEnemiesB + "_" +
                spawnedEnemiesC + "/" + maxEnemiesC,
                battleDuration.ToString("F2") + frameRateAvarage);
        }

        /// <summary>
        /// Event de recompensas ads
        /// </summary>
        public void SendEventRewardedAds(string adSource, string rewardId, float rewardValue, bool x2=false)
        {
            if (_isTutorial)
                return;

            // FormatString strips spaces and underscores so the "_" separators stay unambiguous,
            // e.g. "Shop Chest" becomes "ShopChest"; x2 adds "_x2". An AppsFlyer rich event with
            // no parameters follows.
            LogEventGoogleAnalytics("Ads", "Show_Rewarded", FormatString(adSource) + "_" + FormatString(rewardId) + "_" + rewardValue + (x2 ? "_x2" : string.Empty));
            Singleton<AppsFlyerManager>.Instance.SendCustomRichEvent("af_Rewarded");
        }

        /// <summary>
        /// Event de ads.
        /// </summary>
        /// <param name="adType"></param>
        /// <param name="tag"></param>
        public void SendEventAds(string adType, string tag)
        {
            if (_isTutorial)
                return;

            LogEventGoogleAnalytics
            (
                "Ads", "Show_" + adType, tag
            );
        }

        /// <summary>
        /// Builds the reward ids of the result of the gacha.
        /// </summary>
        /// <param name="rewards"></param>
        public void SendEventGacha(DocGacha gacha, List<DocGachaReward> rewards)
        {
            if (_isTutorial)
                return;

            string stringRewardTypes = string.Empty;
            for (int i = 0; i < rewards.Count; ++i)
            {
                if (i != 0)
                    stringRewardTypes += "_";
                stringRewardTypes += Singleton<GachaManager>.Instance.GetRewardIdForAnalytics(rewards[i]);
            }
        }

        /// <summary>
        /// Event when player prestiges.
        /// </summary>
        public void SendEventPrestige(int numPrestige, CocDouble prestigePoints, int currentStage)
        {
            if (_isTutorial)
                return;

            // Count the players allies by his rarity
            int[] numAlliesPerRarity = new int[GlobalConstants.NumLevelsInRarity.Length];
            // Each ally's Rank is used directly as the index, so every rank must be below
            // GlobalConstants.NumLevelsInRarity.Length or the increment throws.
            Dictionary<int, HeroData>.Enumerator iter = Singleton<UserManager>.Instance.GetAllyHeroDataEnumerator();
            while (iter.MoveNext())
            {
                numAlliesPerRarity[iter.Current.Value.Rank]++;
            }

            // Write the string sending it to the analytics 
            string numHeroes = string.Empty;
            for (int i = 0; i < numAlliesPerRarity.Length; ++i)
            {
                // Joins the counts per rarity with underscores, e.g. counts 3, 0 and 1 give
                // "3_0_1".
                numHeroes += (i != 0 ? "_" : string.Empty) + numAlliesPerRarity[i];
            }

            // The prestige count is part of the category, e.g. "Prestige4", with the stage and the
            // formatted prestige points as the action.
            LogEventGoogleAnalytics
            (
                "Prestige" + numPrestige,
                currentStage + "_" + FormatString(prestigePoints.ToPrettyString(2)),
                numHeroes
            );
         }

        /// <summary>
        /// Event when player skip stages.
        /// </summary>
        public void SendEventSkipStages(int stage, CocDouble earnedGold, CocDouble costInOrbs, CocDouble costInGems)
        {
            if (_isTutorial)
                return;

            // A stage of zero or less is reported with the action "Delete"; any positive stage is
            // reported as its number. Gem cost uses plain ToString while gold and orbs use
            // ToPrettyString with two decimals.
            if (stage <= 0)
            {
                LogEventGoogleAnalytics
                (
                    "SkipStages",
                    "Delete",
                    FormatString(earnedGold.ToPrettyString(2)) + "_" +
                    FormatString(costInOrbs.ToPrettyString(2)) + "_" +
                    FormatString(costInGems.ToString())
                );
            }
            else
            {
                LogEventGoogleAnalytics
                (
                    "SkipStages",
                    stage.ToString(),
                    FormatString(earnedGold.ToPrettyString(2)) + "_" +
                    FormatString(costInOrbs.ToPrettyString(2)) + "_" +
                    FormatString(costInGems.ToString())
                );
            }
        }

        /// <summary>
        /// Event when player buys a skill of the skill tree.
        /// </summary>
        public void SendEventTreePoints(CocDouble numTreePoints, float value, string skillId)
        {
            if (_isTutorial)
                return;

            // The action is the raw tree points string and the label is the value to two decimals
            // plus the formatted skill id.
            LogEventGoogleAnalytics
            (
                "TreePoints",
                numTreePoints.ToString(),
                value.ToString("F2") + "_" + FormatString(skillId)
            );
        }

        /// <summary>
        /// Event for Items intake. 
        /// The intake/expend Items event needs an origin.
        /// The game origins will be: 
        /// booty, market, upgrade. Items should not be named.
        /// </summary>
        public void SendEventBalanceItems(bool earned, string source, string itemId, int amount, int total)
        {
            if (_isTutorial)
                return;

            // Earned items return here, so every logged item event has the category
            // "BalanceItems_Used".
            if (earned)
                return;

            // A null source becomes "-"; itemId must not be null because FormatString calls
            // Replace on it.
            LogEventGoogleAnalytics
            (
                "BalanceItems_" + (earned ? "Earned" : "Used"),
                (source == null ? "-" : FormatString(source)) + "_" + FormatString(itemId),
                amount + "_" + total
            );
        }

        /// <summary>
        /// Something similar with coins.
        /// </summary>
        public void SendEventBalanceCurrency(bool earned, string source, string currencyId, string amount, string total)
        {
            if (_isTutorial)
                return;

            // Earned currency returns here, so every logged currency event has the category
            // "BalanceCurrency_Spent".
            if (earned)
                return;

            LogEventGoogleAnalytics
            (
                "BalanceCurrency_" + (earned ? "Earned" : "Spent"),
                (source == null ? "-" : FormatString(source)) + "_" + FormatString(currencyId),
                amount + "_" + total
            );
        }

        /// <summary>
        /// Event when player starts a battle with a hero.
        /// </summary>
        public void SendEventHeroUsed(HeroData hero)
        {
            if (_isTutorial)
                return;

            // Rank is shown 1-based and Hp is scaled by 100 with no decimals, e.g. Hp 0.75 gives
            // "75".
            LogEventGoogleAnalytics
            (
                "HUsed",
                FormatString(hero.Type.ToString()) + "_" + (hero.Rank + 1) + "_" + (hero.Level),
                (hero.Hp * 100f).ToString("F0")
            );
        }

        /// <summary>
        /// Event when an ally dies on a battle.
        /// </summary>
        public void SendEventHeroDead(HeroData hero)
        {
            if (_isTutorial)
                return;

            // The label is the number of battles the hero fought before this death.
            LogEventGoogleAnalytics
            (
                "HDead",
                FormatString(hero.Type.ToString()) + "_" +
                (hero.Rank + 1) + "_" + (hero.Level),
                (hero.NumBattlesBeforeDead).ToString()
            );
        }

        /// <summary>
        /// DEPRECATED: This event is too restrictive for the upcoming version. (1.- deprecate on 2.5.0)
        /// Event when a hero ascends.
        /// </summary>
        public void SendEventHeroAscend(HeroData hero)
        {
            if (_isTutorial)
                return;
        }

        /// <summary>
        /// Event when a hero upgrades.
        /// </summary>
        public void SendEventHeroUpgrade(HeroData hero, int previousLevel, List<int> heroesToMergeRarities)
        {
            if (_isTutorial)
                return;

            int[] numAlliesPerRarity = new int[GlobalConstants.NumLevelsInRarity.Length];
            for (int i = 0; i < heroesToMergeRarities.Count; ++i)
            {
                numAlliesPerRarity[heroesToMergeRarities[i]]++;
            }

            string numHeroes = string.Empty;
            for (int i = 0; i < numAlliesPerRarity.Length; ++i)
            {
                numHeroes += (i != 0 ? "_" : string.Empty) + numAlliesPerRarity[i];
            }
        }

        /// <summary>
        /// Event when a skill of a power-up is used.
        /// </summary>
        public void SendEventSkillUsed(string powerupName, HeroData hero)
        {
            if (_isTutorial)
                return;
        }
        /// <summary>
        /// Event when user touch on rating app and start the popup sequence
        /// </summary>
        public void SendEventPopupRating(string comboSolution)
        {
            if (_isTutorial)
                return;
         
            LogEventGoogleAnalytics
            (
                "PopUp", "Rating", comboSolution
            );
        }

        /// <summary>
        /// Event for every popup offer shown. Event called after popup is shown
        /// </summary>
        public void SendEventPopupOffer(EventManager.ISpecialOffer specialOffer)
        {
            if (_isTutorial)
                return;

            // The offer name is formatted and followed by how many times its popup has been shown.
            LogEventGoogleAnalytics(
                "PopUp", "SpecialOffer", FormatString(specialOffer.Doc.Name) + "_" + specialOffer.Data.PopupShownTimes
                );
        }

        /// <summary>
        /// Event for every merchant action
        /// </summary>
        public void SendEventMerchant(bool claim, bool x2, string reward, float value)
        {
            if (_isTutorial)
                return;

            string actionTag;
            // claim with x2 gives "Claimedx2", claim alone gives "Claimed", and no claim gives
            // "Deleted" whatever x2 is.
            if (claim && x2)
                actionTag = "Claimedx2";
            else if (claim)
                actionTag = "Claimed";
            else
                actionTag = "Deleted";

            LogEventGoogleAnalytics(
                "Mercader", actionTag, FormatString(reward) + "_" + FormatString(value.ToString("F2"))
                );
        }

        public void SendEventCrow(int buttonTapped, int crowId, string reward, float value)
        {
            if (_isTutorial)
                return;

            // The tag joins the free, ad and hard-currency crow counters from UserManager with the
            // tapped button index, e.g. "3_1_0_2".
            string tag = Singleton<UserManager>.Instance.CrowStats.FreeTimes.ToString() + "_" +
                         Singleton<UserManager>.Instance.CrowStats.AdTimes.ToString() + "_" +
                         Singleton<UserManager>.Instance.CrowStats.HCTimes.ToString() + "_" +
                         buttonTapped.ToString();

            // crowId is shown 1-based, so crow 0 is reported as "Cuervo1".
            LogEventGoogleAnalytics(
                "Cuervos", tag, "Cuervo" + (crowId + 1) + "_" + FormatString(reward) + "_" + FormatString(value.ToString("F2"))
                );
        }

        public void SendEventMission(string missionId, int timesCompleted, CocDouble missionTarget, CocDouble missionRewardAmount)
        {
            if (_isTutorial)
                return;


            // Unlike most ids here, missionId is passed without FormatString, so any underscores
            // it contains stay in the action.
            LogEventGoogleAnalytics(
                "Missions", missionId, timesCompleted + "_" + missionTarget.ToPrettyString(2) + "_" + missionRewardAmount.ToPrettyString(2)
                );
        }

        /// <summary>
        /// Not gated by the tutorial flag; only the first seven days and days 13 and 20 are
        /// reported.
        /// </summary>
        public void SendEventDailyLogin(int day)
        {
            int[] relevantDays = new int[] { 0, 1, 2, 3, 4, 5, 6, 13, 20 };

            // +1 because days are stored as 0 - 20 on the svr, but we want 1-21
            if (relevantDays.Contains(day))
                LogEventGoogleAnalytics("DailyLogin", (day + 1).ToString(), "-");
        }

        public void SendEventClaimAchievement(LeaderboardAchievementsManager.Achieve achievement, int starLevel) 
        {
            if (_isTutorial)
                return;

            // "D2" pads the achievement number to two digits, e.g. 3 gives "A03"; values of 100 or
            // more give three digits.
            LogEventGoogleAnalytics(
                "Achievement", string.Format(AchievementIdFormat, ((int)achievement).ToString("D2")), starLevel.ToString()
            );
        }

        public void SendScreen(string screen, bool updateCustomDimensions = true)
        {
            // Screen views get the same dimension refresh but no "_ftue" suffix.
            LogScreenGoogleAnalytics(screen, updateCustomDimensions);
        }

        public void SendEventRealMoneyPurchase(string productId, int quantity, string affiliation, double price, string currencyCode)
        {
            // Nothing is reported unless IAPValidatorAnalytics.LogValidationResult returns true
            // for the product; then both the bridge and AppsFlyer receive it, with price converted
            // by double.ToString and sent as both price and revenue.
            if (IAPValidatorAnalytics.LogValidationResult(productId))
            {
                AlleTro.Bridge.logRealMoneyPurchase(productId, quantity, affiliation, price, currencyCode, null);

                Singleton<AppsFlyerManager>.Instance.SendPurchaseRichEvent(productId, price.ToString(), currencyCode);
            }
        }

        #region FPS methods

        /// <summary>
        /// Init the calculus of the average fps.
        /// </summary>
        public static void RestartFPSCalculation()
        {
            // Resets the baseline so the next average covers only frames from this point on.
            _fpsCalculationFrameCount = Time.frameCount;
            _fpsCalculationUnscaledTime = Time.unscaledTime;
        }

        /// <summary>
        /// Get the average fps since the restart fps calculations.
        /// </summary>
        public static float GetAverageFPSSinceRestart()
        {
            // Average = frames elapsed / unscaled seconds elapsed, e.g. 600 frames over 10 seconds
            // gives 60. With no unscaled time elapsed, float division yields Infinity or NaN
            // instead of throwing.
            float frames = Time.frameCount - _fpsCalculationFrameCount;
            float time = Time.unscaledTime - _fpsCalculationUnscaledTime;
            float fps = frames / time;
            return fps;
        }

        public static string GetAnalyticsFPSString(bool restartTimer = true)
        {
            // The average is read before any restart, e.g. "_FR59.87", so the returned string
            // covers the window that just ended.
            string strFps = "_FR" + GetAverageFPSSinceRestart().ToString("F2") + string.Empty;

            if (restartTimer)
            {
                RestartFPSCalculation();
            }

            return strFps;
        }

        #endregion

        public void SetTutorialFlag(bool enabled)
        {
            // Overrides the snapshot taken in Init; while true, most Send methods log nothing.
            _isTutorial = enabled;
        }

        #region GoogleAnalytics

        /// <summary>
        /// Log for an Event in the Google Analytics.
        /// </summary>
        /// <param name="category"></param>
        /// <param name="action"></param>
        /// <param name="label"></param>
        private void LogEventGoogleAnalytics(string category, string action, string label, bool updateCustomDimensions = true)
        {
            // By default all four dimensions are rebuilt before each event, so each event carries
            // the player state at that moment.
            if(updateCustomDimensions)
                UpdateCustomDimensions();
            
            // _Ftue is evaluated at send time and appended to the label, so the same event gets
            // "_ftue" only for new players or during the forced tutorial.
            AlleTro.Bridge.logEventGoogleAnalytics(category, action, label + _Ftue, _customDimensions);
        }

        private void LogScreenGoogleAnalytics(string screen, bool updateCustomDimensions = true)
        {
            if (updateCustomDimensions)
                UpdateCustomDimensions();

            AlleTro.Bridge.logScreenGoogleAnalytics(screen, _customDimensions);
        }

        /// <summary>
        /// Init the custom dimensions list with all empty custom dimensions 
        /// to avoid accessing any index in an empty list.
        /// </summary>
        private void InitCustomDimensions()
        {
            // Four empty entries match indexes 0 to 3 written by UpdateCustomDimensions, which
            // assigns by index and cannot add entries.
            _customDimensions = new List<string>();
            for (int i = 0; i < 4; ++i)
            {
                _customDimensions.Add(string.Empty);
            }
        }

        /// <summary>
        /// Update the custom dimensions that need to be refreshed.
        /// </summary>
        private void UpdateCustomDimensions()
        {
            // Dimension 0 joins fifteen economy and progress values with underscores in a fixed
            // order, from resources and prestige data through stage and ship records to victories
            // and losses.
            _customDimensions[0] =
                Singleton<UserManager>.Instance.Resource1.ToStringScientificShort() + "_" +
                Singleton<UserManager>.Instance.Resource2.ToStringScientificShort() + "_" +
                Singleton<UserManager>.Instance.PrestigePoints.ToStringScientificShort() + "_" +
                Singleton<UserManager>.Instance.LifetimePrestigePoints.ToStringScientificShort() + "_" +
                Singleton<EconomyManager>.Instance.CalculatePrestigeMultiplier() + "_" +
                Singleton<UserManager>.Instance.Resource3Hard.ToInt() + "_" +
                Singleton<UserManager>.Instance.NumPrestigeDone + "_" +
                Singleton<UserManager>.Instance.Stage + "_" +
                Singleton<UserManager>.Instance.RecordStage + "_" +
                Singleton<UserManager>.Instance.Ship.CurrentLevel + "_" +
                Singleton<UserManager>.Instance.RecordShip + "_" +
                Singleton<UserManager>.Instance.GetAllyHeroDataCount() + "_" +
                Singleton<UserManager>.Instance.GetInventoryTotalItems() + "_" +
                Singleton<UserManager>.Instance.Victories + "_" +
                Singleton<UserManager>.Instance.Loses;


            // One shot count per gacha index, e.g. three gachas with 5, 0 and 2 shots give
            // "5_0_2"; zero gachas leave an empty string.
            int numGachas = Singleton<EconomyManager>.Instance.GetGachasCount();
            string numGachasStr = string.Empty;
            for (int i = 0; i < numGachas; i++)
            {
                numGachasStr += (i != 0 ? "_" : string.Empty) + Singleton<UserManager>.Instance.GetGachaNumShots(i);
            }
            _customDimensions[1] = numGachasStr;

            // Dimension 2 holds the four frame rate windows, two decimals each, e.g.
            // "58.10_57.90_58.00_56.40".
            _customDimensions[2] =
                _fps15.ToString("F2") + "_" + 
                _fps30.ToString("F2") + "_" + 
                _fps60.ToString("F2") + "_" + 
                _fps120.ToString("F2");

            // Null until the advertising identifier callback succeeds.
            _customDimensions[3] = advertisingIdentifier;
            
        }

        private string _Ftue
        {
            get
            {
                // Returns "_ftue" within 600 seconds (ten minutes) of the install or while the
                // forced tutorial runs, e.g. 9 minutes after install; otherwise an empty string.
                return ((TimeUtil.Instance.Now() - _dateInstall).TotalSeconds < 600f || Singleton<CocTutorialManager>.Instance.IsRunningForcedTutorial) ? "_ftue" : string.Empty;
            }
        }

        #endregion

        /// <summary>
        /// Format the original string.
        /// </summary>
        /// <param name="original"></param>
        /// <returns></returns>
        private string FormatString(string original)
        {
            // Removes spaces and underscores, e.g. "Gold Chest_2" becomes "GoldChest2"; a null
            // argument throws NullReferenceException.
            return original.Replace(" ", string.Empty).Replace("_", string.Empty);
        }

        /// <summary>
        /// Wakes every 15 seconds of scaled time (WaitForSeconds follows Time.timeScale) and counts
        /// wakes in periodCounter. The 30, 60 and 120 second windows are refreshed on every 2nd,
        /// 4th and 8th wake. The first pass runs at once with no frames elapsed, so all four values
        /// start at 0.
        /// </summary>
        private IEnumerator UpdateFPS()
        {
            // Save the starting frame
            int frameCount15 = Time.frameCount;
            int frameCount30 = Time.frameCount;
            int frameCount60 = Time.frameCount;
            int frameCount120 = Time.frameCount;
            int periodCounter = 0;

            while (true)
            {
                // The 15-second window is refreshed on every wake.
                if (periodCounter % 1 == 0) // 15 seconds
                {
                    // Frames since the last sample divided by the window length, clamped to 0..60,
                    // e.g. 870 frames gives 58 and 1200 frames gives 60.
                    _fps15 = Mathf.Clamp((Time.frameCount - frameCount15) / 15f, 0f, 60f);

                    // Resetting the start frame makes each sample cover only its own window.
                    frameCount15 = Time.frameCount;
                }

                if (periodCounter % 2 == 0) // 30 seconds
                {
                    _fps30 = Mathf.Clamp((Time.frameCount - frameCount30) / 30f, 0f, 60f);

                    frameCount30 = Time.frameCount;
                }

                if (periodCounter % 4 == 0) // Each 1 minute
                {
                    _fps60 = Mathf.Clamp((Time.frameCount - frameCount60) / 60f, 0f, 60f);

                    frameCount60 = Time.frameCount;
                }

                if (periodCounter % 8 == 0) // Each 2 minutes
                {
                    _fps120 = Mathf.Clamp((Time.frameCount - frameCount120) / 120f, 0f, 60f);

                    frameCount120 = Time.frameCount;
                }

                yield return new WaitForSeconds(15f);
                periodCounter++;
            }
        }
    }
}
