/*
 * Ties the player's hero roster to two fixed-size battle decks, one for the player and one for the
 * enemy, and keeps them in step with battles, timers and spending. Init must run first: it builds
 * both deck arrays, collects dead heroes for revive polling, and subscribes to spawn, death and
 * battle-end events and to the global modifier recompute callbacks. Each Update call then advances
 * revive timers, life regeneration and timed apple income. Merges and ascensions spend Resource2,
 * and apples and potions are bought with hard currency. Most deck changes end by recomputing
 * global modifiers and power-ups, then raising the events that screens listen to.
 */
using static ClashOfClickers.Documents.User;
using ClashOfClickers.Documents;
using ClashOfClickers.Event;
using ClashOfClickers.Tutorial;
using TaldeNor;
using TaldeNor.CustomExtensions;
using TaldeNor.DesignPatterns;
using PluginsTemplate.Managers;
using System;
using System.Collections.Generic;
using UnityEngine;
using ClashOfClickers.UI;
using TaldeNor.UI;

namespace ClashOfClickers.Managers
{
    /// <summary>
    /// Player slots hold real hero ids that mirror UserManager.IdsDeckPlayerHeroes. Enemy slots
    /// hold their own slot index as HeroId, plus a hero type. In both decks a HeroId of -1 marks an
    /// empty slot, and most loops here test that before touching a slot.
    /// </summary>
    public class HeroesManager : Singleton<HeroesManager>
    {
        #region VARIABLES

        /// <summary>
        /// One item cost for raising a hero by one rank. It pairs an inventory item with the count
        /// the user must hold, and Ascend deducts that count.
        /// </summary>
        public class AscendRequisite
        {
            public AscendRequisite(string collectableName, int amount)
            {
                // Enum.Parse is case-sensitive and throws ArgumentException when the data names an
                // item that UserInventory.Items lacks. A bad economy row therefore fails when
                // requisites are first built, not when they are checked.
                Collectable = (UserInventory.Items)Enum.Parse(typeof(UserInventory.Items), collectableName);
                Amount = amount;
            }

            public UserInventory.Items Collectable { get; private set; }
            public int Amount { get; private set; }

            public bool IsMet()
            {
                // The item is not consumed here. For example, with Amount 3 the check passes when
                // the user holds 3 or more, and the count is not changed.
                return Singleton<UserManager>.Instance.GetInventoryItemCount(Collectable) >= Amount;
            }
        } // class AscendRequisite

        public class CollectableRequisite
        {
            /// <summary>
            /// Unlike AscendRequisite, the collectable name is kept as a raw string and is not
            /// parsed into an inventory item.
            /// </summary>
            public CollectableRequisite(string collectableName, int requisiteAmount)
            {
                CollectableName = collectableName;
                RequisiteAmount = requisiteAmount;
            }
            public string CollectableName { get; private set; }
            public int RequisiteAmount { get; private set; }

        } // class CollectableRequisite

        /// <summary>
        /// Skill types are compared against the integers returned by DocHero.GetSkillType. The
        /// declared order (Combat 0, Passive 1, PowerUp 2) must therefore match the numbering in
        /// the hero data.
        /// </summary>
        public enum SkillType
        {
            Combat,
            Passive,
            PowerUp
        }

        public enum RankUpCurrencies
        {
            PrestigePoints,
            HardCurrency
        }

        /// <summary>
        /// Deck size for both sides. Init sizes both arrays from it, and
        /// GetNumberOfHeroesInDeckPlayer subtracts free slots from it.
        /// </summary>
        private int _maximumNumberHeroesOnDeck = 3;
        /// <summary>
        /// Becomes true in Init when any ally hero has a rank above 0, and it stays true once set.
        /// </summary>
        private bool _alreadyRanked = false;
        /// <summary>
        /// Dead ally heroes that UpdateHeroes polls for timed revival. It is filled in Init and by
        /// OnDeadAllyHandler, and a hero is removed once it comes back to life.
        /// </summary>
        private List<HeroData> _unavailableHeroes = null;
        /// <summary>
        /// Lazy cache keyed by hero type. Each list holds one requisite array per rank, so position
        /// 0 is the cost of leaving rank 0. GetHeroAscendRequisites builds an entry the first time
        /// a type is asked for.
        /// </summary>
        private Dictionary<int, List<AscendRequisite[]>> _ascendRequisitesPerHeroType = null;

        /// <summary>
        /// Matches empty deck slots, which carry HeroId -1.
        /// </summary>
        private static Predicate<HeroDeckPlayer> OnlyFreeSlotsPredicate = (x) => x.HeroId == -1;
        #endregion // VARIABLES


        #region DELEGATES

        public delegate void HeroReviveEventHandler(HeroesManager sender, EventArgs e, int heroIndex);
        public event HeroReviveEventHandler OnHeroRevive;

        public delegate void DeckUpdatedEventHandler(HeroesManager sender, EventArgs e);
        public event DeckUpdatedEventHandler OnDeckUpdated;

        public delegate void BuyIdunAppleEventHandler(object sender, EventArgs e);
        public event BuyIdunAppleEventHandler OnBuyIdunApple;

        public delegate void UseIdunAppleEventHandler(object sender, UseItemEventArgs e);
        /// <summary>
        /// This event starts with an empty handler, so UseIdunApple can raise it with no null
        /// check. The buy events have no default and are raised through null-checking Notify
        /// methods.
        /// </summary>
        public event UseIdunAppleEventHandler OnUseIdunApple = delegate { };

        public delegate void BuyLifePotionSEventHandler(object sender, EventArgs e);
        public event BuyLifePotionSEventHandler OnBuyLifePotionS;

        public delegate void UseLifePotionSEventHandler(object sender, EventArgs e);
        public event UseLifePotionSEventHandler OnUseLifePotionS = delegate { };

        public delegate void BuyLifePotionMEventHandler(object sender, EventArgs e);
        public event BuyLifePotionMEventHandler OnBuyLifePotionM;

        public delegate void UseLifePotionMEventHandler(object sender, EventArgs e);
        public event UseLifePotionMEventHandler OnUseLifePotionM = delegate { };

        public delegate void PlayerLevelChangeEventHandler(int newLevel);
        public event PlayerLevelChangeEventHandler OnPlayerLevelChange;

        public delegate void HeroAscendedEventHandler(object sender, EventArgs e);
        public event HeroAscendedEventHandler OnHeroAscended;

        public delegate void HeroLeveledUpEventHandler(object sender, EventArgs e);
        public event HeroLeveledUpEventHandler OnHeroLeveledUp;

        public delegate void HeroAddedEventHandler(HeroesManager sender, HeroEventArgs e);
        public event HeroAddedEventHandler OnHeroAdded;

        public delegate void HeroRemovedEventHandler(HeroesManager sender, HeroEventArgs e);
        public event HeroRemovedEventHandler OnHeroRemoved;

        #endregion // DELEGATES


        #region PROPERTIES

        /// <summary>
        /// Created by Init with MaximumNumberHeroesOnDeck entries. Every entry is expected to be
        /// non-null once Init has filled it from the stored ids.
        /// </summary>
        public HeroDeckPlayer[] DeckPlayerHeroes { get; set; }
        /// <summary>
        /// Every slot gets a fresh HeroDeckEnemy in Init. AddHeroEnemyDeck and RemoveHeroEnemyDeck
        /// fill and clear slots, and ResetHeroEnemyDeck clears them all.
        /// </summary>
        public HeroDeckEnemy[] DeckEnemyHeroes { get; set; }
        public float LastBattleXPVictory { get; set; }
        public float LastBattleXPDefeat { get; set; }
        public float LastBattleXPUnits { get; set; }
        public int MaximumNumberHeroesOnDeck
        {
            get { return _maximumNumberHeroesOnDeck; }
        }

        /// <summary>
        /// When true, GetMergePrice returns 0, so TryBuyMerge's affordability check always passes
        /// and it deducts nothing. FreeBuyAscend does the same for GetAscendPrice.
        /// </summary>
        public bool FreeBuyMerge { get; set; }
        public bool FreeBuyAscend { get; set; }

        #endregion // PROPERTIES


        #region PUBLIC_METHODS

        public HeroesManager()
        {
        }

        /// <summary>
        /// Meant to be called every frame. Revives and life regeneration pause while a free
        /// tutorial runs, but timed apple income keeps accruing.
        /// </summary>
        public void Update()
        {
            if (!Singleton<CocTutorialManager>.Instance.IsRunningFreeTutorial)
            {
                UpdateHeroes();
            }
            UpdateParametersRelatedHeroes();
        }

        /// <summary>
        /// Call this before any deck query or Update, because the deck arrays and the unavailable
        /// list are null until it runs. Calling it again replaces both decks and rebuilds the
        /// requisite cache from scratch.
        /// </summary>
        public void Init()
        {
            DeckPlayerHeroes = new HeroDeckPlayer[_maximumNumberHeroesOnDeck];
            DeckEnemyHeroes = new HeroDeckEnemy[_maximumNumberHeroesOnDeck];

            // Any ally hero that is already dead when loading is queued here. UpdateHeroes will
            // then revive it once its timer runs out.
            _unavailableHeroes = new List<HeroData>();

            var it = Singleton<UserManager>.Instance.GetAllyHeroDataEnumerator();
            while (it.MoveNext())
            {
                if (!it.Current.Value.IsAlive) _unavailableHeroes.Add(it.Current.Value);
            }

            _ascendRequisitesPerHeroType = new Dictionary<int, List<AscendRequisite[]>>();

            // Assumes the stored id array has no more entries than the deck size. A stored id of
            // -1 gives an empty slot.
            for (int i = 0; i < Singleton<UserManager>.Instance.IdsDeckPlayerHeroes.Length; i++)
            {
                DeckPlayerHeroes[i] = new HeroDeckPlayer(Singleton<UserManager>.Instance.IdsDeckPlayerHeroes[i]);
            }


            // The event block after this loop removes each handler before adding it again. Calling
            // Init more than once therefore leaves one subscription per handler instead of
            // stacking copies.
            for (int i = 0; i < _maximumNumberHeroesOnDeck; i++)
            {
                DeckEnemyHeroes[i] = new HeroDeckEnemy();
            }

            // Remove old delegates
            Singleton<GameBattleManager>.Instance.SpawnHeroAlly -= SpawnHeroAllyHandler;
            Singleton<GameBattleManager>.Instance.SpawnHeroEnemy -= SpawnHeroEnemyHandler;
            Singleton<GameBattleManager>.Instance.OnDeadAlly -= OnDeadAllyHandler;
            Singleton<GameBattleManager>.Instance.OnDeadEnemy -= OnDeadEnemyHandler;
            Singleton<GameBattleManager>.Instance.OnBattleEndResult -= OnBattleEndResultHandler;
            Singleton<BehaviourModifiersManager>.Instance.OnComputeGlobalCombatModifiers -= OnComputeGlobalCombatModifiersHandler;
            Singleton<BehaviourModifiersManager>.Instance.OnComputeGlobalPassiveModifiers -= OnComputeGlobalPassiveModifiersHandler;

            // And add anew delegates!
            Singleton<GameBattleManager>.Instance.SpawnHeroAlly += SpawnHeroAllyHandler;
            Singleton<GameBattleManager>.Instance.SpawnHeroEnemy += SpawnHeroEnemyHandler;
            Singleton<GameBattleManager>.Instance.OnDeadAlly += OnDeadAllyHandler;
            Singleton<GameBattleManager>.Instance.OnDeadEnemy += OnDeadEnemyHandler;
            Singleton<GameBattleManager>.Instance.OnBattleEndResult += OnBattleEndResultHandler;
            Singleton<BehaviourModifiersManager>.Instance.OnComputeGlobalCombatModifiers += OnComputeGlobalCombatModifiersHandler;
            Singleton<BehaviourModifiersManager>.Instance.OnComputeGlobalPassiveModifiers += OnComputeGlobalPassiveModifiersHandler;
            // The loop condition stops reading heroes as soon as the flag turns true. It never
            // resets the flag to false.
            var heroIt = Singleton<UserManager>.Instance.GetAllyHeroDataEnumerator();
            while (heroIt.MoveNext() && !_alreadyRanked)
            {
                if (heroIt.Current.Value.Rank > 0)
                {
                    _alreadyRanked = true;
                }
            }

            // Rolls the enemy heroes for the current stage so they are registered with UserManager
            // when Init finishes.
            ChooseNewHeroes();
        }

        /// <summary>
        /// Adds the heroes through UserManager, then checks two achievements. For each returned id
        /// it raises OnHeroAdded and turns on that hero's call-to-action notice. The ids are
        /// returned in the order UserManager created them.
        /// </summary>
        public List<int> AddHero(int heroType, int rank, int count = 1, bool sortHeroList = true, int level = 1)
        {
            List<int> newHeroesId = Singleton<UserManager>.Instance.AddHero((PoolManager.HeroType)heroType, rank, count, sortHeroList, level);

            if (Singleton<UserManager>.Instance.CheckIfPlayerHasAllHeroTypes())
            {
                Singleton<LeaderboardAchievementsManager>.Instance.CheckAchievement(LeaderboardAchievementsManager.Achieve.Dreamteam);
            }

            // For example, rank 5 or rank 6 triggers the Berserker check, while rank 4 does not.
            if (rank >= 5)
            {
                Singleton<LeaderboardAchievementsManager>.Instance.CheckAchievement(LeaderboardAchievementsManager.Achieve.Berserker);
            }

            foreach (int id in newHeroesId)
            {
                NotifyHeroAdded(id);
                Singleton<CallToActionManager>.Instance.EnableHeroesNotification(true, id);
            }
            return newHeroesId;
        }

        /// <summary>
        /// The price is based on the capped experience from CalculateExperience. Merging into a
        /// hero already at its rarity's top level therefore prices 0 experience.
        /// </summary>
        public CocDouble GetMergePrice(HeroData heroData, List<int> heroesIdsToMerge)
        {
            if (FreeBuyMerge)
            {
                return 0;
            }

            CocDouble exp = Singleton<HeroesManager>.Instance.CalculateExperience(heroData, heroesIdsToMerge);

            CocDouble price = Singleton<EconomyManager>.Instance.CalculateC2ByMergeHeroes(heroData, exp);

            return price;
        }

        public bool CanBuyMerge(HeroData heroData, List<int> heroesIdsToMerge)
        {
            CocDouble mergePrice = GetMergePrice(heroData, heroesIdsToMerge);
            return mergePrice <= Singleton<UserManager>.Instance.Resource2;
        }

        /// <summary>
        /// Returns false and changes nothing when Resource2 cannot cover the price. On success, the
        /// fodder heroes are merged one by one, the currency is deducted, and an analytics event is
        /// sent.
        /// </summary>
        public bool TryBuyMerge(HeroData heroData, List<int> heroesIdsToMerge)
        {
            if (CanBuyMerge(heroData, heroesIdsToMerge))
            {
                int oldLevel = heroData.Level;
                List<int> rarities = new List<int>();

                // Ranks are read before merging, because MergeCards removes each fodder hero from
                // UserManager.
                for (int i = 0; i < heroesIdsToMerge.Count; ++i)
                {
                    HeroData hero = Singleton<UserManager>.Instance.GetAllyHeroDataById(heroesIdsToMerge[i]);
                    rarities.Add(hero.Rank);
                }

                // The price is taken before the merge loop because it depends on heroData's
                // current level and experience, which MergeCards changes.
                CocDouble mergePrice = GetMergePrice(heroData, heroesIdsToMerge);
                for (int i = 0; i < heroesIdsToMerge.Count; ++i)
                {
                    MergeCards(heroData, heroesIdsToMerge[i]);
                }
                Singleton<GameBuilderManager>.Instance.UpdateResource2(-mergePrice, false, false, "MergeCards");

                Singleton<AnalyticsManager>.Instance.SendEventHeroUpgrade(heroData, oldLevel, rarities);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sums the experience every fodder hero would give, capped at what the hero can still
        /// absorb before the top level of its rarity. For example, a level 1 hero of a 3-level
        /// rarity with thresholds 100 and 200 and 40 xp can absorb 60 + 200 = 260. If the fodder is
        /// worth 300, the method returns 260.
        /// </summary>
        public CocDouble CalculateExperience(HeroData hero, List<int> heroesIds)
        {
            // A hero already at the top level of its rarity absorbs nothing, so the result is 0 no
            // matter what is merged.
            if (hero.Level == GlobalConstants.NumLevelsInRarity[hero.Rank])
            {
                return 0;
            }

            CocDouble experience = 0;
            CocDouble maxExperience = 0;

            for (int i = 0; i < heroesIds.Count; i++)
            {
                experience += Singleton<EconomyManager>.Instance.CalculateExperiencePointsByMerge(hero, Singleton<UserManager>.Instance.GetAllyHeroDataById(heroesIds[i]));
            }

            int level = hero.Level;
            // The first term is what remains of the current level. The loop then adds each full
            // threshold up to, but not including, the top level.
            maxExperience = Singleton<EconomyManager>.Instance.CalculateExperiencePointsThresholdForLevelAndRank(level, hero.Rank) - hero.ExperiencePoints;

            level++;
            while (level < GlobalConstants.NumLevelsInRarity[hero.Rank])
            {
                maxExperience += Singleton<EconomyManager>.Instance.CalculateExperiencePointsThresholdForLevelAndRank(level, hero.Rank);
                level++;
            }

            if (maxExperience < experience)
            {
                return maxExperience;
            }

            return experience;
        }


        /// <summary>
        /// A hero can ascend only when all of these hold: its rank is below the highest rarity
        /// unlocked at the user's record stage, it sits at the top level of its rarity, it is below
        /// MaxHeroRank, and the user holds every required item. Currency is checked separately by
        /// CanPayAscendFor.
        /// </summary>
        public bool CanAscend(HeroData hero)
        {
            // In combat tests, for now, it's not possible to ascend over the maximum rarity that you've already unlocked (w/out skipping levels)
            if (hero.Rank >= Singleton<EconomyManager>.Instance.GetMaxRarityAtStage(Singleton<UserManager>.Instance.RecordStage))
            {
                return false;
            }
            return hero.Level == GlobalConstants.NumLevelsInRarity[hero.Rank] && hero.Rank < GlobalConstants.MaxHeroRank && HasUserTheRequiredAscendItems(hero);
        }

        public bool HasUserTheRequiredAscendItems(HeroData hero)
        {
            var requisites = Singleton<HeroesManager>.Instance.GetHeroAscendRequisites(hero);
            for (int i = 0; i < requisites.Length; ++i)
            {
                if (!requisites[i].IsMet())
                {
                    return false;
                }
            }
            return true;
        }

        public bool HasHeroReachedMaxLevelForCurrentRank(HeroData hero)
        {
            return hero.Level == GlobalConstants.NumLevelsInRarity[hero.Rank];
        }

        /// <summary>
        /// Returns the requisite array for the hero's current rank. Economy documents for the
        /// hero's type are converted on first use and cached. The list index is the rank, so the
        /// documents must come back ordered by rank with one per rank.
        /// </summary>
        public AscendRequisite[] GetHeroAscendRequisites(HeroData hero)
        {
            if (!_ascendRequisitesPerHeroType.ContainsKey((int)hero.Type))
            {
                var documents = Singleton<EconomyManager>.Instance.GetHeroAscendRequisites((int)hero.Type);

                _ascendRequisitesPerHeroType[(int)hero.Type] = new List<AscendRequisite[]>();

                foreach (var doc in documents)
                {
                    // Each document gives item names and amounts as parallel arrays. Entry i of
                    // CollectableItems pairs with entry i of Amounts, and the array length follows
                    // Amounts.
                    AscendRequisite[] requisites = new AscendRequisite[doc.Amounts.Length];

                    for (int i = 0; i < requisites.Length; ++i)
                    {
                        requisites[i] = new AscendRequisite(doc.CollectableItems[i], doc.Amounts[i]);
                    }

                    _ascendRequisitesPerHeroType[(int)hero.Type].Add(requisites);
                }
            }

            return _ascendRequisitesPerHeroType[(int)hero.Type][hero.Rank];
        }

        public CocDouble GetAscendPrice(HeroData hero)
        {
            if (FreeBuyAscend)
            {
                return 0;
            }

            return Singleton<EconomyManager>.Instance.CalculateC2UpgradeRank(hero);
        }

        public bool CanPayAscendFor(HeroData hero)
        {
            CocDouble price = GetAscendPrice(hero);
            return Singleton<UserManager>.Instance.Resource2 >= price;
        }


        /// <summary>
        /// Performs no checks of its own, so call it only after CanAscend and CanPayAscendFor. It
        /// consumes the items, tops up or revives a wounded hero, then raises the rank with level
        /// and experience reset, and charges Resource2.
        /// </summary>
        public void Ascend(HeroData hero)
        {
            // Clear required items
            var requisites = GetHeroAscendRequisites(hero);
            foreach (var req in requisites)
            {
                Singleton<UserManager>.Instance.ModifyUserInventoryItem(req.Collectable, -req.Amount, "UpgradeRarity");
            }

            // The price is read before the rank changes, so the cost is the one for the hero's
            // current rank.
            CocDouble upgradePrice = GetAscendPrice(hero);

            // A dead hero is fully revived, and a living hero below full life is healed to 1.
            // Either way the hero leaves the ascension at full health.
            if (hero.Hp < 1)
            {
                // The hero is dead
                if (hero.IsAlive == false)
                {
                    ReviveHero(hero);
                }
                else
                {
                    ModifyLife(hero, 1);
                }
            }

            // Upgrade
            hero.Rank = hero.Rank + 1;
            hero.Level = 1;
            hero.ExperiencePoints = 0;

            Singleton<GameBuilderManager>.Instance.UpdateResource2(-upgradePrice, false, false, "UpgradeRarity");
            // The sorted hero list is re-sorted because rank changed.
            Singleton<UserManager>.Instance.SortHeroSortedList();
            Singleton<AnalyticsManager>.Instance.SendEventHeroAscend(hero);
            NotifyHeroAscended();

            Singleton<CallToActionManager>.Instance.EnableHeroesNotification(false, hero.Id);
            Singleton<CallToActionManager>.Instance.CheckHeroesNotification();
        }


        /// <summary>
        /// Succeeds only when the slot is empty and the hero is not already in another slot. The
        /// user's stored id is written first, because SetHero is fed from that array. Modifiers
        /// must be recomputed before power-ups.
        /// </summary>
        public bool AddHeroAllyDeck(int indexDeck, int heroId)
        {
            if (DeckPlayerHeroes[indexDeck].HeroId == -1 && !ExistsInDeck(DeckPlayerHeroes, heroId))
            {
                Singleton<UserManager>.Instance.IdsDeckPlayerHeroes[indexDeck] = heroId;
                DeckPlayerHeroes[indexDeck].SetHero(Singleton<UserManager>.Instance.IdsDeckPlayerHeroes[indexDeck]);
                Singleton<BehaviourModifiersManager>.Instance.ComputeGlobalModifiers();
                ComputePowerUps();
                NotifyDeckUpdated();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Clears the slot in both the stored ids and the deck object. Clearing an already empty
        /// slot does nothing and raises no event.
        /// </summary>
        public void RemoveHeroAllyDeck(int indexDeck)
        {
            if (DeckPlayerHeroes[indexDeck].HeroId != -1)
            {
                Singleton<UserManager>.Instance.IdsDeckPlayerHeroes[indexDeck] = -1;
                DeckPlayerHeroes[indexDeck].SetHero(Singleton<UserManager>.Instance.IdsDeckPlayerHeroes[indexDeck]);
                Singleton<BehaviourModifiersManager>.Instance.ComputeGlobalModifiers();
                ComputePowerUps();
                NotifyDeckUpdated();
            }
        }

        /// <summary>
        /// Picks as many enemy types as the stage document has levels. When the stage lists exactly
        /// that many types, they are copied in order. When it lists more, they are drawn at random.
        /// The picks are registered with UserManager and returned.
        /// </summary>
        public int[] ChooseNewHeroes()
        {
            int[] enemyHeroes = Singleton<EconomyManager>.Instance.GetEnemyHeroes(Singleton<UserManager>.Instance.Stage);
            int heroesAmount = Singleton<EconomyManager>.Instance.GetDocEnemyHeroes(Singleton<UserManager>.Instance.Stage).Level.Length;
            int[] newHeroes = new int[heroesAmount];
            if (enemyHeroes.Length == heroesAmount)
            {
                for (int i = 0; i < newHeroes.Length; i++)
                {
                    newHeroes[i] = enemyHeroes[i];
                }
            }
            else if (enemyHeroes.Length > heroesAmount)
            {
                // Seeding with the stage number gives the same picks each time a stage is rolled.
                // Draws are with replacement, so one type can appear twice.
                System.Random rnd = new System.Random(Singleton<UserManager>.Instance.Stage);
                for (int i = 0; i < newHeroes.Length; i++)
                {
                    int randomHero = rnd.Next(0, enemyHeroes.Length);
                    newHeroes[i] = enemyHeroes[randomHero];
                }
            }
            Singleton<UserManager>.Instance.AddEnemyHeroes(newHeroes);
            return newHeroes;
        }

        public void ResetHeroEnemyDeck()
        {
            for (int i = 0; i < DeckEnemyHeroes.Length; i++)
            {
                RemoveHeroEnemyDeck(i);
            }
        }

        /// <summary>
        /// The slot index becomes the slot's HeroId, which is how SpawnHeroEnemyHandler finds the
        /// slot again. The heroType argument is stored separately.
        /// </summary>
        public bool AddHeroEnemyDeck(int indexDeck, int heroType)
        {
            if (DeckEnemyHeroes[indexDeck].HeroId == -1)
            {
                DeckEnemyHeroes[indexDeck].SetHero(indexDeck);
                DeckEnemyHeroes[indexDeck].SetType(heroType);
                // SetHero marks the slot not alive; an enemy hero joins the battle alive.
                DeckEnemyHeroes[indexDeck].IsAlive = true;
                Singleton<BehaviourModifiersManager>.Instance.ComputeGlobalModifiers();
                ComputePowerUps();
                return true;
            }
            return false;
        }

        /// <summary>
        /// SetHero(-1) empties the slot. Modifiers and power-ups are recomputed only when something
        /// was actually removed.
        /// </summary>
        public void RemoveHeroEnemyDeck(int indexDeck)
        {
            if (DeckEnemyHeroes[indexDeck].HeroId != -1)
            {
                DeckEnemyHeroes[indexDeck].SetHero(-1);
                Singleton<BehaviourModifiersManager>.Instance.ComputeGlobalModifiers();
                ComputePowerUps();
            }
        }
        #endregion

        #region HEROES_USES
        /// <summary>
        /// Charges the given hard-currency price and adds the apples without an affordability
        /// check, so the caller must ensure the user can pay.
        /// </summary>
        public void BuyIdunApple(int numberApples, CocDouble priceApples)
        {
            Singleton<GameBuilderManager>.Instance.UpdateResource3Hard(-priceApples, "ShopApple");
            Singleton<UserManager>.Instance.ModifyIdunApples(numberApples,"Shop");
            NotifyBuyIdunApple();
        }

        /// <summary>
        /// Works only on a dead hero that exists and when the user holds enough apples. The apple
        /// count is read from the hero's rank, type and level, added to the lifetime total,
        /// deducted, and reported in the event.
        /// </summary>
        public bool UseIdunApple(int heroId)
        {
            HeroData heroData = Singleton<UserManager>.Instance.GetAllyHeroDataById(heroId);
            if (heroData != null && heroData.IsAlive == false && HasEnoughApples(heroData))
            {
                int appleCount = GetApplesCountNecessaryToRevive(heroData);
                Singleton<UserManager>.Instance.TotalUsedApples += appleCount;
                Singleton<UserManager>.Instance.ModifyIdunApples(-appleCount, "Heroes");
                ReviveHero(heroData);
                OnUseIdunApple(this, new UseItemEventArgs(appleCount));
                return true;
            }
            return false;
        }

        public bool HasEnoughApples(HeroData heroData)
        {
            return Singleton<UserManager>.Instance.IdunApples >= GetApplesCountNecessaryToRevive(heroData);
        }

        /// <summary>
        /// The cost comes from the tier document for the hero's rank, type and level, so higher
        /// tiers can cost a different number of apples.
        /// </summary>
        public int GetApplesCountNecessaryToRevive(HeroData hero)
        {
            return Singleton<EconomyManager>.Instance.GetDocTierHeroes(hero.Rank, (int)hero.Type, hero.Level).ApplesRevive;
        }

        public void BuyLifePotionSmall(int amount, CocDouble price)
        {
            Singleton<GameBuilderManager>.Instance.UpdateResource3Hard(-price, "ShopPotionSmall");
            Singleton<UserManager>.Instance.ModifyLifePotionS(amount, "Shop");
            NotifyBuyLifePotionS();
        }

        public void BuyLifePotionMedium(int amount, CocDouble price)
        {
            Singleton<GameBuilderManager>.Instance.UpdateResource3Hard(-price, "ShopPotionMedium");
            Singleton<UserManager>.Instance.ModifyLifePotionM(amount, "Shop");
            NotifyBuyLifePotionM();
        }

        /// <summary>
        /// Any potion type other than SMALL or MEDIUM returns false without using anything.
        /// </summary>
        public bool UseLifePotion(int heroId, UserManager.LifePotionType potionType)
        {
            HeroData heroData = Singleton<UserManager>.Instance.GetAllyHeroDataById(heroId);
            switch (potionType)
            {
                case UserManager.LifePotionType.SMALL:
                    return UseLifePotionS(heroData);
                case UserManager.LifePotionType.MEDIUM:
                    return UseLifePotionM(heroData);
                default:
                    return false;
            }
        }

        public bool IsHeroAlive(int heroId)
        {
            HeroData heroData = Singleton<UserManager>.Instance.GetAllyHeroDataById(heroId);
            return heroData.IsAlive;
        }

        /// <summary>
        /// Scans slots in order and returns the id of the first occupied slot whose hero is dead,
        /// or -1 when there is none.
        /// </summary>
        public int GetDeckDeadHeroId()
        {
            for (int i = 0; i < DeckPlayerHeroes.Length; i++)
            {
                if (DeckPlayerHeroes[i] != null && DeckPlayerHeroes[i].HeroId >= 0 && !IsHeroAlive(DeckPlayerHeroes[i].HeroId))
                {
                    return DeckPlayerHeroes[i].HeroId;
                }
            }
            return -1;
        }

        /// <summary>
        /// Wounded means life strictly between 0.01 and 0.5 as a fraction of maximum. For example,
        /// 0.3 qualifies, while 0.5 and 0.005 do not. Returns the first match in slot order, or -1.
        /// </summary>
        public int GetDeckWoundedHeroId()
        {
            for (int i = 0; i < DeckPlayerHeroes.Length; i++)
            {
                if (DeckPlayerHeroes[i] != null && DeckPlayerHeroes[i].HeroId >= 0)
                {
                    HeroData hero = Singleton<UserManager>.Instance.GetAllyHeroDataById(DeckPlayerHeroes[i].HeroId);
                    if (hero.Hp > 0.01f && hero.Hp < 0.5f)
                    {
                        return hero.Id;
                    }
                }
            }
            return -1;
        }

        public bool IsHeroFullLife(int heroId)
        {
            HeroData heroData = Singleton<UserManager>.Instance.GetAllyHeroDataById(heroId);
            return heroData.Hp >= 1;
        }

        /// <summary>
        /// Compares the stored life fraction with a global threshold. Both are on the 0 to 1 scale
        /// that ModifyLife clamps to.
        /// </summary>
        public bool IsHeroLifeThresholdForPotion(int heroId)
        {
            HeroData heroData = Singleton<UserManager>.Instance.GetAllyHeroDataById(heroId);
            return heroData.Hp < EconomyManager.GlobalParameters.HeroLifeThresholdForPotion;
        }

        /// <summary>
        /// Reads ids straight from UserManager instead of from the deck objects. Negative ids,
        /// meaning empty slots, are skipped.
        /// </summary>
        public bool IsAnyDeckHeroDead()
        {
            for (int i = 0; i < Singleton<UserManager>.Instance.IdsDeckPlayerHeroes.Length; i++)
            {
                if (Singleton<UserManager>.Instance.IdsDeckPlayerHeroes[i] >= 0 && !IsHeroAlive(Singleton<UserManager>.Instance.IdsDeckPlayerHeroes[i]))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Out-of-range indexes return false instead of throwing. A slot can spawn only if it is
        /// occupied, alive, and not already in the current battle.
        /// </summary>
        public bool CanSpawnAllyHero(int deckInd)
        {
            if(deckInd < 0 || deckInd >= Singleton<HeroesManager>.Instance.DeckPlayerHeroes.Length)
            {
                return false;
            }

            HeroDeckPlayer deckPlayerHero = Singleton<HeroesManager>.Instance.DeckPlayerHeroes[deckInd];
            return deckPlayerHero.HeroId != -1 && deckPlayerHero.IsAlive && !deckPlayerHero.IsInBattle;
        }

        public bool CanSpawnEnemyHero(int deckInd)
        {
            if (deckInd < 0 || deckInd >= Singleton<HeroesManager>.Instance.DeckEnemyHeroes.Length)
            {
                return false;
            }
            HeroDeckEnemy deckEnemyHero = Singleton<HeroesManager>.Instance.DeckEnemyHeroes[deckInd];
            return deckEnemyHero.HeroId != -1  && deckEnemyHero.IsAlive && !deckEnemyHero.IsInBattle;
        }

        /// <summary>
        /// Uses the rank and level the hero had when it died, and applies two multipliers to the
        /// time. For example, 600 s with modifier 0.5 and perk 0.2 gives 600 × 1.5 × 1.2 = 1080 s,
        /// so 300 s after death 780 s remain. Zero or less means the revive is due.
        /// </summary>
        public double GetHeroSecondsLeftToRevive(HeroData heroData)
        {
            double deadSeconds = (TimeUtil.Instance.Now() - heroData.DeadDate).TotalSeconds;
            float rescatableReviveSeconds = Singleton<EconomyManager>.Instance.GetDocTierHeroes(heroData.RankWhenDied, (int)heroData.Type, heroData.LevelWhenDied).TimeRevive;
            rescatableReviveSeconds *= 1 + Singleton<BehaviourModifiersManager>.Instance.SpeedTimeReviveHeroesModifierValue;
            rescatableReviveSeconds *= 1 + Singleton<EconomyManager>.Instance.GetPerkModifierValue(EconomyManager.PerkTypes.PerkHeroReviveTimeModifier);
            return rescatableReviveSeconds - deadSeconds;
        }

        /// <summary>
        /// Applies pending regeneration first so Hp is current. It then counts the remaining ticks
        /// times the tick length. For example, Hp 0.4 with 0.1 per tick and a 78 s tick gives (0.6
        /// / 0.1) × 78 = 468 s.
        /// </summary>
        public double GetHeroSecondsLeftToMaxHP(HeroData heroData)
        {
            CheckAddLifeAllyHero(heroData);
            float timeAddLife = Singleton<EconomyManager>.Instance.GetDocTierHeroes(heroData.Rank, (int)heroData.Type, heroData.Level).TimeAddLife;
            timeAddLife *= (1 + Singleton<BehaviourModifiersManager>.Instance.SpeedTimeRecoveryLifeHeroesModifierValue + Singleton<EconomyManager>.Instance.GetPerkModifierValue(EconomyManager.PerkTypes.PerkHeroLifeRecoverTimeModifier));
            return ((1 - heroData.Hp) / EconomyManager.GlobalParameters.HeroesAmountAddLife) * timeAddLife;
        }

        /// <summary>
        /// The -1 test means a search for -1 never matches an empty slot, so asking for an empty id
        /// returns -1 instead of a free slot's index.
        /// </summary>
        public int GetIndInDeck(HeroDeck[] deck, int heroId)
        {
            for (int i = 0; i < deck.Length; i++)
            {
                if (deck[i].HeroId != -1 && deck[i].HeroId == heroId)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Returns null when the hero is not in the given deck.
        /// </summary>
        public HeroDeck GetHeroInDeck(HeroDeck[] deck, int heroId)
        {
            int index = Singleton<HeroesManager>.Instance.GetIndInDeck(deck, heroId);
            if (index >= 0)
            {
                return deck[index];
            }
            return null;
        }

        public bool ExistsInDeck(HeroDeck[] deck, int heroId)
        {
            return GetIndInDeck(deck, heroId) != -1;
        }

        public bool HasHeroesInDeckPlayer()
        {
            return HasDeckPlayerHero(0) || HasDeckPlayerHero(1) || HasDeckPlayerHero(2);
        }

        /// <summary>
        /// For example, slots holding ids -1, 7 and -1 give 3 − 2 = 1.
        /// </summary>
        public int GetNumberOfHeroesInDeckPlayer()
        {
            return _maximumNumberHeroesOnDeck - DeckPlayerHeroes.CountOf(OnlyFreeSlotsPredicate);
        }

        /// <summary>
        /// Indexes past the end, null slots and empty slots all count as having no hero.
        /// </summary>
        public bool HasDeckPlayerHero(int deckInd)
        {
            return deckInd < DeckPlayerHeroes.Length && DeckPlayerHeroes[deckInd] != null && DeckPlayerHeroes[deckInd].HeroId != -1;
        }

        public bool HasDeckEnemyHero(int deckInd) {
            return deckInd < DeckEnemyHeroes.Length && DeckEnemyHeroes[deckInd] != null && DeckEnemyHeroes[deckInd].HeroId != -1;
        }

        public bool HasAllyAnyHero() {
            return Singleton<UserManager>.Instance.GetAllyHeroDataCount() > 0;
        }

        /// <summary>
        /// Returns the index of the first slot that can spawn, or -1 when none can.
        /// </summary>
        public int CanSpawnSomeAllyHero()
        {
            for (int i = 0; i < Singleton<HeroesManager>.Instance.DeckPlayerHeroes.Length; i++)
            {
                if (CanSpawnAllyHero(i))
                {
                    return i;
                }
            }
            return -1;
        }

        public int CanSpawnSomeEnemyHero()
        {
            for (int i = 0; i < Singleton<HeroesManager>.Instance.DeckEnemyHeroes.Length; i++)
            {
                if (CanSpawnEnemyHero(i))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Only Hero fighters are stored. Life is saved as a fraction of maximum, so 30 of 120 HP
        /// becomes 0.25.
        /// </summary>
        public void SetPersistentLife(List<Fighter> heroes)
        {
            foreach (Fighter f in heroes)
            {
                if (f is Hero)
                {
                    Singleton<UserManager>.Instance.SetAllyHeroHp(((Hero)f).HeroId, (f.Hp / ((Hero)f).MaxHP));
                }
            }
        }


        /// <summary>
        /// Sends each slot's power-up skills to PowerupManager, with player slots flagged true and
        /// enemy slots flagged false. Empty slots are reset with skill id -1. The combined values
        /// are computed once at the end, after every slot has been updated.
        /// </summary>
        public void ComputePowerUps()
        {
            DocHero doc;

            // Calculate power-ups for each deck
            for (int i = 0; i < DeckPlayerHeroes.Length; i++)
            {
                // Reset powerup values if there isn't a hero in the slot
                if (DeckPlayerHeroes[i].HeroId == -1)
                {
                    Singleton<PowerupManager>.Instance.RecalculatePowerupValues(i, true, -1, 0);
                }
                else
                {
                    doc = Singleton<EconomyManager>.Instance.GetHeroes(DeckPlayerHeroes[i].HeroType);
                    // Distribute the power-ups evenly between slots by calculating each time multiplied against all other powerups
                    for (int j = 0; j < doc.SkillsCount; j++)
                    {
                        if (doc.GetSkillType(j) == (int)SkillType.PowerUp)
                            Singleton<PowerupManager>.Instance.RecalculatePowerupValues(i, true, doc.GetSkillId(j), Singleton<UserManager>.Instance.GetAllyHeroDataById(DeckPlayerHeroes[i].HeroId).Rank);
                    }
                }
            }

            // Enemy power-ups always pass rank 0, whatever hero type fills the slot.
            for (int indDeck = 0; indDeck < DeckEnemyHeroes.Length; indDeck++)
            {
                if (DeckEnemyHeroes[indDeck].HeroId == -1)
                {
                    Singleton<PowerupManager>.Instance.RecalculatePowerupValues(indDeck, false, -1, 0);
                }
                else
                {
                    doc = Singleton<EconomyManager>.Instance.GetHeroes(DeckEnemyHeroes[indDeck].HeroType);
                    // Distribute the power-ups evenly between slots by calculating each time multiplied against all other powerups
                    for (int i = 0; i < doc.SkillsCount; i++)
                    {
                        if (doc.GetSkillType(i) == (int)SkillType.PowerUp)
                            Singleton<PowerupManager>.Instance.RecalculatePowerupValues(indDeck, false, doc.GetSkillId(i), 0);
                    }
                }
            }
            Singleton<PowerupManager>.Instance.ComputeCombatPowerups();
        }

        #endregion //HEROES_USES

        #region SIMULATION

        /// <summary>
        /// Works on a copy, so the real hero is unchanged. The copy is duplicated once and then
        /// merged in place, so each fodder hero's experience builds on the last. A hero already at
        /// its rarity's top level comes back unchanged.
        /// </summary>
        public HeroData SimulateMerge(HeroData hero1, List<int> heroesIdsToMerge)
        {
            HeroData hero1copy = hero1.DuplicateHero();

            if (hero1copy.Level == GlobalConstants.NumLevelsInRarity[hero1copy.Rank])
            {
                return hero1copy;
            }

            for (int i = 0; i < heroesIdsToMerge.Count; i++)
            {
                SimulateMerge(hero1copy, heroesIdsToMerge[i], false);
            }

            return hero1copy;
        }


        /// <summary>
        /// Mirrors MergeCards without removing the fodder hero or raising events. Pass duplicate
        /// false to change hero1 itself.
        /// </summary>
        public HeroData SimulateMerge(HeroData hero1, int heroIdToMerge, bool duplicate)
        {
            HeroData hero1copy = (duplicate ? hero1.DuplicateHero() : hero1);
            HeroData hero2 = Singleton<UserManager>.Instance.GetAllyHeroDataById(heroIdToMerge);
            CocDouble exp = Singleton<EconomyManager>.Instance.CalculateExperiencePointsByMerge(hero1copy, hero2);
            CocDouble maxExp = GetExperienceLeftForNextLevel(hero1copy);
            // Levels up while the experience covers what is left of the current level. For
            // example, 150 xp against 60 left gives one level with 90 carried over. If the next
            // level needs 200, the loop stops and the 90 is stored.
            while (exp >= maxExp && hero1copy.Level < GlobalConstants.NumLevelsInRarity[hero1copy.Rank])
            {
                hero1copy.Level += 1;
                hero1copy.ExperiencePoints = 0;
                exp -= maxExp;
                maxExp = GetExperienceLeftForNextLevel(hero1copy);
            }

            if (hero1copy.Level < GlobalConstants.NumLevelsInRarity[hero1copy.Rank])
            {
                hero1copy.ExperiencePoints += exp;
            }

            return hero1copy;
        }

        /// <summary>
        /// Undoes one simulated merge by removing that fodder hero's experience. A negative
        /// remainder is made up by dropping levels and adding back the threshold of the lowered
        /// level.
        /// </summary>
        public HeroData UnsimulateMerge(HeroData hero1, int heroIdToUnmerge, bool duplicate)
        {
            HeroData hero1copy = (duplicate ? hero1.DuplicateHero() : hero1);
            HeroData hero2 = Singleton<UserManager>.Instance.GetAllyHeroDataById(heroIdToUnmerge);
            hero1copy.ExperiencePoints -= Singleton<EconomyManager>.Instance.CalculateExperiencePointsByMerge(hero1copy, hero2);

            while (hero1copy.ExperiencePoints < 0 && hero1copy.Level > 0)
            {
                hero1copy.Level -= 1;
                hero1copy.ExperiencePoints += Singleton<EconomyManager>.Instance.CalculateExperiencePointsThresholdForLevelAndRank(hero1copy);
            }

            // Experience is clamped at 0 if it is still negative after the levels run out.
            if (hero1copy.ExperiencePoints < 0)
            {
                hero1copy.ExperiencePoints = 0;
            }

            return hero1copy;
        }

        /// <summary>
        /// Offsets from the highest unlocked rarity, clamped between 0 and that maximum. For
        /// example, with a maximum of 4, −1 gives 3, +2 gives 4, and −6 gives 0.
        /// </summary>
        public int GetRarityByAddingToMaxUnlockedRarity(int difference)
        {
            int maxRarityAvailableAtStage = Singleton<EconomyManager>.Instance.GetMaxRarityAtStage(Singleton<UserManager>.Instance.RecordStage);
            return Mathf.Clamp(maxRarityAvailableAtStage + difference, 0, maxRarityAvailableAtStage);
        }

        public bool HasUserAHeroOfType(PoolManager.HeroType heroType)
        {
            var it = Singleton<UserManager>.Instance.GetAllyHeroDataEnumerator();
            while (it.MoveNext())
            {
                if (it.Current.Value.Type == heroType)
                {
                    return true;
                }
            }

            return false;
        }

        #endregion //SIMULATION

        #region PRIVATE_METHODS

        /// <summary>
        /// A small potion adds 0.25 of full life. For example, 0.9 would become 1.15, and
        /// ModifyLife clamps it to 1. The hero's alive state is not checked here.
        /// </summary>
        private bool UseLifePotionS(HeroData heroData)
        {
            if (Singleton<UserManager>.Instance.LifePotionS > 0 && heroData != null)
            {
                Singleton<UserManager>.Instance.TotalUsedLifePotionS += 1;
                Singleton<UserManager>.Instance.ModifyLifePotionS(-1,"Heroes");
                ModifyLife(heroData, heroData.Hp + 0.25f);
                OnUseLifePotionS(this, EventArgs.Empty);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adding 1 always reaches the ModifyLife clamp, so a medium potion restores full life from
        /// any level at or above 0.
        /// </summary>
        private bool UseLifePotionM(HeroData heroData)
        {
            if (Singleton<UserManager>.Instance.LifePotionM > 0 && heroData != null)
            {
                Singleton<UserManager>.Instance.TotalUsedLifePotionM += 1;
                Singleton<UserManager>.Instance.ModifyLifePotionM(-1, "Heroes");
                ModifyLife(heroData, heroData.Hp + 1f);
                OnUseLifePotionM(this, EventArgs.Empty);
                return true;
            }
            return false;
        }

        #region HEROES_EVENTS
        /// <summary>
        /// Only ally heroes are handled. The hero is set to 0 life and queued for timed revival,
        /// and modifiers are recomputed only when that hero sits in the player deck.
        /// </summary>
        private void OnDeadAllyHandler(Fighter fighter, EventArgs e)
        {
            if (fighter is HeroAlly)
            {
                HeroAlly heroAlly = fighter as HeroAlly;
                HeroData hero = Singleton<UserManager>.Instance.GetAllyHeroDataById(heroAlly.HeroId);

                Singleton<AnalyticsManager>.Instance.SendEventHeroDead(hero);

                // No se resucitan en el combate!
                Singleton<UserManager>.Instance.SetAllyHeroHp(heroAlly.HeroId, 0);

                // Queuing the hero here is what lets UpdateHeroes check its revive timer later.
                _unavailableHeroes.Add(hero);

                
                if (ExistsInDeck(DeckPlayerHeroes, heroAlly.HeroId))
                {
                    Singleton<BehaviourModifiersManager>.Instance.ComputeGlobalModifiers();
                }
            }
        }

        /// <summary>
        /// Only enemy heroes are handled. The slot is found by the HeroId that AddHeroEnemyDeck
        /// stored, which is the slot index.
        /// </summary>
        private void OnDeadEnemyHandler(Fighter fighter, EventArgs e)
        {
            if (fighter is HeroEnemy)
            {
                HeroEnemy heroEnemy = fighter as HeroEnemy;
                if (ExistsInDeck(DeckEnemyHeroes, heroEnemy.HeroId))
                {
                    // The enemy counterpart of the ally's Hp 0: its skills stop with the recompute.
                    ((HeroDeckEnemy)GetHeroInDeck(DeckEnemyHeroes, heroEnemy.HeroId)).IsAlive = false;
                    Singleton<BehaviourModifiersManager>.Instance.ComputeGlobalModifiers();
                }
            }
        }


        /// <summary>
        /// Marks the spawned ally's slot as in battle, so its combat skills count in the recompute.
        /// It also increments the hero's battle count, which ReviveHero resets. Heroes outside the
        /// deck are ignored.
        /// </summary>
        private void SpawnHeroAllyHandler(GameBattleManager g, SpawnHeroEventArgs e)
        {
            int index = GetIndInDeck(DeckPlayerHeroes, e.HeroId);
            if (index != -1)
            {
                DeckPlayerHeroes[index].IsInBattle = true;
                Singleton<BehaviourModifiersManager>.Instance.ComputeGlobalModifiers();

                HeroData hero = Singleton<UserManager>.Instance.GetAllyHeroDataById(e.HeroId);
                hero.NumBattlesBeforeDead += 1;
                Singleton<AnalyticsManager>.Instance.SendEventHeroUsed(hero);
            }
        }
        
        /// <summary>
        /// The event's HeroId carries the enemy slot index, which enemy slots keep as their HeroId
        /// (see AddHeroEnemyDeck). Only that slot is marked as in battle.
        /// </summary>
        private void SpawnHeroEnemyHandler(GameBattleManager g, SpawnHeroEventArgs e)
        {
            int heroId = e.HeroId;
            if (heroId != -1)
            {
                for (int i = 0; i < DeckEnemyHeroes.Length; i++)
                {
                    if (DeckEnemyHeroes[i].HeroId == heroId)
                    {
                        DeckEnemyHeroes[i].IsInBattle = true;
                        Singleton<BehaviourModifiersManager>.Instance.ComputeGlobalModifiers();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Clears the in-battle flag on every occupied slot of both decks, then recomputes once.
        /// After that, combat skills from the finished battle no longer apply.
        /// </summary>
        private void OnBattleEndResultHandler(GameBattleManager g, BattleEndResultEventArgs e)
        {
            for (int i = 0; i < DeckPlayerHeroes.Length; i++)
            {
                if (DeckPlayerHeroes[i].HeroId != -1)
                {
                    DeckPlayerHeroes[i].IsInBattle = false;
                }
            }

            for (int i = 0; i < DeckEnemyHeroes.Length; i++)
            {
                if (DeckEnemyHeroes[i].HeroId != -1)
                {
                    DeckEnemyHeroes[i].IsInBattle = false;
                }
            }
            Singleton<BehaviourModifiersManager>.Instance.ComputeGlobalModifiers();
        }

        /// <summary>
        /// Combat skills apply only to living deck heroes that are currently in battle, while
        /// passive skills below need only a living deck hero. Player skills are passed true and enemy
        /// skills false, the side each one's values go to.
        /// </summary>
        private void OnComputeGlobalCombatModifiersHandler(BehaviourModifiersManager sender, EventArgs e)
        {
            DocHero heroDoc;

            for (int i = 0; i < DeckPlayerHeroes.Length; i++)
            {
                HeroDeckPlayer hero = DeckPlayerHeroes[i];
                if (hero.HeroId != -1 && hero.IsAlive && hero.IsInBattle)
                {
                    heroDoc = Singleton<EconomyManager>.Instance.GetHeroes(hero.HeroType);

                    // Run each skill for the hero
                    for (int j = 0; j < heroDoc.SkillsCount; ++j)
                    {
                        if (heroDoc.GetSkillType(j) == (int)SkillType.Combat)
                        {
                            Singleton<BehaviourModifiersManager>.Instance.RunSkillHero(heroDoc.GetSkillId(j), hero.Rank, true);
                        }
                    }
                }
            }

            for (int i = 0; i < DeckEnemyHeroes.Length; i++)
            {
                HeroDeckEnemy hero = DeckEnemyHeroes[i];
                if (hero.HeroId != -1 && hero.IsAlive && hero.IsInBattle)
                {
                    heroDoc = Singleton<EconomyManager>.Instance.GetHeroes(hero.HeroType);

                    // Run each skill for the hero
                    for (int j = 0; j < heroDoc.SkillsCount; ++j)
                    {
                        if (heroDoc.GetSkillType(j) == (int)SkillType.Combat)
                        {
                            Singleton<BehaviourModifiersManager>.Instance.RunSkillHero(heroDoc.GetSkillId(j), hero.Rank, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only player slots are scanned here, and the in-battle state is ignored.
        /// </summary>
        private void OnComputeGlobalPassiveModifiersHandler(BehaviourModifiersManager sender, EventArgs e) {
            DocHero heroDoc;

            for (int i = 0; i < DeckPlayerHeroes.Length; i++)
            {
                HeroDeckPlayer hero = DeckPlayerHeroes[i];
                if (hero.HeroId != -1 && hero.IsAlive)
                {
                    heroDoc = Singleton<EconomyManager>.Instance.GetHeroes(hero.HeroType);

                    // Run each skill for the hero
                    for (int j = 0; j < heroDoc.SkillsCount; ++j)
                    {
                        if (heroDoc.GetSkillType(j) == (int)SkillType.Passive)
                        {
                            Singleton<BehaviourModifiersManager>.Instance.RunSkillHero(heroDoc.GetSkillId(j), hero.Rank, true);
                        }
                    }
                }
            }
        }

        #endregion //HEROES_EVENTS

        #region HEROES_UPDATE

        /// <summary>
        /// Runs only after the documents have loaded and while a screen that shows heroes is
        /// visible. Regeneration is applied to every ally hero, not only those in the deck.
        /// </summary>
        private void UpdateHeroes()
        {
            if (Singleton<UserManager>.Instance.InitPostDocumentLoadDone && IsAnyPanelWithHeroesActive())
            {      
                // Check revives
                for (int ind = 0; ind < _unavailableHeroes.Count; ind++)
                {
                    if (!_unavailableHeroes[ind].IsAlive)
                    {
                        CheckReviveAllyHero(_unavailableHeroes[ind]);
                        // Once a hero revives, it is removed and the method returns. At most one
                        // hero is revived per call, and life regeneration is skipped on that call.
                        if (_unavailableHeroes[ind].IsAlive)
                        {
                            _unavailableHeroes.Remove(_unavailableHeroes[ind]);// La quito de la lista de resucitados
                            return;
                        }
                    }
                }

                // Update life
                var it = Singleton<UserManager>.Instance.GetAllyHeroDataEnumerator();
                while (it.MoveNext())
                {
                    CheckAddLifeAllyHero(it.Current.Value);
                }
            }
        }

        /// <summary>
        /// The screens that show heroes: prefight, heroes panel, hero info, battle and battle
        /// result.
        /// </summary>
        private bool IsAnyPanelWithHeroesActive()
        {
            return Singleton<ScreenManager>.Instance.IsScreenVisible<BuilderPrefightScreenController>() ||
                Singleton<ScreenManager>.Instance.IsScreenVisible<BuilderPanelHeroesScreenController>() ||
                Singleton<ScreenManager>.Instance.IsScreenVisible<BattleScreenController>() ||
                Singleton<ScreenManager>.Instance.IsScreenVisible<BattleResultScreenController>() ||
                Singleton<ScreenManager>.Instance.IsScreenVisible<BuilderHeroInfoScreenController>();
        }

        /// <summary>
        /// Revives when the timer from GetHeroSecondsLeftToRevive reaches zero or less. Living
        /// heroes are ignored.
        /// </summary>
        private void CheckReviveAllyHero(HeroData heroData)
        {
			if(!heroData.IsAlive)
			{
            	double secondsLeftToRevive = GetHeroSecondsLeftToRevive(heroData);
            	if (secondsLeftToRevive <= 0)
            	{
					ReviveHero(heroData);				
				}
			}
        }

        /// <summary>
        /// Clamps life at 1, but values below 0 pass through unchanged. Modifiers are recomputed
        /// only for deck heroes that were dead before the change, because reviving them can bring
        /// their skills back into play.
        /// </summary>
        private void ModifyLife(HeroData heroData, float newLife)
        {
            bool is_dead = !heroData.IsAlive;

            if (newLife >= 1)
            {
                heroData.Hp = 1;
            }
            else
            {
                heroData.Hp = newLife;
            }

            NotifyDeckUpdated();
            if (ExistsInDeck(DeckPlayerHeroes, heroData.Id))
            {
                if (is_dead)
                {
                   Singleton<BehaviourModifiersManager>.Instance.ComputeGlobalModifiers();
                }
            }
        }

        /// <summary>
        /// During a battle the regeneration clock is pushed to now on each call, so no healing
        /// builds up for battle time. Outside battle, every full tick that has passed adds
        /// HeroesAmountAddLife.
        /// </summary>
        private void CheckAddLifeAllyHero(HeroData heroData)
        {
            TimeSpan timeSpanFromAddLife = TimeUtil.Instance.Now() - heroData.AddLifeDate;
            var secondsFromAddLife = (float)timeSpanFromAddLife.TotalSeconds;
            // The battle modifier and the perk are added into a single factor, as in
            // GetHeroSecondsLeftToMaxHP: with modifiers of 0.1 and 0.2 the tick lasts 1.3 times
            // the tier's time.
            var timeAddLife = Singleton<EconomyManager>.Instance.GetDocTierHeroes(heroData.Rank, (int)heroData.Type, heroData.Level).TimeAddLife *
                (1 + Singleton<BehaviourModifiersManager>.Instance.SpeedTimeRecoveryLifeHeroesModifierValue + Singleton<EconomyManager>.Instance.GetPerkModifierValue(EconomyManager.PerkTypes.PerkHeroLifeRecoverTimeModifier));

            if (Singleton<GameBattleManager>.Instance.State == GameBattleManager.GameBattleState.Playing)
            {
                heroData.AddLifeDate = TimeUtil.Instance.Now();
            }
            else if (heroData.IsAlive && heroData.Hp < 1 && secondsFromAddLife >= timeAddLife && timeAddLife > 0)
            {
                // Catch-up loop. For example, 200 s elapsed with a 78 s tick and 0.1 per tick
                // takes Hp from 0.5 to 0.7. The leftover 44 s is dropped when AddLifeDate is
                // reset. The timeAddLife > 0 guard keeps this loop finite.
                while (secondsFromAddLife >= timeAddLife)
                {
                    if (heroData.Hp + EconomyManager.GlobalParameters.HeroesAmountAddLife > 1)
                    {
                        ModifyLife(heroData, 1);
                    }
                    else
                    {
                        ModifyLife(heroData, heroData.Hp + EconomyManager.GlobalParameters.HeroesAmountAddLife);
                    }
                    secondsFromAddLife -= timeAddLife;
                }
                heroData.AddLifeDate = TimeUtil.Instance.Now();
                NotifyDeckUpdated();
            }

            // A final clamp keeps Hp at no more than 1, in case it was raised above 1 elsewhere.
            if(heroData.Hp > 1)
            {
                heroData.Hp = 1;
            }
        }

        /// <summary>
        /// Restores full life and restarts the regeneration clock and the battle count. Modifiers
        /// are recomputed only when the hero is in the player deck, and OnHeroRevive reports the
        /// hero's id.
        /// </summary>
        private void ReviveHero(HeroData heroData)
        {
            heroData.Hp = 1;
            heroData.AddLifeDate = TimeUtil.Instance.Now();
            heroData.NumBattlesBeforeDead = 0;
            NotifyDeckUpdated();
            if (ExistsInDeck(DeckPlayerHeroes, heroData.Id))
            {
                Singleton<BehaviourModifiersManager>.Instance.ComputeGlobalModifiers();
            }
            NotifyHeroRevive(heroData.Id);
        }
        #endregion // CHARACTERS_UPDATE

        #region PARAMETERS_UDATE
        /// <summary>
        /// With a modifier that truncates to 0, the apple clock keeps moving to now, so no income
        /// builds up. Otherwise each full wait period adds the modifier's value in apples.
        /// </summary>
        private void UpdateParametersRelatedHeroes()
        {
            if (Singleton<UserManager>.Instance.InitPostDocumentLoadDone)
            {
                if ((int)Singleton<BehaviourModifiersManager>.Instance.IdunAppleByTimeModifierValue == 0)
                {
                    Singleton<UserManager>.Instance.IdunApplesTime = TimeUtil.Instance.Now();
                }
                else {
                    TimeSpan timeSpanIdunApple = TimeUtil.Instance.Now() - Singleton<UserManager>.Instance.IdunApplesTime;
                    float secondsFromIdunAppleTime = (float)timeSpanIdunApple.TotalSeconds;
                    if (secondsFromIdunAppleTime >= EconomyManager.GlobalParameters.TimeWaitIdunApple)
                    {
                        // For example, a 3600 s wait, 7500 s elapsed and a modifier of 2 give two
                        // passes and +4 apples. Resetting the clock drops the spare 300 s.
                        while (secondsFromIdunAppleTime >= EconomyManager.GlobalParameters.TimeWaitIdunApple)
                        {
                            Singleton<UserManager>.Instance.ModifyIdunApples((int)Singleton<BehaviourModifiersManager>.Instance.IdunAppleByTimeModifierValue, "Heroes");
                            secondsFromIdunAppleTime -= EconomyManager.GlobalParameters.TimeWaitIdunApple;
                        }
                        Singleton<UserManager>.Instance.IdunApplesTime = TimeUtil.Instance.Now();
                    }
                }
            }
        }
        #endregion // PARAMETERS_UPDATE

        /// <summary>
        /// Adds one fodder hero's experience to hero1 and raises a level-up event for each level
        /// gained. Any experience past the rarity's top level is discarded. The fodder hero is
        /// taken out of the deck if present, then deleted from UserManager.
        /// </summary>
        private void MergeCards(HeroData hero1, int hero2Id)
        {
            HeroData hero2 = Singleton<UserManager>.Instance.GetAllyHeroDataById(hero2Id);
            CocDouble exp = Singleton<EconomyManager>.Instance.CalculateExperiencePointsByMerge(hero1, hero2);
            CocDouble maxExp = GetExperienceLeftForNextLevel(hero1);
            while (exp >= maxExp && hero1.Level < GlobalConstants.NumLevelsInRarity[hero1.Rank])
            {
                hero1.Level += 1;
                hero1.ExperiencePoints = 0;
                exp -= maxExp;
                maxExp = GetExperienceLeftForNextLevel(hero1);
                NotifyHeroLeveledUp();
            }

            // At the top level, any experience left over is not stored.
            if (hero1.Level < GlobalConstants.NumLevelsInRarity[hero1.Rank])
            {
                hero1.ExperiencePoints += exp;
            }

            Singleton<UserManager>.Instance.LastUpgradedHeroId = hero1.Id;

            // The fodder hero leaves its deck slot before deletion, so the deck never points at a
            // hero that no longer exists.
            int heroIndex = GetIndInDeck(DeckPlayerHeroes, hero2.Id);
            if (heroIndex >= 0)
            {
                RemoveHeroAllyDeck(heroIndex);
            }

            Singleton<UserManager>.Instance.RemoveHero(hero2Id);
            NotifyHeroRemoved(hero2Id);
        }

        /// <summary>
        /// Uses the hero's current threshold minus the experience already held. For example, a
        /// threshold of 100 with 40 xp leaves 60.
        /// </summary>
        private CocDouble GetExperienceLeftForNextLevel(HeroData hero)
        {
            return Singleton<EconomyManager>.Instance.CalculateExperiencePointsThresholdForLevelAndRank(hero) - hero.ExperiencePoints;
        }

        #region EVENTS_NOTIFICATIONS
        /// <summary>
        /// Each notifier checks for subscribers first, because these events start with no handler
        /// and raising them would otherwise throw.
        /// </summary>
        private void NotifyHeroRevive(int heroId)
        {
            if (OnHeroRevive != null)
            {
                OnHeroRevive(this, EventArgs.Empty, heroId);
            }
        }

        private void NotifyDeckUpdated()
        {
            if (OnDeckUpdated != null)
            {
                OnDeckUpdated(this, EventArgs.Empty);
            }
        }

        private void NotifyBuyIdunApple()
        {
            if (OnBuyIdunApple != null)
            {
                OnBuyIdunApple(this, EventArgs.Empty);
            }
        }

        private void NotifyBuyLifePotionS()
        {
            if (OnBuyLifePotionS != null)
            {
                OnBuyLifePotionS(this, EventArgs.Empty);
            }
        }

        private void NotifyBuyLifePotionM()
        {
            if (OnBuyLifePotionM != null)
            {
                OnBuyLifePotionM(this, EventArgs.Empty);
            }
        }
        #endregion //EVENTS_NOTIFICATIONS

        /// <summary>
        /// Calls ReviveHero on every ally hero, living or dead. Living heroes are also set to full
        /// life and have their regeneration clock reset.
        /// </summary>
        public void RevivePlayerHeroes()
        {
            // Restore heroes
            var it = Singleton<UserManager>.Instance.GetAllyHeroDataEnumerator();
            while (it.MoveNext())
            {
                ReviveHero(it.Current.Value);
            }
        }

        /*
        *  Returns true if heroType1 has affinity with heroType2.
        */
        public bool AffinityWith(int heroType1, int heroType2)
        {
            // Negative types have no affinity. Otherwise the affinity is one-directional and comes
            // from heroType1's documents. For example, a row from type 2 to type 5 makes
            // AffinityWith(2, 5) true, but says nothing about AffinityWith(5, 2).
            if (heroType1 < 0 || heroType2 < 0)
            {
                return false;
            }

            List<DocHeroesAffinity> docs = Singleton<EconomyManager>.Instance.GetHeroesAffinity(heroType1);
            for (int i = 0; i < docs.Count; i++)
            {
                if (docs[i].AffinityWith == heroType2)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Adds up the first value of every affinity row whose modifier id matches and whose
        /// partner type sits in an occupied neighbouring slot. A middle slot can count both
        /// neighbours. When both types of a neighbouring pair have rows naming each other, the pair
        /// is counted twice.
        /// </summary>
        public float AffinityModifier(int indexBehaviourModifier)
        {
            float affinValue = 0;
            for (int i = 0; i < DeckPlayerHeroes.Length; i++)
            {
                if (DeckPlayerHeroes[i].HeroId != -1)
                {
                    int heroType = (int)Singleton<UserManager>.Instance.GetAllyHeroDataById(DeckPlayerHeroes[i].HeroId).Type;
                    if (heroType >= 0)
                    {
                        List<DocHeroesAffinity> docs = Singleton<EconomyManager>.Instance.GetHeroesAffinity(heroType);
                        for (int indDoc = 0; indDoc < docs.Count; indDoc++)
                        {
                            // The left neighbour is skipped for slot 0 and the right neighbour for
                            // the last slot, so only adjacent slots count.
                            if (i != 0 && DeckPlayerHeroes[i - 1].HeroId != -1)
                            {
                                int heroTypeInDeck = (int)Singleton<UserManager>.Instance.GetAllyHeroDataById(DeckPlayerHeroes[i - 1].HeroId).Type;
                                if (docs[indDoc].AffinityWith == heroTypeInDeck && docs[indDoc].ModifierId == indexBehaviourModifier)
                                {
                                    affinValue += docs[indDoc].Values[0];
                                }
                            }
                            if (i < DeckPlayerHeroes.Length - 1 && DeckPlayerHeroes[i + 1].HeroId != -1)
                            {
                                int heroTypeInDeck = (int)Singleton<UserManager>.Instance.GetAllyHeroDataById(DeckPlayerHeroes[i + 1].HeroId).Type;
                                if (docs[indDoc].AffinityWith == heroTypeInDeck && docs[indDoc].ModifierId == indexBehaviourModifier)
                                {
                                    affinValue += docs[indDoc].Values[0];
                                }
                            }
                        }
                    }
                }
            }
            return affinValue;
        }

        /// <summary>
        /// Like AffinityModifier, but it matches rows by power-up name and adds every entry of
        /// Values into a four-element total, position by position.
        /// </summary>
        public List<float> AffinitySkill(string metaSkill)
        {
            // The four-element total means Values arrays are expected to hold at most four
            // entries.
            List<float> affinValue = new List<float>{ 0,0,0,0};
            for (int i = 0; i < DeckPlayerHeroes.Length; i++)
            {
                if (DeckPlayerHeroes[i].HeroId != -1)
                {
                    int heroType = (int)Singleton<UserManager>.Instance.GetAllyHeroDataById(DeckPlayerHeroes[i].HeroId).Type;
                    if (heroType >= 0)
                    {
                        List<DocHeroesAffinity> docs = Singleton<EconomyManager>.Instance.GetHeroesAffinity(heroType);
                        for (int indDoc = 0; indDoc < docs.Count; indDoc++)
                        {
                            if (i != 0 && DeckPlayerHeroes[i - 1].HeroId != -1)
                            {
                                int heroTypeInDeck = (int)Singleton<UserManager>.Instance.GetAllyHeroDataById(DeckPlayerHeroes[i - 1].HeroId).Type;
                                if (i != 0 && docs[indDoc].AffinityWith == heroTypeInDeck && docs[indDoc].PowerUpName == metaSkill)
                                {
                                    for (int j = 0; j < docs[indDoc].Values.Length; j++)
                                    {
                                        affinValue[j] += docs[indDoc].Values[j];
                                    }
                                }
                            }
                            if (i < DeckPlayerHeroes.Length - 1 && DeckPlayerHeroes[i + 1].HeroId != -1)
                            {
                                int heroTypeInDeck = (int)Singleton<UserManager>.Instance.GetAllyHeroDataById(DeckPlayerHeroes[i + 1].HeroId).Type;
                                if (docs[indDoc].AffinityWith == heroTypeInDeck && docs[indDoc].PowerUpName == metaSkill)
                                {
                                    for (int j = 0; j < docs[indDoc].Values.Length; j++)
                                    {
                                        affinValue[j] += docs[indDoc].Values[j];
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return affinValue;
        }
        #endregion //PRIVATE_METHODS

        private void NotifyHeroAscended()
        {
            if (OnHeroAscended != null)
            {
                OnHeroAscended(this, EventArgs.Empty);
            }
        }

        private void NotifyHeroLeveledUp()
        {
            if (OnHeroLeveledUp != null)
            {
                OnHeroLeveledUp(this, EventArgs.Empty);
            }
        }

        private void NotifyHeroAdded(int heroId)
        {
            if (OnHeroAdded != null)
            {
                OnHeroAdded(this, new HeroEventArgs(heroId));
            }
        }

        private void NotifyHeroRemoved(int heroId)
        {
            if (OnHeroRemoved != null)
            {
                OnHeroRemoved(this, new HeroEventArgs(heroId));
            }
        }

        /// <summary>
        /// Compares archetypes as resolved by GetArquetype, so two types with out-of-range data
        /// both fall back to A and compare as equal.
        /// </summary>
        public bool SameArquetype(HeroData hero1, HeroData hero2)
        {
            return GetArquetype((int)hero1.Type) == GetArquetype((int)hero2.Type);
        }

        public Fighter.FighterArquetype GetArquetype(int heroType)
        {
            int heroArchetype = Singleton<EconomyManager>.Instance.GetHeroes(heroType).Arquetype;
            // A data value outside the enum's range falls back to archetype A instead of casting
            // to an undefined member.
            if (heroArchetype >= 0 && heroArchetype < Enum.GetNames(typeof(Fighter.FighterArquetype)).Length)
            {
                return (Fighter.FighterArquetype)heroArchetype;
            }
            return Fighter.FighterArquetype.A;
        }
    } // class HeroesManager
} // namespace ClashOfClickers.Managers
