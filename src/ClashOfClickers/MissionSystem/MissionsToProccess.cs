using static ClashOfClickers.Documents.User;
using ClashOfClickers.Event;
using ClashOfClickers.Managers;
using TaldeNor.DesignPatterns;
using System;

namespace ClashOfClickers.MissionSystem
{
    /// <summary>
    /// Mission to defeat a number of enemy units
    /// </summary>
    public class DefeatEnemyUnitMission : Mission
    {
        /// <summary>
        /// ID to be used when passing the Fighter in the event arguments
        /// </summary>
        public const string FighterArgumentId = "Fighter";

        private EventArgs _eventArgs;

        /// <summary>
        /// Construct the Mission.
        /// </summary>
        /// <param name="id">Id of the Mission.</param>
        /// <param name="restriction">Restriction used in the Mission.</param>
        /// <param name="statistics">Statistics used in the Mission.</param>
        /// <param name="minStageReachedToStartMission">Min value of stage reached by the user to start the Mission.</param>
        /// <param name="targetAmountRange">Range in which the Mission will generate the target amount used to check if the Mission was completed.</param>
        /// <param name="rewardAmountRange">Range in which the Mission will generate the reward amount.</param>
        /// <param name="rewardType">Type of reward that this Mission gives to the user.</param>
        public DefeatEnemyUnitMission(string id, Restriction restriction, MissionStatistics statistics, int minStageReachedToStartMission, NumericRange targetAmountRange, NumericRange rewardAmountRange, Reward.RewardType rewardType, int chestPointsMission)
            : base(id, restriction, statistics, minStageReachedToStartMission, targetAmountRange, rewardAmountRange, rewardType, chestPointsMission)
        {
            // A single argument instance is reused for every defeated enemy. Each death overwrites
            // the Fighter entry before reporting, so anything reading the arguments after a later
            // death sees the newer fighter. The amount is whatever GetNewDefaultEvent set up.
            _eventArgs = EventArgs.GetNewDefaultEvent();
            // Construction alone subscribes the mission, so every instance created starts counting
            // immediately while the GameBattleManager singleton holds the handler.
            Singleton<GameBattleManager>.Instance.OnDeadEnemy += OnDeadEnemyHandler;
        }

        private void OnDeadEnemyHandler(Fighter sender, System.EventArgs e)
        {
            // The Fighter entry is replaced on every call rather than added to, so only the enemy
            // from the current event is stored.
            _eventArgs.Arguments[FighterArgumentId] = sender;
            OnMissionEventHandler(_eventArgs);
        }
    }

    /// <summary>
    /// Mission to earn a number of gold
    /// </summary>
    public class EarnGoldMission : Mission
    {
        /// <summary>
        /// Construct the Mission.
        /// </summary>
        /// <param name="id">Id of the Mission.</param>
        /// <param name="restriction">Restriction used in the Mission.</param>
        /// <param name="statistics">Statistics used in the Mission.</param>
        /// <param name="minStageReachedToStartMission">Min value of stage reached by the user to start the Mission.</param>
        /// <param name="targetAmountRange">Range in which the Mission will generate the target amount used to check if the Mission was completed.</param>
        /// <param name="rewardAmountRange">Range in which the Mission will generate the reward amount.</param>
        /// <param name="rewardType">Type of reward that this Mission gives to the user.</param>
        public EarnGoldMission(string id, Restriction restriction, MissionStatistics statistics, int minStageReachedToStartMission, NumericRange targetAmountRange, NumericRange rewardAmountRange, Reward.RewardType rewardType, int chestPointsMission)
            : base(id, restriction, statistics, minStageReachedToStartMission, targetAmountRange, rewardAmountRange, rewardType, chestPointsMission)
        {
            // Construction subscribes to the shared GameBuilderManager singleton. Every instance
            // created receives every resource change.
            Singleton<GameBuilderManager>.Instance.OnResource2Changed += OnResource2ChangedHandler;
        }

        /// <summary>
        /// Earned and spent gold share the same OnResource2Changed event and are split by sign.
        /// Only positive changes count here, and a change of exactly 0 is ignored by both missions.
        /// </summary>
        private void OnResource2ChangedHandler(CocDouble amount)
        {
            if (amount > 0)
            {
                OnMissionEventHandler(new EventArgs(amount));
            }
        }
    }


    /// <summary>
    /// Mission to generate a number of orbs
    /// </summary>
    public class GenerateOrbsMission : Mission
    {

        /// <summary>
        /// ID to be used when passing the game state in the event arguments
        /// </summary>
        public const string GameStateArgumentId = "GameState";

        /// <summary>
        /// ID to be used when passing the generation type in the event arguments
        /// </summary>
        public const string GeneratioTypeArgumentId = "GenerationType";

        /// <summary>
        /// The generation id values are what restrictions compare against, so renaming them changes
        /// which events match.
        /// </summary>
        private const string OnlineGenerationId = "Online";

        private const string OfflineGenerationId = "Offline";

        private const string ActiveGenerationId = "Activa";

        private const string PassiveGenerationId = "Pasiva";

        /// <summary>
        /// Construct the Mission.
        /// </summary>
        /// <param name="id">Id of the Mission.</param>
        /// <param name="restriction">Restriction used in the Mission.</param>
        /// <param name="statistics">Statistics used in the Mission.</param>
        /// <param name="minStageReachedToStartMission">Min value of stage reached by the user to start the Mission.</param>
        /// <param name="targetAmountRange">Range in which the Mission will generate the target amount used to check if the Mission was completed.</param>
        /// <param name="rewardAmountRange">Range in which the Mission will generate the reward amount.</param>
        /// <param name="rewardType">Type of reward that this Mission gives to the user.</param>
        public GenerateOrbsMission(string id, Restriction restriction, MissionStatistics statistics, int minStageReachedToStartMission, NumericRange targetAmountRange, NumericRange rewardAmountRange, Reward.RewardType rewardType, int chestPointsMission)
            : base(id, restriction, statistics, minStageReachedToStartMission, targetAmountRange, rewardAmountRange, rewardType, chestPointsMission)
        {
            // Three separate producer events feed one mission, so a restriction on game state or
            // generation type selects which of them count.
            Singleton<GameBuilderManager>.Instance.OnActiveResourceProduced += OnActiveOnlineResourceProducedHandler;
            Singleton<GameBuilderManager>.Instance.OnPassiveResourceProduced += OnOnlinePassiveGenerationOrbHandler;
            Singleton<GameBuilderManager>.Instance.OnOfflineEarningsGiven += OnOfflineOrbGenerationHandler;
        }

        /// <summary>
        /// Online active production. The orbs produced become the progress amount, tagged with the
        /// online game state and the active generation type.
        /// </summary>
        private void OnActiveOnlineResourceProducedHandler(CocDouble orbsGenerated)
        {
            EventArgs  eventArgs = new EventArgs(orbsGenerated);
            eventArgs.Arguments[GameStateArgumentId] = OnlineGenerationId;
            eventArgs.Arguments[GeneratioTypeArgumentId] = ActiveGenerationId;
            OnMissionEventHandler(eventArgs);
        }
        /// <summary>
        /// Online passive production, tagged with the online game state and the passive generation
        /// type, with the produced orbs as the amount.
        /// </summary>
        private void OnOnlinePassiveGenerationOrbHandler(CocDouble orbsGenerated)
        {
            EventArgs eventArgs = new EventArgs(orbsGenerated);
            eventArgs.Arguments[GameStateArgumentId] = OnlineGenerationId;
            eventArgs.Arguments[GeneratioTypeArgumentId] = PassiveGenerationId;
            OnMissionEventHandler(eventArgs);
        }
        /// <summary>
        /// Offline earnings report the orbs given as the amount and tag only the game state.
        /// </summary>
        private void OnOfflineOrbGenerationHandler(CocDouble orbsGenerated)
        {
            EventArgs eventArgs = new EventArgs(orbsGenerated);
            eventArgs.Arguments[GameStateArgumentId] = OfflineGenerationId;
            // Offline production has no active or passive split. The key is still written, as
            // null, so the arguments always carry both keys.
            eventArgs.Arguments[GeneratioTypeArgumentId] = null;
            OnMissionEventHandler(eventArgs);
        }
    }


    /// <summary>
    /// Mission to level up heroes
    /// </summary>
    public class LevelUpHeroMission : Mission
    {
        /// <summary>
        /// Construct the Mission.
        /// </summary>
        /// <param name="id">Id of the Mission.</param>
        /// <param name="restriction">Restriction used in the Mission.</param>
        /// <param name="statistics">Statistics used in the Mission.</param>
        /// <param name="minStageReachedToStartMission">Min value of stage reached by the user to start the Mission.</param>
        /// <param name="targetAmountRange">Range in which the Mission will generate the target amount used to check if the Mission was completed.</param>
        /// <param name="rewardAmountRange">Range in which the Mission will generate the reward amount.</param>
        /// <param name="rewardType">Type of reward that this Mission gives to the user.</param>
        public LevelUpHeroMission(string id, Restriction restriction, MissionStatistics statistics, int minStageReachedToStartMission, NumericRange targetAmountRange, NumericRange rewardAmountRange, Reward.RewardType rewardType, int chestPointsMission)
            : base(id, restriction, statistics, minStageReachedToStartMission, targetAmountRange, rewardAmountRange, rewardType, chestPointsMission)
        {
            // The subscription is made at construction, so progress counts from the moment the
            // mission object exists.
            Singleton<HeroesManager>.Instance.OnHeroLeveledUp += OnHeroLeveledUpHandler;
        }

        /// <summary>
        /// Each level-up event reports the default arguments. Nothing about the hero or the number
        /// of levels is passed on.
        /// </summary>
        private void OnHeroLeveledUpHandler(object sender, System.EventArgs e)
        {
            OnMissionEventHandler(EventArgs.Default);
        }

    }

    /// <summary>
    /// Mission to merge a number of Heroes
    /// </summary>
    public class MergeHeroMission : Mission
    {
        /// <summary>
        /// Construct the Mission.
        /// </summary>
        /// <param name="id">Id of the Mission.</param>
        /// <param name="restriction">Restriction used in the Mission.</param>
        /// <param name="statistics">Statistics used in the Mission.</param>
        /// <param name="minStageReachedToStartMission">Min value of stage reached by the user to start the Mission.</param>
        /// <param name="targetAmountRange">Range in which the Mission will generate the target amount used to check if the Mission was completed.</param>
        /// <param name="rewardAmountRange">Range in which the Mission will generate the reward amount.</param>
        /// <param name="rewardType">Type of reward that this Mission gives to the user.</param>
        public MergeHeroMission(string id, Restriction restriction, MissionStatistics statistics, int minStageReachedToStartMission, NumericRange targetAmountRange, NumericRange rewardAmountRange, Reward.RewardType rewardType, int chestPointsMission)
            : base(id, restriction, statistics, minStageReachedToStartMission, targetAmountRange, rewardAmountRange, rewardType, chestPointsMission)
        {
            // Merging is counted through hero removal. Every removal reports one unit of progress,
            // whatever caused it.
            Singleton<HeroesManager>.Instance.OnHeroRemoved += OnHeroRemovedHandler;
        }

        /// <summary>
        /// The removed hero's details in HeroEventArgs are not forwarded, so restrictions cannot
        /// filter by hero here.
        /// </summary>
        private void OnHeroRemovedHandler(HeroesManager sender, HeroEventArgs e)
        {
            OnMissionEventHandler(EventArgs.Default);
        }

    }

    /// <summary>
    /// Mission to Obtain a number of Heroes
    /// </summary>
    public class ObtainHeroMission : Mission
    {
        private EventArgs _eventArgs;

        /// <summary>
        /// Construct the Mission.
        /// </summary>
        /// <param name="id">Id of the Mission.</param>
        /// <param name="restriction">Restriction used in the Mission.</param>
        /// <param name="statistics">Statistics used in the Mission.</param>
        /// <param name="minStageReachedToStartMission">Min value of stage reached by the user to start the Mission.</param>
        /// <param name="targetAmountRange">Range in which the Mission will generate the target amount used to check if the Mission was completed.</param>
        /// <param name="rewardAmountRange">Range in which the Mission will generate the reward amount.</param>
        /// <param name="rewardType">Type of reward that this Mission gives to the user.</param>
        public ObtainHeroMission(string id, Restriction restriction, MissionStatistics statistics, int minStageReachedToStartMission, NumericRange targetAmountRange, NumericRange rewardAmountRange, Reward.RewardType rewardType, int chestPointsMission)
            : base(id, restriction, statistics, minStageReachedToStartMission, targetAmountRange, rewardAmountRange, rewardType, chestPointsMission)
        {
            // Every added hero reports an amount of 1 through one shared instance. Only the HeroId
            // entry changes between calls.
            _eventArgs = new EventArgs(1);
            Singleton<HeroesManager>.Instance.OnHeroAdded += OnHeroAdded;
        }

        private void OnHeroAdded(HeroesManager sender, HeroEventArgs e)
        {
            // This overwrites the previous hero's id, so the arguments hold only the most recent
            // hero added.
            _eventArgs.Arguments["HeroId"] = e.HeroID;
            OnMissionEventHandler(_eventArgs);
        }
    }

    /// <summary>
    /// Mission to play in Gacha
    /// </summary>
    public class PlayGachaMission : Mission
    {
        /// <summary>
        /// Construct the Mission.
        /// </summary>
        /// <param name="id">Id of the Mission.</param>
        /// <param name="restriction">Restriction used in the Mission.</param>
        /// <param name="statistics">Statistics used in the Mission.</param>
        /// <param name="minStageReachedToStartMission">Min value of stage reached by the user to start the Mission.</param>
        /// <param name="targetAmountRange">Range in which the Mission will generate the target amount used to check if the Mission was completed.</param>
        /// <param name="rewardAmountRange">Range in which the Mission will generate the reward amount.</param>
        /// <param name="rewardType">Type of reward that this Mission gives to the user.</param>
        public PlayGachaMission(string id, Restriction restriction, MissionStatistics statistics, int minStageReachedToStartMission, NumericRange targetAmountRange, NumericRange rewardAmountRange, Reward.RewardType rewardType, int chestPointsMission)
            : base(id, restriction, statistics, minStageReachedToStartMission, targetAmountRange, rewardAmountRange, rewardType, chestPointsMission)
        {
            // The subscription is made at construction on the GachaManager singleton.
            Singleton <GachaManager>.Instance.OnGachaOpened += OnGachaOpenedHandler;
        }

        /// <summary>
        /// Each opened gacha counts once through the default arguments. The opened DocGacha itself
        /// is not forwarded.
        /// </summary>
        private void OnGachaOpenedHandler(Documents.DocGacha gacha)
        {
            OnMissionEventHandler(EventArgs.Default);
        }

    }

    /// <summary>
    /// Mission to get a number of items
    /// </summary>
    public class GetItemMission : Mission
    {
        /// <summary>
        /// ID to be used when passing the Item Type in the event arguments
        /// </summary>
        public const string ItemTypeArgumentId = "ObjectType";

        /// <summary>
        /// These item id values are repeated in UseItemMission. Both missions and their
        /// restrictions must use the same strings for an item to match.
        /// </summary>
        private const string IdunAppleId = "Manzana";

        private const string SmallPotionId = "PocionPequeña";

        private const string BigPotionId = "PocionGrande";

        private EventArgs _eventArgs;

        /// <summary>
        /// Construct the Mission.
        /// </summary>
        /// <param name="id">Id of the Mission.</param>
        /// <param name="restriction">Restriction used in the Mission.</param>
        /// <param name="statistics">Statistics used in the Mission.</param>
        /// <param name="minStageReachedToStartMission">Min value of stage reached by the user to start the Mission.</param>
        /// <param name="targetAmountRange">Range in which the Mission will generate the target amount used to check if the Mission was completed.</param>
        /// <param name="rewardAmountRange">Range in which the Mission will generate the reward amount.</param>
        /// <param name="rewardType">Type of reward that this Mission gives to the user.</param>
        public GetItemMission(string id, Restriction restriction, MissionStatistics statistics, int minStageReachedToStartMission, NumericRange targetAmountRange, NumericRange rewardAmountRange, Reward.RewardType rewardType, int chestPointsMission)
            : base(id, restriction, statistics, minStageReachedToStartMission, targetAmountRange, rewardAmountRange, rewardType, chestPointsMission)
        {
            // Purchases share one reused argument instance whose amount comes from
            // GetNewDefaultEvent. Gacha and offering rewards instead build a fresh instance
            // carrying their own count.
            _eventArgs = EventArgs.GetNewDefaultEvent();
            Singleton<HeroesManager>.Instance.OnBuyIdunApple += OnBuyIdunAppleHandler;
            Singleton<HeroesManager>.Instance.OnBuyLifePotionS += OnBuyLifePotionSAppleHandler;
            Singleton<HeroesManager>.Instance.OnBuyLifePotionM += OnBuyLifePotionMAppleHandler;

            // Items can reach the player through three sources: purchases from HeroesManager,
            // gacha rewards and offerings. All three report under the same ObjectType key.
            Singleton<GachaManager>.Instance.OnGachaRewardGiven += OnGachaRewardGivenHandler;

            Singleton<OfferingManager>.Instance.OnIdunAppleRewardGiven += OnIdunAppleOfferingGivenHandler;
            Singleton<OfferingManager>.Instance.OnLifePotionSRewardGiven += OnLifePotionSOfferingGivenHandler;
            Singleton<OfferingManager>.Instance.OnLifePotionMRewardGiven += OnLifePotionMOfferingGivenHandler;
        }

        private void OnBuyIdunAppleHandler(object sender, System.EventArgs eventArgs)
        {
            // Only the item type is replaced. The reused instance keeps its default amount, so one
            // purchase event always reports that same amount.
            _eventArgs.Arguments[ItemTypeArgumentId] = IdunAppleId; 
            OnMissionEventHandler(_eventArgs);
        }

        private void OnBuyLifePotionSAppleHandler(object sender, System.EventArgs eventArgs)
        {
            _eventArgs.Arguments[ItemTypeArgumentId] = SmallPotionId;
            OnMissionEventHandler(_eventArgs);
        }

        private void OnBuyLifePotionMAppleHandler(object sender, System.EventArgs eventArgs)
        {
            _eventArgs.Arguments[ItemTypeArgumentId] = BigPotionId;
            OnMissionEventHandler(_eventArgs);
        }

        private void OnGachaRewardGivenHandler(object sender, System.EventArgs e, Documents.DocGachaReward reward)
        {
            // Only gacha rewards of Type 2 count here, and only subtypes 0, 1 and 2 map to an item
            // id. Any other type or subtype is dropped without reporting. The reward's Count
            // becomes the progress amount, so a reward with Count 3 adds 3 in one event.
            if(reward.Type == 2)
            { 
                if (reward.SubType == 0)
                {
                    EventArgs eventArgs = new EventArgs(reward.Count);
                    eventArgs.Arguments[ItemTypeArgumentId] = IdunAppleId;
                    OnMissionEventHandler(eventArgs);
                }
                else if (reward.SubType == 1)
                {
                    EventArgs eventArgs = new EventArgs(reward.Count);
                    eventArgs.Arguments[ItemTypeArgumentId] = SmallPotionId;
                    OnMissionEventHandler(eventArgs);
                }
                else if (reward.SubType == 2)
                {
                    EventArgs eventArgs = new EventArgs(reward.Count);
                    eventArgs.Arguments[ItemTypeArgumentId] = BigPotionId;
                    OnMissionEventHandler(eventArgs);
                }
            }
        }

        /// <summary>
        /// Offerings report the given amount directly, so an offering of 5 apples adds 5 in a
        /// single event.
        /// </summary>
        private void OnIdunAppleOfferingGivenHandler(int amount)
        {
            EventArgs eventArgs = new EventArgs(amount);
            eventArgs.Arguments[ItemTypeArgumentId] = IdunAppleId;
            OnMissionEventHandler(eventArgs);
        }

        private void OnLifePotionSOfferingGivenHandler(int amount)
        {
            EventArgs eventArgs = new EventArgs(amount);
            eventArgs.Arguments[ItemTypeArgumentId] = SmallPotionId;
            OnMissionEventHandler(eventArgs);
        }

        private void OnLifePotionMOfferingGivenHandler(int amount)
        {
            EventArgs eventArgs = new EventArgs(amount);
            eventArgs.Arguments[ItemTypeArgumentId] = BigPotionId;
            OnMissionEventHandler(eventArgs);
        }
    }

    /// <summary>
    /// Mission to use a number of items
    /// </summary>
    public class UseItemMission : Mission
    {
        /// <summary>
        /// ID to be used when passing the Item Type in the event arguments
        /// </summary>
        public const string ItemTypeArgumentId = "ObjectType";

        /// <summary>
        /// These must stay identical to the ids in GetItemMission so one restriction value works
        /// for both getting and using an item.
        /// </summary>
        private const string IdunAppleId = "Manzana";

        private const string SmallPotionId = "PocionPequeña";

        private const string BigPotionId = "PocionGrande";

        private EventArgs _eventArgs;

        /// <summary>
        /// Construct the Mission.
        /// </summary>
        /// <param name="id">Id of the Mission.</param>
        /// <param name="restriction">Restriction used in the Mission.</param>
        /// <param name="statistics">Statistics used in the Mission.</param>
        /// <param name="minStageReachedToStartMission">Min value of stage reached by the user to start the Mission.</param>
        /// <param name="targetAmountRange">Range in which the Mission will generate the target amount used to check if the Mission was completed.</param>
        /// <param name="rewardAmountRange">Range in which the Mission will generate the reward amount.</param>
        /// <param name="rewardType">Type of reward that this Mission gives to the user.</param>
        public UseItemMission(string id, Restriction restriction, MissionStatistics statistics, int minStageReachedToStartMission, NumericRange targetAmountRange, NumericRange rewardAmountRange, Reward.RewardType rewardType, int chestPointsMission)
            : base(id, restriction, statistics, minStageReachedToStartMission, targetAmountRange, rewardAmountRange, rewardType, chestPointsMission)
        {
            // Potion use reuses this default instance and reports its fixed amount. Apple use
            // builds its own arguments instead.
            _eventArgs = EventArgs.GetNewDefaultEvent();
            Singleton<HeroesManager>.Instance.OnUseIdunApple += OnUseIdunAppleHandler;
            Singleton<HeroesManager>.Instance.OnUseLifePotionS += OnUseLifePotionSAppleHandler;
            Singleton<HeroesManager>.Instance.OnUseLifePotionM += OnUseLifePotionMAppleHandler;
        }

        /// <summary>
        /// Apple use carries the amount from UseItemEventArgs, so using 4 apples at once adds 4.
        /// The potion handlers report only the default amount per event.
        /// </summary>
        private void OnUseIdunAppleHandler(object sender, UseItemEventArgs useItemEventArgs)
        {
            EventArgs eventArgs = new EventArgs(useItemEventArgs.Amount);
            eventArgs.Arguments[ItemTypeArgumentId] = IdunAppleId;
            OnMissionEventHandler(eventArgs);
        }

        /// <summary>
        /// The System.EventArgs received here is not read. Only the item type is set on the shared
        /// instance.
        /// </summary>
        private void OnUseLifePotionSAppleHandler(object sender, System.EventArgs eventArgs)
        {
            _eventArgs.Arguments[ItemTypeArgumentId] = SmallPotionId;
            OnMissionEventHandler(_eventArgs);
        }

        private void OnUseLifePotionMAppleHandler(object sender, System.EventArgs eventArgs)
        {
            _eventArgs.Arguments[ItemTypeArgumentId] = BigPotionId;
            OnMissionEventHandler(_eventArgs);
        }
    }

    /// <summary>
    /// Mission to obtain a number of inventory items
    /// </summary>
    public class GetInventoryItemMission : Mission
    {

        /// <summary>
        /// ID to be used when passing the inventory item in the event arguments
        /// </summary>
        public const string InventoryItemArgumentId = "InventoryItem";

        /// <summary>
        /// Construct the Mission.
        /// </summary>
        /// <param name="id">Id of the Mission.</param>
        /// <param name="restriction">Restriction used in the Mission.</param>
        /// <param name="statistics">Statistics used in the Mission.</param>
        /// <param name="minStageReachedToStartMission">Min value of stage reached by the user to start the Mission.</param>
        /// <param name="targetAmountRange">Range in which the Mission will generate the target amount used to check if the Mission was completed.</param>
        /// <param name="rewardAmountRange">Range in which the Mission will generate the reward amount.</param>
        /// <param name="rewardType">Type of reward that this Mission gives to the user.</param>
        public GetInventoryItemMission(string id, Restriction restriction, MissionStatistics statistics, int minStageReachedToStartMission, NumericRange targetAmountRange, NumericRange rewardAmountRange, Reward.RewardType rewardType, int chestPointsMission)
            : base(id, restriction, statistics, minStageReachedToStartMission, targetAmountRange, rewardAmountRange, rewardType, chestPointsMission)
        {
            // The subscription is made at construction on the EconomyManager singleton.
            Singleton<EconomyManager>.Instance.OnInventoryItemObtained += OnInventoryItemObtainedHandler;
        }

        /// <summary>
        /// The inventory item enum value is stored as is under InventoryItem, and the amount
        /// becomes the progress. For example, obtaining 20 of an item adds 20.
        /// </summary>
        private void OnInventoryItemObtainedHandler(UserInventory.Items inventoryItemId, int amount)
        {
            EventArgs eventArgs = new EventArgs(amount);
            eventArgs.Arguments[InventoryItemArgumentId] = inventoryItemId;
            OnMissionEventHandler(eventArgs);
        }
    }

    /// <summary>
    /// Mission to buy a number of upgrades
    /// </summary>
    public class BuyUpgradeMission : Mission
    {
        /// <summary>
        /// Construct the Mission.
        /// </summary>
        /// <param name="id">Id of the Mission.</param>
        /// <param name="restriction">Restriction used in the Mission.</param>
        /// <param name="statistics">Statistics used in the Mission.</param>
        /// <param name="minStageReachedToStartMission">Min value of stage reached by the user to start the Mission.</param>
        /// <param name="targetAmountRange">Range in which the Mission will generate the target amount used to check if the Mission was completed.</param>
        /// <param name="rewardAmountRange">Range in which the Mission will generate the reward amount.</param>
        /// <param name="rewardType">Type of reward that this Mission gives to the user.</param>
        public BuyUpgradeMission(string id, Restriction restriction, MissionStatistics statistics, int minStageReachedToStartMission, NumericRange targetAmountRange, NumericRange rewardAmountRange, Reward.RewardType rewardType, int chestPointsMission)
            : base(id, restriction, statistics, minStageReachedToStartMission, targetAmountRange, rewardAmountRange, rewardType, chestPointsMission)
        {
            // The subscription is made at construction on the EconomyManager singleton.
            Singleton<EconomyManager>.Instance.OnUpgradeLevelUp += OnUpgradeLevelUp;
        }

        /// <summary>
        /// The number of levels bought in one action is the progress amount, so buying 10 upgrade
        /// levels at once adds 10. The upgrade index is stored for restrictions.
        /// </summary>
        private void OnUpgradeLevelUp(int upgradeIndex, int levelUpsCount)
        {
            EventArgs eventArgs = new EventArgs(levelUpsCount);
            eventArgs.Arguments["UpgradeIndex"] = upgradeIndex;
            OnMissionEventHandler(eventArgs);
        }
    }

    /// <summary>
    /// Mission to use powerups
    /// </summary>
    public class UsePowerUpMission : Mission
    {

        /// <summary>
        /// ID to be used when passing the Powerup in the event arguments
        /// </summary>
        public const string PowerUpTypeArgumentId = "PowerUpType";

        private EventArgs _eventArgs;

        /// <summary>
        /// Construct the Mission.
        /// </summary>
        /// <param name="id">Id of the Mission.</param>
        /// <param name="restriction">Restriction used in the Mission.</param>
        /// <param name="statistics">Statistics used in the Mission.</param>
        /// <param name="minStageReachedToStartMission">Min value of stage reached by the user to start the Mission.</param>
        /// <param name="targetAmountRange">Range in which the Mission will generate the target amount used to check if the Mission was completed.</param>
        /// <param name="rewardAmountRange">Range in which the Mission will generate the reward amount.</param>
        /// <param name="rewardType">Type of reward that this Mission gives to the user.</param>
        public UsePowerUpMission(string id, Restriction restriction, MissionStatistics statistics, int minStageReachedToStartMission, NumericRange targetAmountRange, NumericRange rewardAmountRange, Reward.RewardType rewardType, int chestPointsMission)
            : base(id, restriction, statistics, minStageReachedToStartMission, targetAmountRange, rewardAmountRange, rewardType, chestPointsMission)
        {
            // Spawned power-ups share one reused instance. Only the PowerUpType entry changes per
            // event.
            _eventArgs = EventArgs.GetNewDefaultEvent();
            // The subscription is made at construction on the PowerupManager singleton.
            Singleton<PowerupManager>.Instance.OnPowerupSpawn += OnPowerupSpawnHandler;
        }

        private void OnPowerupSpawnHandler(PowerupManager sender, PowerupManagerEventArgs powerupManagerEventArgs)
        {
            // Only player-triggered spawns count. Other spawns are ignored.
            if(powerupManagerEventArgs.IsPlayer)
            {
                _eventArgs.Arguments[PowerUpTypeArgumentId] = powerupManagerEventArgs.PowerUp;
                OnMissionEventHandler(_eventArgs);
            }
        }
    }

    /// <summary>
    /// Mission to buy items from the merchandise merchant
    /// </summary>
    public class ConsumeMerchantMission : Mission
    {
        /// <summary>
        /// Construct the Mission.
        /// </summary>
        /// <param name="id">Id of the Mission.</param>
        /// <param name="restriction">Restriction used in the Mission.</param>
        /// <param name="statistics">Statistics used in the Mission.</param>
        /// <param name="minStageReachedToStartMission">Min value of stage reached by the user to start the Mission.</param>
        /// <param name="targetAmountRange">Range in which the Mission will generate the target amount used to check if the Mission was completed.</param>
        /// <param name="rewardAmountRange">Range in which the Mission will generate the reward amount.</param>
        /// <param name="rewardType">Type of reward that this Mission gives to the user.</param>
        public ConsumeMerchantMission(string id, Restriction restriction, MissionStatistics statistics, int minStageReachedToStartMission, NumericRange targetAmountRange, NumericRange rewardAmountRange, Reward.RewardType rewardType, int chestPointsMission)
            : base(id, restriction, statistics, minStageReachedToStartMission, targetAmountRange, rewardAmountRange, rewardType, chestPointsMission)
        {
            // The subscription is made on the OfferingMerchant instance that exists at
            // construction time. A merchant assigned later would not be listened to.
            Singleton<OfferingManager>.Instance.OfferingMerchant.OnOfferConsumed += OnConsumeMerchandiseHandler;
        }

        private void OnConsumeMerchandiseHandler(object sender, System.EventArgs e)
        {
            OnMissionEventHandler(EventArgs.Default);
        }
    }

    /// <summary>
    /// Mission to upgrade the ship
    /// </summary>
    public class UpgradeShipMission : Mission
    {
        /// <summary>
        /// Construct the Mission.
        /// </summary>
        /// <param name="id">Id of the Mission.</param>
        /// <param name="restriction">Restriction used in the Mission.</param>
        /// <param name="statistics">Statistics used in the Mission.</param>
        /// <param name="minStageReachedToStartMission">Min value of stage reached by the user to start the Mission.</param>
        /// <param name="targetAmountRange">Range in which the Mission will generate the target amount used to check if the Mission was completed.</param>
        /// <param name="rewardAmountRange">Range in which the Mission will generate the reward amount.</param>
        /// <param name="rewardType">Type of reward that this Mission gives to the user.</param>
        public UpgradeShipMission(string id, Restriction restriction, MissionStatistics statistics, int minStageReachedToStartMission, NumericRange targetAmountRange, NumericRange rewardAmountRange, Reward.RewardType rewardType, int chestPointsMission)
            : base(id, restriction, statistics, minStageReachedToStartMission, targetAmountRange, rewardAmountRange, rewardType, chestPointsMission)
        {
            // The handler is attached to the Ship present at construction. A replaced Ship would
            // not report upgrades to this mission.
            Singleton<GameBuilderManager>.Instance.Ship.OnShipUpgraded += OnShipUpgradedHandler;
        }

        /// <summary>
        /// Each upgrade counts as one through the default arguments, with no upgrade level or
        /// detail forwarded.
        /// </summary>
        private void OnShipUpgradedHandler()
        {
            OnMissionEventHandler(EventArgs.Default);
        }
    }

    /// <summary>
    /// Mission to hit crows
    /// </summary>
    public class HitCrowMission : Mission
    {
        /// <summary>
        /// Construct the Mission.
        /// </summary>
        /// <param name="id">Id of the Mission.</param>
        /// <param name="restriction">Restriction used in the Mission.</param>
        /// <param name="statistics">Statistics used in the Mission.</param>
        /// <param name="minStageReachedToStartMission">Min value of stage reached by the user to start the Mission.</param>
        /// <param name="targetAmountRange">Range in which the Mission will generate the target amount used to check if the Mission was completed.</param>
        /// <param name="rewardAmountRange">Range in which the Mission will generate the reward amount.</param>
        /// <param name="rewardType">Type of reward that this Mission gives to the user.</param>
        public HitCrowMission(string id, Restriction restriction, MissionStatistics statistics, int minStageReachedToStartMission, NumericRange targetAmountRange, NumericRange rewardAmountRange, Reward.RewardType rewardType, int chestPointsMission)
            : base(id, restriction, statistics, minStageReachedToStartMission, targetAmountRange, rewardAmountRange, rewardType, chestPointsMission)
        {
            // Each crow tap reports one default event, with no further detail.
            Singleton<GameBuilderManager>.Instance.OnCrowTapped += OnCrowHitHandler;
        }

        private void OnCrowHitHandler()
        {
            OnMissionEventHandler(EventArgs.Default);
        }
    }

    /// <summary>
    /// Mission to Spend a number of gold
    /// </summary>
    public class SpendGoldMission : Mission
    {
        /// <summary>
        /// Construct the Mission.
        /// </summary>
        /// <param name="id">Id of the Mission.</param>
        /// <param name="restriction">Restriction used in the Mission.</param>
        /// <param name="statistics">Statistics used in the Mission.</param>
        /// <param name="minStageReachedToStartMission">Min value of stage reached by the user to start the Mission.</param>
        /// <param name="targetAmountRange">Range in which the Mission will generate the target amount used to check if the Mission was completed.</param>
        /// <param name="rewardAmountRange">Range in which the Mission will generate the reward amount.</param>
        /// <param name="rewardType">Type of reward that this Mission gives to the user.</param>
        public SpendGoldMission(string id, Restriction restriction, MissionStatistics statistics, int minStageReachedToStartMission, NumericRange targetAmountRange, NumericRange rewardAmountRange, Reward.RewardType rewardType, int chestPointsMission)
            : base(id, restriction, statistics, minStageReachedToStartMission, targetAmountRange, rewardAmountRange, rewardType, chestPointsMission)
        {
            // This subscribes to the same event as EarnGoldMission. Each mission reacts only to
            // its own sign of change.
            Singleton<GameBuilderManager>.Instance.OnResource2Changed += OnResource2ChangedHandler;
        }

        /// <summary>
        /// Only negative changes count as spending. The sign is flipped so progress grows, for
        /// example a change of -150 reports 150 spent. A change of 0 reports nothing.
        /// </summary>
        private void OnResource2ChangedHandler(CocDouble amount)
        {
            if (amount < 0)
            {
                OnMissionEventHandler(new EventArgs(-amount));
            }
        }
    }

    /// <summary>
    /// Mission to spend a number of prestige points
    /// </summary>
    public class SpendPrestigePointsMission : Mission
    {
        /// <summary>
        /// Construct the Mission.
        /// </summary>
        /// <param name="id">Id of the Mission.</param>
        /// <param name="restriction">Restriction used in the Mission.</param>
        /// <param name="statistics">Statistics used in the Mission.</param>
        /// <param name="minStageReachedToStartMission">Min value of stage reached by the user to start the Mission.</param>
        /// <param name="targetAmountRange">Range in which the Mission will generate the target amount used to check if the Mission was completed.</param>
        /// <param name="rewardAmountRange">Range in which the Mission will generate the reward amount.</param>
        /// <param name="rewardType">Type of reward that this Mission gives to the user.</param>
        public SpendPrestigePointsMission(string id, Restriction restriction, MissionStatistics statistics, int minStageReachedToStartMission, NumericRange targetAmountRange, NumericRange rewardAmountRange, Reward.RewardType rewardType, int chestPointsMission)
            : base(id, restriction, statistics, minStageReachedToStartMission, targetAmountRange, rewardAmountRange, rewardType, chestPointsMission)
        {
            // The subscription is made at construction on the GameBuilderManager singleton.
            Singleton<GameBuilderManager>.Instance.OnPrestigePointsSpent += OnPrestigePointsSpentHandler;
        }

        private void OnPrestigePointsSpentHandler(CocDouble amount)
        {
            // The spent amount is passed through unchanged, with no sign check, unlike the gold
            // missions.
            OnMissionEventHandler(new EventArgs(amount));
        }
    }

    /// <summary>
    /// Mission to win battles
    /// </summary>
    public class WinBattlesMission : Mission
    {
        private EventArgs _eventArgs;

        /// <summary>
        /// Construct the Mission.
        /// </summary>
        /// <param name="id">Id of the Mission.</param>
        /// <param name="restriction">Restriction used in the Mission.</param>
        /// <param name="statistics">Statistics used in the Mission.</param>
        /// <param name="minStageReachedToStartMission">Min value of stage reached by the user to start the Mission.</param>
        /// <param name="targetAmountRange">Range in which the Mission will generate the target amount used to check if the Mission was completed.</param>
        /// <param name="rewardAmountRange">Range in which the Mission will generate the reward amount.</param>
        /// <param name="rewardType">Type of reward that this Mission gives to the user.</param>
        public WinBattlesMission(string id, Restriction restriction, MissionStatistics statistics, int minStageReachedToStartMission, NumericRange targetAmountRange, NumericRange rewardAmountRange, Reward.RewardType rewardType, int chestPointsMission)
            : base(id, restriction, statistics, minStageReachedToStartMission, targetAmountRange, rewardAmountRange, rewardType, chestPointsMission)
        {
            // One instance is reused for every battle. Between events it still holds the last
            // snapshot, so a win is reported with whatever counts the latest OnBattleBegin stored.
            _eventArgs = EventArgs.GetNewDefaultEvent();
            Singleton<GameBattleManager>.Instance.OnBattleBegin += OnBattleBeginHandler;
            Singleton<GameBattleManager>.Instance.OnBattleEndResult += OnBattleEndResultHandler;
        }

        /// <summary>
        /// The three unit amounts are captured when the battle starts, not when it ends. The
        /// reported values therefore describe the army that entered the battle, even if units died
        /// during it.
        /// </summary>
        private void OnBattleBeginHandler(GameBattleManager sender, System.EventArgs e)
        {
            // These keys must keep matching the names the mission restriction compares against.
            // The same shared instance is overwritten at every battle start.
            _eventArgs.Arguments["Defensa"] = Singleton<UserManager>.Instance.UnitAAmount;
            _eventArgs.Arguments["Agilidad"] = Singleton<UserManager>.Instance.UnitBAmount;
            _eventArgs.Arguments["Fuerza"] = Singleton<UserManager>.Instance.UnitCAmount;
        }

        /// <summary>
        /// Only a won battle reports progress. A lost battle leaves the arguments from its start in
        /// place, and the next OnBattleBegin overwrites them.
        /// </summary>
        private void OnBattleEndResultHandler(GameBattleManager sender, BattleEndResultEventArgs e)
        {
            if(e.BattleWin)
            {
                OnMissionEventHandler(_eventArgs);
            }
        }

    }
}
