/*
 * Tests of the hero deck, merging, ascending, healing, reviving and affinity, driven through
 * HeroesManager, UserManager and BehaviourModifiersManager. Each test first calls Boot, which
 * loads the economy data, starts a new profile and builds any boot-scene singletons that are still
 * missing, then runs each manager's Init in a fixed order. The managers are process-wide
 * singletons, so heroes, deck slots and modifier values set by one test can only be reset by the
 * next Boot. Add, Hero and SetGold are short wrappers that keep each test to the rule it checks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClashOfClickers;
using ClashOfClickers.Documents;
using ClashOfClickers.Managers;
using ClashOfClickers.Tutorial;
using PluginsTemplate.Managers;
using UnityEngine;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The xUnit collection name matches GachaJobTests, so the two classes run one after the other
    /// rather than in parallel; they share the same singletons and Boot, and running them together
    /// would let one test's profile overwrite another's mid-test.
    /// </summary>
    [Collection("BootData")]
    public class HeroesJobTests
    {
        /// <summary>
        /// The boot scene's singletons the heroes and chests jobs reach (Resources/Scenes/Boot.scene.json,
        /// with their inspector values); only those this world lacks are built.
        /// </summary>
        static readonly (Type type, string name)[] Singletons =
        {
            (typeof(CocScreenManager), "CocScreenManager"), (typeof(BehaviourModifiersManager), "BehaviourModifiersManager"),
            (typeof(GachaManager), "GachaManager"), (typeof(GameBattleManager), "GameBattleManager"), (typeof(BoosterManager), "BoosterManager"),
            (typeof(PowerupManager), "PowerupManager"), (typeof(CallToActionManager), "CallToActionManager"),
            (typeof(AnalyticsManager), "AnalyticsManager"), (typeof(CocTutorialManager), "CocTutorialManager"),
        };

        /// <summary>
        /// The managers each test class's world needs, the economy data from Resources/, and a new
        /// profile initialised in Startup's order.
        /// </summary>
        internal static void Boot()
        {
            // The economy data is loaded first, before anything below initialises or reads prices,
            // heroes or gacha sheets.
            TestWorld.LoadEconomy("heroes-job-tests");
            // The builder manager is created only on the first Boot in the process; later Boots
            // reuse it through its Instance.
            if (GameBuilderManager.Instance == null)
            {
                new GameObject("Builder").AddComponent<GameBuilderManager>().Init();
            }
            // Init makes the new profile first; ActiveSave is switched on only after that profile
            // exists.
            UserManager.Instance.Init();
            UserManager.Instance.ActiveSave = true;
            var built = new List<Type>();
            {
                // Finds the scene root named "Managers" and takes its children, one JSON object
                // per manager; First throws if the scene has no such root.
                var bootManagers = JObject.Parse(File.ReadAllText(Path.Combine(Resources.RootPath, "Scenes", "Boot.scene.json")))["roots"]
                    .First(r => (string)r["name"] == "Managers")["children"];
                foreach (var (type, name) in Singletons)
                {
                    // Instance is a static property of the closed Singleton<T> base, not of the
                    // manager type itself, so the loop walks BaseType until it reaches that
                    // generic; a type outside Singleton<> would run the walk to a null base and
                    // throw.
                    var singleton = type;
                    while (!singleton.IsGenericType || singleton.GetGenericTypeDefinition() != typeof(TaldeNor.DesignPatterns.Singleton<>)) singleton = singleton.BaseType;
                    // A manager still alive from an earlier Boot is skipped, so a second Boot in
                    // the same process builds nothing and leaves built empty.
                    if (singleton.GetProperty("Instance").GetValue(null) != null) continue;
                    // Builds the manager from its own scene JSON, with the inspector values stored
                    // there; First throws if the name is not among the children.
                    SceneBuilder.Build(bootManagers.First(m => (string)m["name"] == name).ToString());
                    built.Add(type);
                }
            }
            // Economy post-load runs before the user post-load, so the profile is completed
            // against data that is already prepared.
            EconomyManager.Instance.InitPostDocumentLoad();
            UserManager.Instance.InitPostDocumentLoad();
            // Analytics is initialised only when this Boot built it, which happens at most once
            // per process because of the Instance check above.
            if (built.Contains(typeof(AnalyticsManager))) AnalyticsManager.Instance.Init();
            // Each Boot loads a new profile, whose booster slots only BoosterManager.Init makes.
            BoosterManager.Instance.Init();
            // The remaining managers are initialised after the booster slots exist, in this order,
            // on every Boot, because each Boot brings a new profile.
            BehaviourModifiersManager.Instance.Init();
            GachaManager.Instance.Init();
            HeroesManager.Instance.Init();
            PowerupManager.Instance.Init();
        }

        static HeroesManager Heroes => HeroesManager.Instance;
        static UserManager User => UserManager.Instance;

        /// <summary>New heroes of that type, rank and level; their ids.</summary>
        static List<int> Add(int type, int count = 1, int rank = 0, int level = 1) => Heroes.AddHero(type, rank, count, true, level);

        /// <summary>
        /// Returns null for an id no longer in the profile; the merge test relies on this to show
        /// that consumed heroes are gone.
        /// </summary>
        static User.HeroData Hero(int id) => User.GetAllyHeroDataById(id);

        /// <summary>
        /// ModifyResource2 takes a change, not a total, so the current balance is subtracted: with
        /// 120 gold, SetGold(50) applies -70.
        /// </summary>
        static void SetGold(CocDouble amount) => User.ModifyResource2(amount - User.Resource2);

        [Fact]
        public void AHeroIsEquippedInAFreeDeckSlotAndRemoved()
        {
            Boot();
            List<int> ids = Add(0, 2);
            var modifiers = BehaviourModifiersManager.Instance;
            // ValueFunctionals is indexed by rank, as the enemy check at the end of the affinity
            // test does; a fresh hero has rank 0, hence index 0.
            float passive = EconomyManager.Instance.GetBehaviourModifiers(1).ValueFunctionals[0];

            Assert.True(Heroes.AddHeroAllyDeck(0, ids[0]));
            Assert.Equal(ids[0], User.IdsDeckPlayerHeroes[0]);
            Assert.Equal(ids[0], Heroes.DeckPlayerHeroes[0].HeroId);
            Assert.Equal(1, Heroes.GetNumberOfHeroesInDeckPlayer());
            // The hero's passive skill (HEALTH_SELF_SPEARMAN) counts for the player's spearmen.
            Assert.Equal(passive, modifiers.LifePlayerUnitsModifierValues[0], 4);
            // A player hero's skill leaves the enemy's modifiers untouched.
            Assert.Equal(0f, modifiers.LifeEnemyUnitsModifierValues[0]);

            // A hero stands in one slot only, and a taken slot takes no other hero.
            Assert.False(Heroes.AddHeroAllyDeck(1, ids[0]));
            // Slot 0 already holds ids[0], so the second hero is refused.
            Assert.False(Heroes.AddHeroAllyDeck(0, ids[1]));

            Heroes.RemoveHeroAllyDeck(0);
            Assert.Equal(-1, User.IdsDeckPlayerHeroes[0]);
            Assert.Equal(0, Heroes.GetNumberOfHeroesInDeckPlayer());
            Assert.Equal(0f, modifiers.LifePlayerUnitsModifierValues[0]);
            Assert.True(Heroes.AddHeroAllyDeck(0, ids[1]));
        }

        [Fact]
        public void TwoHeroesMergeIntoAThirdForGold()
        {
            Boot();
            List<int> ids = Add(0, 3);
            User.HeroData target = Hero(ids[0]);
            var merged = new List<int> { ids[1], ids[2] };
            // The consumed hero is placed in deck slot 1 so the merge can be seen to empty that
            // slot.
            Heroes.AddHeroAllyDeck(1, ids[2]);
            CocDouble price = Heroes.GetMergePrice(target, merged);
            User.HeroData preview = Heroes.SimulateMerge(target, merged);
            Assert.True(price > new CocDouble(0));

            // Short of gold: refused, nothing changes.
            SetGold(price - 1);
            // Both checks after this refusal show that nothing changed: the target keeps level 1
            // and the partner heroes still exist.
            Assert.False(Heroes.TryBuyMerge(target, merged));
            Assert.Equal(1, target.Level);
            Assert.NotNull(Hero(ids[1]));
            Assert.Equal(price - 1, User.Resource2);

            SetGold(price + 10);
            Assert.True(Heroes.TryBuyMerge(target, merged));
            Assert.True(target.Level > 1);
            Assert.Equal(preview.Level, target.Level);
            Assert.Equal(preview.ExperiencePoints, target.ExperiencePoints);
            // Exactly the merge price is taken, so the 10 gold above it remains.
            Assert.Equal(price + 10 - price, User.Resource2);
            Assert.Null(Hero(ids[1]));
            Assert.Null(Hero(ids[2]));
            Assert.Equal(-1, User.IdsDeckPlayerHeroes[1]);
            Assert.Equal(ids[0], User.LastUpgradedHeroId);
        }

        [Fact]
        public void AHeroAtItsLevelCapAscendsForItemsAndGold()
        {
            Boot();
            User.SetStage(6);
            // Level set to rarity 0's cap, the only level from which ascending is allowed.
            int id = Add(0, level: GlobalConstants.NumLevelsInRarity[0])[0];
            User.HeroData hero = Hero(id);
            HeroesManager.AscendRequisite[] requisites = Heroes.GetHeroAscendRequisites(hero);
            CocDouble price = Heroes.GetAscendPrice(hero);
            Assert.NotEmpty(requisites);

            // Short of items, then of gold: refused.
            SetGold(price);
            // The gold is enough, but the inventory items are still missing.
            Assert.False(Heroes.CanAscend(hero));
            foreach (var requisite in requisites) User.ModifyUserInventoryItem(requisite.Collectable, requisite.Amount, "Test");
            Assert.True(Heroes.CanAscend(hero));
            SetGold(price - 1);
            Assert.False(Heroes.CanPayAscendFor(hero));

            SetGold(price + 5);
            Assert.True(Heroes.CanPayAscendFor(hero));
            Heroes.Ascend(hero);
            // Ascending moves the hero to the next rank and starts it again at level 1 with no
            // experience.
            Assert.Equal(1, hero.Rank);
            Assert.Equal(1, hero.Level);
            Assert.Equal(new CocDouble(0), hero.ExperiencePoints);
            Assert.Equal(price + 5 - price, User.Resource2);
            foreach (var requisite in requisites) Assert.Equal(0, User.GetInventoryItemCount(requisite.Collectable));
        }

        [Fact]
        public void AWoundedHeroHealsWithALifePotion()
        {
            Boot();
            int id = Add(0)[0];
            User.SetAllyHeroHp(id, 0.5f);

            // With no small potion owned the call fails and the hp stays at 0.5.
            Assert.False(Heroes.UseLifePotion(id, UserManager.LifePotionType.SMALL));
            Assert.Equal(0.5f, Hero(id).Hp);

            User.ModifyLifePotionS(1);
            User.ModifyLifePotionM(1);
            Assert.True(Heroes.UseLifePotion(id, UserManager.LifePotionType.SMALL));
            // The small potion adds a quarter here: 0.5 becomes 0.75, and the potion count drops
            // back to 0.
            Assert.Equal(0.75f, Hero(id).Hp);
            Assert.Equal(0, User.LifePotionS);
            Assert.Equal(1, User.TotalUsedLifePotionS);

            // The medium potion fills the life, no further than full.
            Assert.True(Heroes.UseLifePotion(id, UserManager.LifePotionType.MEDIUM));
            // From 0.75 the medium potion would pass full life; the hp stops at 1.
            Assert.Equal(1f, Hero(id).Hp);
            Assert.Equal(0, User.LifePotionM);
        }

        [Fact]
        public void ADeadHeroRevivesWithApples()
        {
            Boot();
            int id = Add(0)[0];
            User.SetAllyHeroHp(id, 0f);
            int apples = Heroes.GetApplesCountNecessaryToRevive(Hero(id));
            Assert.True(apples > 0);
            // One apple short of the revive cost.
            User.ModifyIdunApples(apples - 1);

            Assert.False(Heroes.UseIdunApple(id));
            Assert.False(Hero(id).IsAlive);

            User.ModifyIdunApples(1);
            Assert.True(Heroes.UseIdunApple(id));
            Assert.True(Hero(id).IsAlive);
            Assert.Equal(1f, Hero(id).Hp);
            Assert.Equal(0, User.IdunApples);
            // The total records the full cost of the revive, not the number of calls.
            Assert.Equal(apples, User.TotalUsedApples);
            // A living hero needs no apples.
            User.ModifyIdunApples(apples);
            Assert.False(Heroes.UseIdunApple(id));
        }

        [Fact]
        public void MergeRules()
        {
            Boot();
            int cap = GlobalConstants.NumLevelsInRarity[0];
            List<int> ids = Add(0, 2, level: cap - 1);
            int top = Add(0, level: cap)[0];
            int fresh = Add(0, 2).Count;
            User.HeroData hero = Hero(ids[0]);
            var one = new List<int> { ids[1] };

            // The experience is capped at what the rank's last level still needs, and the price
            // is the price of that experience.
            CocDouble left = EconomyManager.Instance.CalculateExperiencePointsThresholdForLevelAndRank(hero) - hero.ExperiencePoints;
            // The merge would give more experience than the last level needs, so the cap applies.
            Assert.True(EconomyManager.Instance.CalculateExperiencePointsByMerge(hero, Hero(ids[1])) > left);
            Assert.Equal(left, Heroes.CalculateExperience(hero, one));
            Assert.Equal(EconomyManager.Instance.CalculateC2ByMergeHeroes(hero, left), Heroes.GetMergePrice(hero, one));
            // A hero at its last level takes no experience.
            Assert.Equal(new CocDouble(0), Heroes.CalculateExperience(Hero(top), one));

            // The preview changes a copy only; the merge stops at the last level and drops the rest.
            User.HeroData preview = Heroes.SimulateMerge(hero, one);
            // The preview reaches the cap while the real hero stays one level below, showing only
            // a copy changed.
            Assert.Equal(cap, preview.Level);
            Assert.Equal(cap - 1, hero.Level);
            SetGold(Heroes.GetMergePrice(hero, one));
            Assert.True(Heroes.TryBuyMerge(hero, one));
            Assert.Equal(cap, hero.Level);
            // Experience beyond the last level is dropped, leaving 0.
            Assert.Equal(new CocDouble(0), hero.ExperiencePoints);

            // A preview taken back gives the hero as it was.
            User.HeroData low = Hero(top + 1);
            // top + 1 and top + 2 are the two fresh heroes, which relies on ids being given in
            // sequence right after top.
            User.HeroData previewLow = Heroes.SimulateMerge(low, top + 2, true);
            Assert.True(previewLow.Level > low.Level);
            // Taking the preview back with the same partner restores the preview to the hero's own
            // level and experience.
            Heroes.UnsimulateMerge(previewLow, top + 2, false);
            Assert.Equal(low.Level, previewLow.Level);
            Assert.Equal(low.ExperiencePoints, previewLow.ExperiencePoints);
        }

        [Fact]
        public void AscendRules()
        {
            Boot();
            int id = Add(0, level: GlobalConstants.NumLevelsInRarity[0])[0];
            User.HeroData hero = Hero(id);
            foreach (var requisite in Heroes.GetHeroAscendRequisites(hero)) User.ModifyUserInventoryItem(requisite.Collectable, requisite.Amount, "Test");

            // No rank above the highest rarity the record stage unlocks (stage 1: the first).
            Assert.False(Heroes.CanAscend(hero));
            // In the loaded economy data, stage 6 is the first stage allowing rank 1; stage 16
            // allows rank 2.
            User.SetStage(6);
            Assert.True(Heroes.CanAscend(hero));
            // Only at the rank's last level.
            hero.Level--;
            Assert.False(Heroes.CanAscend(hero));
            hero.Level++;

            // A dead hero ascends alive.
            User.SetAllyHeroHp(id, 0f);
            Heroes.Ascend(hero);
            Assert.True(hero.IsAlive);
            Assert.Equal(1f, hero.Hp);

            // Jumps straight to rank 1's cap instead of levelling, so the rank-2 check needs only
            // new items and a higher stage.
            hero.Level = GlobalConstants.NumLevelsInRarity[1];
            foreach (var requisite in Heroes.GetHeroAscendRequisites(hero)) User.ModifyUserInventoryItem(requisite.Collectable, requisite.Amount, "Test");
            Assert.False(Heroes.CanAscend(hero));
            User.SetStage(16);
            Assert.True(Heroes.CanAscend(hero));
        }

        [Fact]
        public void AffinityBetweenNeighboursBoostsTheSkillsOfTheHeroesInBattle()
        {
            Boot();
            var modifiers = BehaviourModifiersManager.Instance;
            // Affinity is one-way: type 0 has it with type 1 but not the reverse, and -1 (an empty
            // slot) has none.
            Assert.True(Heroes.AffinityWith(0, 1));
            Assert.False(Heroes.AffinityWith(1, 0));
            Assert.False(Heroes.AffinityWith(-1, 1));

            // Ids keep growing while heroes leave: the deck finds a hero's rank by its id.
            foreach (int gone in Add(5, 2)) User.RemoveHero(gone);
            int a = Add(0, rank: 1)[0], b = Add(1)[0];
            Heroes.AddHeroAllyDeck(0, a);
            Heroes.AddHeroAllyDeck(2, b);
            // Slots 0 and 2 are not neighbours, so no affinity yet.
            Assert.Equal(0f, Heroes.AffinityModifier(0));
            Heroes.RemoveHeroAllyDeck(2);
            Heroes.AddHeroAllyDeck(1, b);
            float affinity = EconomyManager.Instance.GetHeroesAffinity(0)[0].Values[0];
            // Once b is beside a, slot 0 gains the affinity; slot 1 gains nothing because type 1
            // has none toward type 0.
            Assert.Equal(affinity, Heroes.AffinityModifier(0), 4);
            Assert.Equal(0f, Heroes.AffinityModifier(1));

            // A combat skill (SPEED_SELF_ALLUNITS) counts once its hero is in battle, at its rank,
            // boosted by the affinity.
            Assert.Equal(0f, modifiers.SpeedPlayerUnitsModifierValues[0]);
            // Being in the deck is not enough; the hero must be in battle and the modifiers
            // recomputed.
            Heroes.DeckPlayerHeroes[0].IsInBattle = true;
            modifiers.ComputeGlobalModifiers();
            float speed = EconomyManager.Instance.GetBehaviourModifiers(0).ValueFunctionals[1];
            // Index 1 because a has rank 1; with a speed of 0.1 and an affinity of 0.2 the
            // modifier would be 0.1 × 1.2 = 0.12.
            Assert.Equal(speed * (1 + affinity), modifiers.SpeedPlayerUnitsModifierValues[0], 4);
            Assert.Equal(0f, modifiers.SpeedEnemyUnitsModifierValues[0]);

            // An enemy hero spawns by its slot and counts for the enemy, without affinity.
            User.SetStage(7);
            // Enemy heroes of types 1 and 0 go in slots 0 and 1; only slot 0 is spawned.
            Heroes.AddHeroEnemyDeck(0, 1);
            Heroes.AddHeroEnemyDeck(1, 0);
            GameBattleManager.Instance.NotifySpawnHeroEnemy(0);
            Assert.True(Heroes.DeckEnemyHeroes[0].IsInBattle);
            Assert.False(Heroes.DeckEnemyHeroes[1].IsInBattle);
            // The enemy value is indexed by that hero's rank and not multiplied by an affinity.
            float enemySpeed = EconomyManager.Instance.GetBehaviourModifiers(0).ValueFunctionals[Heroes.DeckEnemyHeroes[0].Rank];
            Assert.Equal(enemySpeed, modifiers.SpeedEnemyUnitsModifierValues[0], 4);
        }
    }
}
