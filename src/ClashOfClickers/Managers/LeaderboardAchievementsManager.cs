/*
 * Tracks ten in-game achievements, each with three star tiers, and mirrors them to the platform
 * achievement and leaderboard service through NativeManager. Progress for each achievement is read
 * live from UserManager or EconomyManager and divided by the goal for the next unclaimed star. A
 * star becomes claimable once that ratio reaches 1 and fewer than three stars are claimed. Init
 * must run first: it hooks the economy change events, starts the platform login and the
 * achievement load, and seeds the claimable-star flag. Each progress check goes through
 * CheckAchievement, which refreshes the shared claimable flag and tries to unlock the platform
 * achievement once the third-tier goal is met.
 */
namespace ClashOfClickers.Managers
{
    #region Using Directives
    using TaldeNor.DesignPatterns;
    using PluginsTemplate.Managers;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using UnityEngine;

    #endregion

    public class LeaderboardAchievementsManager : Singleton<LeaderboardAchievementsManager>
    {
        #region Defines

        /// <summary>
        /// The numeric value of each member indexes UserManager.AchievementStars and the
        /// achievement id array, so the order matters. _MAX is the count that the loops over all
        /// achievements use.
        /// </summary>
        public enum Achieve {
            Zillionaire, Taphalla, Dreamteam, Scarecrow, Berserker,
            Believer, ArmyGhosts, SacredTree, GearUp, Conquistador, _MAX

        }
        #endregion

        #region Private members
        /// <summary>
        /// Integer goals for the three star tiers, set in the Unity inspector.
        /// </summary>
        [Serializable]
        private class GoalInt {
            public int Goal1 = 100, Goal2 = 1000, Goal3 = 10000;

            /// <summary>
            /// Picks the goal for the next star from the number of stars already claimed: 0 gives
            /// Goal1, 1 gives Goal2, and any other value gives Goal3, including 3 once all stars
            /// are claimed.
            /// </summary>
            public int GetGoal(int currentStars) {
                if (currentStars == 0)
                    return Goal1;
                else if (currentStars == 1)
                    return Goal2;
                else
                    return Goal3;
            }
        }
        /// <summary>
        /// Three-tier goals for achievements whose tracked value is a CocDouble; the inspector
        /// holds them as the strings goal1 to goal3.
        /// </summary>
        [Serializable]
        private class GoalCocDouble {
            public CocDouble cocDoubleGoal1, cocDoubleGoal2, cocDoubleGoal3;

            /// <summary>
            /// Converts goal1 to CocDouble with an explicit cast on the first read and caches the
            /// result in cocDoubleGoal1, so later reads skip the conversion. Goal2 and Goal3 follow
            /// the same pattern.
            /// </summary>
            public CocDouble Goal1
            {
                get {
                    if (cocDoubleGoal1 == null)
                        cocDoubleGoal1 = (CocDouble)goal1;
                    return cocDoubleGoal1;
                }
            }
            public CocDouble Goal2
            {
                get
                {
                    if (cocDoubleGoal2 == null)
                        cocDoubleGoal2 = (CocDouble)goal2;
                    return cocDoubleGoal2;
                }
            }
            public CocDouble Goal3
            {
                get
                {
                    if (cocDoubleGoal3 == null)
                        cocDoubleGoal3 = (CocDouble)goal3;
                    return cocDoubleGoal3;
                }
            }

            /// <summary>
            /// Source text for the CocDouble goals. Once a goal has been read, later edits to its
            /// string are not seen, because the converted value is cached.
            /// </summary>
            [SerializeField] string goal1 = "100", goal2 = "1000", goal3 = "10000";


            /// <summary>
            /// Uses the same star-to-tier mapping as GoalInt.GetGoal.
            /// </summary>
            public CocDouble GetGoal(int currentStars)
            {
                if (currentStars == 0)
                    return Goal1;
                else if (currentStars == 1)
                    return Goal2;
                else
                    return Goal3;
            }
        }
        /// <summary>
        /// Integer rewards for the three star tiers, set per achievement in the inspector.
        /// </summary>
        [Serializable]
        private class Reward {
            public int Reward1 = 10, Reward2 = 100, Reward3 = 1000;

            /// <summary>
            /// Reward for claiming the next star: 0, 1 and 2 claimed stars map to Reward1, Reward2
            /// and Reward3. A count of 3 or more, where nothing is left to claim, gives 0, and so
            /// does a negative count.
            /// </summary>
            public int GetReward(int currentStars)
            {
                if (currentStars == 0)
                    return Reward1;
                else if (currentStars == 1)
                    return Reward2;
                else if(currentStars == 2)
                    return Reward3;

                return 0;
            }
        }

        /// <summary>
        /// Static backing delegate for OnClaimableStarChange, shared by all instances and hidden
        /// from the debugger.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        static Action _onClaimableStarChange;
        /// <summary>
        /// Last result of CanClaimAnyStar. The fresh result is compared against it so that
        /// listeners hear only transitions. It starts as false.
        /// </summary>
        bool _claimableStar;

        /// <summary>
        /// Each achievement pairs a goal set with a reward set. CocDouble goals are used where the
        /// tracked value is a CocDouble, and int goals everywhere else.
        /// </summary>
        [Header("ACHIEVEMENTS")]
        [Header("Zillionaire - Conseguir Oro")]
        [SerializeField] GoalCocDouble _zillionaireGoals;
        [SerializeField] Reward _zillionaireRewards;
        [Header("Taphalla - Num prestigios")]
        [SerializeField] GoalInt _taphallaGoals;
        [SerializeField] Reward _taphallaRewards;
        [Header("Dreamteam - Héroes diferentes")]
        [SerializeField] GoalInt _dreamteamGoals;
        [SerializeField] Reward _dreamteamRewards;
        [Header("Scarecrow - Cuervos clicados")]
        [SerializeField] GoalInt _scarecrowGoals;
        [SerializeField] Reward _scarecrowRewards;
        [Header("Berserker - Conseguir heroe de rango X")]
        [SerializeField] GoalInt _berserkerGoals;
        [SerializeField] Reward _berserkerRewards;
        [Header("Believer - Conseguir Orbes")]
        [SerializeField] GoalCocDouble _believerGoals;
        [SerializeField] Reward _believerRewards;
        [Header("ArmyGhosts - Prestige points")]
        [SerializeField] GoalCocDouble _armyghostsGoals;
        [SerializeField] Reward _armyghostsRewards;
        [Header("SacredTree - Skills de SkillTree")]
        [SerializeField] GoalInt _sacredtreeGoals;
        [SerializeField] Reward _sacredtreeRewards;
        [Header("GearUp - Upgrades diferentes compradas")]
        [SerializeField] GoalInt _gearupGoals;
        [SerializeField] Reward _gearupRewards;
        [Header("Conquistador - Stage")]
        [SerializeField] GoalInt _conquistadorGoals;
        [SerializeField] Reward _conquistadorRewards;

        /// <summary>
        /// Platform ids are looked up by (int)Achieve, so each array needs one entry per
        /// achievement in enum order.
        /// </summary>
        [Header("iOS")]
        [SerializeField] string[] _achievementsId;

        [Header("Android")]
        [SerializeField] string _leaderboardIdAndroid;
        [SerializeField] string[] _achievementsIdAndroid;

        #endregion

        #region Public Properties

        /// <summary>
        /// TryUnlockStoreAchievement indexes this array by (int)Achieve.
        /// </summary>
        public string[] AchievementsId { get { return _achievementsIdAndroid; } }

        #endregion

        #region Events

        #region OnClaimableStarChange
        /// <summary>
        /// Add and remove use a compare-and-swap loop. The combined delegate is written only if the
        /// field still holds the value that was read; otherwise the loop retries with the newer
        /// value, so concurrent subscriptions do not lose each other's handlers.
        /// </summary>
        public static event Action OnClaimableStarChange
        {
            add { Action handler = _onClaimableStarChange; Action refHandler; do { refHandler = handler; handler = System.Threading.Interlocked.CompareExchange(ref _onClaimableStarChange, (Action)Delegate.Combine(refHandler, value), handler); } while (handler != refHandler); }
            remove { Action handler = _onClaimableStarChange; Action refHandler; do { refHandler = handler; handler = System.Threading.Interlocked.CompareExchange(ref _onClaimableStarChange, (Action)Delegate.Remove(refHandler, value), handler); } while (handler != refHandler); }
        }
        #endregion

        #endregion

        #region Public Methods
        /// <summary>
        /// Each handler is removed before it is added, so calling Init again does not subscribe it
        /// twice.
        /// </summary>
        public void Init()
        {
            TaldeNor.DesignPatterns.Singleton<EconomyManager>.Instance.OnC2EconomyChange -= OnC2EconomyChange;
            TaldeNor.DesignPatterns.Singleton<EconomyManager>.Instance.OnC2EconomyChange += OnC2EconomyChange;

            TaldeNor.DesignPatterns.Singleton<EconomyManager>.Instance.OnC1EconomyChange -= OnC1EconomyChange;
            TaldeNor.DesignPatterns.Singleton<EconomyManager>.Instance.OnC1EconomyChange += OnC1EconomyChange;

            TaldeNor.DesignPatterns.Singleton<EconomyManager>.Instance.OnPPEconomyChange -= OnPPEconomyChange;
            TaldeNor.DesignPatterns.Singleton<EconomyManager>.Instance.OnPPEconomyChange += OnPPEconomyChange;

            NativeManager.OnInitGameCenter += OnInitGameCenterHandler;

            Singleton<NativeManager>.Instance.InitGameCenter();
            Singleton<NativeManager>.Instance.LoadAchievements();

            // Seeds _claimableStar from the saved progress; listeners fire now if any star is
            // already claimable.
            CheckClaimableStarsAndNotify();

            // Platform achievements can only be unlocked after they are loaded. Unlocking runs now
            // if they are loaded, and otherwise on NativeManager.OnAchievementsLoaded; the -=
            // first prevents a duplicate subscription.
            if (Singleton<NativeManager>.Instance.AchievementsLoaded)
                CheckAllStoreAchievements();
            else
            {
                NativeManager.OnAchievementsLoaded -= CheckAllStoreAchievements;
                NativeManager.OnAchievementsLoaded += CheckAllStoreAchievements;
            }
        }

        /// <summary>
        /// Returns the ratio of the current value to the goal of the next unclaimed star, without
        /// clamping. Example: Taphalla with 1 star claimed uses Goal2, which defaults to 1000, so
        /// 250 prestiges give 0.25. After 3 stars the ratio is still measured against Goal3. Int
        /// values are divided as float; CocDouble values are divided as CocDouble and then
        /// converted to float. _MAX or any other unknown value gives 0.
        /// </summary>
        public float GetCurrentProgress(Achieve achieve)
        {
            switch (achieve)
            {
                case Achieve.Zillionaire:
                    return (GetZillionaireValue() / _zillionaireGoals.GetGoal(GetCurrentStars(achieve))).ToFloat();
                case Achieve.Taphalla:
                    return (GetTaphallaValue() / (float)_taphallaGoals.GetGoal(GetCurrentStars(achieve)));
                case Achieve.Dreamteam:
                    return (GetDreamteamValue() / (float)_dreamteamGoals.GetGoal(GetCurrentStars(achieve)));
                case Achieve.Scarecrow:
                    return (GetScarecrowValue() / (float)_scarecrowGoals.GetGoal(GetCurrentStars(achieve)));
                case Achieve.Berserker:
                    return (GetBerserkerValue() / (float)_berserkerGoals.GetGoal(GetCurrentStars(achieve)));
                case Achieve.Believer:
                    return (GetBelieverValue() / _believerGoals.GetGoal(GetCurrentStars(achieve))).ToFloat();
                case Achieve.ArmyGhosts:
                    return (GetArmyGhostsValue() / _armyghostsGoals.GetGoal(GetCurrentStars(achieve))).ToFloat();
                case Achieve.SacredTree:
                    return (GetSacredTreeValue() / (float)_sacredtreeGoals.GetGoal(GetCurrentStars(achieve)));
                case Achieve.GearUp:
                    return (GetGearUpValue() / (float)_gearupGoals.GetGoal(GetCurrentStars(achieve)));
                case Achieve.Conquistador:
                    return (GetConquistadorValue() / (float)_conquistadorGoals.GetGoal(GetCurrentStars(achieve)));
                default:
                    return 0f;
            }
        }
        /// <summary>
        /// Current tracked value as display text. CocDouble values use ToPrettyString(2) and ints
        /// use plain ToString; _MAX gives an empty string.
        /// </summary>
        public string GetCurrentValueString(Achieve achieve)
        {
            switch (achieve)
            {
                case Achieve.Zillionaire:
                    return GetZillionaireValue().ToPrettyString(2);
                case Achieve.Taphalla:
                    return GetTaphallaValue().ToString();
                case Achieve.Dreamteam:
                    return GetDreamteamValue().ToString();
                case Achieve.Scarecrow:
                    return GetScarecrowValue().ToString();
                case Achieve.Berserker:
                    return GetBerserkerValue().ToString();
                case Achieve.Believer:
                    return GetBelieverValue().ToPrettyString(2);
                case Achieve.ArmyGhosts:
                    return GetArmyGhostsValue().ToPrettyString(2);
                case Achieve.SacredTree:
                    return GetSacredTreeValue().ToString();
                case Achieve.GearUp:
                    return GetGearUpValue().ToString();
                case Achieve.Conquistador:
                    return GetConquistadorValue().ToString();
                default:
                    return string.Empty;
            }
        }
        /// <summary>
        /// Display text of the goal for the next star, formatted the same way as
        /// GetCurrentValueString. _MAX gives null here, not an empty string.
        /// </summary>
        public string GetGoalValueString(Achieve achieve)
        {
            int currentStars = GetCurrentStars(achieve);
            switch (achieve)
            {
                case Achieve.Zillionaire:
                    return _zillionaireGoals.GetGoal(currentStars).ToPrettyString(2);
                case Achieve.Taphalla:
                    return _taphallaGoals.GetGoal(currentStars).ToString();
                case Achieve.Dreamteam:
                    return _dreamteamGoals.GetGoal(currentStars).ToString();
                case Achieve.Scarecrow:
                    return _scarecrowGoals.GetGoal(currentStars).ToString();
                case Achieve.Berserker:
                    return _berserkerGoals.GetGoal(currentStars).ToString();
                case Achieve.Believer:
                    return _believerGoals.GetGoal(currentStars).ToPrettyString(2);
                case Achieve.ArmyGhosts:
                    return _armyghostsGoals.GetGoal(currentStars).ToPrettyString(2);
                case Achieve.SacredTree:
                    return _sacredtreeGoals.GetGoal(currentStars).ToString();
                case Achieve.GearUp:
                    return _gearupGoals.GetGoal(currentStars).ToString();
                case Achieve.Conquistador:
                    return _conquistadorGoals.GetGoal(currentStars).ToString();
                default:
                    return null;
            }
        }
        /// <summary>
        /// Reward for the next star to claim, chosen by the current star count; it returns 0 once
        /// three stars are claimed.
        /// </summary>
        public int GetReward(Achieve achieve)
        {
            int currentStars = GetCurrentStars(achieve);
            switch (achieve)
            {
                case Achieve.Zillionaire:
                    return _zillionaireRewards.GetReward(currentStars);
                case Achieve.Taphalla:
                    return _taphallaRewards.GetReward(currentStars);
                case Achieve.Dreamteam:
                    return _dreamteamRewards.GetReward(currentStars);
                case Achieve.Scarecrow:
                    return _scarecrowRewards.GetReward(currentStars);
                case Achieve.Berserker:
                    return _berserkerRewards.GetReward(currentStars);
                case Achieve.Believer:
                    return _believerRewards.GetReward(currentStars);
                case Achieve.ArmyGhosts:
                    return _armyghostsRewards.GetReward(currentStars);
                case Achieve.SacredTree:
                    return _sacredtreeRewards.GetReward(currentStars);
                case Achieve.GearUp:
                    return _gearupRewards.GetReward(currentStars);
                case Achieve.Conquistador:
                    return _conquistadorRewards.GetReward(currentStars);
                default:
                    return 0;
            }
        }
        /// <summary>
        /// The claimed star count lives in UserManager and is indexed by the enum value.
        /// </summary>
        public int GetCurrentStars(Achieve achieve)
        {
            return Singleton<UserManager>.Instance.AchievementStars[(int)achieve];
        }
        /// <summary>
        /// Stops at the first claimable achievement.
        /// </summary>
        public bool CanClaimAnyStar()
        {
            for (int i = 0; i < (int)Achieve._MAX; ++i)
            {
                if (CanClaimStar((Achieve)i))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Both conditions are needed. Progress alone would keep a fully claimed achievement
        /// claimable, since its progress is still measured against Goal3.
        /// </summary>
        public bool CanClaimStar(Achieve achieve)
        {
            return GetCurrentProgress(achieve) >= 1f && GetCurrentStars(achieve) < 3;
        }
        /// <summary>
        /// Adds one star without calling CanClaimStar; that check is what caps stars at three. The
        /// claimable flag is refreshed next so listeners see the change, and analytics receives the
        /// new count.
        /// </summary>
        public void ClaimStar(Achieve achieve)
        {
            Singleton<UserManager>.Instance.AchievementStars[(int)achieve] += 1;

            CheckClaimableStarsAndNotify();

            Singleton<AnalyticsManager>.Instance.SendEventClaimAchievement(achieve, Singleton<UserManager>.Instance.AchievementStars[(int)achieve]);
        }
        public void ShowLeaderboard()
        {
            Singleton<NativeManager>.Instance.ShowLeaderboard(_leaderboardIdAndroid);
        }
        public string GetLeaderBoardId()
        {
            return _leaderboardIdAndroid;
        }
        public void ReportScore(int score) {
            Singleton<NativeManager>.Instance.ReportScore(score);
        }
        public void ShowAchievements()
        {
            Singleton<NativeManager>.Instance.ShowAchievements();
        }

        /// <summary>
        /// Entry point for progress changes. It refreshes the claimable-star flag across all
        /// achievements, then tries the platform unlock for this achievement only.
        /// </summary>
        public void CheckAchievement(Achieve achieve)
        {
            CheckClaimableStarsAndNotify();

            TryUnlockStoreAchievement(achieve);
        }

        public void ResetAllAchievements() {
            Singleton<NativeManager>.Instance.ResetAllAchievements();
        }
        
        #endregion

        #region Private Methods
        /// <summary>
        /// Raises OnClaimableStarChange only when the any-star-claimable answer flips: false to
        /// true after a goal is met, or true to false after the last claimable star is claimed.
        /// </summary>
        private void CheckClaimableStarsAndNotify()
        {
            bool preCanClaim = _claimableStar;

            _claimableStar = CanClaimAnyStar();

            if (_claimableStar != preCanClaim)
                _onClaimableStarChange?.Invoke();
        }

        #region Callbacks
        /// <summary>
        /// Each economy event re-checks the achievements whose values it touches. C1 changes
        /// re-check Believer, which reads Resource1, and C2 changes re-check Zillionaire, which
        /// reads Resource2.
        /// </summary>
        private void OnC1EconomyChange(object sender, EventArgs e)
        {
            CheckAchievement(Achieve.Believer);
        }

        private void OnC2EconomyChange(object sender, EventArgs e)
        {
            CheckAchievement(Achieve.Zillionaire);
        }

        /// <summary>
        /// Prestige changes re-check both ArmyGhosts, which reads PrestigePoints, and Taphalla,
        /// which reads NumPrestigeDone.
        /// </summary>
        private void OnPPEconomyChange(object sender, EventArgs e)
        {
            CheckAchievement(Achieve.ArmyGhosts);
            CheckAchievement(Achieve.Taphalla);
        }

        #endregion


        int GetConquistadorValue() {
            return Singleton<UserManager>.Instance.Stage;
        }
        int GetGearUpValue() {
            return Singleton<UserManager>.Instance.GetNumberOfBoughtUpgrades();
        }
        /// <summary>
        /// Counts bought meta-skill levels. A negative state means the skill is not bought, and
        /// level L adds L + 1. Example: states [-1, 0, 2] sum to 0 + 1 + 3 = 4.
        /// </summary>
        int GetSacredTreeValue() {
            int sum = 0;
            for (int i = 0; i < Singleton<UserManager>.Instance.MetaSkillState.Count; ++i)
            {
                if (Singleton<UserManager>.Instance.MetaSkillState[i] >= 0)
                    sum += (Singleton<UserManager>.Instance.MetaSkillState[i] + 1);
            }

            return sum;
        }
        CocDouble GetArmyGhostsValue()
        {
            return Singleton<UserManager>.Instance.PrestigePoints;
        }
        CocDouble GetBelieverValue() {
            return Singleton<UserManager>.Instance.Resource1;
        }
        /// <summary>
        /// Highest Rank among the ally heroes, or 0 when there are none.
        /// </summary>
        int GetBerserkerValue() {
            int maxRank = 0;
            var heroesEnumerator = Singleton<UserManager>.Instance.GetAllyHeroDataEnumerator();
            while (heroesEnumerator.MoveNext())
            {
                maxRank = Mathf.Max(heroesEnumerator.Current.Value.Rank, maxRank);
            }
            return maxRank;
        }
        int GetScarecrowValue() {
            return Singleton<UserManager>.Instance.NumberCrowsTapped;
        }
        /// <summary>
        /// Counts the distinct hero Types among the ally heroes, so two heroes of one type count
        /// once. Each Type cast to int must be below EconomyManager.GetHeroesCount(), or the array
        /// index throws.
        /// </summary>
        int GetDreamteamValue() {
            bool[] heroesSelected = new bool[Singleton<EconomyManager>.Instance.GetHeroesCount()];
           
            var heroesEnumerator = Singleton<UserManager>.Instance.GetAllyHeroDataEnumerator();
            while(heroesEnumerator.MoveNext())
            {
                heroesSelected[(int)heroesEnumerator.Current.Value.Type] = true;
            }
            int num = 0;
            foreach(var heroSelected in heroesSelected)
            {
                num += heroSelected ? 1 : 0;
            }
            return num;
        }
        int GetTaphallaValue() {
            return Singleton<UserManager>.Instance.NumPrestigeDone;
        }
        CocDouble GetZillionaireValue()
        {
            return Singleton<UserManager>.Instance.Resource2;
        }

        /// <summary>
        /// Tries the platform unlock for every achievement in enum order.
        /// </summary>
        void CheckAllStoreAchievements()
        {
            for (int i = 0; i < (int)Achieve._MAX; ++i)
                TryUnlockStoreAchievement((Achieve)i);
        }

        /// <summary>
        /// Unlocks only when the player is authenticated, platform achievements are loaded, the
        /// platform reports under 100 progress, and the third-tier goal is met. Stars claimed in
        /// game play no part in this.
        /// </summary>
        void TryUnlockStoreAchievement(Achieve achieve)
       {
            string key = Singleton<LeaderboardAchievementsManager>.Instance.AchievementsId[(int)achieve];
            if (Singleton<NativeManager>.Instance.IsAutenticated && Singleton<NativeManager>.Instance.AchievementsLoaded && Singleton<NativeManager>.Instance.GetAchievementProgress(key) < 100f)
            {
                if(CanAchievementBeUnlocked(achieve))
                    Singleton<NativeManager>.Instance.UnlockAchievements(key);
            }
        }

        /// <summary>
        /// Compares the tracked value with Goal3, the last tier, whatever the number of stars
        /// claimed; _MAX gives false.
        /// </summary>
        bool CanAchievementBeUnlocked(Achieve achieve)
        {
            switch (achieve)
            {
                case Achieve.Zillionaire:
                    return GetZillionaireValue() >= _zillionaireGoals.Goal3;
                case Achieve.Taphalla:
                    return GetTaphallaValue() >= _taphallaGoals.Goal3;
                case Achieve.Dreamteam:
                    return GetDreamteamValue() >= _dreamteamGoals.Goal3;
                case Achieve.Scarecrow:
                    return GetScarecrowValue() >= _scarecrowGoals.Goal3;
                case Achieve.Berserker:
                    return GetBerserkerValue() >= _berserkerGoals.Goal3;
                case Achieve.Believer:
                    return GetBelieverValue() >= _believerGoals.Goal3;
                case Achieve.ArmyGhosts:
                    return GetArmyGhostsValue() >= _armyghostsGoals.Goal3;
                case Achieve.SacredTree:
                    return GetSacredTreeValue() >= _sacredtreeGoals.Goal3;
                case Achieve.GearUp:
                    return GetGearUpValue() >= _gearupGoals.Goal3;
                case Achieve.Conquistador:
                    return GetConquistadorValue() >= _conquistadorGoals.Goal3;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Requests another load of platform achievements each time the login event fires.
        /// </summary>
        void OnInitGameCenterHandler()
        {
            Singleton<NativeManager>.Instance.LoadAchievements();
        }
        #endregion
    }
}
