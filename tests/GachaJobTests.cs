using System;
using System.Collections.Generic;
using System.Linq;
using ClashOfClickers;
using ClashOfClickers.Documents;
using ClashOfClickers.Managers;
using Xunit;
using static ClashOfClickers.Managers.GachaManager;

namespace Game.Tests
{
    /// <summary>
    /// Chests through GachaManager on the managers of HeroesJobTests.Boot: the price taken in its
    /// currency or a free charge, and the draw of the gacha sheets given to the player.
    /// </summary>
    [Collection("BootData")]
    public class GachaJobTests
    {
        static GachaManager Gacha => GachaManager.Instance;
        static UserManager User => UserManager.Instance;

        /// <summary>The index of the first shop chest paid in that currency.</summary>
        static int Chest(GachaCurrency currency) =>
            Enumerable.Range(0, EconomyManager.Instance.GetGachasCount()).First(i => Gacha.IsGachaShop(i) && Gacha.GetGachaCurrency(i) == currency);

        static string Describe(List<DocGachaReward> rewards) =>
            string.Join(" ", rewards.Select(r => r.Type + "/" + r.SubType + "/" + r.Rarity + "/" + r.Level + "x" + r.Count));

        static int Total(List<DocGachaReward> rewards, GachaRewardType type, int subType = -1) =>
            rewards.Where(r => r.Type == (int)type && (subType < 0 || r.SubType == subType)).Sum(r => r.Count.ToInt());

        [Fact]
        public void AChestDrawsItsFixedAndRaffledRewardsAndGivesThem()
        {
            HeroesJobTests.Boot();
            int chest = Chest(GachaCurrency.HARD1);
            DocGacha doc = EconomyManager.Instance.GetGacha(chest);
            int heroes = User.GetAllyHeroDataCount(), apples = User.IdunApples, items = User.GetInventoryTotalItems();
            CocDouble gems = User.Resource3Hard, gold = User.Resource2;

            UnityEngine.Random.InitState(42);
            List<DocGachaReward> rewards = Gacha.GiveGacha(chest);

            // Fixed gold and gems, the hero cards of the sheet's range, the raffled extra slots,
            // shown in the order heroes, items, apples and potions, gold, gems.
            Assert.Equal(doc.GoldReward, rewards.Single(r => r.Type == (int)GachaRewardType.SOFT2).Count);
            Assert.Equal(doc.GemsReward, rewards.Single(r => r.Type == (int)GachaRewardType.HARD_CURRENCY).Count);
            var cards = doc.GetHeroCardsAmountRangePerRarity()[0];
            Assert.InRange(Total(rewards, GachaRewardType.HERO), cards.Key, cards.Value);
            var order = new[] { GachaRewardType.HERO, GachaRewardType.INVENTORY_ITEM, GachaRewardType.ITEM, GachaRewardType.SOFT2, GachaRewardType.HARD_CURRENCY };
            var positions = rewards.Select(r => Array.IndexOf(order, (GachaRewardType)r.Type)).ToList();
            Assert.Equal(positions.OrderBy(p => p), positions);

            // Each reward reaches the player.
            Assert.Equal(heroes + Total(rewards, GachaRewardType.HERO), User.GetAllyHeroDataCount());
            Assert.Equal(gems + doc.GemsReward, User.Resource3Hard);
            Assert.Equal(gold + doc.GoldReward, User.Resource2);
            Assert.Equal(apples + Total(rewards, GachaRewardType.ITEM, (int)GachaRewardItemType.APPLES), User.IdunApples);
            Assert.Equal(items + Total(rewards, GachaRewardType.INVENTORY_ITEM), User.GetInventoryTotalItems());
            Assert.Equal(chest, Gacha.LastBoughtGachaIndex);

            // The engine's Random seeded alike draws alike.
            UnityEngine.Random.InitState(42);
            Assert.Equal(Describe(rewards), Describe(Gacha.GiveGacha(chest)));

            // The raffle follows the rows' weights.
            int rows = EconomyManager.Instance.GetGachaRewardsCount(chest);
            var drawn = new int[rows];
            for (int i = 0; i < 4000; i++) drawn[Gacha.GetRandomRewardIndexFromGacha(chest)]++;
            int weights = Enumerable.Range(0, rows).Sum(i => EconomyManager.Instance.GetGachaReward(chest, i).Weight);
            for (int i = 0; i < rows; i++)
                Assert.InRange(drawn[i] / 4000f, EconomyManager.Instance.GetGachaReward(chest, i).Weight / (float)weights - 0.03f, EconomyManager.Instance.GetGachaReward(chest, i).Weight / (float)weights + 0.03f);

            // The totem's chest adds the extras of the player's victories.
            int totem = Enumerable.Range(0, EconomyManager.Instance.GetGachasCount()).First(Gacha.IsGachaTotem);
            User.SetVictory(3);
            DocExtraStageGachaReward extra = EconomyManager.Instance.GetExtraStageGachaReward(2).Single();
            Assert.Contains(Gacha.GiveGacha(totem), r => r.Type == extra.Type && r.SubType == extra.SubType && r.Count == extra.Count);
        }

        [Fact]
        public void PriceAndFreeChargeRules()
        {
            HeroesJobTests.Boot();

            // Gold: refused while short, changing nothing; each shot raises the next price.
            int gold = Chest(GachaCurrency.SOFT2);
            DocGacha doc = EconomyManager.Instance.GetGacha(gold);
            CocDouble price = Gacha.GetGachaPrice(gold);
            Assert.Equal(doc.Price, price);
            User.ModifyResource2(price - 1);
            int heroes = User.GetAllyHeroDataCount();
            Assert.Null(Gacha.TryToBuyGacha(gold));
            Assert.Equal(price - 1, User.Resource2);
            Assert.Equal(heroes, User.GetAllyHeroDataCount());
            Assert.Equal(0, User.GetGachaNumShots(gold));
            User.ModifyResource2(new CocDouble(1));
            Assert.NotNull(Gacha.TryToBuyGacha(gold));
            Assert.True(User.GetAllyHeroDataCount() > heroes);
            Assert.Equal(1, User.GetGachaNumShots(gold));
            Assert.Equal(price * doc.PriceFactor, Gacha.GetGachaPrice(gold));
            Assert.Equal(price - price + doc.GoldReward, User.Resource2);

            // Gems and souls are taken the same way.
            int gems = Chest(GachaCurrency.HARD1), souls = Chest(GachaCurrency.SOULS);
            CocDouble gemsPrice = Gacha.GetGachaPrice(gems), soulsPrice = Gacha.GetGachaPrice(souls);
            User.ModifyResource3Hard(gemsPrice + 3 - User.Resource3Hard);
            User.ModifyPrestigePoints(soulsPrice + 4 - User.PrestigePoints);
            CocDouble gemsLeft = User.Resource3Hard - gemsPrice, soulsLeft = User.PrestigePoints - soulsPrice;
            Assert.True(Gacha.TryToPayGacha(gems));
            Assert.True(Gacha.TryToPayGacha(souls));
            Assert.Equal(gemsLeft, User.Resource3Hard);
            Assert.Equal(soulsLeft, User.PrestigePoints);
            Assert.False(Gacha.TryToPayGacha(souls));
            // A paid chest with a cooldown waits for it, whatever the balance.
            Assert.True(Gacha.HasCooldown(gems));
            User.ModifyResource3Hard(Gacha.GetGachaPrice(gems));
            Assert.False(Gacha.IsGachaAvailable(gems));
            Assert.False(Gacha.TryToPayGacha(gems));

            // Free: a charge per cooldown passed, saved up to MaxSaved; each opening spends one.
            int free = Chest(GachaCurrency.FREE);
            DocGacha freeDoc = EconomyManager.Instance.GetGacha(free);
            Assert.Equal(0, User.FreeGachaSaved);
            Assert.False(Gacha.TryToPayGacha(free));
            Assert.Equal(freeDoc.MaxSaved, Gacha.GetNumberOfGachasAvailable(free));
            for (int i = 0; i < freeDoc.MaxSaved; i++) Assert.True(Gacha.TryToPayGacha(free));
            Assert.Equal(0, User.FreeGachaSaved);
            Assert.False(Gacha.IsGachaAvailable(free));
            Assert.False(Gacha.TryToPayGacha(free));
            // Spent from a full store, the cooldown starts at the first opening.
            Assert.Equal(0, Gacha.GetNumberOfGachasAvailable(free));
            Assert.InRange((Gacha.GetGachaNextAvailableDate(free) - TimeUtil.Instance.Now()).TotalMinutes, freeDoc.MinutesCooldown - 1, freeDoc.MinutesCooldown);
            User.SetGachaLastUse(free, TimeUtil.Instance.Now().AddMinutes(-freeDoc.MinutesCooldown * 1.5));
            Assert.Equal(1, Gacha.GetNumberOfGachasAvailable(free));
            // The saved count is part of the saved profile.
            User.SavePlayerData();
            User.Init();
            Assert.Equal(1, User.FreeGachaSaved);
            Assert.True(Gacha.TryToPayGacha(free));
        }
    }
}
