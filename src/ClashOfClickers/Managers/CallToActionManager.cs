/*
 * Decides which alert badges appear on the game builder menu buttons (Shop, Prestige, Heroes,
 * Ship, Upgrades) and on single shop entries, using state read from the other singleton managers.
 * Init subscribes the handlers, sizes the per-index enable and seen arrays and computes the three
 * static call-to-action flags; it must run before any method that indexes those arrays. Handlers
 * re-check conditions, then set the builder buttons through NotificationBuilderMenu and raise this
 * class's own events so per-entry UI can query the IsXNotificationActive methods. A per-index
 * badge needs its enable flag set and its seen flag clear, and closing the shop page is what marks
 * entries seen.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace ClashOfClickers.Managers {
    /// <summary>
    /// Reached through the Singleton base, so other code reads the same enable and seen state and
    /// subscribes to the same events.
    /// </summary>
    public class CallToActionManager : TaldeNor.DesignPatterns.Singleton<CallToActionManager> {
        /// <summary>
        /// Raised with a gacha index whenever that gacha's enable or seen flag may have changed;
        /// subscribers then call IsGachaNotificationActive for the current value.
        /// </summary>
        public delegate void GachaNotificationStateChangedEventHandler(int gachaIndex);
        public event GachaNotificationStateChangedEventHandler OnGachaNotificationStateChanged;

        /// <summary>
        /// Raised with a gem index after EnableGemsNotification changes that entry.
        /// </summary>
        public delegate void GemsNotificationStateChangedEventHandler(int gemIndex);
        public event GemsNotificationStateChangedEventHandler OnGemsNotificationStateChanged;

        /// <summary>
        /// Raised with an item index after EnableItemNotification changes that entry.
        /// </summary>
        public delegate void ItemsNotificationStateChangedEventHandler(int itemIndex);
        public event ItemsNotificationStateChangedEventHandler OnItemsNotificationStateChanged;

        /// <summary>
        /// Carries the skill tree result computed by CheckMetaSkillsNotification, true when at
        /// least one buyable meta skill is unseen.
        /// </summary>
        public delegate void SkillTreeNotificationStateChangedEventHandler(bool notifEnabled);
        public event SkillTreeNotificationStateChangedEventHandler OnSkillTreeNotificationStateChanged;

        /// <summary>
        /// heroId is -1 when CheckHeroesNotification clears all heroes first;
        /// enableAscendNotifcation is true only for heroes that CanAscend.
        /// </summary>
        public delegate void HeroesNotificationStateChangedEventHandler(bool enabled, int heroId, bool enableAscendNotifcation);
        public event HeroesNotificationStateChangedEventHandler OnHeroesNotificationStateChange;

        /// <summary>
        /// True while any mission or the chest mission is complete; set only by
        /// CheckMissionCallToAction, and OnMissionsChange fires only when the value flips.
        /// </summary>
        public static bool C2AMissions { get; private set; }
        public static event Action OnMissionsChange;

        /// <summary>
        /// True while today's daily login reward can be claimed; OnDailyChange fires only on a
        /// flip.
        /// </summary>
        public static bool C2ADailyMission { get; private set; }
        public static event Action OnDailyChange;

        /// <summary>
        /// True while any leaderboard star can be claimed; OnAchievementsChange fires only on a
        /// flip.
        /// </summary>
        public static bool C2AAchievements { get; private set; }
        public static event Action OnAchievementsChange;

        /// <summary>
        /// One flag per gacha, sized from GetGachasCount when the Init methods run; true means the
        /// badge was switched on for that gacha.
        /// </summary>
        private bool[] _gachaNotificationEnable;
        /// <summary>
        /// Set when the shop page closes over an enabled gacha; while true, EnableGachaNotification
        /// refuses to switch that gacha back on.
        /// </summary>
        private bool[] _gachaNotificationSeen;

        /// <summary>
        /// Items pair of enable and seen flags, sized from GetShopItemsCount; follows the same seen
        /// rule as gachas.
        /// </summary>
        private bool[] _itemsNotificationEnable;
        private bool[] _itemsNotificationSeen;

        /// <summary>
        /// Gems pair of enable and seen flags, sized from GetShopGemsCount; follows the same seen
        /// rule as gachas.
        /// </summary>
        private bool[] _gemsNotificationEnable;
        private bool[] _gemsNotificationSeen;

        /// <summary>
        /// Indices below GetFirstMetaSkillAfterPowerUps start as true so
        /// CheckMetaSkillsNotification never counts them.
        /// </summary>
        private bool[] _metaSkillsNotificationSeen;

        /// <summary>
        /// Reset to false and recomputed on each CheckMetaSkillsNotification call.
        /// </summary>
        private bool _skillTreeNotificationEnable;

        /// <summary>
        /// Overwritten by every EnableHeroesNotification call, so it holds the ascend flag of the
        /// most recent call.
        /// </summary>
        private bool _heroAscendNotificationEnable;

        /// <summary>
        /// Each subscription removes the handler before adding it, so calling Init again leaves
        /// every handler attached once instead of twice.
        /// </summary>
        public void Init() {
            TaldeNor.DesignPatterns.Singleton<EconomyManager>.Instance.OnUpgradeDiscovery -= OnUpgradeDiscovery;
            TaldeNor.DesignPatterns.Singleton<EconomyManager>.Instance.OnUpgradeDiscovery += OnUpgradeDiscovery;

            TaldeNor.DesignPatterns.Singleton<EconomyManager>.Instance.OnUpgradeLevelUp -= OnUpgradeLevelUp;
            TaldeNor.DesignPatterns.Singleton<EconomyManager>.Instance.OnUpgradeLevelUp += OnUpgradeLevelUp;

            TaldeNor.DesignPatterns.Singleton<EconomyManager>.Instance.OnC1EconomyChange -= OnC1CurrencyEconomyChange;
            TaldeNor.DesignPatterns.Singleton<EconomyManager>.Instance.OnC1EconomyChange += OnC1CurrencyEconomyChange;

            TaldeNor.DesignPatterns.Singleton<EconomyManager>.Instance.OnC2EconomyChange -= OnC2CurrencyEconomyChange;
            TaldeNor.DesignPatterns.Singleton<EconomyManager>.Instance.OnC2EconomyChange += OnC2CurrencyEconomyChange;

            TaldeNor.DesignPatterns.Singleton<EconomyManager>.Instance.OnHCEconomyChange -= OnHardCurrencyEconomyChange;
            TaldeNor.DesignPatterns.Singleton<EconomyManager>.Instance.OnHCEconomyChange += OnHardCurrencyEconomyChange;

            TaldeNor.DesignPatterns.Singleton<EconomyManager>.Instance.OnPPEconomyChange -= OnPrestigePointsEconomyChange;
            TaldeNor.DesignPatterns.Singleton<EconomyManager>.Instance.OnPPEconomyChange += OnPrestigePointsEconomyChange;

            TaldeNor.DesignPatterns.Singleton<HeroesManager>.Instance.OnHeroAscended -= OnHeroesChange;
            TaldeNor.DesignPatterns.Singleton<HeroesManager>.Instance.OnHeroAscended += OnHeroesChange;

            TaldeNor.DesignPatterns.Singleton<GachaManager>.Instance.OnGachaAvailabilityChange -= OnGachaAvailabilityChangeHandler;
            TaldeNor.DesignPatterns.Singleton<GachaManager>.Instance.OnGachaAvailabilityChange += OnGachaAvailabilityChangeHandler;

            TaldeNor.DesignPatterns.Singleton<GachaManager>.Instance.OnGachaAffordabilityChange -= OnGachaAffordabilityChangeHandler;
            TaldeNor.DesignPatterns.Singleton<GachaManager>.Instance.OnGachaAffordabilityChange += OnGachaAffordabilityChangeHandler;

            TaldeNor.DesignPatterns.Singleton<GameBuilderManager>.Instance.OnCloseShopPage -= OnCloseShopPageHandler;
            TaldeNor.DesignPatterns.Singleton<GameBuilderManager>.Instance.OnCloseShopPage += OnCloseShopPageHandler;

            TaldeNor.DesignPatterns.Singleton<GameBuilderManager>.Instance.OnPrestige -= OnPrestigeHandler;
            TaldeNor.DesignPatterns.Singleton<GameBuilderManager>.Instance.OnPrestige += OnPrestigeHandler;

            TaldeNor.DesignPatterns.Singleton<TaldeNor.UI.ScreenManager>.Instance.OnScreenTransitionEnd -= OnScreenTransitionEnd;
            TaldeNor.DesignPatterns.Singleton<TaldeNor.UI.ScreenManager>.Instance.OnScreenTransitionEnd += OnScreenTransitionEnd;

            TaldeNor.DesignPatterns.Singleton<EconomyManager>.Instance.OnInventoryItemChanged -= OnInventoryItemChangedHandler;
            TaldeNor.DesignPatterns.Singleton<EconomyManager>.Instance.OnInventoryItemChanged += OnInventoryItemChangedHandler;

            TaldeNor.DesignPatterns.Singleton<GameBuilderManager>.Instance.OnOpenUpgradesMenu -= OnOpenUpgradesMenuHandler;
            TaldeNor.DesignPatterns.Singleton<GameBuilderManager>.Instance.OnOpenUpgradesMenu += OnOpenUpgradesMenuHandler;

            TaldeNor.DesignPatterns.Singleton<TaldeNor.UI.TutorialManager>.Instance.OnTutorialFinished -= OnTutorialFinished;
            TaldeNor.DesignPatterns.Singleton<TaldeNor.UI.TutorialManager>.Instance.OnTutorialFinished += OnTutorialFinished;

            EventManager.OnSpecialOfferChange -= OnSpecialOfferChangeHandler;
            EventManager.OnSpecialOfferChange += OnSpecialOfferChangeHandler;

            TaldeNor.DesignPatterns.Singleton<EconomyManager>.Instance.OnShipTryLevelUp -= OnShipLevelUp;
            TaldeNor.DesignPatterns.Singleton<EconomyManager>.Instance.OnShipTryLevelUp += OnShipLevelUp;

            TaldeNor.DesignPatterns.Singleton<MissionSystemManager>.Instance.OnMissionComplete -= OnMissionCompleteHandler;
            TaldeNor.DesignPatterns.Singleton<MissionSystemManager>.Instance.OnMissionComplete += OnMissionCompleteHandler;

            TaldeNor.DesignPatterns.Singleton<MissionSystemManager>.Instance.OnMissionReplaced -= OnMissionReplacedHandler;
            TaldeNor.DesignPatterns.Singleton<MissionSystemManager>.Instance.OnMissionReplaced += OnMissionReplacedHandler;

            TaldeNor.DesignPatterns.Singleton<MissionSystemManager>.Instance.ChestMission.OnStateChanged -= OnChestMissionStateChangedHandler;
            TaldeNor.DesignPatterns.Singleton<MissionSystemManager>.Instance.ChestMission.OnStateChanged += OnChestMissionStateChangedHandler;

            TaldeNor.DesignPatterns.Singleton<DailyLogin.DailyLoginManager>.Instance.OnNewDailyLoginDayBegan -= OnNewDailyLoginDayBeganHandler;
            TaldeNor.DesignPatterns.Singleton<DailyLogin.DailyLoginManager>.Instance.OnNewDailyLoginDayBegan += OnNewDailyLoginDayBeganHandler;

            TaldeNor.DesignPatterns.Singleton<DailyLogin.DailyLoginManager>.Instance.OnDailyLoginRewardClaimed -= OnDailyLoginRewardClaimedHandler;
            TaldeNor.DesignPatterns.Singleton<DailyLogin.DailyLoginManager>.Instance.OnDailyLoginRewardClaimed += OnDailyLoginRewardClaimedHandler;

            LeaderboardAchievementsManager.OnClaimableStarChange -= OnClaimableStarChangeHandler;
            LeaderboardAchievementsManager.OnClaimableStarChange += OnClaimableStarChangeHandler;

            // Reallocating the arrays drops every earlier enable and seen flag, so all per-index
            // badges start off after Init.
            InitGachaNotificationEnable();
            InitGachaNotificationSeen();
            InitItemsNotificationEnable();
            InitItemsNotificationSeen();
            InitGemsNotificationEnable();
            InitGemsNotificationSeen();
            InitMetaSkillsNotificationSeen();

            // The static flags start false, so their change events fire here only when a condition
            // already holds at startup.
            CheckMissionCallToAction();
            CheckDailyMissionCallToAction();
            CheckAchievementsCallToAction();
        }

        /// <summary>
        /// Only switches badges on, never off. A gacha with a cooldown that is available is forced
        /// on and its seen flag cleared, so it shows again even after being seen. A paid gacha is
        /// switched on only while affordable and unseen. Example: paid gacha 2 is affordable with
        /// seen[2] true, so it is skipped until the affordability handler clears seen[2]. A gacha
        /// that meets both tests raises its event twice.
        /// </summary>
        public void CheckGachaNotification() {
            // The bound is read live from GetGachasCount while the arrays keep their Init size, so
            // the two counts have to agree.
            for (int i = 0; i < TaldeNor.DesignPatterns.Singleton<EconomyManager>.Instance.GetGachasCount(); i++) {
                /** Check if the gacha has cooldown and is available. It sets the building button of the shop as active */
                if (TaldeNor.DesignPatterns.Singleton<GachaManager>.Instance.HasCooldown(i) && TaldeNor.DesignPatterns.Singleton<GachaManager>.Instance.IsGachaAvailable(i)) {
                    TaldeNor.DesignPatterns.Singleton<GameBuilderManager>.Instance.NotificationBuilderMenu(UserManager.BuilderButtonType.Shop, true);
                    _gachaNotificationEnable[i] = true;
                    _gachaNotificationSeen[i] = false;
                    NotifyGachaStateChanged(i);
                }

                /** It doesn't has cooldown -> it's a paid gacha */
                if (!TaldeNor.DesignPatterns.Singleton<GachaManager>.Instance.IsFreeGacha(i)) {
                    /** Check if it can be bought and if it isn't seen yet */
                    if (TaldeNor.DesignPatterns.Singleton<GachaManager>.Instance.CanBuyGacha(i) && !_gachaNotificationSeen[i]) {
                        TaldeNor.DesignPatterns.Singleton<GameBuilderManager>.Instance.NotificationBuilderMenu(UserManager.BuilderButtonType.Shop, true);
                        _gachaNotificationEnable[i] = true;
                        NotifyGachaStateChanged(i);
                    }
                }
            }
        }

        /// <summary>
        /// Switching off always goes through; switching on goes through only while the entry is
        /// unseen. Example: with seen[1] true, EnableGachaNotification(1, true) changes nothing and
        /// raises no event. When it goes through, the Shop builder button is set to the same value.
        /// </summary>
        public void EnableGachaNotification(int gachaIndex, bool enabled) {
            if (enabled == false || _gachaNotificationSeen[gachaIndex] == false) {
                TaldeNor.DesignPatterns.Singleton<GameBuilderManager>.Instance.NotificationBuilderMenu(UserManager.BuilderButtonType.Shop, enabled);
                _gachaNotificationEnable[gachaIndex] = enabled;
                NotifyGachaStateChanged(gachaIndex);
            }
        }

        /**
         * It has respect to the gems (for the meta boost durations) notification.
         */
        public void EnableItemNotification(int itemsIndex, bool enabled) {
            // Same rule as the gacha version, applied to the items arrays and the items event.
            if (enabled == false || _itemsNotificationSeen[itemsIndex] == false) {
                TaldeNor.DesignPatterns.Singleton<GameBuilderManager>.Instance.NotificationBuilderMenu(UserManager.BuilderButtonType.Shop, enabled);
                _itemsNotificationEnable[itemsIndex] = enabled;
                NotifyItemsStateChanged(itemsIndex);
            }
        }

        /// <summary>
        /// Same rule as the gacha version, applied to the gems arrays and the gems event.
        /// </summary>
        public void EnableGemsNotification(int gemsIndex, bool enabled) {
            if (enabled == false || _gemsNotificationSeen[gemsIndex] == false) {
                TaldeNor.DesignPatterns.Singleton<GameBuilderManager>.Instance.NotificationBuilderMenu(UserManager.BuilderButtonType.Shop, enabled);
                _gemsNotificationEnable[gemsIndex] = enabled;
                NotifyGemsStateChanged(gemsIndex);
            }
        }

        /// <summary>
        /// The Ragnarok check runs first so that EnableSkillTreeNotification sees the updated
        /// IsRagnarokNotificationEnabled when it decides whether it may switch the Prestige button
        /// off.
        /// </summary>
        public void CheckPanelPrestigeNotifications() {
            CheckRagnarokNotification();
            CheckMetaSkillsNotification();
        }

        /// <summary>
        /// Scans meta skills from the first one after the power-ups. The loop condition stops at
        /// the first skill that can be bought and is unseen, and the flag stays false when none
        /// qualifies.
        /// </summary>
        private void CheckMetaSkillsNotification() {
            _skillTreeNotificationEnable = false;
            /** Check if it has available meta skills */
            for (int i = TaldeNor.DesignPatterns.Singleton<MetaSkillManager>.Instance.GetFirstMetaSkillAfterPowerUps(); i < TaldeNor.DesignPatterns.Singleton<EconomyManager>.Instance.GetMetaSkillsCount() && !_skillTreeNotificationEnable; i++) {
                /** If it can be bought and is not seen, enable the skill tree notification */
                if (TaldeNor.DesignPatterns.Singleton<MetaSkillManager>.Instance.CanBuyMetaSkill(i)) {
                    if (_metaSkillsNotificationSeen[i] == false) {
                        _skillTreeNotificationEnable = true;
                    }
                }
            }

            EnableSkillTreeNotification(_skillTreeNotificationEnable);
        }

        /// <summary>
        /// Switching on always reaches the Prestige button. Switching off is skipped while the
        /// Ragnarok notification is on, so clearing the skill tree badge leaves a pending prestige
        /// badge in place. The skill tree event is raised either way.
        /// </summary>
        private void EnableSkillTreeNotification(bool enabled) {
            if (enabled || TaldeNor.DesignPatterns.Singleton<UserManager>.Instance.IsRagnarokNotificationEnabled == false) {
                TaldeNor.DesignPatterns.Singleton<GameBuilderManager>.Instance.NotificationBuilderMenu(UserManager.BuilderButtonType.Prestige, enabled);
            }

            NotifySkillTreeStateChanged(enabled);
        }

        /// <summary>
        /// Sticky: once IsRagnarokNotificationEnabled is true, every call re-lights the Prestige
        /// button until InitRagnarokNotification clears it on prestige. It first turns on when
        /// prestige is recommended and StageTries is at least 2. Example: at StageTries 1 nothing
        /// happens, and at 2 the badge appears.
        /// </summary>
        private void CheckRagnarokNotification() {
            /** Check after the gacha configuration so that the priority is well set */
            if (TaldeNor.DesignPatterns.Singleton<UserManager>.Instance.IsRagnarokNotificationEnabled || (TaldeNor.DesignPatterns.Singleton<PrestigeManager>.Instance.IsPrestigeRecommended() && TaldeNor.DesignPatterns.Singleton<UserManager>.Instance.StageTries >= 2)) {
                TaldeNor.DesignPatterns.Singleton<UserManager>.Instance.IsRagnarokNotificationEnabled = true;
                TaldeNor.DesignPatterns.Singleton<GameBuilderManager>.Instance.NotificationBuilderMenu(UserManager.BuilderButtonType.Prestige, true);
            }
        }

        /// <summary>
        /// Called from OnPrestigeHandler so that after a prestige the recommendation and stage
        /// tries test has to pass again.
        /// </summary>
        private void InitRagnarokNotification() {
            TaldeNor.DesignPatterns.Singleton<UserManager>.Instance.IsRagnarokNotificationEnabled = false;
        }

        /// <summary>
        /// Clears the Heroes button and raises the event with heroId -1, then walks every ally
        /// hero. An unseen hero switches the badge on with the ascend flag false, and a hero that
        /// CanAscend switches it on with the flag true. Because each call overwrites
        /// _heroAscendNotificationEnable, IsHeroAscendNotificationActive afterwards reports the
        /// flag of the last call made in this loop.
        /// </summary>
        public void CheckHeroesNotification() {
            EnableHeroesNotification(false, -1, false);
            Dictionary<int, Documents.User.HeroData>.Enumerator heroDataEnumerator = TaldeNor.DesignPatterns.Singleton<UserManager>.Instance.GetAllyHeroDataEnumerator();
            while (heroDataEnumerator.MoveNext()) {
                KeyValuePair<int, Documents.User.HeroData> heroDataPair = heroDataEnumerator.Current;
                int heroId = heroDataPair.Key;
                ClashOfClickers.Documents.User.HeroData heroData = heroDataEnumerator.Current.Value;
                if (heroData.Seen == false) {
                    EnableHeroesNotification(true, heroId, false);
                }

                /** If we can ascend */
                if (heroData != null && TaldeNor.DesignPatterns.Singleton<HeroesManager>.Instance.CanAscend(heroData)) {
                    EnableHeroesNotification(true, heroId, true);
                }
            }
        }

        /// <summary>
        /// Sets the Heroes builder button to enabled on each call, including the clearing call with
        /// heroId -1.
        /// </summary>
        public void EnableHeroesNotification(bool enabled, int heroId, bool enableAscendNotifcation = false) {
            TaldeNor.DesignPatterns.Singleton<GameBuilderManager>.Instance.NotificationBuilderMenu(UserManager.BuilderButtonType.Heroes, enabled);
            _heroAscendNotificationEnable = enableAscendNotifcation;
            NotifyHeroesStateChanged(enabled, heroId, enableAscendNotifcation);
        }

        /// <summary>
        /// Any hero ascension triggers a full rescan of all ally heroes.
        /// </summary>
        private void OnHeroesChange(object sender, EventArgs e) {
            CheckHeroesNotification();
        }

        /// <summary>
        /// Active needs both flags, so marking an entry seen hides it without clearing its enable
        /// flag.
        /// </summary>
        public bool IsGachaNotificationActive(int gachaIndex) {
            return _gachaNotificationEnable[gachaIndex] && !_gachaNotificationSeen[gachaIndex];
        }

        public bool IsGemsNotificationActive(int gemIndex) {
            return _gemsNotificationEnable[gemIndex] && !_gemsNotificationSeen[gemIndex];
        }

        public bool IsItemsNotificationActive(int itemIndex) {
            return _itemsNotificationEnable[itemIndex] && !_itemsNotificationSeen[itemIndex];
        }

        public bool IsSkillTreeNotificationActive() {
            return _skillTreeNotificationEnable;
        }

        public bool IsHeroAscendNotificationActive() {
            return _heroAscendNotificationEnable;
        }

        /// <summary>
        /// Only switches the Shop button on; this method never switches it off.
        /// </summary>
        public void CheckPackInShopNotification() {
            if (TaldeNor.DesignPatterns.Singleton<UserManager>.Instance.ShouldShowAlertOfPackInShop) {
                TaldeNor.DesignPatterns.Singleton<GameBuilderManager>.Instance.NotificationBuilderMenu(UserManager.BuilderButtonType.Shop, true);
            }
        }

        private void OnUpgradeLevelUp(int upgradeIndex, int levelUpsCount) {

        }

        /// <summary>
        /// Any discovery lights the Upgrades button; OnC1CurrencyEconomyChange later sets it from
        /// CheckIfCanBuyNewUpgrade.
        /// </summary>
        private void OnUpgradeDiscovery() {
            TaldeNor.DesignPatterns.Singleton<GameBuilderManager>.Instance.NotificationBuilderMenu(UserManager.BuilderButtonType.Upgrades, true);
        }

        /// <summary>
        /// On each change, both the Ship and Upgrades buttons are recomputed and can go on or off.
        /// Ship is lit only when the ship can level up and an upgrade is allowed at the player's
        /// RecordStage.
        /// </summary>
        private void OnC1CurrencyEconomyChange(object sender, EventArgs e) {
            TaldeNor.DesignPatterns.Singleton<GameBuilderManager>.Instance.NotificationBuilderMenu(
                UserManager.BuilderButtonType.Ship, TaldeNor.DesignPatterns.Singleton<EconomyManager>.Instance.CanShipLevelUp() &&
                TaldeNor.DesignPatterns.Singleton<EconomyManager>.Instance.CanUpgradeShipAtStage(TaldeNor.DesignPatterns.Singleton<UserManager>.Instance.RecordStage));
            TaldeNor.DesignPatterns.Singleton<GameBuilderManager>.Instance.NotificationBuilderMenu(UserManager.BuilderButtonType.Upgrades, TaldeNor.DesignPatterns.Singleton<EconomyManager>.Instance.CheckIfCanBuyNewUpgrade());
        }

        /// <summary>
        /// Hero badges are rechecked when this currency changes, as well as on inventory changes
        /// and ascensions.
        /// </summary>
        private void OnC2CurrencyEconomyChange(object sender, EventArgs e) {
            CheckHeroesNotification();
        }

        private void OnHardCurrencyEconomyChange(object sender, EventArgs e) {
        }

        /// <summary>
        /// Prestige point changes re-run only the meta skill check, not the Ragnarok check.
        /// </summary>
        private void OnPrestigePointsEconomyChange(object sender, EventArgs e) {
            CheckMetaSkillsNotification();
        }

        /// <summary>
        /// Applies the new availability to this gacha, then CheckGachaNotification may switch other
        /// gachas on, or this one again if it has a cooldown and is available.
        /// </summary>
        private void OnGachaAvailabilityChangeHandler(object sender, ClashOfClickers.Event.GachaAvailabilityChangeEventArgs e) {
            EnableGachaNotification(e.GachaInd, e.IsAvailable);

            CheckGachaNotification();
        }

        /// <summary>
        /// When a gacha becomes unaffordable its seen flag is cleared, so the next time it becomes
        /// affordable the badge shows again. Example: seen[0] true; unaffordable sets seen[0] false
        /// and disables it; later affordable passes EnableGachaNotification because seen[0] is
        /// false.
        /// </summary>
        private void OnGachaAffordabilityChangeHandler(object sender, ClashOfClickers.Event.GachaAvailabilityChangeEventArgs e) {
            if (e.IsAvailable == false)
                _gachaNotificationSeen[e.GachaInd] = false;

            EnableGachaNotification(e.GachaInd, e.IsAvailable);

            CheckGachaNotification();
        }

        /// <summary>
        /// Only a successful level-up re-evaluates the Ship button; a failed try leaves it as it
        /// was.
        /// </summary>
        private void OnShipLevelUp(bool leveledUp) {
            if (leveledUp == true) {
                TaldeNor.DesignPatterns.Singleton<GameBuilderManager>.Instance.NotificationBuilderMenu(UserManager.BuilderButtonType.Ship, TaldeNor.DesignPatterns.Singleton<EconomyManager>.Instance.CanShipLevelUp() &&
                    TaldeNor.DesignPatterns.Singleton<EconomyManager>.Instance.CanUpgradeShipAtStage(TaldeNor.DesignPatterns.Singleton<UserManager>.Instance.RecordStage));
            }
        }

        private void OnMissionCompleteHandler(ClashOfClickers.MissionSystem.Mission mission) {
            CheckMissionCallToAction();
        }

        private void OnMissionReplacedHandler(ClashOfClickers.MissionSystem.Mission replacedMission, ClashOfClickers.MissionSystem.Mission newMission) {
            CheckMissionCallToAction();
        }

        private void OnChestMissionStateChangedHandler() {
            CheckMissionCallToAction();
        }

        /// <summary>
        /// Keeps the previous value so OnMissionsChange fires only on a transition, not on every
        /// mission event.
        /// </summary>
        private void CheckMissionCallToAction() {
            bool currState = C2AMissions;
            C2AMissions = TaldeNor.DesignPatterns.Singleton<MissionSystemManager>.Instance.IsAnyMissionCompleted ||
                          TaldeNor.DesignPatterns.Singleton<MissionSystemManager>.Instance.ChestMission.MissionComplete;

            if (currState != C2AMissions)
                OnMissionsChange?.Invoke();
        }

        private void OnNewDailyLoginDayBeganHandler() {
            CheckDailyMissionCallToAction();
        }

        private void OnDailyLoginRewardClaimedHandler(OfferingManager.RewardInfo rewardInfo) {
            CheckDailyMissionCallToAction();
        }

        /// <summary>
        /// Same transition-only rule, driven by the daily login new day and reward claimed events.
        /// </summary>
        private void CheckDailyMissionCallToAction() {
            bool currState = C2ADailyMission;
            C2ADailyMission = TaldeNor.DesignPatterns.Singleton<DailyLogin.DailyLoginManager>.Instance.IsCurrentDailyLoginRewardClaimable();

            if (currState != C2ADailyMission)
                OnDailyChange?.Invoke();
        }

        private void OnClaimableStarChangeHandler() {
            CheckAchievementsCallToAction();
        }

        /// <summary>
        /// Same transition-only rule, driven by the claimable star event.
        /// </summary>
        private void CheckAchievementsCallToAction() {
            bool currState = C2AAchievements;
            C2AAchievements = TaldeNor.DesignPatterns.Singleton<LeaderboardAchievementsManager>.Instance.CanClaimAnyStar();

            if (currState != C2AAchievements)
                OnAchievementsChange?.Invoke();
        }

        /// <summary>
        /// The length comes from GetGachasCount at the time of the call, so re-running this after
        /// the gacha count changes resizes the array.
        /// </summary>
        private void InitGachaNotificationEnable() {
            _gachaNotificationEnable = new bool[TaldeNor.DesignPatterns.Singleton<EconomyManager>.Instance.GetGachasCount()];
            for (int i = 0; i < _gachaNotificationEnable.Length; i++) {
                _gachaNotificationEnable[i] = false;
            }
        }

        /// <summary>
        /// Called right after InitGachaNotificationEnable in each caller, so both gacha arrays
        /// share a length.
        /// </summary>
        private void InitGachaNotificationSeen() {
            _gachaNotificationSeen = new bool[TaldeNor.DesignPatterns.Singleton<EconomyManager>.Instance.GetGachasCount()];
            for (int i = 0; i < _gachaNotificationSeen.Length; i++) {
                _gachaNotificationSeen[i] = false;
            }

        }

        /// <summary>
        /// Sized from GetShopItemsCount; OnCloseShopPageHandler loops over the same count.
        /// </summary>
        private void InitItemsNotificationEnable() {
            _itemsNotificationEnable = new bool[TaldeNor.DesignPatterns.Singleton<EconomyManager>.Instance.GetShopItemsCount()];
            for (int i = 0; i < _itemsNotificationEnable.Length; i++) {
                _itemsNotificationEnable[i] = false;
            }
        }

        private void InitItemsNotificationSeen() {
            _itemsNotificationSeen = new bool[TaldeNor.DesignPatterns.Singleton<EconomyManager>.Instance.GetShopItemsCount()];
            for (int i = 0; i < _itemsNotificationSeen.Length; i++) {
                _itemsNotificationSeen[i] = false;
            }
        }

        /// <summary>
        /// Sized from GetShopGemsCount; OnCloseShopPageHandler loops over the same count.
        /// </summary>
        private void InitGemsNotificationEnable() {
            _gemsNotificationEnable = new bool[TaldeNor.DesignPatterns.Singleton<EconomyManager>.Instance.GetShopGemsCount()];
            for (int i = 0; i < _gemsNotificationEnable.Length; i++) {
                _gemsNotificationEnable[i] = false;
            }
        }

        private void InitGemsNotificationSeen() {
            _gemsNotificationSeen = new bool[TaldeNor.DesignPatterns.Singleton<EconomyManager>.Instance.GetShopGemsCount()];
            for (int i = 0; i < _gemsNotificationSeen.Length; i++) {
                _gemsNotificationSeen[i] = false;
            }

        }

        /// <summary>
        /// Example: if GetFirstMetaSkillAfterPowerUps returns 3, indices 0 to 2 are true and the
        /// rest are false.
        /// </summary>
        private void InitMetaSkillsNotificationSeen() {
            _metaSkillsNotificationSeen = new bool[TaldeNor.DesignPatterns.Singleton<EconomyManager>.Instance.GetMetaSkillsCount()];
            for (int i = 0; i < _metaSkillsNotificationSeen.Length; i++) {
                /** First, it will be those related to Powers, they are not being shown in the notif panel, so we mark them as seen already */
                if (i < TaldeNor.DesignPatterns.Singleton<MetaSkillManager>.Instance.GetFirstMetaSkillAfterPowerUps()) {
                    _metaSkillsNotificationSeen[i] = true;
                } else {
                    _metaSkillsNotificationSeen[i] = false;
                }
            }
        }

        /**
         * Deactivates the notification for the gacha that is being seen
         */
        private void OnCloseShopPageHandler() {
            // Switches the Shop button off first; CheckGachaNotification below can switch it back
            // on.
            TaldeNor.DesignPatterns.Singleton<GameBuilderManager>.Instance.NotificationBuilderMenu(UserManager.BuilderButtonType.Shop, false);
            // Each gacha that was shown is marked seen before CheckGachaNotification runs, so a
            // paid gacha does not reappear at once. Only gachas with a cooldown that are available
            // are re-lit, because that branch clears seen.
            for (int i = 0; i < TaldeNor.DesignPatterns.Singleton<EconomyManager>.Instance.GetGachasCount(); i++) {
                if (_gachaNotificationEnable[i] && !_gachaNotificationSeen[i]) {
                    _gachaNotificationSeen[i] = true;
                    // seen[i] is already true here, so this call gets through only because enabled
                    // is false, and it clears the enable flag and raises the event.
                    EnableGachaNotification(i, false);
                }
            }

            CheckGachaNotification();

            /** Update seen items */
            for (int i = 0; i < TaldeNor.DesignPatterns.Singleton<EconomyManager>.Instance.GetShopItemsCount(); i++) {
                if (_itemsNotificationEnable[i] && !_itemsNotificationSeen[i]) {
                    _itemsNotificationSeen[i] = true;
                }
            }

            /** Update seen gems */
            for (int i = 0; i < TaldeNor.DesignPatterns.Singleton<EconomyManager>.Instance.GetShopGemsCount(); i++) {
                if (_gemsNotificationEnable[i] && !_gemsNotificationSeen[i]) {
                    _gemsNotificationSeen[i] = true;
                }
            }
        }

        /**
         * We do this when the player prestiges to reset all the gacha notifications
         */
        private void OnPrestigeHandler(object sender, EventArgs e) {
            InitGachaNotificationEnable();
            InitGachaNotificationSeen();
            CheckGachaNotification();

            InitRagnarokNotification();
        }

        /**
        * We do this when the player finishes the tutorial, to render gacha notifications
        */
        private void OnTutorialFinished(TaldeNor.UI.TutorialTimeline tutorial) {
            // Resets gacha state when the finished tutorial is named FINAL or when the prestige
            // tutorial progress is already at End.
            if (tutorial.Name == ClashOfClickers.Documents.User.TutorialState.FINAL.ToString() ||
                TaldeNor.DesignPatterns.Singleton<UserManager>.Instance.TutorialProgress.Prestige == ClashOfClickers.Documents.User.TutorialProgressClass.PrestigeProgress.End) {
                InitGachaNotificationEnable();
                InitGachaNotificationSeen();
                CheckGachaNotification();
            }
        }

        /**
         * Finally to signal the special offer notification we use the panel shop.
         */
        private void OnSpecialOfferChangeHandler(object sender, EventArgs e) {
            // A running offer lights the Shop button. With no offer the button goes off, and only
            // the gacha conditions are rechecked to decide whether it comes back on.
            if (TaldeNor.DesignPatterns.Singleton<EventManager>.Instance.RunningOffer != null) {
                TaldeNor.DesignPatterns.Singleton<GameBuilderManager>.Instance.NotificationBuilderMenu(UserManager.BuilderButtonType.Shop, true);
            } else {
                TaldeNor.DesignPatterns.Singleton<GameBuilderManager>.Instance.NotificationBuilderMenu(UserManager.BuilderButtonType.Shop, false);
                CheckGachaNotification();
            }
        }

        private void OnInventoryItemChangedHandler(object sender, System.EventArgs e) {
            CheckHeroesNotification();
        }

        /**
         * Invoked when the player opens the game builder upgrades menu.
         */
        private void OnOpenUpgradesMenuHandler() {
            // Marks discovered upgrades as visited inside EconomyManager; the Upgrades builder
            // button is not changed here.
            TaldeNor.DesignPatterns.Singleton<EconomyManager>.Instance.SetAllDiscoveredUpgradesAsVisited();
        }

        /**
         * Invoked when any UI screen transition ends
         */
        private void OnScreenTransitionEnd(TaldeNor.UI.ScreenController screenController, bool isTransitionIn) {
            if (!isTransitionIn) {
            }
        }

        /// <summary>
        /// The null check skips the call when nothing is subscribed, which would otherwise throw a
        /// NullReferenceException.
        /// </summary>
        private void NotifyGachaStateChanged(int gachaIndex) {
            if (OnGachaNotificationStateChanged != null)
                OnGachaNotificationStateChanged(gachaIndex);
        }

        private void NotifyGemsStateChanged(int gemIndex) {
            if (OnGemsNotificationStateChanged != null)
                OnGemsNotificationStateChanged(gemIndex);
        }

        private void NotifyItemsStateChanged(int itemIndex) {
            if (OnItemsNotificationStateChanged != null)
                OnItemsNotificationStateChanged(itemIndex);
        }

        private void NotifySkillTreeStateChanged(bool enabled) {
            if (OnSkillTreeNotificationStateChanged != null)
                OnSkillTreeNotificationStateChanged(enabled);
        }

        private void NotifyHeroesStateChanged(bool enabled, int heroId, bool enableAscendNotification) {
            if (OnHeroesNotificationStateChange != null)
                OnHeroesNotificationStateChange(enabled, heroId, enableAscendNotification);
        }
    }
}
