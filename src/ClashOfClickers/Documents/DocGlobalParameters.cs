/*
 * Holds the game's global balance and configuration values as one settable record: production
 * rates, balance bar limits, offline time bounds, economy costs, merchant, hero, prestige, army,
 * rating pop-up and notification settings. Most members are plain properties over fields or
 * auto-properties, so a value that is never set keeps the initializer shown below, or zero. Two
 * notification setters parse "H:M" strings into TimeSpans, and a few write-only setters convert
 * raw inputs into typed read-only properties. Per-rank hero values are set one at a time and
 * become arrays only when CacheValues is called after them.
 */
using System;
using UnityEngine;

namespace ClashOfClickers.Documents
{
	/// <summary>
	/// Global balance settings read as one record; the per-rank arrays stay null until CacheValues
	/// runs after the individual rank values are set.
	/// </summary>
	public class DocGlobalParameters
	{
		/// <summary>
		/// Exposed through BattleCountDown despite the different spelling of the field; 60 until
		/// set.
		/// </summary>
		private     float       _battleCountDawn                                        = 60;

		/// <summary>
		/// Production defaults of 1 for amount, frequency and tap multiplier; _swipeDistToTap has
		/// no initializer and starts at 0.
		/// </summary>
		private     int         _passiveResourceProduction          = 1;
		private     float       _passiveFrequencyProduction         = 1;
		private     float       _tapMultiplierResourceProduction    = 1;
		private     float       _swipeDistToTap;
		/// <summary>
		/// Default of 0.1, exposed through BuilderAllyProductionFreq further down rather than
		/// beside the other production properties.
		/// </summary>
		private     float       _builderAllyProductionFreq             = 0.1f;

		/// <summary>
		/// Balance bar thresholds default to an ascending 15, 35, 65; their setters do not check
		/// that the order stays ascending.
		/// </summary>
		private 	float       _balanceBarImpossibleLimit               = 15.0f;
		private 	float       _balanceBarHardLimit                     = 35.0f;
		private 	float       _balanceBarMediumLimit                   = 65.0f;
		/// <summary>
		/// Default of 30 for GoFight_Percent, stored separately from the balance bar limits.
		/// </summary>
		private     float       _goFightPercent                          = 30.0f;

		/// <summary>
		/// Offline bounds in minutes, 3 and 60 by default; nothing here keeps the minimum at or
		/// below the maximum.
		/// </summary>
		private     double      _minMinutesOffline                       = 3.0;
		private     double      _maxMinutesOffline                       = 60.0;

		/// <summary>
		/// Assigning the double 0.0 to a CocDouble field compiles only through an implicit
		/// conversion from double that CocDouble declares.
		/// </summary>
		private CocDouble       _economyBuildingStartingCostC1          = 0.0;
		private CocDouble       _economyShipStartingCostC1              = 0.0;

		/// <summary>
		/// No initializer, so the merchant cooldown reads 0 until MerchantCooldownTime is set.
		/// </summary>
		private float           _merchantCooldownTime;

		/// <summary>
		/// Starts from 0.0 through the same double conversion as the economy costs.
		/// </summary>
		private CocDouble       _enemyArmyStartingReward                = 0.0;

		/// <summary>
		/// Unit and hero speed and the two combat modifiers all start at zero, so a read before
		/// they are set gives 0.
		/// </summary>
		private     float       _movementSpeed                          = 0.0f;
		private     float       _defenseModifier                        = 0.0f;
		private     float       _damageModifier                         = 0.0f;
		private     float       _heroMovementSpeed                      = 0.0f;

		/// <summary>
		/// Default cast time of 1.5 for MeteorCastTime.
		/// </summary>
		private     float       _meteorCastTime                         = 1.5f;

		/// <summary>
		/// Both notification lead times start at 0 minutes until set.
		/// </summary>
		private     float       _specialOfferNotificationMinutesBeforeEnds;
		private     float       _dailyLoginNotificationMinutesBeforeRewardExpires;

		/// <summary>
		/// Defaults behind the IA properties: unit cooldown 1, hero attack range 3, hero cooldown
		/// 1.5, hero living space 3.
		/// </summary>
		private     float       _iaUnitCooldown                         = 1.0f;
		private     float       _iaHeroAttackRange                      = 3.0f;
		private     float       _iaHeroCooldown                         = 1.5f;
		private     float       _iaHeroLivingSpace                      = 3.0f;

		/// <summary>
		/// The seconds after the first day start at 0, while the first-day values default to 2
		/// sessions and 4 * 60 = 240 seconds.
		/// </summary>
		private     int         _rateSecondsAfterFirstDay;
		private     int         _rateNumSessionsFirstDay                = 2;
		private     int         _rateNumSecondsFirstDay                 = 4 * 60;
		/// <summary>
		/// 48 * 60 * 60 = 172800 seconds, that is 48 hours.
		/// </summary>
		private     int         _rateSecondsAfterFirstDayPopUpShown     = 48 * 60 * 60;
		private     float       _rateCalmConditionsDelay                = 0.3f;
		/// <summary>
		/// Default minimum stage of 4 for RateMinimumStage.
		/// </summary>
		private     int         _rateMinimumStage                       = 4;

		/// <summary>
		/// Starts at 0 until HeroLifeThresholdForPotion is set.
		/// </summary>
		private     float       _heroLifeThresholdForPotion;

		/// <summary>
		/// The daily notification limit starts at 0; the two rest times start as TimeSpan.Zero and
		/// change only through the string setters NotificationsRestTimeStart and
		/// NotificationsRestTimeEnd.
		/// </summary>
		private     int         _notificationsLimitPerDay;
		private     TimeSpan    _notificationsRestTimeStart;
		private     TimeSpan    _notificationsRestTimeEnd;


		/// <summary>
		/// Reads and writes _battleCountDawn with no validation, so a zero or negative count is
		/// stored as given.
		/// </summary>
		public float    BattleCountDown                                 {
            get { return _battleCountDawn; }
            set { _battleCountDawn = value; }
        }

        /// <summary>
        /// The passive production properties are direct pass-throughs with no range checks.
        /// </summary>
        public int      PassiveResourceProduction                       {
            get { return _passiveResourceProduction; }
            set { _passiveResourceProduction = value; }
        }
        public float    PassiveFrequencyProduction                      {
            get { return _passiveFrequencyProduction; }
            set { _passiveFrequencyProduction = value; }
        }
        public float    TapMultiplierResourceProduction                 {
            get { return _tapMultiplierResourceProduction; }
            set { _tapMultiplierResourceProduction = value; }
        }
        public float    SwipeDistToTap                                  {
            get { return _swipeDistToTap; }
            set { _swipeDistToTap = value; }
        }

	    /// <summary>
	    /// The balance bar limits are plain pass-throughs; a value out of order, for example
	    /// HardLimit 70 above MediumLimit 65, is accepted.
	    /// </summary>
	    public float    BalanceBar_ImpossibleLimit                      {
		    get { return _balanceBarImpossibleLimit; }
		    set { _balanceBarImpossibleLimit = value; }
	    }
	    public float    BalanceBar_HardLimit                            {
		    get { return _balanceBarHardLimit; }
		    set { _balanceBarHardLimit = value; }
	    }
	    public float    BalanceBar_MediumLimit                          {
		    get { return _balanceBarMediumLimit; }
		    set { _balanceBarMediumLimit = value; }
	    }
	    public float    GoFight_Percent                                 {
		    get { return _goFightPercent; }
		    set { _goFightPercent = value; }
	    }

        /// <summary>
        /// Setter and getter pass straight through; MinMinutesOffline 90 with MaxMinutesOffline 60
        /// would be stored unchanged.
        /// </summary>
        public double MinMinutesOffline
        {
            set { _minMinutesOffline = value; }
            get { return _minMinutesOffline; }
        }
        public double MaxMinutesOffline
        {
            set { _maxMinutesOffline = value; }
            get { return _maxMinutesOffline; }
        }
        /// <summary>
        /// Pass-through for the 0.1 default set on the field.
        /// </summary>
        public float    BuilderAllyProductionFreq                        {
            get { return _builderAllyProductionFreq; }
            set { _builderAllyProductionFreq = value; }
        }

        // Economy
        public  CocDouble EconomyShipStartingCostC1                                  {
            get { return _economyShipStartingCostC1; }
            set { _economyShipStartingCostC1 = value; }
        }
        /// <summary>
        /// Auto-properties such as this multiplier have no initializer and read 0 until set, unlike
        /// the starting costs beside them, which sit on fields.
        /// </summary>
        public  float   EconomyShipMultCostFactorC1                             { get; set; }
        public  CocDouble EconomyBuildingStartingCostC1                              {
            get { return _economyBuildingStartingCostC1; }
            set { _economyBuildingStartingCostC1 = value; }
        }
        public  float   EconomyBuildingMultCostFactorC1                         { get; set; }

        // Merchant
        public float    MerchantCooldownTime                            {
            set { _merchantCooldownTime = value; }
            get { return _merchantCooldownTime; }
        }
        /// <summary>
        /// The merchant refresh settings are auto-properties, each 0 until set.
        /// </summary>
        public float                MerchantMinutesBetweenRefresh   { set; get; }
        public int                  MerchantNewOffersPerRefresh     { set; get; }
        public int                  MerchantRefreshOffersPrice      { set; get; }

	    // Heroes
        public float HeroesAmountAddLife                            { set; get; }
        public float TimeWaitIdunApple                              { set; get; }

        /// <summary>
        /// These six values reach HeroExperiencePointsParameterForAllRanks only when CacheValues
        /// runs; setting Rank3 later leaves index 2 of that array unchanged until CacheValues is
        /// called again.
        /// </summary>
        public int HeroExperiencePointsParameterForRank1             { set; get; }
        public int HeroExperiencePointsParameterForRank2             { set; get; }
        public int HeroExperiencePointsParameterForRank3             { set; get; }
        public int HeroExperiencePointsParameterForRank4             { set; get; }
        public int HeroExperiencePointsParameterForRank5             { set; get; }
        public int HeroExperiencePointsParameterForRank6             { set; get; }
        /// <summary>
        /// Filled only by CacheValues, with seven entries: ranks 1 to 6 at index 0 to 5 and -1 at
        /// index 6.
        /// </summary>
        public int[] HeroExperiencePointsParameterForAllRanks        { get; private set; }

        /// <summary>
        /// Rank N lands at index N - 1 of HeroExperiencePointsStepForAllRanks, so Rank1 is index 0
        /// and Rank6 is index 5.
        /// </summary>
        public float HeroExperiencePointsStepForRank1                { set; get; }
        public float HeroExperiencePointsStepForRank2                { set; get; }
        public float HeroExperiencePointsStepForRank3                { set; get; }
        public float HeroExperiencePointsStepForRank4                { set; get; }
        public float HeroExperiencePointsStepForRank5                { set; get; }
        public float HeroExperiencePointsStepForRank6                { set; get; }
        /// <summary>
        /// Null until CacheValues runs; after that it holds seven floats, with -1.0f at index 6.
        /// </summary>
        public float[] HeroExperiencePointsStepForAllRanks           { get; private set; }

        /// <summary>
        /// Per-rank integer factors; CacheValues follows them with an int -1 at index 6.
        /// </summary>
        public int HeroExperiencePointsFactorForRank1                { set; get; }
        public int HeroExperiencePointsFactorForRank2                { set; get; }
        public int HeroExperiencePointsFactorForRank3                { set; get; }
        public int HeroExperiencePointsFactorForRank4                { set; get; }
        public int HeroExperiencePointsFactorForRank5                { set; get; }
        public int HeroExperiencePointsFactorForRank6                { set; get; }
        /// <summary>
        /// Private setter: only CacheValues assigns it, and it builds a new array on each call.
        /// </summary>
        public int[] HeroExperiencePointsFactorForAllRanks           { get; private set; }

        /// <summary>
        /// CocDouble per-rank factors; their cached array ends with a CocDouble built from (-1, 0)
        /// rather than a plain -1.
        /// </summary>
        public CocDouble HeroC2MergeFactorForRank1                        { set; get; }
        public CocDouble HeroC2MergeFactorForRank2                        { set; get; }
        public CocDouble HeroC2MergeFactorForRank3                        { set; get; }
        public CocDouble HeroC2MergeFactorForRank4                        { set; get; }
        public CocDouble HeroC2MergeFactorForRank5                        { set; get; }
        public CocDouble HeroC2MergeFactorForRank6                        { set; get; }
        public CocDouble[] HeroC2MergeFactorForAllRanks                   { get; private set; }

        /// <summary>
        /// Step modifiers per rank, cached in the same order with -1.0f last.
        /// </summary>
        public float HeroC2MergeStepModifierForRank1                 { set; get; }
        public float HeroC2MergeStepModifierForRank2                 { set; get; }
        public float HeroC2MergeStepModifierForRank3                 { set; get; }
        public float HeroC2MergeStepModifierForRank4                 { set; get; }
        public float HeroC2MergeStepModifierForRank5                 { set; get; }
        public float HeroC2MergeStepModifierForRank6                 { set; get; }
        public float[] HeroC2MergeStepModifierForAllRanks            { get; private set; }

        /// <summary>
        /// Exponential merge factors per rank; all six read 0 until set.
        /// </summary>
        public float HeroC2MergeExponentialFactorForRank1            { set; get; }
        public float HeroC2MergeExponentialFactorForRank2            { set; get; }
        public float HeroC2MergeExponentialFactorForRank3            { set; get; }
        public float HeroC2MergeExponentialFactorForRank4            { set; get; }
        public float HeroC2MergeExponentialFactorForRank5            { set; get; }
        public float HeroC2MergeExponentialFactorForRank6            { set; get; }
        public float[] HeroC2MergeExponentialFactorForAllRanks       { get; private set; }

        /// <summary>
        /// Ascend exponential factors per rank, cached by CacheValues into a seven-entry float
        /// array.
        /// </summary>
        public float HeroC2AscendExponentialFactorForRank1           { set; get; }
        public float HeroC2AscendExponentialFactorForRank2           { set; get; }
        public float HeroC2AscendExponentialFactorForRank3           { set; get; }
        public float HeroC2AscendExponentialFactorForRank4           { set; get; }
        public float HeroC2AscendExponentialFactorForRank5           { set; get; }
        public float HeroC2AscendExponentialFactorForRank6           { set; get; }
        public float[] HeroC2AscendExponentialFactorForAllRanks      { get; private set; }

        /// <summary>
        /// Ascend factors per rank; index 6 of the cached array is -1.0f.
        /// </summary>
        public float HeroC2AscendFactorForRank1                      { set; get; }
        public float HeroC2AscendFactorForRank2                      { set; get; }
        public float HeroC2AscendFactorForRank3                      { set; get; }
        public float HeroC2AscendFactorForRank4                      { set; get; }
        public float HeroC2AscendFactorForRank5                      { set; get; }
        public float HeroC2AscendFactorForRank6                      { set; get; }
        public float[] HeroC2AscendFactorForAllRanks                 { get; private set; }

        /// <summary>
        /// A single value for all ranks; CacheValues does not touch it.
        /// </summary>
        public float HeroC2MergeCostFactor                           { set; get; }

        /// <summary>
        /// The two match factors are plain scalars, not per rank and not cached.
        /// </summary>
        public float HeroMergeXPMatchClassFactor                     { set; get; }
        public float HeroMergeXPMatchHeroFactor                      { set; get; }

        // Prestige
        public float PrestigeResource1Factor                    { set; get; }
        /// <summary>
        /// The prestige values, like PrestigeResource1Factor above, are auto-properties reading 0
        /// until set.
        /// </summary>
        public float PrestigeResource2Factor                    { set; get; }
        public float PrestigeMultFactorOrbUpgradeSpeed          { set; get; }


        // Army
        public float UnitsStatsMultHPFactor                     { set; get; }
        /// <summary>
        /// Unit stat factors come in Mult and Exp pairs for HP and damage, all 0 until set.
        /// </summary>
        public float UnitsStatsExpHPFactor                      { set; get; }
        public float UnitsStatsMultDamageFactor                 { set; get; }
        public float UnitsStatsExpDamageFactor                  { set; get; }
        /// <summary>
        /// Integer count, 0 until set.
        /// </summary>
        public int NumberEnemyLevelsForPlayerLevel              { set; get; }

        // Enemy Army
        public CocDouble EnemyArmyStartingReward                      {
            get { return _enemyArmyStartingReward; }
            set { _enemyArmyStartingReward = value; }
        }
        /// <summary>
        /// The reward factors and army unit counts are auto-properties; only the starting reward
        /// has a field with a 0.0 default.
        /// </summary>
        public float EnemyArmyExpRewardFactor                   { set; get; }
        public float EnemyArmyMultRewardFactor                  { set; get; }
        public int PlayerArmyAmountUnits                        { set; get; }
        public int EnemyArmyAmountUnits                         { set; get; }

        /// <summary>
        /// Pass-throughs over the zero-initialized movement and modifier fields.
        /// </summary>
        public float MovementSpeed                                  {
            get { return _movementSpeed; }
            set { _movementSpeed = value; }
        }
        public float DefenseModifier                                {
            get { return _defenseModifier; }
            set { _defenseModifier = value; }
        }
        public float DamageModifier                                 {
            get { return _damageModifier; }
            set { _damageModifier = value; }
        }
        public float HeroMovementSpeed                              {
            get { return _heroMovementSpeed; }
            set { _heroMovementSpeed = value; }
        }
        /// <summary>
        /// Pass-through over the 1.5 default.
        /// </summary>
        public float MeteorCastTime                                 {
            get { return _meteorCastTime; }
            set { _meteorCastTime = value; }
        }
        /// <summary>
        /// Lead times in minutes; both properties only wrap their fields.
        /// </summary>
        public float SpecialOfferNotificationMinutesBeforeEnds
        {
            get { return _specialOfferNotificationMinutesBeforeEnds; }
            set { _specialOfferNotificationMinutesBeforeEnds = value; }
        }
        public float DailyLoginNotificationMinutesBeforeRewardExpires
        {
            get { return _dailyLoginNotificationMinutesBeforeRewardExpires; }
            set { _dailyLoginNotificationMinutesBeforeRewardExpires = value; }
        }

        // TEST
        public int   FastForwardOffsetStage                         { set; get; }
        /// <summary>
        /// The fast-forward values are auto-properties, 0 until set.
        /// </summary>
        public int   FastForwardStepStage                           { set; get; }

        // IA Parameters
        public float IAUnitCooldown                                 {
            get { return _iaUnitCooldown; }
            set { _iaUnitCooldown = value; }
        }
        /// <summary>
        /// IA hero range, cooldown and living space are pass-throughs over the defaults 3, 1.5 and
        /// 3.
        /// </summary>
        public float IAHeroAttackRange                              {
            get { return _iaHeroAttackRange; }
            set { _iaHeroAttackRange = value; }
        }
        public float IAHeroCooldown                                 {
            get { return _iaHeroCooldown; }
            set { _iaHeroCooldown = value; }
        }
        public float IAHeroLivingSpace                              {
            get { return _iaHeroLivingSpace; }
            set { _iaHeroLivingSpace = value; }
        }

        // Pop-up valoracion app
        public int RateNumSessionsFirstDay
        {
            get { return _rateNumSessionsFirstDay; }
            set { _rateNumSessionsFirstDay = value; }
        }

        /// <summary>
        /// Seconds, not minutes: the default of 240 is four minutes.
        /// </summary>
        public int RateNumSecondsFirstDay
        {
            get { return _rateNumSecondsFirstDay; }
            set { _rateNumSecondsFirstDay = value; }
        }

        /// <summary>
        /// The only rating value with no initializer, so it reads 0 until set.
        /// </summary>
        public int RateSecondsAfterFirstDay
        {
            get { return _rateSecondsAfterFirstDay; }
            set { _rateSecondsAfterFirstDay = value; }
        }

        /// <summary>
        /// Seconds; the default of 172800 equals two days.
        /// </summary>
        public int RateSecondsAfterFirstDayPopUpShown
        {
            get { return _rateSecondsAfterFirstDayPopUpShown; }
            set { _rateSecondsAfterFirstDayPopUpShown = value; }
        }

        /// <summary>
        /// Default of 0.3, stored as a float, unlike the integer second counts around it.
        /// </summary>
        public float RateCalmConditionsDelay
        {
            get { return _rateCalmConditionsDelay; }
            set { _rateCalmConditionsDelay = value; }
        }

        /// <summary>
        /// Pass-through over the default minimum stage of 4.
        /// </summary>
        public int RateMinimumStage
        {
            get { return _rateMinimumStage; }
            set { _rateMinimumStage = value; }
        }

        /// <summary>
        /// The threshold reads 0 until set.
        /// </summary>
        public float HeroLifeThresholdForPotion
        {
            get { return _heroLifeThresholdForPotion; }
            set { _heroLifeThresholdForPotion = value; }
        }     
       

        //NOTIFICATIONS CONTROLLER CONFIG
        public int NotificationsLimitPerDay
        {
            set { _notificationsLimitPerDay = value; }
            get { return _notificationsLimitPerDay; }
        }
        /// <summary>
        /// Write-only: it takes an "H:M" string and keeps it as a TimeSpan, read back through
        /// NotificationsRestTimeSpanStart; "22:30" becomes 22 hours, 30 minutes and 0 seconds.
        /// </summary>
        public string NotificationsRestTimeStart
        {
            set
            {
                // Only the first two parts are used, so "22:30:15" drops the seconds. A string
                // without ':' gives a single part, and time[1] then throws
                // IndexOutOfRangeException. A null value throws before any splitting.
                string[] time = value.Split(':'); //Variable, field or property to be splitted

                // int.Parse throws FormatException on a non-numeric part; hours past 23 are not
                // rejected, so "25:00" yields one day and one hour.
                _notificationsRestTimeStart = new TimeSpan(int.Parse(time[0]), int.Parse(time[1]), 0);
            }
        }
        /// <summary>
        /// Same parsing and failure cases as NotificationsRestTimeStart, stored in the end field.
        /// </summary>
        public string NotificationsRestTimeEnd
        {
            set
            {
                string[] time = value.Split(':');
                _notificationsRestTimeEnd = new TimeSpan(int.Parse(time[0]), int.Parse(time[1]), 0);
            }
        }
        /// <summary>
        /// Read side of the rest times; TimeSpan.Zero until the matching string setter has run.
        /// </summary>
        public TimeSpan NotificationsRestTimeSpanStart
        {
            get { return _notificationsRestTimeStart; }
        }
        public TimeSpan NotificationsRestTimeSpanEnd
        {
            get { return _notificationsRestTimeEnd; }
        }
        /// <summary>
        /// Auto-property, 0 until set.
        /// </summary>
        public float    SpecialOffersMinutesBetweenOffers                               {
            get; set;
        }

        /// <summary>
        /// Write-only flag input: only the exact, case-sensitive string "Si" sets
        /// LimitPriceOnGoldConversion to true, so "si" gives false and a null value throws
        /// NullReferenceException.
        /// </summary>
        public string LimitPriceOnGoldConversionSerialized                              {
            set { LimitPriceOnGoldConversion = value.Equals("Si"); }
        }
        /// <summary>
        /// Set only through the string setter above; false until then.
        /// </summary>
        public bool   LimitPriceOnGoldConversion                                        { get; private set; }

        /// <summary>
        /// Write-only int input converted to CocDouble with an explicit cast; read it back through
        /// MaxPriceOnGoldConversion.
        /// </summary>
        public int    MaxPriceOnGoldConversionSerialized                                { set { MaxPriceOnGoldConversion = (CocDouble)value; } }
        /// <summary>
        /// Private setter, assigned only by MaxPriceOnGoldConversionSerialized.
        /// </summary>
        public CocDouble   MaxPriceOnGoldConversion                                           { get; private set; }
        /// <summary>
        /// Same int-to-CocDouble conversion, exposed through SkippMissionPrice.
        /// </summary>
        public int    SkippMissionPriceSerialized                                       { set { SkippMissionPrice = (CocDouble)value; } }
        public CocDouble   SkippMissionPrice                                                  { get; private set; }

        /// <summary>
        /// The stage skip values are auto-properties, 0 until set.
        /// </summary>
        public float PrestigeSkipStageIncrement                                         { get; set; }
        public float SkipStageGemPrice                                                  { get; set; }

        public float OrbMultiplierRewardAlternativeToBoosterOffer                       { get; set; }

        /// <summary>
        /// Copies the per-rank properties into eight new arrays, each holding ranks 1 to 6 at
        /// indexes 0 to 5 plus a trailing -1 entry. Call it after every rank property is set, and
        /// again after any change. Each call replaces the arrays, so a reference taken earlier
        /// keeps the old contents.
        /// </summary>
        public void CacheValues()
        {
            // Example: Rank1 to Rank6 factors of 2, 3, 4, 5, 6 and 7 give {2, 3, 4, 5, 6, 7, -1},
            // so rank 4 is read at index 3.
            HeroExperiencePointsFactorForAllRanks = new[] {
                HeroExperiencePointsFactorForRank1,
                HeroExperiencePointsFactorForRank2,
                HeroExperiencePointsFactorForRank3,
                HeroExperiencePointsFactorForRank4,
                HeroExperiencePointsFactorForRank5,
                HeroExperiencePointsFactorForRank6,
                -1
            };
            // The last entry here is a CocDouble built with the (-1, 0) constructor rather than
            // the plain -1 used in the int arrays.
            HeroC2MergeFactorForAllRanks = new[] {
                HeroC2MergeFactorForRank1,
                HeroC2MergeFactorForRank2,
                HeroC2MergeFactorForRank3,
                HeroC2MergeFactorForRank4,
                HeroC2MergeFactorForRank5,
                HeroC2MergeFactorForRank6,
                new CocDouble(-1, 0)
            };

            HeroExperiencePointsParameterForAllRanks = new[] {
                HeroExperiencePointsParameterForRank1,
                HeroExperiencePointsParameterForRank2,
                HeroExperiencePointsParameterForRank3,
                HeroExperiencePointsParameterForRank4,
                HeroExperiencePointsParameterForRank5,
                HeroExperiencePointsParameterForRank6,
                -1
            };

            // The float arrays from here on all end in -1.0f.
            HeroC2MergeExponentialFactorForAllRanks = new[] {
                HeroC2MergeExponentialFactorForRank1,
                HeroC2MergeExponentialFactorForRank2,
                HeroC2MergeExponentialFactorForRank3,
                HeroC2MergeExponentialFactorForRank4,
                HeroC2MergeExponentialFactorForRank5,
                HeroC2MergeExponentialFactorForRank6,
                -1.0f
            };

            HeroC2MergeStepModifierForAllRanks = new[] {
                HeroC2MergeStepModifierForRank1,
                HeroC2MergeStepModifierForRank2,
                HeroC2MergeStepModifierForRank3,
                HeroC2MergeStepModifierForRank4,
                HeroC2MergeStepModifierForRank5,
                HeroC2MergeStepModifierForRank6,
                -1.0f
            };

            HeroExperiencePointsStepForAllRanks = new[] {
                HeroExperiencePointsStepForRank1,
                HeroExperiencePointsStepForRank2,
                HeroExperiencePointsStepForRank3,
                HeroExperiencePointsStepForRank4,
                HeroExperiencePointsStepForRank5,
                HeroExperiencePointsStepForRank6,
                -1.0f
            };

            HeroC2AscendExponentialFactorForAllRanks = new[] {
                HeroC2AscendExponentialFactorForRank1,
                HeroC2AscendExponentialFactorForRank2,
                HeroC2AscendExponentialFactorForRank3,
                HeroC2AscendExponentialFactorForRank4,
                HeroC2AscendExponentialFactorForRank5,
                HeroC2AscendExponentialFactorForRank6,
                -1.0f
            };

            HeroC2AscendFactorForAllRanks = new[] {
                HeroC2AscendFactorForRank1,
                HeroC2AscendFactorForRank2,
                HeroC2AscendFactorForRank3,
                HeroC2AscendFactorForRank4,
                HeroC2AscendFactorForRank5,
                HeroC2AscendFactorForRank6,
                -1.0f
            };
        }
	}
}
