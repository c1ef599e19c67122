/*
 * Loads the game's tuning tables from a GoogleSpreadsheet download and hands them to the rest of
 * the game through indexed getters and a few properties. Init must run first: it stores the
 * spreadsheet client, sets starting tables and subscribes to the client's new-version event, which
 * is only passed on as OnNewDataDownloaded. LoadData asks the client for data. On success it
 * records the version, runs one reader per worksheet through a wrapper that logs and swallows each
 * reader's exception, builds Missions and then raises OnLoadDataFinish. Most readers replace their
 * table with a new one built from the rows. The per-stage gacha reader instead attaches data to
 * objects built by earlier readers.
 */
using System;
using System.Collections.Generic;
using TaldeNor.Utils;
using GSSNiceJson;
using AlleTro;
using ClashOfClickers.Documents;
using ClashOfClickers.Data;
using System.Reflection;
using UnityEngine;

namespace ClashOfClickers.Managers
{
    /// <summary>
    /// Every parsed table sits in a private field here, and other code reaches the rows only
    /// through the getters and properties in the region below.
    /// </summary>
    public class DocumentManager : MonoBehaviour
    {
        public delegate void LoadDataFinishEventHandler();
        /// <summary>
        /// Raised at the end of a successful LoadData, after every worksheet reader has run,
        /// including readers that logged a parse error. A failed download only logs and does not
        /// raise it.
        /// </summary>
        public event LoadDataFinishEventHandler OnLoadDataFinish;

        public delegate void NewDataDownloadedEventHandler();

        /// <summary>
        /// Raised when the spreadsheet client reports a new version. The tables are not reread at
        /// that moment, so they keep their current contents until LoadData runs again.
        /// </summary>
        public event NewDataDownloadedEventHandler OnNewDataDownloaded;

        public bool ErrorReadingResources;

        private List<DocBuildingLevel> _buildingLevels;
        private List<DocShipUpgrade> _shipUpgrades;
        private List<DocUpgradeResources> _upgradeResources;
        private List<DocUpgradePerk> _upgradePerks;
        private List<DocEnemyArmy> _enemyArmy;
        private List<DocEnemyHeroes> _enemyHeroes;
        private List<DocIAEnemy> _iaEnemyUseHeroOptions;
        private List<DocUnitStats> _unitStats;
        /// <summary>
        /// Keyed by OfferKind. Each list holds (MaxStage, Multiplier) pairs in the order the rows
        /// appear in the sheet, with no sorting.
        /// </summary>
        private Dictionary<int, List<KeyValuePair<int, int>>> _offeringStageMultipliers;
        private List<DocOfferingMerchandant> _offeringsMerchandant;
        private List<DocOfferingCrow> _offeringsCrow;
        private List<DocOfferingDailyLogin> _dailyLoginRewards;

        private List<DocBooster> _boosters;
        private List<DocBehaviourModifier> _behaviourModifiers;
        private List<DocMetaSkill> _metaSkills;
        private List<DocHero> _heroes;
        private List<DocHeroesRarity> _heroesRarity;
        /// <summary>
        /// The outer index is a HeroId and the inner list holds every affinity row for that hero.
        /// Ids that have no rows still get an empty inner list.
        /// </summary>
        private List<List<DocHeroesAffinity>> _heroesAffinity;
        /// <summary>
        /// Indexed by HeroId in the same way as _heroesAffinity, one inner list of requisite rows
        /// per hero.
        /// </summary>
        private List<List<DocHeroesAscendRequisites>> _hereosAscendRequisites;
        private List<DocHeroPowerup> _heroPowerups;
        private List<DocParametersTiersHeroesRanks> _parametersTiersHeroesRanks;
        /// <summary>
        /// After Init this one object is kept across loads. Each load overwrites only the
        /// properties named in the sheet, so a property missing from a later download keeps its
        /// earlier value.
        /// </summary>
        private DocGlobalParameters _globalParameters;
        /// <summary>
        /// Also kept across loads after Init. Loading replaces its Combos array rather than the
        /// object, so a reference taken from ComboTotem stays current.
        /// </summary>
        private DocComboTotem _comboTotem;
        private List<DocBuilderCrowReward> _builderCrowReward;

        /// <summary>
        /// The outer index is a GachaId. It is padded with empty lists for ids that have no reward
        /// rows, so every position up to the highest id exists.
        /// </summary>
        private List<List<DocGachaReward>> _gachaRewards;
        private List<DocGacha> _gachas;
        /// <summary>
        /// Built from the whole sheets node at the end of ReadDataFromJsonNode, so it stays null
        /// until the first successful load.
        /// </summary>
        public DataMissions Missions { get; private set; }
        private List<DocGachaPerStage> _gachasPerStage;
        private List<DocExtraStageGachaReward> _extraStageGachaRewards;
        /// <summary>
        /// A row's position in this list is the weight id that the NewGachaRewards cells refer to.
        /// The list therefore has to be filled before that sheet is read.
        /// </summary>
        private List<FixedRewardAmountWeights> _fixedRewardAmountWeights;

        private List<DocSpecialOffer> _specialOffers;
        private List<DocShopGems> _shopGems;
        private List<DocShopItems> _shopItems;
        private List<DocShopGold> _shopGold;
        private List<DocShopSection> _shopSections;
        private List<DocCollectible> _collectibles;
        private List<DocCollectibleRarity> _collectiblesRarities;
        private List<DocLocalNotification> _localNotifications;

        /// <summary>
        /// Assigned by Init. LoadData calls into it, so Init has to come first.
        /// </summary>
        private GoogleSpreadsheet _gss;

        /// <summary>
        /// Empty until the first successful download. After that it holds the version and build
        /// joined by a dash.
        /// </summary>
        private string _currentDataVersion = string.Empty;

        #region Properties

        public DocGlobalParameters GlobalParameters => _globalParameters;

        /// <summary>
        /// This shows the usual getter shape. With 4 perks, index 9 returns the perk at index 3,
        /// while index -1 is passed to the list unchanged. The offering getters and
        /// BuilderCrowReward handle ranges their own way.
        /// </summary>
        public DocUpgradePerk GetUpgradePerks(int index)
        {
            return GetElementFromList(_upgradePerks, index);
        }

        /// <summary>
        /// The count getters read the live list. A load swaps in a new list, so a count taken
        /// before LoadData finishes can differ from one taken after.
        /// </summary>
        public int GetUpgradePerksCount()
        {
            return _upgradePerks.Count;
        }


        public DocBuildingLevel GetBuildingLevels(int index)
        {
            return GetElementFromList(_buildingLevels, index);
        }

        public int GetBuildingLevelsCount()
        {
            return _buildingLevels.Count;
        }


        public DocShipUpgrade GetShipUpgrade(int index)
        {
            return GetElementFromList(_shipUpgrades, index);
        }

        public int GetShipUpgradesCount()
        {
            return _shipUpgrades.Count;
        }

        public DocComboTotem ComboTotem => _comboTotem;

        /// <summary>
        /// Unlike GetElementFromList, this clamps at both ends and copes with an empty table. No
        /// rows gives a new default object. With 3 rows, both id 7 and id -1 return the row at
        /// index 2.
        /// </summary>
        public DocBuilderCrowReward BuilderCrowReward(int id)
        {
            if (_builderCrowReward == null || _builderCrowReward.Count == 0)
            {
                return new DocBuilderCrowReward();
            }
            if (id < 0 || id >= _builderCrowReward.Count)
                id = _builderCrowReward.Count - 1;
            return _builderCrowReward[id];
        }

        public int GetBuilderCrowCount()
        {
            return _builderCrowReward.Count;
        }



        /// <summary>
        /// Returns the live dictionary. A reload assigns a new one, so a reference held across
        /// loads keeps the old data.
        /// </summary>
        public Dictionary<int, List<KeyValuePair<int, int>>> OfferingStageMultipliers => _offeringStageMultipliers;

        /// <summary>
        /// An out-of-range index returns null here instead of the last row, so the clamping inside
        /// GetElementFromList is never reached. Callers get null and must check for it.
        /// </summary>
        public DocOfferingMerchandant GetOfferingMerchandant(int index)
        {
            if (index < 0 || index >= GetOfferingsMerchandantCount())
            {
                return null;
            }

            return GetElementFromList(_offeringsMerchandant, index);
        }

        public int GetOfferingsMerchandantCount()
        {
            return _offeringsMerchandant.Count;
        }

        /// <summary>
        /// Follows the same null-on-out-of-range rule as GetOfferingMerchandant.
        /// </summary>
        public DocOfferingCrow GetOfferingCrow(int index)
        {
            if (index < 0 || index >= GetOfferingsCrowCount())
            {
                return null;
            }

            return GetElementFromList(_offeringsCrow, index);
        }

        public int GetOfferingsCrowCount()
        {
            return _offeringsCrow.Count;
        }

        public DocBehaviourModifier GetBehaviourModifiers(int index)
        {
            return GetElementFromList(_behaviourModifiers, index);
        }

        public int GetBehaviourModifiersCount()
        {
            return _behaviourModifiers.Count;
        }






        public DocMetaSkill GetMetaSkills(int index)
        {
            return GetElementFromList(_metaSkills, index);
        }

        public int GetMetaSkillsCount()
        {
            return _metaSkills.Count;
        }

        /// <summary>
        /// heroType is only a list position. It matches a hero's Id column only when the Heroes
        /// sheet lists ids in order from 0.
        /// </summary>
        public DocHero GetHeroes(int heroType)
        {
            return GetElementFromList(_heroes, heroType);
        }

        public int GetHeroesCount()
        {
            return _heroes.Count;
        }

        /// <summary>
        /// powerUpId is a list position. ReadDatabaseHeroPowerups decides those positions by
        /// placing rows according to their Id column.
        /// </summary>
        public DocHeroPowerup GetPowerUpInfo(int powerUpId)
        {
            return GetElementFromList(_heroPowerups, powerUpId);
        }

        public int PowerupsCount
        {
            get { return _heroPowerups.Count; }
        }




        /// <summary>
        /// boosterId is a list position, so it matches the Id column only when the Boosters sheet
        /// lists ids from 0 in order.
        /// </summary>
        public DocBooster GetBooster(int boosterId)
        {
            return GetElementFromList(_boosters, boosterId);
        }

        public int GetBoostersCount()
        {
            return _boosters.Count;
        }

        public string CurrentDataVersion => _currentDataVersion;

        /// <summary>
        /// Two-level lookup. The GachaId picks the inner list, clamped to the last gacha, and then
        /// rewardIndex is clamped within that list. A padded gacha id has an empty inner list, so
        /// check GetGachaRewardsCount first; it returns 0 for such ids.
        /// </summary>
        public DocGachaReward GetGachaReward(int gachaIndex, int rewardIndex)
        {
            var list = GetElementFromList(_gachaRewards, gachaIndex);
            if (list != null)
            {
                return GetElementFromList(list, rewardIndex);
            }

            return null;
        }

        public int GetGachaRewardsCount(int gachaIndex)
        {
            var list = GetElementFromList(_gachaRewards, gachaIndex);
            if (list != null)
            {
                return list.Count;
            }

            return 0;
        }

        public DocGacha GetGacha(int gachaIndex)
        {
            return GetElementFromList(_gachas, gachaIndex);
        }

        public int GetGachasCount()
        {
            return _gachas.Count;
        }

        /// <summary>
        /// Picks the gacha row for a victory count. Counts inside the table are used directly,
        /// larger ones wrap around, and negative ones use row 0. With 4 rows, victory 9 gives 9 % 4
        /// = 1. The table needs at least one row, because the wrap divides by the row count.
        /// </summary>
        public DocGachaPerStage GetGachaPerStage(int victory)
        {
            if (victory >= 0)
            {
                if (victory < GetGachasPerStageCount())
                {
                    return GetElementFromList(_gachasPerStage, victory);
                }
                else
                {
                    return GetElementFromList(_gachasPerStage, victory % GetGachasPerStageCount());
                }
            }
            else
            {
                return GetElementFromList(_gachasPerStage, 0);
            }
        }

        public int GetGachasPerStageCount()
        {
            return _gachasPerStage.Count;
        }

        /// <summary>
        /// Scans the whole table and collects every extra reward whose Victory equals the given
        /// count, in sheet order, into a new list. A negative count or no match gives an empty
        /// list, never null.
        /// </summary>
        public List<DocExtraStageGachaReward> GetExtraStageGachaReward(int victory)
        {
            List<DocExtraStageGachaReward> retVal = new List<DocExtraStageGachaReward>();
            if (victory >= 0)
            {
                foreach (var t_Object in _extraStageGachaRewards)
                {
                    if (t_Object.Victory == victory)
                    {
                        retVal.Add(t_Object);
                    }
                }
            }
            return retVal;
        }

        public int GetExtraStageGachaRewardsCount()
        {
            return _extraStageGachaRewards.Count;
        }

        public DocSpecialOffer GetSpecialOffer(int index)
        {
            return GetElementFromList(_specialOffers, index);
        }

        public int GetSpecialOffersCount()
        {
            return _specialOffers.Count;
        }

        public DocShopGems GetShopGems(int index)
        {
            return GetElementFromList(_shopGems, index);
        }

        public int GetShopGemsCount()
        {
            return _shopGems.Count;
        }

        public DocShopItems GetShopItems(int index)
        {
            return GetElementFromList(_shopItems, index);
        }

        public int GetShopItemsCount()
        {
            return _shopItems.Count;
        }

        public DocShopGold GetShopGold(int index)
        {
            return GetElementFromList(_shopGold, index);
        }

        public int GetShopGoldCount()
        {
            return _shopGold.Count;
        }

        /// <summary>
        /// Returns the stored list itself. A caller that changes it changes what later callers see,
        /// until the next load replaces the list.
        /// </summary>
        public List<DocShopSection> GetShopSections()
        {
            return _shopSections;
        }

        public int GetShopSectionsCount()
        {
            return _shopSections.Count;
        }

        public DocUpgradeResources GetUpgradeResources(int index)
        {
            return GetElementFromList(_upgradeResources, index);
        }

        public int GetUpgradeResourcesCount()
        {
            return _upgradeResources.Count;
        }

        public DocParametersTiersHeroesRanks GetParametersTiersHeroesRanks(int index)
        {
            return GetElementFromList(_parametersTiersHeroesRanks, index);
        }

        public int GetParametersTiersHeroesRanksCount()
        {
            return _parametersTiersHeroesRanks.Count;
        }

        public DocUnitStats GetUnitsStats(int index)
        {
            return GetElementFromList(_unitStats, index);
        }

        public int GetUnitsStatsCount()
        {
            return _unitStats.Count;
        }

        /// <summary>
        /// Returns every ascend requisite row for one hero. A hero index past the end gives the
        /// last hero's list.
        /// </summary>
        public List<DocHeroesAscendRequisites> GetHeroeAscendRequisites(int heroeIndex)
        {
            return GetElementFromList(_hereosAscendRequisites, heroeIndex);
        }

        public List<DocHeroesAffinity> GetHeroesAffinity(int index)
        {
            return GetElementFromList(_heroesAffinity, index);
        }

        public DocEnemyHeroes GetEnemyHeroes(int index)
        {
            return GetElementFromList(_enemyHeroes, index);
        }

        public int GetEnemyHeroesCount()
        {
            return _enemyHeroes.Count;
        }

        public DocEnemyArmy GetEnemyArmy(int index)
        {
            return GetElementFromList(_enemyArmy, index);
        }

        public int GetEnemyArmyCount()
        {
            return _enemyArmy.Count;
        }

        public DocIAEnemy GetIaEnemyUseHeroOptions(int index)
        {
            return GetElementFromList(_iaEnemyUseHeroOptions, index);
        }

        public int GetIaEnemyUseHeroOptionsCount()
        {
            return _iaEnemyUseHeroOptions.Count;
        }

        public DocCollectible GetCollectible(int index)
        {
            return GetElementFromList(_collectibles, index);
        }

        public int GetCollectiblesCount()
        {
            return _collectibles.Count;
        }

        public DocCollectibleRarity GetCollectibleRarity(int index)
        {
            return GetElementFromList(_collectiblesRarities, index);
        }

        public int GetCollectiblesRaritiesCount()
        {
            return _collectiblesRarities.Count;
        }

        public DocLocalNotification GetLocalNotification(int index)
        {
            return GetElementFromList(_localNotifications, index);
        }

        public int GetLocalNotificationsCount()
        {
            return _localNotifications.Count;
        }

        public DocHeroesRarity GetHeroesRarity(int index)
        {
            return GetElementFromList(_heroesRarity, index);
        }

        public int GetHeroesRarityCount()
        {
            return _heroesRarity.Count;
        }

        /// <summary>
        /// index is a row position. The sheet's Day column is stored in each row's Id and plays no
        /// part in this lookup.
        /// </summary>
        public DocOfferingDailyLogin GetDailyLoginReward(int index)
        {
            return GetElementFromList(_dailyLoginRewards, index);
        }

        public int GetDailyLoginRewardCount()
        {
            return _dailyLoginRewards.Count;
        }

        #endregion

        #region Public METHODS

        /// <summary>
        /// Must run before LoadData, because it stores the client that LoadData uses. It gives most
        /// tables empty starting values so their count getters read 0 before a load. It also
        /// replaces the global parameters and combo totem with new objects.
        /// </summary>
        public void Init(GoogleSpreadsheet gss)
        {
            _buildingLevels = new List<DocBuildingLevel>();
            _shipUpgrades = new List<DocShipUpgrade>();
            _upgradePerks = new List<DocUpgradePerk>();
            _upgradeResources = new List<DocUpgradeResources>();
            _enemyArmy = new List<DocEnemyArmy>();
            _enemyHeroes = new List<DocEnemyHeroes>();
            _iaEnemyUseHeroOptions = new List<DocIAEnemy>();
            _unitStats = new List<DocUnitStats>();
            _offeringStageMultipliers = new Dictionary<int, List<KeyValuePair<int, int>>>();
            _offeringsMerchandant = new List<DocOfferingMerchandant>();
            _offeringsCrow = new List<DocOfferingCrow>();

            _heroes = new List<DocHero>();
            _heroesRarity = new List<DocHeroesRarity>();
            _heroesAffinity = new List<List<DocHeroesAffinity>>();
            _hereosAscendRequisites = new List<List<DocHeroesAscendRequisites>>();
            _boosters = new List<DocBooster>();
            _globalParameters = new DocGlobalParameters();
            _comboTotem = new DocComboTotem();
            _builderCrowReward = new List<DocBuilderCrowReward>();

            _gachaRewards = new List<List<DocGachaReward>>();
            _gachas = new List<DocGacha>();
            _gachasPerStage = new List<DocGachaPerStage>();
            _extraStageGachaRewards = new List<DocExtraStageGachaReward>();
            _fixedRewardAmountWeights = new List<FixedRewardAmountWeights>();

            _localNotifications = new List<DocLocalNotification>();
            _parametersTiersHeroesRanks = new List<DocParametersTiersHeroesRanks>();

            _specialOffers = new List<DocSpecialOffer>();
            _shopGems = new List<DocShopGems>();
            _shopItems = new List<DocShopItems>();
            _shopGold = new List<DocShopGold>();
            _shopSections = new List<DocShopSection>();
            _collectibles = new List<DocCollectible>();
            _collectiblesRarities = new List<DocCollectibleRarity>();
            _dailyLoginRewards = new List<DocOfferingDailyLogin>();

            _gss = gss;
            // The handler for this event does no parsing and only forwards it as
            // OnNewDataDownloaded.
            _gss.onNewVersionEvent.AddListener(OnNewVersionEventHandler);
        }

        /// <summary>
        /// The downloaded data passed in is ignored. Nothing is parsed until LoadData runs again.
        /// </summary>
        private void OnNewVersionEventHandler(GoogleSpreadsheet.Data data)
        {
           LogDoc("OnNewVersionEventHandler: NEW DATA DOWNLOADED");
           NotifyNewDataDownloaded();
        }

        /// <summary>
        /// Starts a fetch through the spreadsheet client. On success the data is parsed and
        /// OnLoadDataFinish is raised. On failure only an error is logged and no event fires. The
        /// app version is saved to PlayerPrefs right after GetData returns, whether or not the
        /// download succeeds.
        /// </summary>
        public void LoadData()
        {
            LogDoc("LoadData: Getting Data...");
            _gss.GetData(
            (GoogleSpreadsheet.Data data) =>
            {
                LogDoc("LoadData: Finished Getting Data. Version: " + data.version + " Build: " + data.build);
                // Stored as version-dash-build, so version 3 and build 12 give "3-12". It is set
                // before parsing, so it changes even when some sheets then fail to parse.
                _currentDataVersion = data.version + "-" + data.build;
                
                // Parsing comes before the notification, so subscribers to OnLoadDataFinish see
                // the newly read tables.
                ReadData(data);
                NotifyLoadDataFinish();
            },
            () =>
            {
                LogDocError("LoadData: ERROR OBTENIENDO LOS DATOS");
            });


            //Guardamos el numero de playerVersion a nivel de PlayerPrefs.
            SaveApplicationVersion();

        }

        /// <summary>
        /// Brackets the parse with log lines. Only the sheets node of the download is passed on.
        /// </summary>
        private void ReadData(GoogleSpreadsheet.Data data)
        {
            LogDoc("ReadData: Reading Data...");
            ReadDataFromJsonNode(data.sheets);
            LogDoc("ReadData: Data Read.");
        }

        /// <summary>
        /// Reads the worksheets by name in a fixed order, and the order matters: Gachas and
        /// GachaRewardWeights must be parsed before NewGachaRewards, because that reader looks
        /// gachas up by id and indexes the weight list. A sheet that fails leaves its field as the
        /// reader left it, which may be an empty or partly filled list, and the later sheets still
        /// run.
        /// </summary>
        private void ReadDataFromJsonNode(JsonNode jsonNode)
        {
            ReadDataFromCacheWorksheet(jsonNode, "Building", ReadDatabaseBuilding);
            ReadDataFromCacheWorksheet(jsonNode, "ShipUpgrade", ReadDatabaseShipUpgrade);
            ReadDataFromCacheWorksheet(jsonNode, "Upgrade Resources", ReadDatabaseUpgradeResources);
            ReadDataFromCacheWorksheet(jsonNode, "Upgrade Perks", ReadDatabaseUpgradePerks);

            ReadDataFromCacheWorksheet(jsonNode, "Enemy - Army", ReadDatabaseEnemyArmy);
            ReadDataFromCacheWorksheet(jsonNode, "EnemyHeroes", ReadDatabaseEnemyHeroes);

            ReadDataFromCacheWorksheet(jsonNode, "HeroesAffinity", ReadDataBaseHeroesAffinity);
            ReadDataFromCacheWorksheet(jsonNode, "HeroesAscendRequisites", ReadDataBaseHeroesAscendRequisites);

            ReadDataFromCacheWorksheet(jsonNode, "IAEnemyUseHeroOptions", ReadDatabaseIAEnemyUseHero);
            // UnitStats gets a fresh target list passed in, and the reader appends to it.
            ReadDataFromCacheWorksheet(jsonNode, "UnitStats", data => ReadDatabaseUnitStats(data, _unitStats = new List<DocUnitStats>()));
            ReadDataFromCacheWorksheet(jsonNode, "Global Parameters", ReadGlobalParameters);
            ReadDataFromCacheWorksheet(jsonNode, "Combo - Totem", ReadDatabaseComboTotem);
            ReadDataFromCacheWorksheet(jsonNode, "Builder Crow Reward", ReadDatabaseBuilderCrowReward);
            ReadDataFromCacheWorksheet(jsonNode, "OfferingsStageMultiplier", ReadDatabaseOfferingStageMultiplier);
            ReadDataFromCacheWorksheet(jsonNode, "OfferingsMerchandant", ReadDatabaseOfferingsMerchandant);
            ReadDataFromCacheWorksheet(jsonNode, "OfferingsCrow", ReadDatabaseOfferingsCrow);

            ReadDataFromCacheWorksheet(jsonNode, "Heroes", ReadDatabaseHeroes);
            ReadDataFromCacheWorksheet(jsonNode, "HeroesRarity", ReadDatabaseHeroesRarity);

            ReadDataFromCacheWorksheet(jsonNode, "Behaviour Modifiers", ReadDatabaseBehaviourModifiers);
            ReadDataFromCacheWorksheet(jsonNode, "MetaSkills", ReadDatabaseMetaSkills);
            ReadDataFromCacheWorksheet(jsonNode, "Hero Powerups", ReadDatabaseHeroPowerups);

            ReadDataFromCacheWorksheet(jsonNode, "Boosters", ReadDataBaseBoosters);

            ReadDataFromCacheWorksheet(jsonNode, "GachaRewards", ReadDatabaseGachaRewards);
            ReadDataFromCacheWorksheet(jsonNode, "Gachas", ReadDatabaseGachas);
            ReadDataFromCacheWorksheet(jsonNode, "GachaPerStage", ReadDatabaseGachaPerStage);
            ReadDataFromCacheWorksheet(jsonNode, "ExtraStageGachaRewards", ReadDatabaseExtraStageGachaRewards);
            ReadDataFromCacheWorksheet(jsonNode, "GachaRewardWeights", ReadDatabaseGachaRewardWeights);
            ReadDataFromCacheWorksheet(jsonNode, "NewGachaRewards", ReadDatabaseGachasRewardsPerStage);

            ReadDataFromCacheWorksheet(jsonNode, "SpecialOffers", ReadDataBaseSpecialOffers);
            ReadDataFromCacheWorksheet(jsonNode, "ShopGems", ReadDatabaseShopGems);
            ReadDataFromCacheWorksheet(jsonNode, "ShopItems", ReadDatabaseShopItems);
            ReadDataFromCacheWorksheet(jsonNode, "ShopGold", ReadDatabaseShopGold);
            ReadDataFromCacheWorksheet(jsonNode, "ShopSections", ReadDatabaseShopSections);
            
            ReadDataFromCacheWorksheet(jsonNode, "ParametersTiersHeroesRank", ReadDatabaseParametersTiersHeroesRank);

            ReadDataFromCacheWorksheet(jsonNode, "Collectibles", ReadDatabaseCollectibles);
            ReadDataFromCacheWorksheet(jsonNode, "CollectiblesRarities", ReadDatabaseCollectiblesRarities);

            ReadDataFromCacheWorksheet(jsonNode, "LocalNotifications", ReadDatabaseLocalNotifications);
            ReadDataFromCacheWorksheet(jsonNode, "DailyLoginRewards", ReadDatabaseDailyLoginRewards);
            // This call is not wrapped in the per-sheet try/catch. An exception here leaves the
            // success callback before NotifyLoadDataFinish runs. Missions also receives the whole
            // sheets node, not a single worksheet.
            Missions = new DataMissions(jsonNode);
        }

        /// <summary>
        /// The signature every sheet reader shares: it receives one array of row objects.
        /// </summary>
        private delegate void JsonArrayDataReader(JsonArray jsonArray);
        /// <summary>
        /// Fetches the sheet by name and casts it with as, so a missing or non-array sheet ends in
        /// an exception rather than being skipped quietly. Any exception, from the lookup or the
        /// reader, is caught here and logged with the sheet name, message and stack trace, and
        /// reading moves on to the next sheet.
        /// </summary>
        private void ReadDataFromCacheWorksheet(JsonNode jsonNode, string worksheetName, JsonArrayDataReader dataReader)
        {
            try
            {
                dataReader(jsonNode[worksheetName] as JsonArray);
                LogDoc("ReadDataFromCache: OK PARSING DATA. Sheet: " + worksheetName);
            }
            catch (Exception e)
            {
                LogDocError("ReadDataFromCache: ERROR PARSING DATA. Sheet: " + worksheetName + "\nMESSAGE:\n" + e.Message + "\nSTACKTRACE:\n" + e.StackTrace);
            }
        }

        /// <summary>
        /// The null check skips raising the event when nothing has subscribed.
        /// </summary>
        private void NotifyLoadDataFinish()
        {
            if (OnLoadDataFinish != null)
                OnLoadDataFinish.Invoke();
        }

        private void NotifyNewDataDownloaded()
        {
            if (OnNewDataDownloaded != null)
                OnNewDataDownloaded.Invoke();
        }

        #endregion

        #region Private METHODS

        /// <summary>
        /// Maps each Name/Value row onto the DocGlobalParameters property of that exact name, using
        /// reflection. A row with an unknown name is logged and skipped, and reading continues with
        /// the next row.
        /// </summary>
        private void ReadGlobalParameters(JsonArray jsonArray)
        {
            for (int i = 0; i < jsonArray.Count; i++)
            {
                JsonObject node = (JsonObject)jsonArray[i];

                string name = (string)node["Name"];
                // If reading the Value cell throws, the catch below prints this starting text in
                // place of a value.
                string value = "666";
                try
                {
                    value = (string)node["Value"];



                    // GetProperty with only a name is case-sensitive and finds public properties
                    // only, so the Name cell must match the property name exactly.
                    PropertyInfo obj = _globalParameters.GetType().GetProperty(name);

                    if (obj != null)
                    {
                        // CocDouble properties take the raw text through the CocDouble string
                        // constructor. Every other property gets a value whose type is chosen from
                        // the text, not from the property's type.
                        if (obj.PropertyType == typeof(CocDouble))
                        {
                            obj.SetValue(_globalParameters, new CocDouble(value), null);
                        }
                        else
                        {
                            int number;
                            // Parsing is tried in order: int, then float, then bool, then plain
                            // string. "12" sets an int and "1.5" a float. "1,000" fails as an int
                            // but parses as the float 1000, because thousands separators are
                            // allowed there. "True" sets a bool. Anything else is stored as the
                            // string.
                            if (int.TryParse(value, out number))
                            {
                                obj.SetValue(_globalParameters, number, null);
                            }
                            else
                            {
                                float floatNumber;
                                // The invariant culture makes '.' the decimal point regardless of
                                // the device locale.
                                if (float.TryParse(value, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out floatNumber))
                                {
                                    obj.SetValue(_globalParameters, floatNumber, null);
                                }
                                else
                                {

                                    bool boolValue;
                                    if (bool.TryParse(value, out boolValue))
                                    {
                                        obj.SetValue(_globalParameters, boolValue, null);
                                    }
                                    else
                                    {
                                        obj.SetValue(_globalParameters, value, null);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        LogDocError("Variable global " + name + " no encontrada. Ignorando.");
                    }
                }
                catch (Exception e)
                {
                    LogDocError("Error asignando parametro global: " + (string)node["Name"] + ". El valor en string es " + value + ". Excepción: " + e.Message + ". StackTrace: " + e.StackTrace);
                    // Rethrowing stops the remaining rows and skips CacheValues.
                    // ReadDataFromCacheWorksheet catches the exception and logs the sheet as
                    // failed.
                    throw e;
                }
            }
            _globalParameters.CacheValues();
        }

        /// <summary>
        /// Rebuilds the resource cost table in sheet order. Columns read as CocDouble are cast from
        /// their cell text, while the multiplier columns are read as floats. The try/catch only
        /// rethrows, so a bad row ends this reader: a failure on row 5 leaves rows 0 to 4 in the
        /// new list.
        /// </summary>
        private void ReadDatabaseUpgradeResources(JsonArray database)
        {
            _upgradeResources = new List<DocUpgradeResources>();

            JsonNode jsonNode;
            for (int j = 0; j < database.Count; j++)
            {
                jsonNode = database[j];
                DocUpgradeResources docObject = new DocUpgradeResources();
                try
                {
                    docObject.Index = (int)jsonNode["Index"];
                    docObject.Name = (string)jsonNode["Name"];

                    docObject.BaseC1 = (CocDouble)(string)jsonNode["BaseC1"];
                    docObject.MultFactorC1 = (CocDouble)(string)jsonNode["MultFactorC1"];
                    docObject.StartingCostC1 = (CocDouble)(string)jsonNode["StartingCostC1"];
                    docObject.MultCostFactorC1 = (float)jsonNode["MultCostFactorC1"];
                    
                    docObject.StartingCostC2 = (CocDouble)(string)jsonNode["StartingCostC2"];
                    docObject.MultCostFactorC2 = (float)jsonNode["MultCostFactorC2"];

                }
                catch (Exception e)
                {
                    throw e;
                }
                _upgradeResources.Add(docObject);
            }
        }

        private void ReadDatabaseUpgradePerks(JsonArray database)
        {
            _upgradePerks = new List<DocUpgradePerk>();
            JsonNode jsonNode;
            for (int j = 0; j < database.Count; j++)
            {
                jsonNode = database[j];
                DocUpgradePerk docObject = new DocUpgradePerk();
                try
                {
                    docObject.RequiredUpgradeLevel = (int)jsonNode["RequiredUpgradeLevel"];
                    docObject.FactorCost = (float)jsonNode["FactorCost"];
                    // A bad PerkType is only logged. The row is still added, with PerkType left at
                    // the value DocUpgradePerk starts with. Enum.Parse is case-sensitive here and
                    // also accepts a member's numeric value written as text.
                    try
                    {
                        docObject.PerkType = (EconomyManager.PerkTypes)Enum.Parse(typeof(EconomyManager.PerkTypes), (string)jsonNode["PerkType"]);
                    }
                    catch (Exception)
                    {
                        LogDocError("Error parseando Enum de PERK TYPES!");
                    }
                    docObject.SubType = (int)jsonNode["SubType"];
                    docObject.ModifierValue = (float)jsonNode["ModifierValue"];
                    docObject.Description = (string)jsonNode["Description"];

                }
                catch (Exception e)
                {
                    throw e;
                }
                _upgradePerks.Add(docObject);
            }
        }

        /// <summary>
        /// Rows are stored in sheet order. GetBuildingLevels indexes by row position, not by the
        /// Level column.
        /// </summary>
        private void ReadDatabaseBuilding(JsonArray database)
        {
            _buildingLevels = new List<DocBuildingLevel>();

            JsonNode jsonNode;
            for (int j = 0; j < database.Count; j++)
            {
                jsonNode = database[j];
                DocBuildingLevel docObject = new DocBuildingLevel();
                try
                {
                    docObject.ProdResource1 = (CocDouble)(string)jsonNode["ProdResource1"];
                    docObject.Level = (int)jsonNode["Level"];

                }
                catch (Exception e)
                {
                    throw e;
                }
                _buildingLevels.Add(docObject);
            }
        }

        /// <summary>
        /// Stage and ShipLevel are stored as plain columns. GetShipUpgrade looks rows up by
        /// position only.
        /// </summary>
        private void ReadDatabaseShipUpgrade(JsonArray database)
        {
            _shipUpgrades = new List<DocShipUpgrade>();
            JsonNode jsonNode;
            for (int j = 0; j < database.Count; j++)
            {
                jsonNode = database[j];
                DocShipUpgrade docObject = new DocShipUpgrade();
                try
                {
                    docObject.Stage = (int)jsonNode["Stage"];
                    docObject.ShipLevel = (int)jsonNode["ShipLevel"];
                }
                catch (Exception e)
                {
                    throw e;
                }
                _shipUpgrades.Add(docObject);
            }
        }

        /// <summary>
        /// Writes into the list it is given instead of a field, and only ever appends. Clearing or
        /// recreating the list before the call is up to the caller.
        /// </summary>
        private void ReadDatabaseUnitStats(JsonArray database, List<DocUnitStats> unitStats)
        {
            JsonNode jsonNode;
            DocUnitStats docObject;
            for (int j = 0; j < database.Count; j++)
            {
                jsonNode = database[j];
                docObject = new DocUnitStats();
                try
                {
                    docObject.Damage = (float)jsonNode["Damage"];
                    docObject.Hp = (float)jsonNode["Hp"];
                }
                catch (Exception e)
                {
                    throw e;
                }
                unitStats.Add(docObject);
            }

        }

        private void ReadDatabaseEnemyArmy(JsonArray database)
        {
            _enemyArmy = new List<DocEnemyArmy>();
            JsonNode jsonNode;
            for (int j = 0; j < database.Count; j++)
            {
                jsonNode = database[j];
                DocEnemyArmy docObject = new DocEnemyArmy();
                try
                {
                    docObject.Stage = (int)jsonNode["Stage"];
                    docObject.EnemyLevel = (int)jsonNode["EnemyLevel"];
                    docObject.EnemyAmount = (int)jsonNode["EnemyAmount"];
                    docObject.Ratio_A = (float)jsonNode["Ratio_A"];
                    docObject.Ratio_B = (float)jsonNode["Ratio_B"];
                    docObject.Ratio_C = (float)jsonNode["Ratio_C"];
                    docObject.Reward = (CocDouble)(string)jsonNode["Reward"];
                    // The AI option number is stored as read. No lookup into the
                    // IAEnemyUseHeroOptions table happens at this point.
                    docObject.IAEnemeyUseHeroOption = (int)jsonNode["IAEnemeyUseHeroOption"];
                }
                catch (Exception e)
                {
                    throw e;
                }
                _enemyArmy.Add(docObject);
            }

        }

        /// <summary>
        /// Expands each row's stage range into one entry per stage, turning the sheet's 1-based
        /// stages into 0-based ones. StageIni 3 with StageEnd 5 gives entries for stages 2, 3 and
        /// 4. StageEnd -1 means the single stage StageIni. Any other StageEnd below StageIni adds
        /// nothing.
        /// </summary>
        private void ReadDatabaseEnemyHeroes(JsonArray database)
        {
            const string STAGE_INI_PROP = "StageIni";
            const string STAGE_END_PROP = "StageEnd";
            const string HEROES_PROP = "Heroes";
            const string LEVEL_HERO_PROP = "Level";
            const string RANK_HERO_PROP = "Ranks";

            _enemyHeroes = new List<DocEnemyHeroes>();
            for (int i = 0; i < database.Count; i++)
            {
                JsonNode obj = database[i];
                int stageIni = (int)obj[STAGE_INI_PROP];
                int stageEnd = (int)obj[STAGE_END_PROP];
                if (stageEnd == -1)
                {
                    stageEnd = stageIni;
                }
                stageIni -= 1;
                stageEnd -= 1;
                // GetEnemyHeroes indexes by list position. That position equals Stage only when
                // the rows cover stage 1 onward with no gaps or overlaps.
                for (int j = stageIni; j <= stageEnd; j++)
                {
                    DocEnemyHeroes docObject = new DocEnemyHeroes();
                    try
                    {
                        docObject.Stage = j;
                        // Each array column holds JSON text such as "[1,2]". It is deserialized
                        // again for every stage, so the expanded entries do not share array
                        // instances.
                        docObject.Heroes = JSON.Deserialize<int[]>((string)obj[HEROES_PROP]);
                        docObject.Level = JSON.Deserialize<int[]>((string)obj[LEVEL_HERO_PROP]);
                        docObject.Ranks = JSON.Deserialize<int[]>((string)obj[RANK_HERO_PROP]);
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }
                    _enemyHeroes.Add(docObject);
                }
            }
        }

        private void ReadDatabaseIAEnemyUseHero(JsonArray database)
        {
            _iaEnemyUseHeroOptions = new List<DocIAEnemy>();
            JsonNode jsonNode;
            for (int j = 0; j < database.Count; j++)
            {
                jsonNode = database[j];
                DocIAEnemy docObject = new DocIAEnemy();
                try
                {
                    // Yes/no columns become true only for the exact text "Si". Any other text,
                    // including a different letter case, gives false.
                    docObject.Enable = ((string)jsonNode["Enable"] == "Si" ? 1 : 0) == 1;
                    docObject.MinTimeToEnable = (float)jsonNode["MinTimeToEnable"];
                    docObject.CoolDownToEnable = (float)jsonNode["CoolDownToEnable"];
                    docObject.TimeSinceBattleStartCondition = (float)jsonNode["TimeSinceBattleStartCondition"];
                    docObject.TimeSinceCondition = (float)jsonNode["TimeSinceCondition"];
                    docObject.AllyHeroSpawnedCondition = ((string)jsonNode["AllyHeroSpawnedCondition"] == "Si" ? 1 : 0) == 1;
                    docObject.AllyPWSpawnedCondition = ((string)jsonNode["AllyPWSpawnedCondition"] == "Si" ? 1 : 0) == 1;
                    docObject.AllyReachedOffensiveAreaCondition = ((string)jsonNode["AllyReachedOffensiveAreaCondition"] == "Si" ? 1 : 0) == 1;
                    docObject.EnemyReachedOffensiveAreaCondition = ((string)jsonNode["EnemyReachedOffensiveAreaCondition"] == "Si" ? 1 : 0) == 1;
                    docObject.EnemyHeroDiedCondition = ((string)jsonNode["EnemyHeroDiedCondition"] == "Si" ? 1 : 0) == 1;
                }
                catch (Exception e)
                {
                    throw e;
                }
                _iaEnemyUseHeroOptions.Add(docObject);
            }
        }

        private void ReadDatabaseComboTotem(JsonArray database)
        {
            // Replaces the Combos array on the one DocComboTotem object, sized to the row count up
            // front. The StepTimeOut column fills StepTime.
            _comboTotem.Combos = new DocComboTotem.ComboTotem[database.Count];
            JsonNode jsonNode;
            for (int j = 0; j < database.Count; j++)
            {
                jsonNode = database[j];
                _comboTotem.Combos[j] = new DocComboTotem.ComboTotem();
                try
                {
                    _comboTotem.Combos[j].StepTime = (float)jsonNode["StepTimeOut"];
                    _comboTotem.Combos[j].StepTaps = JSON.Deserialize<int[]>((string)jsonNode["StepTaps"]);
                    _comboTotem.Combos[j].Resource1Multiplier = (float)jsonNode["Resource1Multiplier"];
              
                }
                catch (Exception e)
                {
                    throw e;
                }

            }
        }

        /// <summary>
        /// Rows keep sheet order, and the BuilderCrowReward getter indexes by position, not by the
        /// Id column. OfferingsId is a JSON array of ints.
        /// </summary>
        private void ReadDatabaseBuilderCrowReward(JsonArray database)
        {
            _builderCrowReward = new List<DocBuilderCrowReward>();
            JsonNode jsonNode;
            for (int j = 0; j < database.Count; j++)
            {
                jsonNode = database[j];

                DocBuilderCrowReward docObject = new DocBuilderCrowReward();
                try
                {
                    docObject.Id = (int)jsonNode["Id"];
                    docObject.MinTimeInSeconds = (float)jsonNode["MinTimeInSeconds"];
                    docObject.MaxTimeInSeconds = (float)jsonNode["MaxTimeInSeconds"];
                    docObject.MoveSpeed = (float)jsonNode["MoveSpeed"];
                    docObject.OfferingsId = JSON.Deserialize<int[]>((string)jsonNode["OfferingsId"]);

                }
                catch (Exception e)
                {
                    throw e;
                }
                _builderCrowReward.Add(docObject);
            }
        }

        /// <summary>
        /// Groups rows by OfferKind. Rows (OfferKind 1, MaxStage 10, Multiplier 2), (1, 50, 3) and
        /// (2, 10, 1) give {1: [(10,2), (50,3)], 2: [(10,1)]}. Pairs keep sheet order and are not
        /// sorted by MaxStage. There is no per-row try, so a bad row ends the read with the earlier
        /// rows already in the dictionary.
        /// </summary>
        private void ReadDatabaseOfferingStageMultiplier(JsonArray database)
        {
            _offeringStageMultipliers = new Dictionary<int, List<KeyValuePair<int, int>>>();
            JsonNode jsonNode;
            for (int j = 0; j < database.Count; j++)
            {
                jsonNode = database[j];

                List<KeyValuePair<int,int>> offerStageMultipliers;

                if(! _offeringStageMultipliers.TryGetValue((int)jsonNode["OfferKind"],out offerStageMultipliers))
                {
                    offerStageMultipliers = new List<KeyValuePair<int, int>>();
                    _offeringStageMultipliers.Add((int)jsonNode["OfferKind"], offerStageMultipliers);
                }

                offerStageMultipliers.Add(new KeyValuePair<int,int>((int)jsonNode["MaxStage"], (int)jsonNode["Multiplier"]));
            }
        }

        /// <summary>
        /// There is no try/catch around the rows, so a failing cell ends the read with the earlier
        /// rows kept. Time is handed to SetTime, while Time2x is a plain field assignment.
        /// </summary>
        private void ReadDatabaseOfferingsMerchandant(JsonArray database)
        {
            _offeringsMerchandant = new List<DocOfferingMerchandant>();
            JsonNode jsonNode;
            for (int j = 0; j < database.Count; j++)
            {
                jsonNode = database[j];

                DocOfferingMerchandant docObject = new DocOfferingMerchandant();

                docObject.Id = (int)jsonNode["Id"];
                docObject.Order = (int)jsonNode["Order"];
                docObject.OfferKind = (int)jsonNode["OfferKind"];
                docObject.Subtype = (int)jsonNode["SubType"];

                docObject.Weight = (float)jsonNode["Weight"];
                docObject.Enable2x = (int)jsonNode["Enable2x"];
                docObject.Probability2x = (float)jsonNode["Probability2x"];

                docObject.Val = (float)jsonNode["Val"];
                
                docObject.SetTime((float)jsonNode["Time"]);
                
                docObject.Val2x = (float)jsonNode["Val2x"];
                docObject.Time2x = (float)jsonNode["Time2x"];

                docObject.PriceHc = (int)jsonNode["PriceHc"];
                
                docObject.Description = (string)jsonNode["Description"];

                _offeringsMerchandant.Add(docObject);
            }
        }

        /// <summary>
        /// ValFree, ValAd and ValHc are read as separate floats. PriceHc is a float in this sheet
        /// but an int in the merchandant sheet.
        /// </summary>
        private void ReadDatabaseOfferingsCrow(JsonArray database)
        {
            _offeringsCrow = new List<DocOfferingCrow>();
            JsonNode jsonNode;
            for (int j = 0; j < database.Count; j++)
            {
                jsonNode = database[j];

                DocOfferingCrow docObject = new DocOfferingCrow();

                docObject.Id = (int)jsonNode["Id"];
                docObject.OfferKind = (int)jsonNode["OfferKind"];
                docObject.Subtype = (int)jsonNode["SubType"];

                docObject.Weight = (float)jsonNode["Weight"];

                docObject.ValFree = (float)jsonNode["ValFree"];
                docObject.ValAd = (float)jsonNode["ValAd"];
                docObject.ValHc = (float)jsonNode["ValHc"];
                docObject.PriceHc = (float)jsonNode["PriceHc"];

                docObject.SetTime((float)jsonNode["Time"]);

                docObject.Description = (string)jsonNode["Description"];

                _offeringsCrow.Add(docObject);
            }
        }

        private void ReadDatabaseHeroes(JsonArray database)
        {
            _heroes = new List<DocHero>();
            JsonNode jsonNode;
            for (int j = 0; j < database.Count; j++)
            {
                jsonNode = database[j];
                DocHero docHero = new DocHero();
                docHero.Id = (int)jsonNode["Id"];
                docHero.Name = (string)jsonNode["Name"];
                docHero.Arquetype = (int)jsonNode["Arquetype"];
                docHero.Skill1 = (int)jsonNode["Skill1"];
                docHero.Skill1Type = (int)jsonNode["Skill1Type"];
                docHero.Skill2 = (int)jsonNode["Skill2"];
                docHero.Skill2Type = (int)jsonNode["Skill2Type"];
                docHero.Skill3 = (int)jsonNode["Skill3"];
                docHero.Skill3Type = (int)jsonNode["Skill3Type"];
                // IsPremium, Tier and Weight go through JSON.Deserialize<int> on the cell text
                // instead of a direct int cast. IsPremium is true only when that number is 1.
                docHero.IsPremium = JSON.Deserialize<int>((string)jsonNode["IsPremium"]) == 1;
                docHero.Tier = JSON.Deserialize<int>((string)jsonNode["Tier"]);
                docHero.Weight = JSON.Deserialize<int>((string)jsonNode["Weight"]);

                _heroes.Add(docHero);
            }
        }

        private void ReadDatabaseHeroPowerups(JsonArray database)
        {
            var count = database.Count;
            // Capacity is preset to the row count. Count still starts at 0, and the Id placement
            // below depends on that.
            _heroPowerups = new List<DocHeroPowerup>(count);
            JsonNode jsonNode;
            var valuesAtLevelBaseKey = "Values At Level ";
            for (int j = 0; j < count; j++)
            {
                jsonNode = database[j];
                DocHeroPowerup docObject = new DocHeroPowerup((int)jsonNode["Id"], (string)jsonNode["Name"]);
                var currentLevelIndex = 0;
                var valuesAtLevelKey = valuesAtLevelBaseKey + currentLevelIndex;
                // Per-level arrays come from the keys "Values At Level 0", "Values At Level 1" and
                // so on, read until the first missing number. With keys 0, 1 and 3 present, only 0
                // and 1 are read.
                while (jsonNode.ContainsKey(valuesAtLevelKey))
                {
                    var valuesPerLevel = JSON.Deserialize<float[]>((string) jsonNode[valuesAtLevelKey]);
                    docObject.ValuesPerLevel.Add(valuesPerLevel);
                    currentLevelIndex++;
                    valuesAtLevelKey = valuesAtLevelBaseKey + currentLevelIndex;
                }
                // A row is placed by Id when the list is long enough. An Id below the current
                // count is inserted at that position and pushes later rows down; otherwise the row
                // is appended. Ids in the order 1, 0 give [0, 1]. Ids 0, 2 give [0, 2], with Id 2
                // at position 1.
                if (docObject.Id < _heroPowerups.Count)
                {
                    _heroPowerups.Insert(docObject.Id, docObject);
                }
                else
                {
                    _heroPowerups.Add(docObject);
                }
            }
        }

        private void ReadDatabaseHeroesRarity(JsonArray database)
        {
            _heroesRarity = new List<DocHeroesRarity>();
            JsonNode jsonNode;
            for (int j = 0; j < database.Count; j++)
            {
                jsonNode = database[j];
                DocHeroesRarity docHeroesRarity = new DocHeroesRarity();
                // The stage columns are stored as read, with no shift from 1-based to 0-based,
                // unlike the enemy heroes reader.
                docHeroesRarity.StageIni = (int)jsonNode["StageIni"];
                docHeroesRarity.StageEnd = (int)jsonNode["StageEnd"];
                docHeroesRarity.MaxRarity = (int)jsonNode["MaxRarity"];

                _heroesRarity.Add(docHeroesRarity);
            }
        }

        private void ReadDataBaseBoosters(JsonArray database)
        {
            _boosters = new List<DocBooster>();
            JsonNode jsonNode;
            for (int j = 0; j < database.Count; j++)
            {
                jsonNode = database[j];
                DocBooster docObject = new DocBooster();

                docObject.Id = (int)jsonNode["Id"];
                docObject.Type = (string)jsonNode["Type"];
                docObject.BonusValue = (float)jsonNode["BonusValue"];
                docObject.DurationInMinutes = (float)jsonNode["DurationInMinutes"];
                
                _boosters.Add(docObject);
            }
        }


        private void ReadDatabaseBehaviourModifiers(JsonArray database)
        {
            _behaviourModifiers = new List<DocBehaviourModifier>();
            JsonNode jsonNode;
            for (int j = 0; j < database.Count; j++)
            {
                jsonNode = database[j];
                DocBehaviourModifier docObject = new DocBehaviourModifier();

                docObject.Id = (int)jsonNode["Id"];
                docObject.Type = (string)jsonNode["Type"];
                // ValueFunctionals holds JSON array text that is deserialized to floats.
                docObject.ValueFunctionals = JSON.Deserialize<float[]>((string)jsonNode["ValueFunctionals"]);
                _behaviourModifiers.Add(docObject);
            }
        }

        private void ReadDatabaseMetaSkills(JsonArray database)
        {
            _metaSkills = new List<DocMetaSkill>();
            JsonNode jsonNode;
            for (int j = 0; j < database.Count; j++)
            {
                jsonNode = database[j];
                DocMetaSkill docObject = new DocMetaSkill();

                docObject.Id = (int)jsonNode["Id"];
                docObject.Type = (string)jsonNode["Type"];
                docObject.Dependency = (int)jsonNode["Dependency"];
                docObject.Values = JSON.Deserialize<float[]>((string)jsonNode["Values"]);
                // Prices goes through ConvertJsonObjectToArrayOfCocDouble instead of
                // JSON.Deserialize, so each price is built from its text as a CocDouble.
                docObject.Prices = ConvertJsonObjectToArrayOfCocDouble(jsonNode["Prices"]);
                _metaSkills.Add(docObject);
            }
        }


        private void ReadDatabaseGachaRewards(JsonArray database)
        {
            _gachaRewards = new List<List<DocGachaReward>>();
            JsonNode jsonNode;
            for (int j = 0; j < database.Count; j++)
            {
                jsonNode = database[j];

                DocGachaReward docObject = new DocGachaReward();
                try
                {
                    docObject.GachaId = (int)jsonNode["GachaId"];
                    docObject.RewardId = (int)jsonNode["RewardId"];
                    docObject.Type = (int)jsonNode["Type"];
                    docObject.SubType = (int)jsonNode["SubType"];
                    docObject.Rarity = (int)jsonNode["Rarity"];
                    docObject.Count = (CocDouble)(string)jsonNode["Count"];
                    docObject.Weight = (int)jsonNode["Weight"];
                }
                catch (Exception e)
                {
                    throw e;
                }
                // Pads the outer list up to GachaId before adding. A first row with GachaId 2 adds
                // empty lists for 0, 1 and 2, and the row goes into list 2. Id 1 stays empty
                // unless a later row uses it.
                while (docObject.GachaId >= _gachaRewards.Count)
                {
                    _gachaRewards.Add(new List<DocGachaReward>());
                }
                _gachaRewards[docObject.GachaId].Add(docObject);
            }
        }

        private void ReadDatabaseGachas(JsonArray database)
        {
            // Recreated on every load. This also drops the per-stage ranges that the
            // NewGachaRewards reader attached to the previous objects.
            _gachas = new List<DocGacha>();
            JsonNode jsonNode;
            for (int j = 0; j < database.Count; j++)
            {
                jsonNode = database[j];

                DocGacha docObject = new DocGacha();
                try
                {
                    docObject.GachaId = (int)jsonNode["GachaId"];
                    docObject.GachaType = (string)jsonNode["GachaType"];
                    docObject.AnalName = (string)jsonNode["AnalName"];
                    docObject.MinutesCooldown = (int)jsonNode["MinutesCooldown"];
                    docObject.MaxSaved = (int)jsonNode["MaxSaved"];
                    docObject.IconIndex = (int)jsonNode["IconIndex"];
                    docObject.Currency = (int)jsonNode["Currency"];
                    docObject.LocName = (int)jsonNode["LocName"];
                    docObject.LocDescription = (int)jsonNode["LocDescription"];
                    // Only the exact text "Si" turns on the gold reward calculation flag.
                    docObject.SetUseRecordStageForGoldRewardCalculationTo((string)jsonNode["UseRecordStageForGoldRewardCalculation"] == "Si");
                }
                catch (Exception e)
                {
                    throw e;
                }
                _gachas.Add(docObject);
            }
        }

        /// <summary>
        /// Builds one DocGachaPerStageRange per row and attaches it, under the row's MaxStage, to
        /// the gacha whose GachaId matches. It resets nothing first, so it relies on
        /// ReadDatabaseGachas having just rebuilt _gachas.
        /// </summary>
        private void ReadDatabaseGachasRewardsPerStage(JsonArray database)
        {
            int j;
            JsonNode jsonNode;
            for (j = 0; j < database.Count; j++)
            {
                jsonNode = database[j];

                DocGachaPerStageRange newRange = new DocGachaPerStageRange();
                try
                {
                    newRange.Price = (CocDouble)(string)jsonNode["Price"];
                    newRange.PriceFactor = (float)jsonNode["PriceFactor"];
                    newRange.SetGoldRewardFactor((float)jsonNode["GoldRewardFactor"]);
                    newRange.SetGemsReward((int)jsonNode["GemsReward"]);
                    newRange.ExtraRewardSlots = (int)jsonNode["ExtraSlotsCount"];

                    {
                        const string HERO_RARITY_CARDS_PROP_BASE = "HeroRarity{0}Cards";
                        const string HERO_RARITY_WEIGHTID_PROP_BASE = "HeroRarity{0}WeightId";
                        const string HERO_RARITY_AMOUNT_RANGE_PROP_BASE = "HeroRarity{0}AmountRange";
                        const string HERO_LEVEL_WEIGHT_ID_PROP_BASE = "HeroRarity{0}LevelsWeightId";
                        const string HERO_LEVEL_RANGE_PROP_BASE = "HeroRarity{0}LevelRange";
                        int i = 1;
                        var heroeRarityCardsRange = string.Format(HERO_RARITY_CARDS_PROP_BASE, i);
                        // Hero reward groups are numbered from 1 and read while
                        // "HeroRarity{i}Cards" exists. Each range cell is "low-high" split on '-',
                        // so "2-5" gives 2 and 5. Both weight ids index _fixedRewardAmountWeights
                        // by row position.
                        while (jsonNode.ContainsKey(heroeRarityCardsRange))
                        {
                            var currentHeroeRarityCardsRange = ((string) jsonNode[heroeRarityCardsRange]).Split('-');
                            var currentRarityAmountRange =
                                ((string) jsonNode[string.Format(HERO_RARITY_AMOUNT_RANGE_PROP_BASE, i)]).Split('-');
                            var amountWeightId = (int) jsonNode[string.Format(HERO_RARITY_WEIGHTID_PROP_BASE, i)];

                            var currentHeroLevelRange =
                                ((string) jsonNode[string.Format(HERO_LEVEL_RANGE_PROP_BASE, i)]).Split('-');
                            var levelWeightId = (int)jsonNode[string.Format(HERO_LEVEL_WEIGHT_ID_PROP_BASE, i)];
                            newRange.AddHeroRewardInfo(int.Parse(currentHeroeRarityCardsRange[0]),
                                int.Parse(currentHeroeRarityCardsRange[1]),
                                int.Parse(currentRarityAmountRange[0]), int.Parse(currentRarityAmountRange[1]),
                                _fixedRewardAmountWeights[amountWeightId],
                                int.Parse(currentHeroLevelRange[0]), int.Parse(currentHeroLevelRange[1]),
                                _fixedRewardAmountWeights[levelWeightId]);
                            heroeRarityCardsRange = string.Format(HERO_RARITY_CARDS_PROP_BASE, ++i);
                        }

                        const string COLLECTIBLE_AMOUNT_RANGE_PROP_BASE = "ItemRarity{0}";
                        const string COLLECTIBLE_WEIGHTID_PROP_BASE = "ItemRarity{0}WeightId";
                        const string COLLECTIBLE_CARDS_PROP_BASE = "ItemRarity{0}AmountRange";
                        i = 1;
                        var collectibleRewardAmountRange = string.Format(COLLECTIBLE_AMOUNT_RANGE_PROP_BASE, i);
                        // Collectible groups work the same way, keyed on "ItemRarity{i}". That
                        // cell's range is passed as the first pair, "ItemRarity{i}AmountRange" as
                        // the second, and there is one weight id.
                        while (jsonNode.ContainsKey(collectibleRewardAmountRange))
                        {
                            var currentRarityAmountRange =
                                ((string) jsonNode[collectibleRewardAmountRange]).Split('-');
                            var currentCollectibleAmountRange =
                                ((string) jsonNode[string.Format(COLLECTIBLE_CARDS_PROP_BASE, i)]).Split('-');
                            var amountWeightId = (int)jsonNode[string.Format(COLLECTIBLE_WEIGHTID_PROP_BASE, i)];
                            newRange.AddCollectibleRewardInfo(int.Parse(currentRarityAmountRange[0]),
                                int.Parse(currentRarityAmountRange[1]),
                                int.Parse(currentCollectibleAmountRange[0]),
                                int.Parse(currentCollectibleAmountRange[1]),
                                _fixedRewardAmountWeights[amountWeightId]);
                            collectibleRewardAmountRange = string.Format(COLLECTIBLE_AMOUNT_RANGE_PROP_BASE, ++i);
                        }
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                // Expects a gacha with this GachaId. If there is none, Find gives null and the
                // call on it throws, which ends this reader.
                _gachas.Find(obj => obj.GachaId == (int)jsonNode["GachaId"]).AddGachaInfoForStage((int)jsonNode["MaxStage"], newRange);
            }

        }

        /// <summary>
        /// Each row becomes one weight set made from numbered Percentage{i}/Weight{i} pairs, read
        /// from 1 until a Percentage key is missing. Percentage1 50, Weight1 3, Percentage2 100,
        /// Weight2 1 give two AddWeight calls. The row's position in the list is its weight id.
        /// </summary>
        private void ReadDatabaseGachaRewardWeights(JsonArray database)
        {
            _fixedRewardAmountWeights = new List<FixedRewardAmountWeights>();
            JsonNode jsonNode;
            for (int j = 0; j < database.Count; j++)
            {
                jsonNode = database[j];
                var fixedRewardAmountWeights = new FixedRewardAmountWeights();
                try
                {
                    const string WEIGHT_PERCENTAGE_PROP_BASE = "Percentage{0}";
                    const string WEIGHT_WEIGHT_PROP_BASE = "Weight{0}";
                    int i = 1;
                    var currentWeightKey = string.Format(WEIGHT_PERCENTAGE_PROP_BASE, i);
                    while (jsonNode.ContainsKey(currentWeightKey))
                    {
                        fixedRewardAmountWeights.AddWeight((int) jsonNode[currentWeightKey],
                            (int)jsonNode[string.Format(WEIGHT_WEIGHT_PROP_BASE, i)]);
                        currentWeightKey = string.Format(WEIGHT_PERCENTAGE_PROP_BASE, ++i);
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                _fixedRewardAmountWeights.Add(fixedRewardAmountWeights);
            }

        }


        /// <summary>
        /// Keeps only GachaId for each row. The row position is the victory index that
        /// GetGachaPerStage wraps over.
        /// </summary>
        private void ReadDatabaseGachaPerStage(JsonArray database)
        {
            _gachasPerStage = new List<DocGachaPerStage>();
            JsonNode jsonNode;
            for (int j = 0; j < database.Count; j++)
            {
                jsonNode = database[j];

                DocGachaPerStage docObject = new DocGachaPerStage();
                try
                {
                    docObject.GachaId = (int)jsonNode["GachaId"];
                }
                catch (Exception e)
                {
                    throw e;
                }
                _gachasPerStage.Add(docObject);
            }
        }

        private void ReadDatabaseExtraStageGachaRewards(JsonArray database)
        {
            _extraStageGachaRewards = new List<DocExtraStageGachaReward>();
            JsonNode jsonNode;
            for (int j = 0; j < database.Count; j++)
            {
                jsonNode = database[j];

                DocExtraStageGachaReward docObject = new DocExtraStageGachaReward();
                try
                {
                    docObject.Victory = (int)jsonNode["Victory"];
                    docObject.Type = (int)jsonNode["Type"];
                    docObject.SubType = (int)jsonNode["SubType"];
                    docObject.Rarity = (int)jsonNode["Rarity"];
                    docObject.Count = (CocDouble)(string)jsonNode["Count"];
                    // Level is optional. Without the column it keeps the value
                    // DocExtraStageGachaReward starts with.
                    if (jsonNode.ContainsKey("Level"))
                    {
                        docObject.Level = (int)jsonNode["Level"];
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                _extraStageGachaRewards.Add(docObject);
            }
        }

        private void ReadDatabaseParametersTiersHeroesRank(JsonArray database)
        {
            _parametersTiersHeroesRanks = new List<DocParametersTiersHeroesRanks>();

            JsonNode jsonNode;
            for (int j = 0; j < database.Count; j++)
            {
                jsonNode = database[j];
                DocParametersTiersHeroesRanks obj = new DocParametersTiersHeroesRanks();
                try
                {
                    // Every column is JSON array text. Most become floats, while the experience
                    // columns and ApplesReviveStarting become ints. The row is added inside the
                    // try, only after all of its columns have parsed.
                    obj.HealthStarting = JSON.Deserialize<float[]>((string)jsonNode["HealthStarting"]);
                    obj.HealthFactor = JSON.Deserialize<float[]>((string)jsonNode["HealthFactor"]);
                    obj.HealthExp = JSON.Deserialize<float[]>((string)jsonNode["HealthExp"]);
                    obj.DamageStarting = JSON.Deserialize<float[]>((string)jsonNode["DamageStarting"]);
                    obj.DamageFactor = JSON.Deserialize<float[]>((string)jsonNode["DamageFactor"]);
                    obj.DamageExp = JSON.Deserialize<float[]>((string)jsonNode["DamageExp"]);
                    obj.ExperiencePointsFactor = JSON.Deserialize<int[]>((string)jsonNode["ExperiencePointsFactor"]);
                    obj.ExperiencePointsGoal = JSON.Deserialize<int[]>((string)jsonNode["ExperiencePointsGoal"]);
                    obj.TimeReviveStarting = JSON.Deserialize<float[]>((string)jsonNode["TimeReviveStarting"]);
                    obj.TimeReviveFactor = JSON.Deserialize<float[]>((string)jsonNode["TimeReviveFactor"]);
                    obj.TimeAddLifeStarting = JSON.Deserialize<float[]>((string)jsonNode["TimeAddLifeStarting"]);
                    obj.TimeAddLifeFactor = JSON.Deserialize<float[]>((string)jsonNode["TimeAddLifeFactor"]);
                    obj.ApplesReviveStarting = JSON.Deserialize<int[]>((string)jsonNode["ApplesReviveStarting"]);
                    obj.ApplesAddReviveSumator = JSON.Deserialize<float[]>((string)jsonNode["ApplesAddReviveSumator"]);

                    _parametersTiersHeroesRanks.Add(obj);
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
        }

        private void ReadDataBaseHeroesAffinity(JsonArray database)
        {
            _heroesAffinity = new List<List<DocHeroesAffinity>>();
            JsonNode jsonNode;
            for (int j = 0; j < database.Count; j++)
            {
                jsonNode = database[j];
                DocHeroesAffinity docHeroesAffinity = new DocHeroesAffinity();
                try
                {
                    docHeroesAffinity.HeroId = (int)jsonNode["HeroId"];
                    docHeroesAffinity.AffinityWith = (int)jsonNode["AffinityWith"];
                    docHeroesAffinity.PowerUpName = (string)jsonNode["ModifierId"];
                    
                    // The ModifierId column may hold a number or other text. Numeric text becomes
                    // ModifierId, so "12" gives 12, and anything else gives -1. The raw text is
                    // always kept in PowerUpName.
                    int newPowerId;
                    if (int.TryParse(docHeroesAffinity.PowerUpName, out newPowerId))
                    {
                        docHeroesAffinity.ModifierId = newPowerId;
                    }
                    else
                    {
                        docHeroesAffinity.ModifierId = -1;
                    }
                    docHeroesAffinity.Values = JSON.Deserialize<float[]>((string)jsonNode["Values"]);
                    
                }
                catch (Exception e)
                {
                    throw e;
                }



                // The same padding is done per HeroId, so an affinity lookup for a hero with no
                // rows returns an empty list and not null. The list is recreated at the start of
                // each read.
                while (docHeroesAffinity.HeroId >= _heroesAffinity.Count)
                {
                    _heroesAffinity.Add(new List<DocHeroesAffinity>());
                }
                _heroesAffinity[docHeroesAffinity.HeroId].Add(docHeroesAffinity);

            }
        }


        private void ReadDataBaseHeroesAscendRequisites(JsonArray database)
        {
            _hereosAscendRequisites = new List<List<DocHeroesAscendRequisites>>();
            JsonNode jsonNode;
            for (int j = 0; j < database.Count; j++)
            {
                jsonNode = database[j];
                DocHeroesAscendRequisites docHeroesAscendRequisites = new DocHeroesAscendRequisites();
                try
                {
                    docHeroesAscendRequisites.HeroId = (int)jsonNode["HeroId"];
                    docHeroesAscendRequisites.HeroRarity = (int)jsonNode["HeroRarity"];
                    docHeroesAscendRequisites.CollectableItems = JSON.Deserialize<string[]>((string)jsonNode["CollectableItems"]);
                    docHeroesAscendRequisites.Amounts = JSON.Deserialize<int[]>((string)jsonNode["Amounts"]);
                }
                catch (Exception e)
                {
                    throw e;
                }

                // Pads by HeroId like the affinity table. This list is also reset at the start
                // of each read.
                while (docHeroesAscendRequisites.HeroId >= _hereosAscendRequisites.Count)
                {
                    _hereosAscendRequisites.Add(new List<DocHeroesAscendRequisites>());
                }
                _hereosAscendRequisites[docHeroesAscendRequisites.HeroId].Add(docHeroesAscendRequisites);

            }
        }

        private void ReadDataBaseSpecialOffers(JsonArray database)
        {
            _specialOffers = new List<DocSpecialOffer>();
            JsonNode jsonNode;
            for (int j = 0; j < database.Count; j++)
            {
                jsonNode = database[j];
                DocSpecialOffer obj = new DocSpecialOffer();
                try
                {
                    obj.Id = (int)jsonNode["Id"];
                    obj.Name = (string)jsonNode["Name"];
                    // The sheet's ProductId column fills ProductIndex.
                    obj.ProductIndex = (int)jsonNode["ProductId"];
                    // Active is cast straight to bool rather than compared with text like the "Si"
                    // and "VERDADERO" columns in other sheets.
                    obj.Active = (bool)jsonNode["Active"];
                    obj.MaxBuys = (int)jsonNode["MaxBuys"];
                    obj.TimesValue = (int)jsonNode["TimesValue"];
                    obj.MinStage = (int)jsonNode["MinStage"];
                    obj.MinutesFirstTime = (float)jsonNode["MinutesFirstTime"];
                    obj.MinutesDuration = (float)jsonNode["MinutesDuration"];
                    obj.MinutesNextTime = (float)jsonNode["MinutesNextTime"];
                    obj.Item1Type = (string)jsonNode["Item1Type"];
                    obj.Item1Id = (int)jsonNode["Item1Id"];
                    obj.Item2Type = (string)jsonNode["Item2Type"];
                    obj.Item2Id = (int)jsonNode["Item2Id"];
                    obj.Item3Type = (string)jsonNode["Item3Type"];
                    obj.Item3Id = (int)jsonNode["Item3Id"];
                    obj.StyleImage = (int)jsonNode["StyleImage"];
                    obj.StyleColors = (int)jsonNode["StyleColors"];
                    obj.NewOfferOrder = JSON.Deserialize<int[]>((string)jsonNode["NewOfferOrder"]);
                }
                catch (Exception e)
                {
                    throw e;
                }
                _specialOffers.Add(obj);
            }

        }

        /// <summary>
        /// Recreates its list before reading, like most readers, as do the shop, collectible and
        /// daily-login readers.
        /// </summary>
        private void ReadDatabaseShopGems(JsonArray database)
        {
            _shopGems = new List<DocShopGems>();
            JsonNode jsonNode;
            for (int j = 0; j < database.Count; j++)
            {
                jsonNode = database[j];
                DocShopGems docObject = new DocShopGems();
                try
                {
                    docObject.Id = (int)jsonNode["Id"];
                    docObject.Quantity = (CocDouble)(string)jsonNode["Quantity"];
                    // Deal flags are true only for the exact text "VERDADERO". Anything else,
                    // including a different letter case, gives false.
                    if ((string)jsonNode["DealGemEnabled"] == "VERDADERO")
                    {
                        docObject.DealGemEnabled = true;
                    }
                    else
                    {
                        docObject.DealGemEnabled = false;
                    }
                    docObject.DealGemDurationTime = (int)jsonNode["DealGemDurationTime"];
                    docObject.DealGemWaitTime = (int)jsonNode["DealGemWaitTime"];
                    docObject.DealGemWaitTimeFirstTime = (int)jsonNode["DealGemWaitTimeFirstTime"];
                    docObject.DealGemExtraGemsPercent = (float)jsonNode["DealGemExtraGemsPercent"];
                    if ((string)jsonNode["DealHeroEnabled"] == "VERDADERO")
                    {
                        docObject.DealHeroEnabled = true;
                    }
                    else
                    {
                        docObject.DealHeroEnabled = false;
                    }
                    docObject.DealHeroIndexHero = (int)jsonNode["DealHeroIndexHero"];
                    docObject.DealHeroCopiesHero = (int)jsonNode["DealHeroCopiesHero"];
                    docObject.DealHeroRarity = (int)jsonNode["DealHeroRarity"];
                }
                catch (Exception e)
                {
                    throw e;
                }
                _shopGems.Add(docObject);
            }

        }

        private void ReadDatabaseShopItems(JsonArray database)
        {
            _shopItems = new List<DocShopItems>();
            JsonNode jsonNode;
            for (int j = 0; j < database.Count; j++)
            {
                jsonNode = database[j];
                DocShopItems docObject = new DocShopItems();
                try
                {
                    docObject.Id = (int)jsonNode["Id"];
                    docObject.Quantity = (int)jsonNode["Quantity"];
                    // Price and DealPrice are CocDouble values parsed from text, while Quantity
                    // and DealQuantity are ints. The deal flag uses the same exact "VERDADERO"
                    // test as the gem deals.
                    docObject.Price = (CocDouble)(string)jsonNode["Price"];
                    docObject.Name = (string)jsonNode["Name"];
                    if ((string)jsonNode["DealEnabled"] == "VERDADERO")
                    {
                        docObject.DealEnabled = true;
                    }
                    else
                    {
                        docObject.DealEnabled = false;
                    }
                    docObject.DealDurationTime = (int)jsonNode["DealDurationTime"];
                    docObject.DealWaitTime = (int)jsonNode["DealWaitTime"];
                    docObject.DealWaitTimeFirstTime = (int)jsonNode["DealWaitTimeFirstTime"];
                    docObject.DealPrice = (CocDouble)(string)jsonNode["DealPrice"];
                    docObject.DealQuantity = (int)jsonNode["DealQuantity"];
                }
                catch (Exception e)
                {
                    throw e;
                }
                _shopItems.Add(docObject);
            }

        }

        private void ReadDatabaseShopGold(JsonArray database)
        {
            _shopGold = new List<DocShopGold>();
            JsonNode jsonNode;
            for (int j = 0; j < database.Count; j++)
            {
                jsonNode = database[j];
                DocShopGold docObject = new DocShopGold();
                try
                {
                    docObject.Id = (int)jsonNode["Id"];
                    // The GoldFactor column fills QuantityFactor.
                    docObject.QuantityFactor = (float)jsonNode["GoldFactor"];
                    docObject.Price = (CocDouble)(string)jsonNode["Price"];
                }
                catch (Exception e)
                {
                    throw e;
                }
                _shopGold.Add(docObject);
            }


        }

        // NOTE: You can not map sections directly with ShopController.Sections enum since it ties to the strings
        // you have declared on ShopController, which could not be the same as maintenacne api. 
        // So you could have extra data here that you don't need.
        private void ReadDatabaseShopSections(JsonArray database)
        {
            _shopSections = new List<DocShopSection>();
            JsonNode jsonNode;
            for (int j = 0; j < database.Count; j++)
            {
                jsonNode = database[j];

                    DocShopSection docObject = new DocShopSection();
                try
                {
                    docObject.Id = (string)jsonNode["SectionId"];
                    // Position comes from PositionAtShop. The list itself stays in sheet order and
                    // is not sorted by it.
                    docObject.Position = (int)jsonNode["PositionAtShop"];
                }
                catch (Exception e)
                {
                    throw e;
                }
                _shopSections.Add(docObject);
             
            }
        }

        private void ReadDatabaseCollectibles(JsonArray database)
        {
            _collectibles = new List<DocCollectible>();
            JsonNode jsonNode;
            for (int j = 0; j < database.Count; j++)
            {
                jsonNode = database[j];

                DocCollectible docObject = new DocCollectible();
                try
                {
                    // GetCollectible indexes by row position. Id and Rarity are stored as plain
                    // columns.
                    docObject.Id = (int)jsonNode["Id"];
                    docObject.Name = (string)jsonNode["Name"];
                    docObject.Rarity = (int) jsonNode["Rarity"];
                }
                catch (Exception e)
                {
                    throw e;
                }
                _collectibles.Add(docObject);
            }
        }

        private void ReadDatabaseCollectiblesRarities(JsonArray database)
        {
            _collectiblesRarities = new List<DocCollectibleRarity>();
            JsonNode jsonNode;
            for (int j = 0; j < database.Count; j++)
            {
                jsonNode = database[j];

                DocCollectibleRarity docObject = new DocCollectibleRarity();
                try
                {
                    docObject.Id = (int)jsonNode["Id"];
                    docObject.BackgroundId = (int)jsonNode["BackgroundId"];
                }
                catch (Exception e)
                {
                    throw e;
                }
                _collectiblesRarities.Add(docObject);
            }
        }
        
        private void ReadDatabaseLocalNotifications(JsonArray database)
        {
            _localNotifications = new List<DocLocalNotification>();
            JsonNode jsonNode;
            for (int j = 0; j < database.Count; j++)
            {
                jsonNode = database[j];

                DocLocalNotification docObject = new DocLocalNotification();
                try
                {
                    docObject.Type = (string)jsonNode["Type"];
                    docObject.IsActive = ((string)jsonNode["IsActive"] == "Si");
                    docObject.Repeat = ((string) jsonNode["Repeat"] == "Si");
                    // The repeat settings are read only when Repeat is "Si". When it is not,
                    // RepeatPeriodTime and RepetitionsCount are never touched.
                    if (docObject.Repeat)
                    {
                        docObject.SetRepeatTimes((int) jsonNode["RepeatPeriodTime"],
                            (int) jsonNode["RepetitionsCount"]);
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
                _localNotifications.Add(docObject);
            }
        }

        private void ReadDatabaseDailyLoginRewards(JsonArray database)
        {
            _dailyLoginRewards = new List<DocOfferingDailyLogin>();
            JsonNode jsonNode;
            for (int j = 0; j < database.Count; j++)
            {
                jsonNode = database[j];

                DocOfferingDailyLogin docObject = new DocOfferingDailyLogin();
                try
                {
                    // The Day column fills Id. GetDailyLoginReward still indexes by row position.
                    docObject.Id = (int)jsonNode["Day"];
                    docObject.OfferKind = (int)jsonNode["OfferKind"];
                    // Optional column. The key looked up is "Subtype", not "SubType" as in the
                    // offering sheets.
                    if (jsonNode.ContainsKey("Subtype"))
                    {
                        docObject.Subtype = (int)jsonNode["Subtype"];
                    }
                    docObject.Amount = (float)jsonNode["Amount"];
                }
                catch (Exception e)
                {
                    throw e;
                }
                _dailyLoginRewards.Add(docObject);
            }
        }

        private void ReadDatabaseStuff<T>(JsonArray database, List<T> _list)
        {
            for (int i = 0; i < database.Count; i++)
            {
                JsonObject node = (JsonObject)database[i];
                T obj = JSON.Deserialize<T>(node.ToJsonString());
                _list.Add(obj);
            }
        }

        /// <summary>
        /// Drops the first and last characters, which are taken to be brackets, then splits on
        /// commas and casts each piece to CocDouble. "[10,200,3]" gives the pieces "10", "200" and
        /// "3". Spaces after commas stay in the pieces, and "[]" gives one empty piece.
        /// </summary>
        private CocDouble[] ConvertJsonObjectToArrayOfCocDouble(JsonNode jsonObject)
        {
            string str = (string)jsonObject;
            str = str.Substring(1, str.Length - 2);
            string[] segs = str.Split(',');

            CocDouble[] numbers = new CocDouble[segs.Length];
            for (int i = 0; i < segs.Length; i++)
            {
                numbers[i] = (CocDouble)segs[i];
            }
            return numbers;
        }

        /// <summary>
        /// Every log line from this manager carries the "DocumentManager: " prefix.
        /// </summary>
        private void LogDoc(string message)
        {
            Debug.Log("DocumentManager: " + message);
        }

        private void LogDocWarning(string message)
        {
            Debug.LogWarning("DocumentManager: " + message);
        }

        private void LogDocError(string message)
        {
            Debug.LogError("DocumentManager: " + message);
        }

        private void DownloadResources(GoogleSpreadsheet gss)
        {

        }

        /// <summary>
        /// Clamps only at the top: an index at or past Count returns the last element, so index 7
        /// in a 5-item list returns item 4. A negative index goes straight to the list indexer. The
        /// fallback assumes the list has at least one element.
        /// </summary>
        private T GetElementFromList<T>(IList<T> list, int index)
        {
            if (index >= list.Count)
            {
                return list[list.Count - 1];
            }

            return list[index];
        }

        #region Manejo de PlayerPrefs para actualizar datos offline. 
        /// <summary>
        /// Stores the running app's version in PlayerPrefs under LAST_APPLICATIONVERSION_PREF_KEY.
        /// LoadData calls it on every load attempt.
        /// </summary>
        private void SaveApplicationVersion()
        {
            PlayerPrefs.SetString(LAST_APPLICATIONVERSION_PREF_KEY, Application.version);
        }

        /// <summary>
        /// Public and static, so any class can reach this PlayerPrefs key name through
        /// DocumentManager.
        /// </summary>
        public static string LAST_APPLICATIONVERSION_PREF_KEY = "LastApplicationVersion";

        private string GetSavedApplicationVersion()
        {
            return PlayerPrefs.GetString(LAST_APPLICATIONVERSION_PREF_KEY, string.Empty);
        }
        #endregion
        #endregion
    }
}
