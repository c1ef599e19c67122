/*
 * Game-wide constants: channel names, config sheet names, movement, timing, combat and AI tuning
 * values, offer ids and limits. Most are const, so their values are copied into each caller at
 * compile time, and a change takes effect only when those callers are rebuilt. The array and the
 * dictionary are static readonly because those types cannot be const.
 */
using System.Collections.Generic;
using static ClashOfClickers.MissionSystem.Reward;

namespace ClashOfClickers
{
	public static class GlobalConstants
	{
		//Tap channel stats
		public const string ChnGame = "Game";
		public const string ChnDocs = "Docs";
		public const string ChnAnal = "Anal";
		public const string ChnNotifications = "Notifications";
		public const string ChnOffers = "Offers";
		public const string ChnIA = "IA";
		
		public const string Version = "Version";

		//ConfigSheet GIDs
		public const string Building = "Building";
    
		public const string Ship = "Ship";
    
		public const string ShipUpgrade = "ShipUpgrade";
    
		public const string UpgradeResources = "Upgrade Resources";
    
		public const string UpgradePerks = "Upgrade Perks";
		public const string EnemyArmy = "Enemy - Army";
		public const string EnemyHeroes = "EnemyHeroes";
		public const string IAEnemyUseHero = "IAEnemyUseHeroOptions";
    
		public const string UnitStats = "UnitStats";
		public const string OfferingsStageMultipliers = "OfferingsStageMultiplier";
		public const string OfferingsMerchandant = "OfferingsMerchandant";
		public const string OfferingsCrow = "OfferingsCrow";

		public const string BehaviourModifiers = "Behaviour Modifiers";

		public const string MetaSkills = "MetaSkills";

		public const string Heroes = "Heroes";
		public const string HeroesRarity = "HeroesRarity";
		public const string HeroesAffinity = "HeroesAffinity";
		public const string HeroesAscendRequisites = "HeroesAscendRequisites";

		public const string GlobalParameters = "Global Parameters";
		public const string ComboTotem = "Combo - Totem";
		public const string BuilderCrowReward = "Builder Crow Reward";
		public const string GachaRewards = "GachaRewards";
		public const string Gachas = "Gachas";
		public const string GachaRewardsPerStage = "NewGachaRewards";
		public const string GachaRewardWeights = "GachaRewardWeights";
		public const string GachaPerStage = "GachaPerStage";
		public const string ExtraStageGachaRewards = "ExtraStageGachaRewards";
		public const string SpecialOffers = "SpecialOffers";
		public const string ShopGems = "ShopGems";
		public const string ShopItems = "ShopItems";
		public const string ShopGold = "ShopGold";
		public const string ShopSections = "ShopSections";
		public const string ParametersTiersHeroesRank = "ParametersTiersHeroesRank";
		public const string Collectibles = "Collectibles";
		public const string CollectiblesRarities = "CollectiblesRarities";
		public const string LocalNotifications = "LocalNotifications";
		public const string HeroPowerups = "Hero Powerups";

		public const string Boosters = "Boosters";
		public const string Missions = "Missions";
		public const string MissionChest = "MissionChest";
		public const string DailyLoginRewards = "DailyLoginRewards";
		//Walk
		public const float MinBoreTime = 15.0f;
		public const float MaxBoreTime = 20.0f;
		public const float StepLength = 2.5f;
		public const float RadiusX = 3.3f;
		public const float RadiusY = 1.9f;
		public const float TotemRadiusX = 3.0f;
		public const float TotemRadiusY = 2.0f;
		public const float VillagerReachDist = 0.2f;
		public const float VillagersSleepTimeStep = 3.0f;

		public const float TapsPerTimeInterval = 0.5f;
	
		public const float Amplitude = 0.05f;

		public const float BuilderAllySpeed = 1.0f;
		public const float Frequency = 2000.0f;


		/// <summary>
		/// Result strings in upper case, like the difficulty texts below.
		/// </summary>
		public const string Victory = "VICTORY";
		public const string Defeat = "DEFEAT";

		//MAX Upgrades costs
		public const int NumberUpgradeResources = 25;
		public const int NumPerksPerUpgrade = 5;

		public const int MaximumNumberTemporalOffers = 4;

		public const float MaxAppearingTime = 0.3f;
		public const float MaxCurveTime = 0.7f;
		public const float AppearingDistanceY = 100.0f;

		/// <summary>
		/// Three multipliers around a neutral 1.0: 1.5 above it and 0.5 below it.
		/// </summary>
		public const float AdvantageUnitPercentage = 1.5f;
		public const float DisadvantageUnitPercentage = 0.5f;
		public const float NeutralUnitPercentage = 1.0f;


		/// <summary>
		/// Percent limits fall from 100 to 65 to 35 in Easy, Medium, Hard order, matching the three
		/// texts that follow.
		/// </summary>
		public const float EasyLimitPercentage = 100.0f;
		public const float MediumLimitPercentage = 65.0f;
		public const float HardLimitPercentage = 35.0f;

		public const string EasyText = "EASY";
		/// <summary>
		/// The name Mediumext holds "MEDIUM"; callers use the name as spelled.
		/// </summary>
		public const string Mediumext = "MEDIUM";
		public const string HardText = "HARD";

		public const float TimeToHideBalance = 5.0f;

		public const float GlowMaxTime = 0.5f;

		public const float NeutralUnitWeight = 1.0f;

		public const float TimeToBoard = 0.0f;

		public const float WarningScreenEnemyDistance = 75.0f;
		public const float TimeBetweenOrbsSound = 0.2f;
		public const float TimeBetweenSpawnSoundsInBuilder = 0.6f;
		public const float TimeBetweenSpawnSoundsInBattle = 1.2f;
		public const float TimeBetweenBattleFX = 0.08f;
		public const float TimeBetweenBattleFXWarrior = 0.4f;

		//Max rank for heroes
		public const int MaxHeroRank = 5;
		public const int MaximumRankPrestigePointsThreshold = 3;
		public const int MaximumRankHardCurrencyThreshold = 6;


		public const string TimeUnit = "/s";


		/// <summary>
		/// Six entries: MaxHeroAttackers, then 40 to 120 in steps of 20. The first entry follows
		/// that constant (20 now) and changes with it. A const can be used here before its
		/// declaration further down. The readonly field cannot be reassigned, but its elements can
		/// still be overwritten.
		/// </summary>
		public static readonly int[] NumLevelsInRarity = {
			GlobalConstants.MaxHeroAttackers,
			40,
			60,
			80,
			100,
			120
		};

		//*** IA Constants ***
		public const float IACollideRadiusMin = 0.25f;
		public const float IACollideRadiusMax = 0.4f;
		public const float TimeToMoveAwayFromHero = 0.2f;
		public const float IAHeroCollideRadiusMin = 0.7f;
		public const float IAHeroCollideRadiusMax = 0.7f;
		public const float MinDistanceToAttack = 20.0f;
		public const float HeroMaxDistancePrio = 20.0f;
		public const float UnitReachDistance = 1.5f;
		
		public const float BaseDistanceIAKillAll = 2.0f;
		/// <summary>
		/// Also supplies the first entry of NumLevelsInRarity, so changing it changes that table.
		/// </summary>
		public const int MaxWarriorAttackers = 3;
		public const int MaxHeroAttackers = 20;

		public const float LoadScreenHideDelay = 1.0f;

		public const int MaxSpawnUnits = 70;

		public const float ProduceUnitIncreaseRateSeconds = 1.0f;
		public const int ProduceUnitRateMultiplier = 2;

		public const int NumberOfVillagers = 12;
		public const int MaxPendingMerchantOfferings = 5;

		public const float DropWait = 5.0f;
		public const float DropWaitAfterMenu = 1.0f;

		public const float LifePotionSPerCen = 0.25f;
		public const float LifePotionMPerCen = 1.0f;

		/// <summary>
		/// Offer ids 0 to 11, all distinct. OfferIdByRewardType refers to OfferGems and OfferGold,
		/// so renumbering those also changes its mapping.
		/// </summary>
		public const int OfferOrbs = 0;
		public const int OfferApples = 1;
		public const int OfferSmallPotion = 2;
		public const int OfferGems = 3;
		public const int OfferGold = 4;
		public const int OfferBigPotion = 5;
		public const int OfferAscendItem = 6;
		public const int OfferHeroCard = 7;
		public const int OfferGacha = 8;
		public const int OfferAscendItemById = 9;
		public const int OfferBooster = 10;
		public const int OfferSouls = 11;

		/// <summary>
		/// Maps only Gems and Gold. For any other RewardType the indexer throws
		/// KeyNotFoundException and TryGetValue returns false. RewardType resolves unqualified
		/// through the using static directive at the top. The dictionary's contents stay mutable
		/// despite readonly.
		/// </summary>
		public static readonly Dictionary<RewardType, int> OfferIdByRewardType = new Dictionary<RewardType, int>()
		{
			{RewardType.Gems, OfferGems},
			{RewardType.Gold, OfferGold},
		};

		/// <summary>
		/// Two consecutive ids, 5 and 6.
		/// </summary>
		public const int StageGachaId = 5;
		public const int SpecialStageGachaId = 6;

		public const float ResurrectAlphaTime = 1.0f;

		public const int StageTriesToEnablePrestigeCallToAction = 2;
	}
}
