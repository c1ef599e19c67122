using System;
using System.Collections.Generic;
using System.IO;
using ClashOfClickers;
using ClashOfClickers.Documents;
using ClashOfClickers.Managers;
using ClashOfClickers.Tutorial;
using PluginsTemplate.Managers;
using TaldeNor.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("BootData")]
    public class HeroesJobTests
    {
        /// <summary>
        /// The managers the heroes and chests jobs go through, made once on scene objects (a
        /// singleton can't be made again once destroyed), with the economy data from Resources/
        /// and a new profile past the tutorial, initialised in Startup's order.
        /// </summary>
        internal static void Boot()
        {
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "heroes-job-tests", Guid.NewGuid().ToString("N"));
            if (EconomyManager.Instance == null)
            {
                var managers = new GameObject("Managers");
                managers.AddComponent<HeroesManager>();
                managers.AddComponent<EconomyManager>().Init(new GameObject("Startup").AddComponent<GoogleSpreadsheet>());
                managers.AddComponent<UserManager>();
                EconomyManager.Instance.LoadData();
            }
            if (HeroesManager.Instance == null) SceneBuilder.Create("HeroesManager", typeof(HeroesManager));
            if (BehaviourModifiersManager.Instance == null) SceneBuilder.Create("BehaviourModifiersManager", typeof(BehaviourModifiersManager));
            if (GachaManager.Instance == null) SceneBuilder.Create("GachaManager", typeof(GachaManager));
            if (GameBuilderManager.Instance == null) SceneBuilder.Create("GameBuilderManager", typeof(GameBuilderManager));
            if (GameBattleManager.Instance == null) SceneBuilder.Create("GameBattleManager", typeof(GameBattleManager));
            if (BoosterManager.Instance == null) SceneBuilder.Create("BoosterManager", typeof(BoosterManager));
            if (PowerupManager.Instance == null) SceneBuilder.Create("PowerupManager", typeof(PowerupManager));
            if (CallToActionManager.Instance == null) SceneBuilder.Create("CallToActionManager", typeof(CallToActionManager));
            if (AnalyticsManager.Instance == null) SceneBuilder.Create("AnalyticsManager", typeof(AnalyticsManager));
            if (CocTutorialManager.Instance == null) SceneBuilder.Create("CocTutorialManager", typeof(CocTutorialManager));
            if (ScreenManager.Instance == null) SceneBuilder.Create("ScreenManager", typeof(ScreenManager));

            UserManager.Instance.Init();
            UserManager.Instance.ActiveSave = true;
            EconomyManager.Instance.InitPostDocumentLoad();
            UserManager.Instance.InitPostDocumentLoad();
            AnalyticsManager.Instance.Init();
            BehaviourModifiersManager.Instance.Init();
            GachaManager.Instance.Init();
            GameBuilderManager.Instance.Init();
            GameBattleManager.Instance.Init();
            BoosterManager.Instance.Init();
            HeroesManager.Instance.Init();
            PowerupManager.Instance.Init();
        }

        static HeroesManager Heroes => HeroesManager.Instance;
        static UserManager User => UserManager.Instance;

        /// <summary>New heroes of that type, rank and level; their ids.</summary>
        static List<int> Add(int type, int count = 1, int rank = 0, int level = 1) => Heroes.AddHero(type, rank, count, true, level);

        static User.HeroData Hero(int id) => User.GetAllyHeroDataById(id);

        static void SetGold(CocDouble amount) => User.ModifyResource2(amount - User.Resource2);

        [Fact]
        public void AHeroIsEquippedInAFreeDeckSlotAndRemoved()
        {
            Boot();
            List<int> ids = Add(0, 2);
            var modifiers = BehaviourModifiersManager.Instance;
            float passive = EconomyManager.Instance.GetBehaviourModifiers(1).ValueFunctionals[0];

            Assert.True(Heroes.AddHeroAllyDeck(0, ids[0]));
            Assert.Equal(ids[0], User.IdsDeckPlayerHeroes[0]);
            Assert.Equal(ids[0], Heroes.DeckPlayerHeroes[0].HeroId);
            Assert.Equal(1, Heroes.GetNumberOfHeroesInDeckPlayer());
            // The hero's passive skill (HEALTH_SELF_SPEARMAN) counts for the player's spearmen.
            Assert.Equal(passive, modifiers.LifePlayerUnitsModifierValues[0], 4);
            Assert.Equal(0f, modifiers.LifeEnemyUnitsModifierValues[0]);

            // A hero stands in one slot only, and a taken slot takes no other hero.
            Assert.False(Heroes.AddHeroAllyDeck(1, ids[0]));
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
            Heroes.AddHeroAllyDeck(1, ids[2]);
            CocDouble price = Heroes.GetMergePrice(target, merged);
            User.HeroData preview = Heroes.SimulateMerge(target, merged);
            Assert.True(price > new CocDouble(0));

            // Short of gold: refused, nothing changes.
            SetGold(price - 1);
            Assert.False(Heroes.TryBuyMerge(target, merged));
            Assert.Equal(1, target.Level);
            Assert.NotNull(Hero(ids[1]));
            Assert.Equal(price - 1, User.Resource2);

            SetGold(price + 10);
            Assert.True(Heroes.TryBuyMerge(target, merged));
            Assert.True(target.Level > 1);
            Assert.Equal(preview.Level, target.Level);
            Assert.Equal(preview.ExperiencePoints, target.ExperiencePoints);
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
            int id = Add(0, level: GlobalConstants.NumLevelsInRarity[0])[0];
            User.HeroData hero = Hero(id);
            HeroesManager.AscendRequisite[] requisites = Heroes.GetHeroAscendRequisites(hero);
            CocDouble price = Heroes.GetAscendPrice(hero);
            Assert.NotEmpty(requisites);

            // Short of items, then of gold: refused.
            SetGold(price);
            Assert.False(Heroes.CanAscend(hero));
            foreach (var requisite in requisites) User.ModifyUserInventoryItem(requisite.Collectable, requisite.Amount, "Test");
            Assert.True(Heroes.CanAscend(hero));
            SetGold(price - 1);
            Assert.False(Heroes.CanPayAscendFor(hero));

            SetGold(price + 5);
            Assert.True(Heroes.CanPayAscendFor(hero));
            Heroes.Ascend(hero);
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

            Assert.False(Heroes.UseLifePotion(id, UserManager.LifePotionType.SMALL));
            Assert.Equal(0.5f, Hero(id).Hp);

            User.ModifyLifePotionS(1);
            User.ModifyLifePotionM(1);
            Assert.True(Heroes.UseLifePotion(id, UserManager.LifePotionType.SMALL));
            Assert.Equal(0.75f, Hero(id).Hp);
            Assert.Equal(0, User.LifePotionS);
            Assert.Equal(1, User.TotalUsedLifePotionS);

            // The medium potion fills the life, no further than full.
            Assert.True(Heroes.UseLifePotion(id, UserManager.LifePotionType.MEDIUM));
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
            User.ModifyIdunApples(apples - 1);

            Assert.False(Heroes.UseIdunApple(id));
            Assert.False(Hero(id).IsAlive);

            User.ModifyIdunApples(1);
            Assert.True(Heroes.UseIdunApple(id));
            Assert.True(Hero(id).IsAlive);
            Assert.Equal(1f, Hero(id).Hp);
            Assert.Equal(0, User.IdunApples);
            Assert.Equal(apples, User.TotalUsedApples);
            // A living hero needs no apples.
            User.ModifyIdunApples(apples);
            Assert.False(Heroes.UseIdunApple(id));
        }
    }
}
