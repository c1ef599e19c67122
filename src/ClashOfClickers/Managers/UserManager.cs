/*
 * Keeps the player's whole saved profile in one `User` object and exposes its fields to the rest
 * of the game, mostly as thin property wrappers. `Init` loads the profile, pads its lists and
 * builds a hero order list. `InitPostDocumentLoad` and `InitPostManagersLoad` run later, once
 * economy data exists. Every change happens in memory until `SavePlayerData` serializes the `User`
 * to JSON, encrypts it and writes it to PlayerPrefs. `HeroSortData` entries mirror the ally hero
 * dictionary and are kept ordered by rank, then level, then id. Currency, item and hero changes
 * are clamped or reported to analytics as they happen.
 */
#region Using Clauses
using ClashOfClickers.DailyLogin;
using ClashOfClickers.Documents;
using ClashOfClickers.MissionSystem;
using TaldeNor.DesignPatterns;
using TaldeNor.Utils;
using PluginsTemplate.Managers;
using System;
using System.Collections.Generic;
using UnityEngine;
#endregion

namespace ClashOfClickers.Managers
{
    /// <summary>
    /// Singleton MonoBehaviour. Most members read `_userData` without a null check, so `Init` (or
    /// at least `LoadPlayerData`) must have run before any property is touched.
    /// </summary>
    public class UserManager : Singleton<UserManager>
    {
        /// <summary>
        /// Lightweight handle holding only a hero id. Equality and hash use the id alone. Ordering
        /// is read live from `UserManager.Instance`, so each id must still be present in the ally
        /// hero dictionary whenever a list of these is sorted.
        /// </summary>
        public class HeroSortData : IEquatable<HeroSortData>, IComparable<HeroSortData>
        {
            public int Id;
            public HeroSortData()
            {
            }
            public override bool Equals(object obj)
            {
                if (obj == null) return false;
                HeroSortData hs = obj as HeroSortData;
                if (hs == null) return false;
                else return Equals(hs);
            }

            public override int GetHashCode()
            {
                // The id is the hash, which matches `Equals` comparing ids only; two handles with
                // the same id collide and compare equal.
                return Id;
            }

            public bool Equals(HeroSortData other)
            {
                if (other == null) return false;
                return (this.Id.Equals(other.Id));
            }

            public int CompareTo(HeroSortData other)
            {
                // Both lookups go through the singleton. An id missing from `AllyHeroes` yields
                // null here and the field accesses below would throw.
                User.HeroData thisHeroData = UserManager.Instance.GetAllyHeroDataById(this.Id);
                User.HeroData otherHeroData = UserManager.Instance.GetAllyHeroDataById(other.Id);

                // Ascending order by rank, then level, then id. For example, rank 2 level 5 sorts
                // before rank 3 level 1, and two rank 3 level 4 heroes fall back to id order.
                // `SortHeroSortedList` reverses the operands to get descending order.
                if (thisHeroData.Rank == otherHeroData.Rank)
                {
                    if (thisHeroData.Level == otherHeroData.Level)
                        return this.Id.CompareTo(otherHeroData.Id);
                    else
                        return thisHeroData.Level.CompareTo(otherHeroData.Level);
                }
                else
                    return thisHeroData.Rank.CompareTo(otherHeroData.Rank);
            }
        }

        #region PlayerPrefsVariables
        /// <summary>
        /// Key handed to `StringEncryption` on both save and load; a save can only be decrypted
        /// with the same key it was written with.
        /// </summary>
        private const string PlayerPrefsKey = "<player-prefs-encryption-key>";
        /// <summary>
        /// PlayerPrefs entry under which the encrypted JSON profile is stored and read.
        /// </summary>
        private const string PlayerPrefsUserData = "ud";
        #endregion

        #region Private variables

        /// <summary>
        /// Root of all persisted state; it is the only object `SavePlayerData` serializes. It is
        /// replaced wholesale by `LoadPlayerData` and `ResetUserData`.
        /// </summary>
        private User _userData;

        /// <summary>
        /// Set once `InitPostDocumentLoad` finishes; exposed read-only through
        /// `InitPostDocumentLoadDone`.
        /// </summary>
        private bool _initPostDocumentLoadDone = false;

        /// <summary>
        /// These four UI flag arrays are fields of the manager, not of `User`, so they are never
        /// written to the save and start from their lazy defaults each run.
        /// </summary>
        private bool[] _allowBuildings;
        private bool[] _allowBuilderMenu;
        private bool[] _allowFremiumBar;
        private bool[] _notificationUpgradeMenu;

        /// <summary>
        /// Ordered copy of the ally hero ids. It is created only by `InitHeroSortedList`, so
        /// `AddHero`, `RemoveHero` and the sort methods need `Init` to have run first.
        /// </summary>
        private List<HeroSortData> _heroSortDataList;

        #endregion

        #region Public properties (User)

        /// <summary>
        /// Gets or sets the strength. Units inside the castle, mainly 
        /// </summary>
        /// <value>The strength.</value>
        public int Strength
        {
            // Setter is private; outside code changes strength only through `SetUnit` or
            // `IncreaseUnit`, which clamp it at zero.
            get { return _userData.Strength; }
            private set { _userData.Strength = value; }
        }

        public int Stage
        {
            get { return _userData.Stage; }
            private set { _userData.Stage = value; }
        }

        public int LastTempleStage
        {
            get { return _userData.LastTempleStage; }
            set { _userData.LastTempleStage = value; }
        }

        public int StageTries
        {
            get { return _userData.StageTries; }
            private set { _userData.StageTries = value; }
        }

        public int Victories
        {
            get { return _userData.Victories; }
            private set { _userData.Victories = value; }
        }

        public int Loses
        {
            get { return _userData.Loses; }
            private set { _userData.Loses = value; }
        }

        public CocDouble Resource1
        {
            get { return _userData.Resource1; }
        }

        public CocDouble Resource2
        {
            get { return _userData.Resource2; }
        }

        public CocDouble Resource3Hard
        {
            get { return _userData.Resource3Hard; }
        }

        public int NumPrestigeDone
        {
            get { return _userData.NumPrestigeDone; }
            set { _userData.NumPrestigeDone = value; }
        }

        public CocDouble PrestigePoints
        {
            get { return _userData.PrestigePoints; }
        }

        public CocDouble LifetimePrestigePoints
        {
            get { return _userData.LifetimePrestigePoints; }
        }

        public CocDouble Resource2Total
        {
            get { return _userData.Resource2Total; }
        }

        public CocDouble PreviousResource2Total
        {
            get { return _userData.PreviousResource2Total; }
        }


        public CocDouble BackPrestigeResource1
        {
            get { return _userData.BackPrestigeResource1; }
        }

        public CocDouble BackPrestigeResource2
        {
            get { return _userData.BackPrestigeResource2; }
        }


        public CocDouble RecordPrestigeResource1
        {
            get { return _userData.Status.RecordPrestigeResource1; }
        }

        public CocDouble RecordPrestigeResource2
        {
            get { return _userData.Status.RecordPrestigeResource2; }
        }


        public int RecordStage
        {
            get { return _userData.Status.RecordStage; }
        }

        public int RecordShip
        {
            get { return _userData.Status.RecordShip; }
            set { _userData.Status.RecordShip = value; }
        }

        public int UnitAAmount
        {
            get { return _userData.UnitAAmount; }
            private set { _userData.UnitAAmount = value; }
        }

        public int UnitBAmount
        {
            get { return _userData.UnitBAmount; }
            private set { _userData.UnitBAmount = value; }
        }

        public int UnitCAmount
        {
            get { return _userData.UnitCAmount; }
            private set { _userData.UnitCAmount = value; }
        }

        public float UnitAWeight
        {
            get { return _userData.UnitAWeight; }
            private set { _userData.UnitAWeight = value; }
        }

        public float UnitBWeight
        {
            get { return _userData.UnitBWeight; }
            private set { _userData.UnitBWeight = value; }
        }

        public float UnitCWeight
        {
            get { return _userData.UnitCWeight; }
            private set { _userData.UnitCWeight = value; }
        }

        public int TotalUnits
        {
            // Computed on each read from the three unit counts; it is not stored in the profile.
            get { return (_userData.UnitAAmount + _userData.UnitBAmount + _userData.UnitCAmount); }
        }

        public float TotalUnitsWeight
        {
            get { return _userData.TotalUnitsWeight; }
            private set { _userData.TotalUnitsWeight = value; }
        }

        public User.DataShip Ship
        {
            get { return _userData.Ship; }
            set { _userData.Ship = value; }
        }

        public User.DataUpgradeResources UpgradeResources
        {
            get { return _userData.UpgradeResources; }
            set { _userData.UpgradeResources = value; }
        }

        public System.DateTime InstallDate
        {
            get { return _userData.InstallDate; }
        }
        
        public System.DateTime LastBuilderSessionDate
        {
            get { return _userData.LastBuilderSessionDate; }
            set { _userData.LastBuilderSessionDate = value; }
        }

        public User.UserCrowStats CrowStats
        {
            get { return _userData.CrowStats; }
        }

        public User.TutorialState CurrentTutorial
        {
            get { return _userData.CurrentTutorial; }
            set { _userData.CurrentTutorial = value; }
        }

        public User.TutorialProgressClass TutorialProgress
        {
            get { return _userData.TutorialProgress; }
        }

        public bool IsRewardPending
        {
            // True as soon as any id sits in `PendingRewards`; the list itself is exposed below
            // and can be edited directly.
            get { return _userData.PendingRewards.Count > 0; }
        }

        public bool PendingNewRarityPopup
        {
            get { return _userData.PendingNewRarityPopup; }
            set { _userData.PendingNewRarityPopup = value; }
        }

        public List<int> PendingRewards
        {
            get { return _userData.PendingRewards; }
        }

        public double MinutesOffline
        {
            get { return _userData.MinutesOffline; }
            set { _userData.MinutesOffline = value; }
        }

        public bool[] AllowBuildings
        {
            get
            {
                // Lazily created with all three entries true the first time it is read.
                if (_allowBuildings == null)
                {
                    _allowBuildings = new bool[3] { true, true, true };
                }
                return _allowBuildings;
            }

            set
            {
                // Copies into the existing array instead of replacing it, so references handed out
                // earlier see the new values. `Array.CopyTo` throws if `value` is longer than the
                // current array, and leaves trailing entries unchanged if it is shorter.
                value.CopyTo(AllowBuildings, 0);
            }
        }

        public bool[] AllowBuilderMenu
        {
            get
            {
                if (_allowBuilderMenu == null)
                {
                    // Five entries, which matches the five `BuilderButtonType` values; all default
                    // to true.
                    _allowBuilderMenu = new bool[5] { true, true, true, true, true };
                }
                return _allowBuilderMenu;
            }

            set
            {
                // Same copy semantics as `AllowBuildings`: the target keeps its length of five.
                value.CopyTo(AllowBuilderMenu, 0);
            }
        }

        public bool[] AllowFremiumBar
        {
            get
            {
                if (_allowFremiumBar == null)
                {
                    _allowFremiumBar = new bool[3] { true, true, true };
                }

                return _allowFremiumBar;
            }

            set
            {
                // Unlike `AllowBuildings`, this replaces the array reference. Setting null makes
                // the next read recreate the all-true default.
                _allowFremiumBar = value;
            }
        }

        public bool[] NotificationBuilderMenu
        {
            get
            {
                if (_notificationUpgradeMenu == null)
                {
                    // Defaults to five false entries, one per builder button.
                    _notificationUpgradeMenu = new bool[5];
                }
                return _notificationUpgradeMenu;
            }
            set
            {
                _notificationUpgradeMenu = value;
            }
        }

        public bool IsRagnarokNotificationEnabled
        {
            get
            {
                return _userData.IsRagnarokNotificationEnabled;
            }
            set
            {
                _userData.IsRagnarokNotificationEnabled = value;
            }
        }

        public int UnitLevel
        {
            get { return _userData.UnitLevel; }
        }

        public int TotalBattles
        {
            get { return _userData.TotalBattles; }
            set { _userData.TotalBattles = value; }
        }

        public List<User.PendingMerchantOfferingData> PendingMerchantOfferings
        {
            get { return _userData.PendingMerchantOfferings; }
            set { _userData.PendingMerchantOfferings = value; }
        }

        public DateTime? LastTimeMerchantRefreshed
        {
            get { return _userData.LastTimeMerchantRefreshed; }
            set { _userData.LastTimeMerchantRefreshed = value; }
        }

        public bool ShouldShowAlertOfPackInShop
        {
            get { return _userData.ShouldShowAlertOfPackInShop; }
            set { _userData.ShouldShowAlertOfPackInShop = value; }
        }

        public int GetPendingMerchantOffering(int offeringId)
        {
            // Linear search returning the index of the first offering with a matching
            // `OfferingId`, or -1 when none matches or the list is empty.
            for (int i = 0; i < PendingMerchantOfferings.Count; i++)
            {
                if (PendingMerchantOfferings[i].OfferingId == offeringId)
                {
                    return i;
                }
            }

            return -1;
        }

        public void RemovePendingMerchantOffering(int index)
        {
            // Out-of-range indices are ignored, so feeding it the -1 from
            // `GetPendingMerchantOffering` removes nothing.
            if (index >= 0 && index < PendingMerchantOfferings.Count)
            {
                PendingMerchantOfferings.RemoveAt(index);
            }
        }

        #endregion

        #region Public properties (User - Player's Heroes)

        public int HeroIdCounter
        {
            // Next id `AddHero` will hand out; it only ever increases, so ids are not reused after
            // `RemoveHero`.
            get { return _userData.HeroIdCounter; }
        }

        public int IdunApples
        {
            get { return _userData.IdunApples; }
        }

        public int LifePotionS
        {
            get { return _userData.LifePotionS; }
        }

        public int LifePotionM
        {
            get { return _userData.LifePotionM; }
        }

        public int TotalUsedApples
        {
            get { return _userData.TotalUsedApples; }
            set { _userData.TotalUsedApples = value; }
        }

        public int TotalUsedLifePotionS
        {
            get { return _userData.TotalUsedLifePotionS; }
            set { _userData.TotalUsedLifePotionS = value; }
        }

        public int TotalUsedLifePotionM
        {
            get { return _userData.TotalUsedLifePotionM; }
            set { _userData.TotalUsedLifePotionM = value; }
        }

        public bool InitPostDocumentLoadDone
        {
            get { return _initPostDocumentLoadDone; }
        }

        public DateTime IdunApplesTime
        {
            get { return _userData.IdunApplesTime; }
            set { _userData.IdunApplesTime = value; }
        }

        public int[] IdsDeckPlayerHeroes
        {
            // Deck slot array of hero ids; slots holding -1 count as empty in
            // `GetAllyHeroesInDeckCount`.
            get { return _userData.IndsDeckPlayerHeroes; }
            set { _userData.IndsDeckPlayerHeroes = value; }
        }

        public DateTime[] GemsExtraGemsNextEvent
        {
            get { return _userData.GemsExtraGemsNextEvent; }
            set { _userData.GemsExtraGemsNextEvent = value; }
        }

        public bool[] GemsExtraGemsFisrtEventDateSet
        {
            get { return _userData.GemsExtraGemsFirstEventDateSet; }
            set { _userData.GemsExtraGemsFirstEventDateSet = value; }
        }

        
        public DateTime[] ItemsExtraItemsNextEvent
        {
            get { return _userData.ItemsExtraItemsNextEvent; }
            set { _userData.ItemsExtraItemsNextEvent = value; }
        }

        public bool[] ItemsExtraItemsFisrtEventDateSet
        {
            get { return _userData.ItemsExtraItemsFirstEventDateSet; }
            set { _userData.ItemsExtraItemsFirstEventDateSet = value; }
        }

        public List<int> MetaSkillState
        {
            get { return _userData.MetaSkillState; }
        }

        public bool SoundOn
        {
            get { return _userData.SoundOn; }
            set { _userData.SoundOn = value; }
        }

        public bool MusicOn
        {
            get { return _userData.MusicOn; }
            set { _userData.MusicOn = value; }
        }

        public bool NotificationOn
        {
            get { return _userData.NotificationOn; }
            set { _userData.NotificationOn = value; }
        }

        public Languages Language
        {
            get { return _userData.Language; }
            set { _userData.Language = value; }
        }

        /// <summary>
        /// Not persisted. `Awake` sets it true; while false, `SavePlayerData` writes nothing unless
        /// called with `forceSave`.
        /// </summary>
        public bool ActiveSave { get; set; }

        public long NumberTaps
        {
            get { return _userData.NumberTaps; }
            set { _userData.NumberTaps = value; }
        }

        public int NumberCrowsTapped
        {
            get { return _userData.NumberCrowsTapped; }
            set { _userData.NumberCrowsTapped = value; }
        }

        public DateTime FirstPlayDate
        {
            get { return _userData.FirstPlayDate; }
            set { _userData.FirstPlayDate = value; }
        }

        public DateTime PopUpRateLastShown
        {
            get { return _userData.PopUpRateLastShown; }
            set { _userData.PopUpRateLastShown = value; }
        }

        public int CurrentNumSessionsFirstDay
        {
            get { return _userData.CurrentNumSessionsFirstDay; }
            set { _userData.CurrentNumSessionsFirstDay = value; }
        }

        public bool RatePostponed
        {
            get { return _userData.RatePostponed; }
            set { _userData.RatePostponed = value; }
        }

        public bool RateCompleted
        {
            get { return _userData.RateCompleted; }
            set { _userData.RateCompleted = value; }
        }

        public int NumberTimesPopUpRateShown
        {
            get { return _userData.NumberTimesPopUpRateShown; }
            set { _userData.NumberTimesPopUpRateShown = value; }
        }

        public int LastAddedHeroId 
        {
            get { return _userData.LastAddedHeroId; }
        }

        public int LastUpgradedHeroId
        {
            get { return _userData.LastUpgradedHeroId; }
            set { _userData.LastUpgradedHeroId = value; }
        }

        public IList<HeroSortData> SortedHeroList 
        {
            // Read-only wrapper over the live list, so callers see later sorts and additions but
            // cannot reorder it themselves.
            get { return _heroSortDataList.AsReadOnly(); }
        }

        public List<User.Notifications> SerializedNotifications
        {
            get { return _userData.SerializedNotifications; }
            set { _userData.SerializedNotifications = value; }
        }

        #endregion

        #region Public properties (Mission System -> Depreciated)

        public List<MissionStatistics> PlayerMissionStatisctics 
        {
            get
            {
                // Lazily creates an empty list for profiles whose JSON had no statistics.
                if (_userData.PlayerMissionStatistics == null)
                {
                    _userData.PlayerMissionStatistics = new List<MissionStatistics>();
                }

                return _userData.PlayerMissionStatistics;
            }

            set { _userData.PlayerMissionStatistics = value; }
        }

        public Mission.PersistenceData[] CurrentMissions
        {
            get { return _userData.CurrentMissions; }
            set { _userData.CurrentMissions = value; }
        }

        public Mission.State[] TutorialMissionsState
        {
            get { return _userData.TutorialMissionsState; }
            set { _userData.TutorialMissionsState = value; }
        }

        public ChestMission.PersistenceData ChestMission
        {
            get
            {
                // The profile stores the chest mission as a one-slot array; both accessors create
                // it on demand and work only on slot 0.
                if (_userData.ChestMission == null)
                {
                    _userData.ChestMission = new ChestMission.PersistenceData[1];
                }

                return _userData.ChestMission[0];
            }

            set
            {
                if (_userData.ChestMission == null)
                {
                    _userData.ChestMission = new ChestMission.PersistenceData[1];
                }

                _userData.ChestMission[0] = value;
            }
        }

        #endregion

        #region Boss Stuff
        
        public List<User.HeroData> EnemyHeroes
        {
            get { return _userData.EnemyHeroes; }
            set { _userData.EnemyHeroes = value; }
        }

        public int SessionsSinceTutorialFinished
        {
            get { return _userData.SessionsSinceTutorialFinished; }
            private set { _userData.SessionsSinceTutorialFinished = value; }
        }

        #endregion

        #region Totem

        public int CurrentTotemIndex
        {
            get { return _userData.CurrentTotemIndex; }
            set { _userData.CurrentTotemIndex = value;  }
        }

        public List<int> TotemIndexesUsed
        {
            get { return _userData.TotemIndexesUsed; }
            set { _userData.TotemIndexesUsed = value;  }
        }
        
        public List<int> AchievementStars
        {
            get { return _userData.AchievementStars; }
        }

        #endregion

        #region Booster
        public User.SpecialOffers SpecialOffersStatus
        {
            get { return _userData.SpecialOffersStatus; }
        }

        public User.BoostersData BoostersStatus
        {
            get { return _userData.BoostersStatus; }
        }

        

        #endregion

        public int FreeGachaSaved
        {
            get { return _userData.FreeGachaSaved; }
        }

        #region DailyLogin

        public DateTime? DailyLoginNextDayDate
        {
            get { return _userData.DailyLoginUserData.DailyLoginNextDayDate; }
            set { _userData.DailyLoginUserData.DailyLoginNextDayDate = value; }
        }

        public int LastDailyLoginRewardClaimed
        {
            get { return _userData.DailyLoginUserData.LastDailyLoginRewardClaimed; }
            set { _userData.DailyLoginUserData.LastDailyLoginRewardClaimed = value; }
        }

        public DailyLoginManager.RewardState DailyLoginRewardState
        {
            get { return _userData.DailyLoginUserData.DailyLoginRewardState; }
            set { _userData.DailyLoginUserData.DailyLoginRewardState = value; }
        }

        public List<DailyLoginUserData.HeroReward> DailyLoginHeroRewards
        {
            get { return _userData.DailyLoginUserData.HeroRewards; }
        }

        public int DailyLoginCycle 
        {
            get { return _userData.DailyLoginUserData.Cycle; }
            set { _userData.DailyLoginUserData.Cycle = value; }
        }

        public Dictionary<int, int> DailyLoginClaimedDaysRegister
        {
            get { return _userData.DailyLoginClaimedDaysRegister; }
        }

        #endregion

        public enum LifePotionType
        {
            SMALL,
            MEDIUM
        }

        public enum BuilderButtonType
        {
            Prestige,
            Upgrades,
            Ship,
            Heroes,
            Shop
        }

        #region Awake (Singleton)
        protected override void Awake()
        {
            // Base `Singleton` setup runs first so `Instance` is assigned before anything below
            // uses it.
            base.Awake();

			ActiveSave = true;

			// Removing before adding keeps exactly one subscription even if `Awake` runs more than
			// once on this instance.
			Loading.OnAllLoaded -= OnAllLoadedHandler;
			Loading.OnAllLoaded += OnAllLoadedHandler;
		}
        #endregion

        #region Initialization

        private void Start()
        {
            
        }


        public void Init()
        {
            // Load must come first. The padding below writes into `_userData`, and
            // `InitHeroSortedList` enumerates its ally heroes.
            LoadPlayerData();

            // add completed free tutorials until we have new list
            while (_userData.TutorialProgress.CompletedFreeTutorials.Count < Enum.GetValues(typeof(Tutorial.PotionTutorialTrigger)).Length)
            {
                // Pads the completed-flag list up to the number of
                // `Tutorial.PotionTutorialTrigger` values, so profiles saved before new triggers
                // existed can be indexed by any trigger. Existing entries are kept as they are.
                _userData.TutorialProgress.CompletedFreeTutorials.Add(false);
            }

            // Ensures at least 10 achievement star slots, each new one starting at 0.
            while (_userData.AchievementStars.Count < 10)
            {
                _userData.AchievementStars.Add(0);
            }

            InitHeroSortedList();

            // Saves immediately so the padded profile, or a freshly created default one, is on
            // disk.
            SavePlayerData();
        }

        /// <summary>
        /// Depends on `EconomyManager` data, so it runs after documents load and after `Init`. The
        /// three checks pad profile lists to the current document counts.
        /// </summary>
        public void InitPostDocumentLoad()
        {
            CheckUpgradesData();
            CheckGachaState();
            CheckMetaSkillState();

            // Offline time must be added before `LastBuilderSessionDate` is reset. Reversing these
            // two lines would measure almost zero minutes offline. Minutes accumulate on top of
            // any not yet consumed.
            MinutesOffline += GetOfflineMinutes();
            LastBuilderSessionDate = TimeUtil.Instance.Now();

            _initPostDocumentLoadDone = true;
        }

        public void InitPostManagersLoad()
        {
            CheckAllyHeroesData();
        }

        private void CheckUpgradesData()
        {
            // New entries continue numbering from the current count. For example, with 5 stored
            // and `NumberUpgradeResources` at 8, entries with indices 5, 6 and 7 are appended.
            // Existing entries are never trimmed.
            int index = _userData.UpgradeResources.DataUpgradeResourcesList.Count;
            while (_userData.UpgradeResources.DataUpgradeResourcesList.Count < GlobalConstants.NumberUpgradeResources)
            {
                _userData.UpgradeResources.DataUpgradeResourcesList.Add(new User.DataSingleUpgradeResources(index, 0, 0, 0, false, false));
                index++;
            }
        }

        private void CheckAllyHeroesData()
        {
        }

        private void CheckGachaState()
        {
            // Both gacha lists are padded to the gacha count from `EconomyManager`, with a default
            // `DateTime` and zero shots, so `GetGachaLastUse` and `GetGachaNumShots` can index any
            // gacha.
            while (_userData.GachaLastUseDates.Count < EconomyManager.Instance.GetGachasCount())
            {
                _userData.GachaLastUseDates.Add(new DateTime());
            }

            while (_userData.GachaNumShots.Count < EconomyManager.Instance.GetGachasCount())
            {
                _userData.GachaNumShots.Add(0);
            }
        }

        private void CheckMetaSkillState()
        {
            while (_userData.MetaSkillState.Count < EconomyManager.Instance.GetMetaSkillsCount())
            {
                // Each new skill starts at -1, which `GetMetaSkillUserLevel` turns into level 0.
                _userData.MetaSkillState.Add (-1);
            }
        }


        #endregion

        #region Save data


        /// <summary>
        /// Saves the player data.
        /// </summary>
        public void SavePlayerData(bool forceSave=false)
        {
            // With `ActiveSave` false, only an explicit `forceSave` gets through.
            if (!ActiveSave && !forceSave)
            {
                return;
            }

            try
            {
                // A missing profile is replaced by a default one before serializing, so a save
                // call never writes an empty entry.
                if (_userData == null)
                {
                    _userData = User.GetNewDefaultUser();
                }

                // The profile is serialized to JSON, then encrypted with `PlayerPrefsKey`.
                // `LoadPlayerData` undoes these steps in reverse order with the same key.
                string jsonString = JSON.Serialize(_userData, false, false);
                jsonString = StringEncryption.Encrypt(jsonString, PlayerPrefsKey);

                #region PlayerPrefs saving System

                PlayerPrefs.SetString(PlayerPrefsUserData, jsonString);
                // Forces PlayerPrefs to disk now rather than waiting for Unity to flush it. Any
                // exception in serialization, encryption or storage is caught and dropped, so a
                // failed save leaves the previous stored value.
                PlayerPrefs.Save();

                #endregion
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The app going to the background or quitting from the builder ends the builder session, as
        /// going to a fight does (offline minutes count from now), and saves the profile.
        /// </summary>
        private void OnApplicationPause(bool paused)
        {
            // Only the pause transition matters; resuming does nothing here.
            if (paused) OnApplicationQuit();
        }

        private void OnApplicationQuit()
        {
            // Nothing is stamped or saved when the builder manager is absent or stopped.
            if (GameBuilderManager.Instance == null || GameBuilderManager.Instance.State == GameBuilderManager.GameBuilderState.Stopped) return;
            LastBuilderSessionDate = TimeUtil.Instance.Now();
            SavePlayerData();
        }

        #endregion

        #region Public Methods (Data management (User & Player's Heroes data))


        /// <summary>
        /// Adds heroes to the data base, with the given rank
        /// </summary>
        /// <param name="heroType"></param>
        public List<int> AddHero(PoolManager.HeroType heroType, int rank, int count = 1, bool sortHeroList = true, int level=1)
        {
            // A count below 1 returns null rather than an empty list; callers that take the result
            // must allow for that.
            if (count < 1) return null;

            List<int> newHeroes = new List<int>();
            //Adds new heroes, with incremental id
            for (int i = 0; i < count; i++)
            {
                User.HeroData hero = new User.HeroData();
                // Ids come from `HeroIdCounter`, so a batch of 3 starting at 10 produces ids 10,
                // 11 and 12, and the counter ends at 13.
                hero.Id = _userData.HeroIdCounter;
                newHeroes.Add(hero.Id);
                _userData.HeroIdCounter++;

                hero.Type = heroType;
                hero.Rank = rank;                
                hero.ExperiencePoints = 0;
                // New heroes start with `Hp` 1 and both life dates at the current time.
                hero.Hp = 1;
                hero.DeadDate = TimeUtil.Instance.Now();
                hero.AddLifeDate = TimeUtil.Instance.Now();
                hero.Level = level;
                hero.NumBattlesBeforeDead = 0;

                // `Dictionary.Add` throws on a duplicate key, so `HeroIdCounter` must stay above
                // every stored hero id.
                _userData.AllyHeroes.Add(hero.Id, hero);
                _userData.LastAddedHeroId = hero.Id;
                AddHeroToSortedList(hero.Id);
            }

            // Passing false lets a caller add several batches and sort once with
            // `SortHeroSortedList`. Until then, the new entries sit unsorted at the end of the
            // list.
            if (sortHeroList)
                SortHeroSortedList();
            return newHeroes;
        }


        public void RemoveHero(int heroId)
        {
            // Removing an id that is not in the dictionary is a no-op; the sorted list is then
            // scanned for the same id.
            _userData.AllyHeroes.Remove(heroId);
            RemoveHeroFromSortedList(heroId);
            SortHeroSortedList(); //now not really necessary but a hero somewhere may reference this list and this will prevet errors
        }


        /// <summary>
        /// Iterates until we count a number equal to the number of elements in the PoolManager.HeroType Enumerator.
        /// </summary>
        /// <returns><c>true</c>, if all hero types were found, <c>false</c> otherwise.</returns>
        public bool CheckIfPlayerHasAllHeroTypes()
        {
            List<int> typeOfHeroesFound = new List<int>();

            // The target is the number of `PoolManager.HeroType` names. The loop stops as soon as
            // that many distinct types have been seen.
            int numHeroTypes = Enum.GetNames(typeof(PoolManager.HeroType)).Length;

            foreach (KeyValuePair<int, User.HeroData> it in _userData.AllyHeroes)
            {
                if (!typeOfHeroesFound.Contains((int)it.Value.Type))
                    typeOfHeroesFound.Add((int)it.Value.Type);
                if (typeOfHeroesFound.Count == numHeroTypes) return true;
            }

            // Reached when the player has no heroes or is missing at least one type.
            return false;
        }


        /// <summary>
        /// Gets the ally heroes data enumerator. This can be used to iterate over all the ally heroes (in a foreach loop)
        /// </summary>
        /// <returns>The ally heroes data enumerator.</returns>
        public Dictionary<int, User.HeroData>.Enumerator GetAllyHeroDataEnumerator()
        {
            return _userData.AllyHeroes.GetEnumerator();
        }

        public List<HeroSortData>.Enumerator GetHeroSortedListEnumerator()
        {
            return _heroSortDataList.GetEnumerator();
        }
                
        /// <summary>
        /// Gets the ally hero data for the hero with id "heroId". This is the data saved in persistence, for manipulation, not the one that the hero holds at runtime.
        /// </summary>
        /// <returns>The ally hero data by identifier. "null" if not found.</returns>
        /// <param name="heroId">Hero identifier.</param>
        public User.HeroData GetAllyHeroDataById(int heroId)
        {
            // Returns the same object stored in the profile, so changes made through it persist on
            // the next save.
            User.HeroData data;
            if (_userData.AllyHeroes.TryGetValue(heroId, out data))
                return data;
            else
                return null;
        }

		public int GetAllyHeroDataCount()
		{
			return _userData.AllyHeroes.Count;
		}
        

        public int GetAllyHeroesInDeckCount()
        {
            int allyHeroesInDeck = 0;

            for (int i = 0; i < IdsDeckPlayerHeroes.Length; i++)
            {
                // -1 marks an empty deck slot; every other value counts as a hero.
                if (IdsDeckPlayerHeroes[i] != -1)
                    allyHeroesInDeck++;
            }

            return allyHeroesInDeck;
        }

        public void SetAllyHeroHp(int heroId, float value)
        {
            // The id must exist in the ally dictionary; a null lookup result makes the next line
            // throw.
            User.HeroData allyHero = GetAllyHeroDataById(heroId);

            // Death data is recorded only on the step from alive to an HP of zero or less, so
            // repeated zero writes keep the first death time and the rank and level held then.
            if (allyHero.IsAlive && value <= 0f)
            {
                allyHero.DeadDate = TimeUtil.Instance.Now();
                allyHero.RankWhenDied = allyHero.Rank;
                allyHero.LevelWhenDied = allyHero.Level;
            }

            allyHero.Hp = value;
        }
        
        #endregion

        #region Enemy heroes

        public void AddEnemyHeroes(int[] enemyHeroData)
        {
            // Level and rank tables come from the document for the current `Stage`.
            // `enemyHeroData` supplies only the hero types, one per slot.
            DocEnemyHeroes enemyHeroesConfig = EconomyManager.Instance.GetDocEnemyHeroes(UserManager.Instance.Stage);
            // The previous enemy list is cleared, so each call fully replaces it.
            _userData.EnemyHeroes.Clear();

            for (int i = 0; i < enemyHeroData.Length; i++)
            {
                _userData.EnemyHeroes.Add(new User.HeroData());
                _userData.EnemyHeroes[i].Type = (PoolManager.HeroType)enemyHeroData[i];
                // Levels are indexed directly by slot, so the document's `Level` array must be at
                // least as long as `enemyHeroData`.
                _userData.EnemyHeroes[i].Level = enemyHeroesConfig.Level[i];
                // Rank indices are clamped to the last entry. With `Ranks` of length 2 and 4
                // enemies, slots 2 and 3 reuse `Ranks[1]`.
                _userData.EnemyHeroes[i].Rank = enemyHeroesConfig.Ranks[Mathf.Clamp(i, 0, enemyHeroesConfig.Ranks.Length - 1)];
                _userData.EnemyHeroes[i].Hp = 1;
            }
        }

        public User.HeroData GetEnemyHeroDataById(int id)
        {
            // `id` is a position in the enemy list, not a hero id.
            return _userData.EnemyHeroes[id];
        }

        #endregion

        #region GachaData

        public DateTime GetGachaLastUse(int gachaIndex)
        {
            // Index by gacha position; `CheckGachaState` guarantees an entry exists for each gacha
            // known to `EconomyManager`.
            return _userData.GachaLastUseDates[gachaIndex];
        }

        public void SetGachaLastUse(int gachaIndex, DateTime lastUseDate)
        {
            _userData.GachaLastUseDates[gachaIndex] = lastUseDate;
        }

        public int GetGachaNumShots(int gachaIndex)
        {
            return _userData.GachaNumShots[gachaIndex];
        }

        public void SetGachaNumShots(int gachaIndex, int numShots)
        {
            _userData.GachaNumShots[gachaIndex] = numShots;
        }

        #endregion

        #region FreeGacha
		public void SetNewFreeGacha()
		{
			// A negative stored count is lifted to 0 before the increment, so the result is always
			// at least 1.
			if (_userData.FreeGachaSaved < 0)
			{
				_userData.FreeGachaSaved = 0;
			}

			_userData.FreeGachaSaved++;
		}

		public void RemoveFreeGacha()
		{
			// Decrements first and clamps at zero, so removing from 0 leaves 0 rather than -1.
			if ((--_userData.FreeGachaSaved) < 0)
			{
				_userData.FreeGachaSaved = 0;
			}
		}
        #endregion

        #region Public Methods (User data)

		public bool ArquetypeAffinity(GameBuilderManager.BuildingType arq1, GameBuilderManager.BuildingType arq2)
		{
			// True only for the ordered pairs (A,C), (B,A) and (C,B), which form a cycle. Swapping
			// the arguments or passing equal types gives false.
			return (arq1 == GameBuilderManager.BuildingType.A && arq2 == GameBuilderManager.BuildingType.C)
			|| (arq1 == GameBuilderManager.BuildingType.B && arq2 == GameBuilderManager.BuildingType.A)
			|| (arq1 == GameBuilderManager.BuildingType.C && arq2 == GameBuilderManager.BuildingType.B);
		}

		public bool ArquetypeAffinity(Fighter.FighterArquetype arq1, Fighter.FighterArquetype arq2)
		{
			// The same cycle as the building overload, applied to fighter archetypes.
			return (arq1 == Fighter.FighterArquetype.A && arq2 == Fighter.FighterArquetype.C)
			|| (arq1 == Fighter.FighterArquetype.B && arq2 == Fighter.FighterArquetype.A)
			|| (arq1 == Fighter.FighterArquetype.C && arq2 == Fighter.FighterArquetype.B);
		}

        public bool HasUnits()
        {
            return (UnitAAmount > 0 || UnitBAmount > 0 || UnitCAmount > 0);
        }

        public void ResetUnits()
        {
            // Clears all three counts, strength and total weight together. Per-type weights are
            // kept.
            UnitAAmount = UnitBAmount = UnitCAmount = 0;
            Strength = 0;

            TotalUnitsWeight = 0;
        }

		/// <summary>
		/// Lastly we want it to modify our variables.
		/// </summary>
		/// <param name="buildingType">Building type.</param>
		/// <param name="amount">Amount.</param>
		/// <param name="strengthInc">How much does the building weight.</param>
		public void IncreaseUnit(GameBuilderManager.BuildingType buildingType, int amount, int strengthInc)
		{
            // Strength changes first and is clamped at zero whatever the building type. A type not
            // matched below changes only strength.
            UserManager.Instance.IncreaseStrength(strengthInc);

            switch (buildingType)
            {
                case GameBuilderManager.BuildingType.A:
                    // `amount` may be negative. Each count is floored at zero: 3 plus -5 leaves 0.
                    UserManager.Instance.UnitAAmount += amount;
                    if (UserManager.Instance.UnitAAmount < 0)
                    {
                        UserManager.Instance.UnitAAmount = 0;
                    }
                    break;

                case GameBuilderManager.BuildingType.B:
                    UserManager.Instance.UnitBAmount += amount;
                    if (UserManager.Instance.UnitBAmount < 0)
                    {
                        UserManager.Instance.UnitBAmount = 0;
                    }
                    break;

                case GameBuilderManager.BuildingType.C:
                    UserManager.Instance.UnitCAmount += amount;
                    if (UserManager.Instance.UnitCAmount < 0)
                    {
                        UserManager.Instance.UnitCAmount = 0;
                    }
                    break;
            }
		}

		public void SetUnit(GameBuilderManager.BuildingType buildingType, int amount, int strengthInc)
        {
            // Unlike `IncreaseUnit`, this sets strength and the chosen count to absolute values,
            // with negatives stored as 0.
            UserManager.Instance.SetStrength(strengthInc);

            switch (buildingType)
            {
                case GameBuilderManager.BuildingType.A:
                    UserManager.Instance.UnitAAmount = amount;
                    if (UserManager.Instance.UnitAAmount < 0)
                    {
                        UserManager.Instance.UnitAAmount = 0;
                    }
                    break;

                case GameBuilderManager.BuildingType.B:
                    UserManager.Instance.UnitBAmount = amount;
                    if (UserManager.Instance.UnitBAmount < 0)
                    {
                        UserManager.Instance.UnitBAmount = 0;
                    }
                    break;

                case GameBuilderManager.BuildingType.C:
                    UserManager.Instance.UnitCAmount = amount;
                    if (UserManager.Instance.UnitCAmount < 0)
                    {
                        UserManager.Instance.UnitCAmount = 0;
                    }
                    break;
            }
        }

        public void SetUnitAWeight(float weight)
        {
			UserManager.Instance.UnitAWeight = weight;
        }

        public void SetUnitBWeight(float weight)
        {
			UserManager.Instance.UnitBWeight = weight;
        }

        public void SetUnitCWeight(float weight)
        {
			UserManager.Instance.UnitCWeight = weight;
        }

        /// <summary>
        /// Sets the total units weight.
        /// </summary>
        /// <param name="unitsAmount">ONLY the amount of allier units GAINED (get + or -) this is weird but trust me.</param>
        /// <param name="weight">Weight.</param>
        public void ModifyTotalUnitsWeight(int unitsAmount, float weight)
        {
            // The change is the signed unit delta times the weight. Losing 4 units of weight 1.5
            // subtracts 6, and the total never goes below 0.
            UserManager.Instance.TotalUnitsWeight += unitsAmount * weight;

            if (UserManager.Instance.TotalUnitsWeight < 0)
            {
                UserManager.Instance.TotalUnitsWeight = 0;
            }
        }

		/// <summary>
		/// Modifies the resource 1.
		/// </summary>
		/// <param name="resource">Resource.</param>
		public void ModifyResource1(CocDouble resource)
		{
			// Adds a signed amount; a result below zero is stored as 0. No analytics event is sent
			// for this resource.
			_userData.Resource1 += resource;

			if (_userData.Resource1 < 0)
			{
				_userData.Resource1 = 0;
			}
		}

		public void ResetResource1()
		{
			_userData.Resource1 = 0;
		}


		public void ModifyResource2(CocDouble resource, string source = null)
		{
			// Same clamp as `ModifyResource1`. Analytics fire only when a `source` is given,
			// reporting the delta and the new balance under "C2".
			_userData.Resource2 += resource;

			if (_userData.Resource2 < 0)
			{
				_userData.Resource2 = 0;
			}

			if (source != null)
			{
				AnalyticsManager.Instance.SendEventBalanceCurrency(!resource.IsNegative, source, "C2", resource.ToString(), _userData.Resource2.ToString());
			}
		}
			
		public void ResetResource2()
		{
			_userData.Resource2 = 0;
		}


		public void ModifyResource3Hard(CocDouble resource, string source = null)
		{
			// Clamped at zero like the others. Unlike `ModifyResource2`, the analytics event is
			// sent on every call, even with a null `source`.
			_userData.Resource3Hard += resource;

			if (_userData.Resource3Hard < 0)
			{
				_userData.Resource3Hard = 0;
			}

			AnalyticsManager.Instance.SendEventBalanceCurrency(!resource.IsNegative, source, "HC", resource.ToString(),
				_userData.Resource3Hard.ToString());
		}

		public void ModifyPrestigePoints(CocDouble resource)
		{
			// Clamped at zero. Lifetime points are tracked separately by
			// `ModifyLifetimePrestigePoints`, which has no clamp.
			_userData.PrestigePoints += resource;

            if (_userData.PrestigePoints < 0)
            {
                _userData.PrestigePoints = 0;
            }
		}

        public void ModifyLifetimePrestigePoints(CocDouble resource)
        {
            _userData.LifetimePrestigePoints += resource;
        }


        public void ModifyResource2Total(CocDouble resource)
		{
			_userData.Resource2Total += resource;
		}

		public void SetPreviousResource2Total(CocDouble resource)
		{
			_userData.PreviousResource2Total = resource;
		}
			

		public void ModifyBackPrestigeResource1(CocDouble resource)
		{
			// After adding, the all-time record is raised if this running total passes it. Records
			// are never lowered, and `ResetBackPrestigeResource1` leaves the record untouched.
			_userData.BackPrestigeResource1 += resource;

			if (_userData.BackPrestigeResource1 > _userData.Status.RecordPrestigeResource1)
			{
				_userData.Status.RecordPrestigeResource1 = _userData.BackPrestigeResource1;
			}
		}

		public void ResetBackPrestigeResource1()
		{
			_userData.BackPrestigeResource1 = 0;
		}


		public void ModifyBackPrestigeResource2(CocDouble resource)
		{
			// Same record-tracking rule as `ModifyBackPrestigeResource1`, for the second resource.
			_userData.BackPrestigeResource2 += resource;

			if (_userData.BackPrestigeResource2 > _userData.Status.RecordPrestigeResource2)
			{
				_userData.Status.RecordPrestigeResource2 = _userData.BackPrestigeResource2;
			}
		}

		public void ResetBackPrestigeResource2()
		{
			_userData.BackPrestigeResource2 = 0;
		}

        public void UpdateWinBattle()
        {
            // Advances the stage before counting the victory.
            IncreaseStage();
            IncreaseVictory();
        }

        public void IncreaseStage()
        {
            Stage++;
            // Each stage change resets the try counter to zero.
            StageTries = 0;
            // A new-rarity popup is flagged only when the stage passes the previous record, so
            // replaying old stages never triggers it.
            if (Stage > _userData.Status.RecordStage)
            {
                if (EconomyManager.Instance.IsNewRarityUnlockedAtStage(Stage))
                    PendingNewRarityPopup = true;
                
                _userData.Status.RecordStage = Stage;
            }
        }

        public void SetStage(int newStage)
        {
            // Sets the stage directly and may raise `RecordStage`, but never flags the new-rarity
            // popup the way `IncreaseStage` does.
            Stage = newStage;
            StageTries = 0;
            if (Stage > _userData.Status.RecordStage)
            {
                _userData.Status.RecordStage = Stage;
            }
        }

        public void IncreaseStageTries()
        {
            StageTries++;
        }

        public void IncreaseVictory()
        {
            Victories++;
        }
        
        public void IncreaseLoses()
        {
            Loses++;
        }

        public void SetVictory(int numVictories)
        {
            Victories = numVictories;
        }

        #region Private methods 

        private void SetStrength(int strength)
        {
            UserManager.Instance.Strength = strength;

            // Negative or zero results are stored as 0, so strength never goes negative.
            if (UserManager.Instance.Strength <= 0)
            {
                UserManager.Instance.Strength = 0;
            }
        }

		private void IncreaseStrength(int strength)
        {
            UserManager.Instance.Strength += strength;

            if (UserManager.Instance.Strength <= 0)
            {
                UserManager.Instance.Strength = 0;
            }
        }

        /// <summary>
        /// Calculates the units weight.
        /// </summary>
        public void CalculateUnitsWeight()
        {
            // Recomputes all three unit weights from the current enemy composition. Run it again
            // whenever enemy amounts change.
            UserManager.Instance.SetUnitAWeight(CalculateUnitWeight(GameBuilderManager.BuildingType.A));
            UserManager.Instance.SetUnitBWeight(CalculateUnitWeight(GameBuilderManager.BuildingType.B));
            UserManager.Instance.SetUnitCWeight(CalculateUnitWeight(GameBuilderManager.BuildingType.C));
        }

        private float CalculateUnitWeight(GameBuilderManager.BuildingType type)
        {
            // Total enemy units
            float EnemyA = EconomyManager.Instance.EnemyAAmount;
            float EnemyB = EconomyManager.Instance.EnemyBAmount; 
            float EnemyC = EconomyManager.Instance.EnemyCAmount;

            // Total
            float EnemyTotalUnits = EnemyA + EnemyB + EnemyC;

			float arquetypeIRate = 0;
			float arquetypeIiRate = 0;
			float arquetypeIiiRate = 0;

			// Each rate is that enemy type's share of all enemy units, so the three rates sum to
			// 1.
			arquetypeIRate = (EnemyA / EnemyTotalUnits);
			arquetypeIiRate = (EnemyB / EnemyTotalUnits);
			arquetypeIiiRate = (EnemyC / EnemyTotalUnits);

			// The weight is an affinity average weighted by the enemy mix. With enemies A=2, B=1,
			// C=1 the rates are 0.5, 0.25 and 0.25, and the result is 0.5·aff(type,A) +
			// 0.25·aff(type,B) + 0.25·aff(type,C).
			var result = 
				(arquetypeIRate * GameBuilderManager.Instance.GetAffinityPercentage(type, GameBuilderManager.BuildingType.A)) +
				(arquetypeIiRate * GameBuilderManager.Instance.GetAffinityPercentage(type, GameBuilderManager.BuildingType.B)) +
				(arquetypeIiiRate * GameBuilderManager.Instance.GetAffinityPercentage(type, GameBuilderManager.BuildingType.C));

            return result;
        }
        #endregion

        #endregion

        #region Public Methods

        public void GoToNextTutorial()
        {
            // Steps to the next `TutorialState` value in declaration order by adding one to its
            // integer value.
            _userData.CurrentTutorial = (User.TutorialState)((int)_userData.CurrentTutorial + 1);
        }

        public int GetNumberOfBoughtUpgrades()
        {
            int toReturn = 0;
            foreach (User.DataSingleUpgradeResources upg in _userData.UpgradeResources.DataUpgradeResourcesList)
            {
                // Counts upgrade entries with a level above zero; the padded entries from
                // `CheckUpgradesData` start at level 0 and are not counted.
                if (upg.Level > 0)
                    toReturn++;
            }

            return toReturn;
        }

        public int GetNumberOfBoughtPerks()
        {
            int toReturn = 0;
            foreach (User.DataSingleUpgradeResources upg in _userData.UpgradeResources.DataUpgradeResourcesList)
            {
                // Sums the perk levels of every entry instead of counting entries.
                toReturn += upg.PerksLevel;
            }

            return toReturn;
        }

        public void ResetUnitLevel()
        { 
            _userData.UnitLevel = 0;
        }

        public void LevelUnitUp()
        {
            // Each level-up raises the stored level by the configured
            // `NumberEnemyLevelsForPlayerLevel` step, not by one.
            _userData.UnitLevel += EconomyManager.GlobalParameters.NumberEnemyLevelsForPlayerLevel;
        }

        public void ModifyIdunApples(int diff, string source=null)
        {
            // No clamp is applied, so a negative `diff` larger than the balance leaves a negative
            // count. The analytics flag is true only for positive `diff`, so a zero change is
            // reported as a spend.
            _userData.IdunApples += diff;
            
            AnalyticsManager.Instance.SendEventBalanceItems((diff > 0), source, "APPLE", diff, _userData.IdunApples);
            
        }

        public void ModifyLifePotionS(int diff, string source = null)
        {
            _userData.LifePotionS += diff;
            
            AnalyticsManager.Instance.SendEventBalanceItems((diff > 0), source, "LIFE_POTION_SMALL", diff, _userData.LifePotionS);
        }

        public void ModifyLifePotionM(int diff, string source = null)
        {
            _userData.LifePotionM += diff;

            AnalyticsManager.Instance.SendEventBalanceItems((diff > 0), source, "LIFE_POTION_MEDIUM", diff, _userData.LifePotionM);
        }

        public void ResetUpgradeResources()
        {
            _userData.ResetUpgradeResources();
        }

        public void ResetShip()
        {
            _userData.ResetShip();
        }

        #region User inventory

        public int GetInventoryTotalItems()
        {
            return _userData.Inventory.TotalItems;
        }

        public int GetInventoryItemCount(User.UserInventory.Items item)
        {
            // Maps each inventory enum value to its own profile field. Adding an item means adding
            // a case here and in `ModifyUserInventoryItem`. Values with no case read as 0.
            switch (item)
            {
                case User.UserInventory.Items.INGOT_GOLD: return _userData.Inventory.ingotGold;
                case User.UserInventory.Items.INGOT_SILVER: return _userData.Inventory.ingotSilver;
                case User.UserInventory.Items.INGOT_BRONCE: return _userData.Inventory.ingotBronce;
                case User.UserInventory.Items.INGOT_IRON: return _userData.Inventory.ingotIron;
                case User.UserInventory.Items.INGOT_STEEL: return _userData.Inventory.ingotSteel;
                case User.UserInventory.Items.SKIN_PIG: return _userData.Inventory.skinPig;
                case User.UserInventory.Items.SKIN_WILD_PIG: return _userData.Inventory.skinWildPig;
                case User.UserInventory.Items.SKIN_GOLDEN_WILD_PIG: return _userData.Inventory.skinGoldenWildPig;
                case User.UserInventory.Items.SKIN_WOLF: return _userData.Inventory.skinWolf;
                case User.UserInventory.Items.SKIN_BEAR: return _userData.Inventory.skinBear;
                case User.UserInventory.Items.SKIN_DEER: return _userData.Inventory.skinDeer;
                case User.UserInventory.Items.BRACELET_LEATHER: return _userData.Inventory.braceletLeather;
                case User.UserInventory.Items.BRACELET_METAL: return _userData.Inventory.braceletMetal;
                case User.UserInventory.Items.BRACELET_BEJEWELLED: return _userData.Inventory.braceletBejewelled;
                case User.UserInventory.Items.RING_METAL: return _userData.Inventory.ringMetal;
                case User.UserInventory.Items.RING_BEJEWELLED: return _userData.Inventory.ringBejewelled;
                case User.UserInventory.Items.RING_GOLD: return _userData.Inventory.ringGold;
                case User.UserInventory.Items.CAPE_NORMAL: return _userData.Inventory.capeNormal;
                case User.UserInventory.Items.CAPE_SNUG: return _userData.Inventory.capeSnug;
                case User.UserInventory.Items.CAPE_FEATHERS: return _userData.Inventory.capeFeathers;
                case User.UserInventory.Items.STONE_RUNES_NORMAL: return _userData.Inventory.stoneRunesNormal;
                case User.UserInventory.Items.STONE_RUNES_MAGIC: return _userData.Inventory.stoneRunesMagic;
                case User.UserInventory.Items.STONE_RUNES_SACRED: return _userData.Inventory.stoneRunesSacred;
                case User.UserInventory.Items.STONE_RUNES_FIRE: return _userData.Inventory.stoneRunesFire;
                case User.UserInventory.Items.STONE_RUNES_ICE: return _userData.Inventory.stoneRunesIce;
                case User.UserInventory.Items.SPEAR_NORMAL: return _userData.Inventory.spearNormal;
                case User.UserInventory.Items.SPEAR_MAGIC: return _userData.Inventory.spearMagic;
                case User.UserInventory.Items.AXE_NORMAL: return _userData.Inventory.axeNormal;
                case User.UserInventory.Items.AXE_HEAVY: return _userData.Inventory.axeHeavy;
                case User.UserInventory.Items.AXE_DECORATED: return _userData.Inventory.axeDecorated;
                case User.UserInventory.Items.PLATE_FRUIT: return _userData.Inventory.plateFruit;
                case User.UserInventory.Items.PLATE_PIG: return _userData.Inventory.platePig;
                case User.UserInventory.Items.SWORD_FIRE: return _userData.Inventory.swordFire;
                case User.UserInventory.Items.CROWN_ICE: return _userData.Inventory.crownIce;
                case User.UserInventory.Items.CLOTH_RED: return _userData.Inventory.clothRed;
                case User.UserInventory.Items.CLOTH_GREEN: return _userData.Inventory.clothGreen;
                case User.UserInventory.Items.CLOTH_PURPLE: return _userData.Inventory.clothPurple;
                case User.UserInventory.Items.CLOTH_WHITE: return _userData.Inventory.clothWhite;
                case User.UserInventory.Items.CLOTH_GOLDEN: return _userData.Inventory.clothGolden;
                case User.UserInventory.Items.HELMET_PAN: return _userData.Inventory.helmetPan;
                case User.UserInventory.Items.HELMET_WOOD: return _userData.Inventory.helmetWood;
                case User.UserInventory.Items.HELMET_METAL: return _userData.Inventory.helmetMetal;
                case User.UserInventory.Items.HELMET_WINGED: return _userData.Inventory.helmetWinged;
                case User.UserInventory.Items.FEATHERS_CROW: return _userData.Inventory.feathersCrow;
                case User.UserInventory.Items.FEATHERS_EAGLE: return _userData.Inventory.feathersEagle;
                case User.UserInventory.Items.NECKLACE_LEATHER: return _userData.Inventory.necklaceLeather;
                case User.UserInventory.Items.NECKLACE_METAL: return _userData.Inventory.necklaceMetal;
                case User.UserInventory.Items.NECKLACE_GOLD: return _userData.Inventory.necklaceGold;
                case User.UserInventory.Items.MEAT_CHICKEN: return _userData.Inventory.meatChicken;
                case User.UserInventory.Items.MEAT_BONE: return _userData.Inventory.metaBone;
                case User.UserInventory.Items.BARREL_SMALL: return _userData.Inventory.barrelSmall;
                case User.UserInventory.Items.BARREL_BIG: return _userData.Inventory.barrelBig;
                case User.UserInventory.Items.LEATHER_SMALL: return _userData.Inventory.leatherSmall;
                case User.UserInventory.Items.LEATHER_BIG: return _userData.Inventory.leatherBig;
                case User.UserInventory.Items.BOOTS_SIMPLE: return _userData.Inventory.bootsSimple;
                case User.UserInventory.Items.BOOTS_GOOD: return _userData.Inventory.bootsGood;
                case User.UserInventory.Items.BOOTS_ENFORCED: return _userData.Inventory.bootsEnforced;
                case User.UserInventory.Items.INK_BLACK: return _userData.Inventory.inkBlack;
                case User.UserInventory.Items.INK_RED: return _userData.Inventory.inkRed;
                case User.UserInventory.Items.INK_PURPLE: return _userData.Inventory.inkPurple;
                case User.UserInventory.Items.CHEST_SMALL: return _userData.Inventory.chestSmall;
                case User.UserInventory.Items.CHEST_BIG: return _userData.Inventory.chestBig;
                case User.UserInventory.Items.CHEST_ARMORED: return _userData.Inventory.chestArmored;
                case User.UserInventory.Items.HORN_GLASS: return _userData.Inventory.hornGlass;
                case User.UserInventory.Items.HORN_JUG: return _userData.Inventory.hornJug;
                default: return 0;
            }
        }

        public void ModifyUserInventoryItem(User.UserInventory.Items item, int diff, string source)
        {
            // Adds a signed `diff` to the field for `item` with no clamp. A value with no case
            // changes no item field.
            switch (item)
            {
                case User.UserInventory.Items.INGOT_GOLD: _userData.Inventory.ingotGold += diff; break;
                case User.UserInventory.Items.INGOT_SILVER: _userData.Inventory.ingotSilver += diff; break;
                case User.UserInventory.Items.INGOT_BRONCE: _userData.Inventory.ingotBronce += diff; break;
                case User.UserInventory.Items.INGOT_IRON: _userData.Inventory.ingotIron += diff; break;
                case User.UserInventory.Items.INGOT_STEEL: _userData.Inventory.ingotSteel += diff; break;
                case User.UserInventory.Items.SKIN_PIG: _userData.Inventory.skinPig += diff; break;
                case User.UserInventory.Items.SKIN_WILD_PIG: _userData.Inventory.skinWildPig += diff; break;
                case User.UserInventory.Items.SKIN_GOLDEN_WILD_PIG: _userData.Inventory.skinGoldenWildPig += diff; break;
                case User.UserInventory.Items.SKIN_WOLF: _userData.Inventory.skinWolf += diff; break;
                case User.UserInventory.Items.SKIN_BEAR: _userData.Inventory.skinBear += diff; break;
                case User.UserInventory.Items.SKIN_DEER: _userData.Inventory.skinDeer += diff; break;
                case User.UserInventory.Items.BRACELET_LEATHER: _userData.Inventory.braceletLeather += diff; break;
                case User.UserInventory.Items.BRACELET_METAL: _userData.Inventory.braceletMetal += diff; break;
                case User.UserInventory.Items.BRACELET_BEJEWELLED: _userData.Inventory.braceletBejewelled += diff; break;
                case User.UserInventory.Items.RING_METAL: _userData.Inventory.ringMetal += diff; break;
                case User.UserInventory.Items.RING_BEJEWELLED: _userData.Inventory.ringBejewelled += diff; break;
                case User.UserInventory.Items.RING_GOLD: _userData.Inventory.ringGold += diff; break;
                case User.UserInventory.Items.CAPE_NORMAL: _userData.Inventory.capeNormal += diff; break;
                case User.UserInventory.Items.CAPE_SNUG: _userData.Inventory.capeSnug += diff; break;
                case User.UserInventory.Items.CAPE_FEATHERS: _userData.Inventory.capeFeathers += diff; break;
                case User.UserInventory.Items.STONE_RUNES_NORMAL: _userData.Inventory.stoneRunesNormal += diff; break;
                case User.UserInventory.Items.STONE_RUNES_MAGIC: _userData.Inventory.stoneRunesMagic += diff; break;
                case User.UserInventory.Items.STONE_RUNES_SACRED: _userData.Inventory.stoneRunesSacred += diff; break;
                case User.UserInventory.Items.STONE_RUNES_FIRE: _userData.Inventory.stoneRunesFire += diff; break;
                case User.UserInventory.Items.STONE_RUNES_ICE: _userData.Inventory.stoneRunesIce += diff; break;
                case User.UserInventory.Items.SPEAR_NORMAL: _userData.Inventory.spearNormal += diff; break;
                case User.UserInventory.Items.SPEAR_MAGIC: _userData.Inventory.spearMagic += diff; break;
                case User.UserInventory.Items.AXE_NORMAL: _userData.Inventory.axeNormal += diff; break;
                case User.UserInventory.Items.AXE_HEAVY: _userData.Inventory.axeHeavy += diff; break;
                case User.UserInventory.Items.AXE_DECORATED: _userData.Inventory.axeDecorated += diff; break;
                case User.UserInventory.Items.PLATE_FRUIT: _userData.Inventory.plateFruit += diff; break;
                case User.UserInventory.Items.PLATE_PIG: _userData.Inventory.platePig += diff; break;
                case User.UserInventory.Items.SWORD_FIRE: _userData.Inventory.swordFire += diff; break;
                case User.UserInventory.Items.CROWN_ICE: _userData.Inventory.crownIce += diff; break;
                case User.UserInventory.Items.CLOTH_RED: _userData.Inventory.clothRed += diff; break;
                case User.UserInventory.Items.CLOTH_GREEN: _userData.Inventory.clothGreen += diff; break;
                case User.UserInventory.Items.CLOTH_PURPLE: _userData.Inventory.clothPurple += diff; break;
                case User.UserInventory.Items.CLOTH_WHITE: _userData.Inventory.clothWhite += diff; break;
                case User.UserInventory.Items.CLOTH_GOLDEN: _userData.Inventory.clothGolden += diff; break;
                case User.UserInventory.Items.HELMET_PAN: _userData.Inventory.helmetPan += diff; break;
                case User.UserInventory.Items.HELMET_WOOD: _userData.Inventory.helmetWood += diff; break;
                case User.UserInventory.Items.HELMET_METAL: _userData.Inventory.helmetMetal += diff; break;
                case User.UserInventory.Items.HELMET_WINGED: _userData.Inventory.helmetWinged += diff; break;
                case User.UserInventory.Items.FEATHERS_CROW: _userData.Inventory.feathersCrow += diff; break;
                case User.UserInventory.Items.FEATHERS_EAGLE: _userData.Inventory.feathersEagle += diff; break;
                case User.UserInventory.Items.NECKLACE_LEATHER: _userData.Inventory.necklaceLeather += diff; break;
                case User.UserInventory.Items.NECKLACE_METAL: _userData.Inventory.necklaceMetal += diff; break;
                case User.UserInventory.Items.NECKLACE_GOLD: _userData.Inventory.necklaceGold += diff; break;
                case User.UserInventory.Items.MEAT_CHICKEN: _userData.Inventory.meatChicken += diff; break;
                case User.UserInventory.Items.MEAT_BONE: _userData.Inventory.metaBone += diff; break;
                case User.UserInventory.Items.BARREL_SMALL: _userData.Inventory.barrelSmall += diff; break;
                case User.UserInventory.Items.BARREL_BIG: _userData.Inventory.barrelBig += diff; break;
                case User.UserInventory.Items.LEATHER_SMALL: _userData.Inventory.leatherSmall += diff; break;
                case User.UserInventory.Items.LEATHER_BIG: _userData.Inventory.leatherBig += diff; break;
                case User.UserInventory.Items.BOOTS_SIMPLE: _userData.Inventory.bootsSimple += diff; break;
                case User.UserInventory.Items.BOOTS_GOOD: _userData.Inventory.bootsGood += diff; break;
                case User.UserInventory.Items.BOOTS_ENFORCED: _userData.Inventory.bootsEnforced += diff; break;
                case User.UserInventory.Items.INK_BLACK: _userData.Inventory.inkBlack += diff; break;
                case User.UserInventory.Items.INK_RED: _userData.Inventory.inkRed += diff; break;
                case User.UserInventory.Items.INK_PURPLE: _userData.Inventory.inkPurple += diff; break;
                case User.UserInventory.Items.CHEST_SMALL: _userData.Inventory.chestSmall += diff; break;
                case User.UserInventory.Items.CHEST_BIG: _userData.Inventory.chestBig += diff; break;
                case User.UserInventory.Items.CHEST_ARMORED: _userData.Inventory.chestArmored += diff; break;
                case User.UserInventory.Items.HORN_GLASS: _userData.Inventory.hornGlass += diff; break;
                case User.UserInventory.Items.HORN_JUG: _userData.Inventory.hornJug += diff; break;
            }

            // Sent after the change so the reported count is the new one, read back through
            // `GetInventoryItemCount`.
            AnalyticsManager.Instance.SendEventBalanceItems((diff > 0), source, item.ToString(), diff, GetInventoryItemCount(item));

            // The running total moves by `diff` on every call, including items with no matching
            // case above.
            _userData.Inventory.TotalItems += diff;

        }

        #endregion

        #region Event Rate System

        public int GetRateComboSolutionTimes (User.RateComboSolution rateCombo)
        {
            // Uses the enum's integer value as the list index, so the stored list must have an
            // entry for each value used.
            return _userData.RateComboSolutionTimes[(int)rateCombo];
        }

        public void SetRateComboSolutionTimes (User.RateComboSolution rateCombo, int times)
        {
            _userData.RateComboSolutionTimes[(int)rateCombo] = times;
        }

        #endregion

        public bool IsHeroInDeck(int heroId)
        {
            int i = 0;
            // Advances until it finds the id or runs off the end. For example, deck [4, -1, 9]
            // with id 9 stops at i=2 and returns true; with id 7 it reaches 3 and returns false.
            for (; i < IdsDeckPlayerHeroes.Length && IdsDeckPlayerHeroes[i] != heroId; i++) { }
            return (i < IdsDeckPlayerHeroes.Length);
        }

        public int GetMetaSkillUserLevel (int skillIndex)
        {
            // Stored state is offset by one: -1 means level 0 and 0 means level 1.
            return MetaSkillState[skillIndex] + 1;
        }

        public void ResetUserData()
        {
            // Replaces the profile in memory only. Nothing is saved, and `_heroSortDataList` keeps
            // the old ids until `InitHeroSortedList` runs again.
            _userData = User.GetNewDefaultUser();
        }

        public double GetOfflineMinutes ()
        {
            // Time elapsed since the builder session was last stamped by `InitPostDocumentLoad` or
            // `OnApplicationQuit`.
            var diff = TimeUtil.Instance.Now() - UserManager.Instance.LastBuilderSessionDate;
            // The cap grows with the offline modifier. A base of 120 minutes with a modifier of
            // 0.5 allows 180.
            double MaxOffline =
                EconomyManager.GlobalParameters.MaxMinutesOffline
                * (1f + BehaviourModifiersManager.Instance.ResOfflineTimeModifierValue);

            // Elapsed time is capped: 200 minutes away under a 180 cap returns 180, and 30 minutes
            // returns 30.
            return (diff.TotalMinutes >= MaxOffline) ? MaxOffline : diff.TotalMinutes;
        }

        /// <summary>
        /// Sorts the hero sorted list for merge when user is in the merge screen.
        /// Since he is in the merge screen we already have the selected hero, which is the one that can
        /// go on top even if he is far in the rank.
        /// </summary>
        public void SortHeroSortedListForMerge(User.HeroData heroReceivingMerge)
        {
            // Without a receiving hero, the list keeps its current order.
            if (heroReceivingMerge == null) 
                return;

            _heroSortDataList.Sort((HeroSortData h1, HeroSortData h2) =>
            {
                // The arguments are swapped so the list comes out in descending order: the best
                // merge candidate for `heroReceivingMerge` sorts first.
                return MergeCompare(heroReceivingMerge, h2, h1);
            });
        }

        #region Private methods

        private void LoadPlayerData()
        {
            bool IsLoaded = false;
            try
            {

                #region PlayerPrefs save system
                // An absent key returns the empty default, which counts as no save and leads to a
                // new default profile.
                string jsonString = PlayerPrefs.GetString(PlayerPrefsUserData, string.Empty);
                if (string.IsNullOrEmpty(jsonString) == false)
                {
                    string decryptedString = StringEncryption.Decrypt(jsonString, PlayerPrefsKey);

                    // Decrypt and deserialize mirror `SavePlayerData`. Any exception from either
                    // is swallowed, leaving `IsLoaded` false.
                    _userData = JSON.Deserialize<User>(decryptedString);
                    IsLoaded = true;
                }
                #endregion
            }
            catch (Exception)
            { }

            ///////////////////////////////////////
            //Get new User if the load failed
            ///////////////////////////////////////
            if (IsLoaded == false)
            {
                // A missing, undecryptable or unparsable save is replaced by a default profile and
                // written straight back, overwriting whatever was stored.
                _userData = User.GetNewDefaultUser();

                SavePlayerData();
            }
        }

        private void InitHeroSortedList()
        {
            // Rebuilds the list from scratch, one entry per ally hero, then sorts it. Stale
            // entries from earlier calls are dropped.
            _heroSortDataList = new List<HeroSortData>();
            Dictionary<int, User.HeroData>.Enumerator enm = GetAllyHeroDataEnumerator();
            while(enm.MoveNext())
            {
                AddHeroToSortedList(enm.Current.Value.Id);
            }

            SortHeroSortedList();
        }

        private void AddHeroToSortedList(int heroId)
        {
            HeroSortData data = new HeroSortData();
            data.Id = heroId;
            _heroSortDataList.Add(data);
        }

        private void RemoveHeroFromSortedList(int heroId)
        {
            // Scans the whole list and removes entries whose id matches.
            for (int i = 0; i < _heroSortDataList.Count; i++)
            {
                if (_heroSortDataList[i].Id == heroId)
                {
                    _heroSortDataList.RemoveAt(i);
                }
            }
        }

        public void SortHeroSortedList()
        {
            // Operands are reversed against `HeroSortData.CompareTo`, giving descending order. A
            // rank 3 hero comes before a rank 2 one, and among equal rank and level the higher id
            // comes first.
            _heroSortDataList.Sort((HeroSortData h1, HeroSortData h2) => { return h2.CompareTo(h1); });
        }

        private int MergeCompare(User.HeroData heroReceivingMerge, HeroSortData h1, HeroSortData h2)
        {
            User.HeroData thisHeroData = UserManager.Instance.GetAllyHeroDataById(h1.Id);
            User.HeroData otherHeroData = UserManager.Instance.GetAllyHeroDataById(h2.Id);

            // Tiebreak order is rank, level, merge bonus from `EconomyManager`, hero type name
            // compared as a string, then id. The caller swaps the arguments so each step sorts
            // high to low.
            if (thisHeroData.Rank == otherHeroData.Rank)
            {
                if (thisHeroData.Level == otherHeroData.Level)
                {
                    float thisBonus = EconomyManager.Instance.CalculateBonusByMerge(heroReceivingMerge, thisHeroData);
                    float otherBonus = EconomyManager.Instance.CalculateBonusByMerge(heroReceivingMerge, otherHeroData);

                    if (thisBonus == otherBonus)
                    {
                        // Types are compared by their enum names as strings, not by their numeric
                        // values.
                        if (thisHeroData.Type.ToString() == otherHeroData.Type.ToString())
                            return thisHeroData.Id.CompareTo(otherHeroData.Id);
                        else
                            return thisHeroData.Type.ToString().CompareTo(otherHeroData.Type.ToString());
                    }
                    else
                        return thisBonus.CompareTo(otherBonus);
                }
                else
                    return thisHeroData.Level.CompareTo(otherHeroData.Level);
            }
            else
                return thisHeroData.Rank.CompareTo(otherHeroData.Rank);
        }

		void OnAllLoadedHandler (Loading sender, EventArgs e)
		{
			// Counts loads that finish once the tutorial state has reached `FREE_TIME` or any
			// later value; earlier loads are not counted.
			if (CurrentTutorial >= User.TutorialState.FREE_TIME)
            {
                SessionsSinceTutorialFinished++;
            }
        }

        #endregion

        #endregion
    }
}
