using System;
using System.Collections.Generic;
using ClashOfClickers.DailyLogin;

namespace ClashOfClickers.Documents
{
    /// <summary>
    /// The player's saved profile. UserManager keeps one, writes it as JSON under the "ud" player
    /// preference and reads it back; every field here is part of that save. Not AlleTro.User, which
    /// is the server account id.
    /// </summary>
    public partial class User
    {
        #region Enums

        /// <summary>
        /// The forced tutorial in the order it runs. UserManager.GoToNextTutorial moves to the next
        /// number, so the values from TAP_SWIPE_ORB_1 to DONE must stay consecutive and in this
        /// order; everything before FREE_TIME is forced.
        /// </summary>
        public enum TutorialState
        {
            TAP_SWIPE_ORB_1,
            RECRUIT_UNITS_1,
            WIN_BATTLE_1,
            BATTLE_REWARD_1,
            TAP_SWIPE_ORB_2,
            BUY_UPGRADE,
            UPGRADE_SHIP,
            RECRUIT_UNITS_2,
            WIN_BATTLE_2,
            BATTLE_REWARD_2,
            EQUIP_HERO,
            RECRUIT_UNITS_3,
            USE_HERO,
            BATTLE_REWARD_3,
            LEVELUP_1,
            RECRUIT_UNITS_4,
            WIN_BATTLE_3,
            BATTLE_REWARD_4,
            LEVELUP_2,
            RANKUP,
            MISSIONS,
            GACHA,
            FINAL,
            FREE_TIME,
            DONE,

            // Steps of an older sequence that the tutorials still compare against. They sit after
            // DONE, where GoToNextTutorial never leads, so no run of the tutorial stops on them.
            RECRUIT_UNITS_9,
            GACHA_3,
            UPGRADES_2,
        }

        public enum OfferPaymentType
        {
            FREE,
            AD,
            HC,
        }

        /// <summary>
        /// Who hands out an offering.
        /// </summary>
        public enum OfferingDealer
        {
            Crow,
            Merchandant,
            DailyLogin,
        }

        public enum MerchandOfferingState
        {
            LOCKED,
            WAITING,
            READY_TO_CLAIM,
            CLAIMED,
        }

        /// <summary>
        /// The answers to the two questions of the rating prompt; each value indexes
        /// RateComboSolutionTimes.
        /// </summary>
        public enum RateComboSolution
        {
            Yes_Yes,
            Yes_No,
            No_Yes,
            No_No,
        }

        #endregion

        #region Nested data

        /// <summary>
        /// Offer kinds as the offering sheets number them (see the Offer* ids in GlobalConstants).
        /// </summary>
        public static class Offer
        {
            public enum Kind
            {
                /// <summary>An ascend item of a given rarity (the subtype); the item is drawn.</summary>
                Collectible = GlobalConstants.OfferAscendItem,
                Hero = GlobalConstants.OfferHeroCard,
                /// <summary>One given ascend item (the subtype is the item).</summary>
                Resource = GlobalConstants.OfferAscendItemById,
            }
        }

        public class UserStatus
        {
            public CocDouble RecordPrestigeResource1 = new CocDouble();
            public CocDouble RecordPrestigeResource2 = new CocDouble();
            public int RecordStage;
            public int RecordShip;
        }

        public class DataShip
        {
            /// <summary>
            /// Ship levels count from 1: the building cost table and the ship cost start at level 1.
            /// </summary>
            public int CurrentLevel = 1;
            public int CurrentEvolve;
            public int LastEvolveLevel;
        }

        public class DataSingleUpgradeResources
        {
            public int Index;
            public int Level;
            public int PerksLevel;
            public int LastPerksLevel;
            public bool Discovered;
            public bool Visited;

            public DataSingleUpgradeResources(int index, int level, int perksLevel, int lastPerksLevel, bool discovered, bool visited)
            {
                Index = index;
                Level = level;
                PerksLevel = perksLevel;
                LastPerksLevel = lastPerksLevel;
                Discovered = discovered;
                Visited = visited;
            }
        }

        public class DataUpgradeResources
        {
            /// <summary>
            /// Upgrade levels bought since the last prestige.
            /// </summary>
            public int NumUpgradeResources;
            public List<DataSingleUpgradeResources> DataUpgradeResourcesList = new List<DataSingleUpgradeResources>();
        }

        /// <summary>
        /// How many crow offerings were taken with each payment.
        /// </summary>
        public class UserCrowStats
        {
            public int FreeTimes;
            public int AdTimes;
            public int HCTimes;
        }

        public class TutorialProgressClass
        {
            public enum PrestigeProgress
            {
                Part1,
                Part2,
                End,
            }

            /// <summary>
            /// One flag per free lesson (Tutorial.PotionTutorialTrigger); UserManager.Init pads a
            /// shorter saved list.
            /// </summary>
            public List<bool> CompletedFreeTutorials = new List<bool>();
            public PrestigeProgress Prestige;
        }

        public class PendingMerchantOfferingData
        {
            public int OfferingId;
            public MerchandOfferingState State;

            public PendingMerchantOfferingData(int offeringId, MerchandOfferingState state)
            {
                OfferingId = offeringId;
                State = state;
            }
        }

        /// <summary>
        /// Saved state of the limited-time packs; OffersData is indexed like the "SpecialOffers"
        /// sheet and PendingOffers holds the ids waiting their turn.
        /// </summary>
        public class SpecialOffers
        {
            public class OfferData
            {
                public DateTime? UnlockedTime;
                public DateTime? LastTimeStarted;
                public DateTime? LastTimeEnded;
                public int Buys;
                public int PopupShownTimes;
            }

            public List<OfferData> OffersData = new List<OfferData>();
            public List<int> PendingOffers = new List<int>();
            public DateTime? LastTimeOfferEnded;
        }

        /// <summary>
        /// Saved state of the boosters, indexed like the "Boosters" sheet.
        /// </summary>
        public class BoostersData
        {
            public class BoosterData
            {
                public bool Active;
                public float BonusValue;
                public DateTime EndTime;
            }

            public List<BoosterData> Boosters = new List<BoosterData>();
        }

        /// <summary>
        /// A local notification kept in the save.
        /// </summary>
        public class Notifications
        {
        }

        #endregion

        #region Saved fields

        public int Strength;
        public int Stage;
        public int LastTempleStage;
        public int StageTries;
        public int Victories;
        public int Loses;

        public CocDouble Resource1 = new CocDouble();
        public CocDouble Resource2 = new CocDouble();
        public CocDouble Resource3Hard = new CocDouble();
        public int NumPrestigeDone;
        public CocDouble PrestigePoints = new CocDouble();
        public CocDouble LifetimePrestigePoints = new CocDouble();
        public CocDouble Resource2Total = new CocDouble();
        public CocDouble PreviousResource2Total = new CocDouble();
        public CocDouble BackPrestigeResource1 = new CocDouble();
        public CocDouble BackPrestigeResource2 = new CocDouble();
        public UserStatus Status = new UserStatus();

        public int UnitAAmount;
        public int UnitBAmount;
        public int UnitCAmount;
        public float UnitAWeight;
        public float UnitBWeight;
        public float UnitCWeight;
        public float TotalUnitsWeight;
        public int UnitLevel;
        public int TotalBattles;

        public DataShip Ship = new DataShip();
        public DataUpgradeResources UpgradeResources = new DataUpgradeResources();

        public DateTime InstallDate;
        public DateTime LastBuilderSessionDate;
        public DateTime FirstPlayDate;
        public UserCrowStats CrowStats = new UserCrowStats();

        public TutorialState CurrentTutorial;
        public TutorialProgressClass TutorialProgress = new TutorialProgressClass();
        public int SessionsSinceTutorialFinished;

        /// <summary>
        /// Indexes of the chests won and not opened yet.
        /// </summary>
        public List<int> PendingRewards = new List<int>();
        public bool PendingNewRarityPopup;
        public double MinutesOffline;
        public bool IsRagnarokNotificationEnabled;

        public List<PendingMerchantOfferingData> PendingMerchantOfferings = new List<PendingMerchantOfferingData>();
        public DateTime? LastTimeMerchantRefreshed;
        public bool ShouldShowAlertOfPackInShop;

        public int HeroIdCounter;
        public int IdunApples;
        public int LifePotionS;
        public int LifePotionM;
        public int TotalUsedApples;
        public int TotalUsedLifePotionS;
        public int TotalUsedLifePotionM;
        public DateTime IdunApplesTime;

        /// <summary>
        /// Hero ids in the deck slots; -1 is an empty slot.
        /// </summary>
        public int[] IndsDeckPlayerHeroes;
        public Dictionary<int, HeroData> AllyHeroes = new Dictionary<int, HeroData>();
        public List<HeroData> EnemyHeroes = new List<HeroData>();
        public int LastAddedHeroId;
        public int LastUpgradedHeroId;

        public DateTime[] GemsExtraGemsNextEvent;
        public bool[] GemsExtraGemsFirstEventDateSet;
        public DateTime[] ItemsExtraItemsNextEvent;
        public bool[] ItemsExtraItemsFirstEventDateSet;

        /// <summary>
        /// Learned level per meta skill minus one (-1 not learned), padded after the economy loads.
        /// </summary>
        public List<int> MetaSkillState = new List<int>();

        public bool SoundOn;
        public bool MusicOn;
        public bool NotificationOn;
        public Languages Language;

        public long NumberTaps;
        public int NumberCrowsTapped;
        public DateTime PopUpRateLastShown;
        public int CurrentNumSessionsFirstDay;
        public bool RatePostponed;
        public bool RateCompleted;
        public int NumberTimesPopUpRateShown;
        public int[] RateComboSolutionTimes;
        public List<Notifications> SerializedNotifications = new List<Notifications>();

        public int CurrentTotemIndex;
        public List<int> TotemIndexesUsed = new List<int>();
        public List<int> AchievementStars = new List<int>();

        public SpecialOffers SpecialOffersStatus = new SpecialOffers();
        public BoostersData BoostersStatus = new BoostersData();

        public int FreeGachaSaved;
        public List<DateTime> GachaLastUseDates = new List<DateTime>();
        public List<int> GachaNumShots = new List<int>();

        public DailyLoginUserData DailyLoginUserData = new DailyLoginUserData();
        /// <summary>
        /// Claimed days per daily-login cycle.
        /// </summary>
        public Dictionary<int, int> DailyLoginClaimedDaysRegister = new Dictionary<int, int>();

        public UserInventory Inventory = new UserInventory();

        #endregion

        #region Methods

        /// <summary>
        /// A new player's profile: first stage, an empty three-slot deck, sound, music and
        /// notifications on, the forced tutorial at its first step and every date set to now, so no
        /// offline time is owed on the first start.
        /// </summary>
        public static User GetNewDefaultUser()
        {
            DateTime now = TimeUtil.Instance.Now();

            User user = new User();
            user.Stage = 1;
            user.Status.RecordStage = 1;
            user.InstallDate = now;
            user.FirstPlayDate = now;
            user.LastBuilderSessionDate = now;
            user.IdunApplesTime = now;
            user.IndsDeckPlayerHeroes = new int[] { -1, -1, -1 };
            user.SoundOn = true;
            user.MusicOn = true;
            user.NotificationOn = true;
            user.GemsExtraGemsNextEvent = new DateTime[0];
            user.GemsExtraGemsFirstEventDateSet = new bool[0];
            // One entry per shop item: apples, small and medium life potion.
            user.ItemsExtraItemsNextEvent = new DateTime[3];
            user.ItemsExtraItemsFirstEventDateSet = new bool[3];
            user.RateComboSolutionTimes = new int[Enum.GetValues(typeof(RateComboSolution)).Length];
            user.ResetUpgradeResources();
            return user;
        }

        /// <summary>
        /// Back to no upgrade bought: one unbought entry per upgrade. Only the first upgrade starts
        /// discovered, since EconomyManager.IsUpgradeDiscovered discovers each later one from the
        /// one before it.
        /// </summary>
        public void ResetUpgradeResources()
        {
            UpgradeResources = new DataUpgradeResources();
            for (int i = 0; i < GlobalConstants.NumberUpgradeResources; i++)
            {
                UpgradeResources.DataUpgradeResourcesList.Add(new DataSingleUpgradeResources(i, 0, 0, 0, i == 0, false));
            }
        }

        public void ResetShip()
        {
            Ship = new DataShip();
        }

        #endregion
    }
}
