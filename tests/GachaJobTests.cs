using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ClashOfClickers;
using ClashOfClickers.Documents;
using ClashOfClickers.Managers;
using ClashOfClickers.UI;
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
        public void ChestsBoughtWithGoldAndGemsAndAFreeOneAreRevealedAndAChestWithoutItsPriceOpensTheMoreGoldPopup()
        {
            int heroes = 0, items = 0;
            var save = HostPlay.SavePastTheTutorial(gems: 60, stage: 3, user =>
            {
                user.ModifyResource2(new CocDouble(250) - user.Resource2);
                heroes = user.GetAllyHeroDataCount();
                items = user.GetInventoryTotalItems();
            });
            const string Cell = "SCR_BuilderShopMain/Canvas/Panel/Scroll/Viewport/Content/Sections/ShopGachaCell(Clone)";
            const string Gacha = "SCR_BuilderGacha/Gacha/";
            // Each reward revealed, then the summary, until the screen closes.
            var reveal = Enumerable.Repeat(new[] { "tap " + Gacha + "Animation/AfterSpin/Continue", "wait 3", "show" }, 8).SelectMany(c => c);
            string[] Buy(string cell) => new[] { "tap " + Cell + cell + "/_payButton", "wait 2", "tap SCR_Popups/Canvas/PopupBuyGacha(Clone)/Buy", "wait 3" };

            // The shop's cells in the sheet's order: gems (the shop chest), gold, souls, free.
            var output = HostPlay.Launch(save, new[] { "wait 10", "tap SCR_BuilderHUDMenu/Canvas/Buttons/Shop", "wait 3", "show" }
                .Concat(Buy("[2]")).Concat(reveal).Concat(Buy("")).Concat(reveal)
                .Concat(new[] { "tap " + Cell + "[4]/_freeButton", "wait 3" }).Concat(reveal)
                .Concat(Buy("[2]")).Concat(new[] { "show" }).ToArray());

            Assert.Equal(new[] { "Shop chest", "Gold chest", "Soul chest", "Free chest" },
                new[] { "", "[2]", "[3]", "[4]" }.Select(c => HostPlay.Shown(output, Cell + c + "/_gachaTitleText").First()));
            // The gold chest takes its 200 gold, the gems chest its 50 gems (the balance left after each).
            Assert.Contains("event BalanceCurrency_Spent / GachaGold_C2 / -200_50_", output);
            int gemsLeft = int.Parse(Regex.Match(output, "event BalanceCurrency_Spent / GachaShop_HC / -50_([0-9]+)_").Groups[1].Value);
            Assert.Contains((gemsLeft + 50).ToString(), HostPlay.Shown(output, "SCR_BuilderHUDFreemiumBar/Canvas/Resources/Gems/_gemsText"));
            // The three chests are revealed one reward at a time, each summed up at the end.
            Assert.Equal(3, Regex.Matches(output, "RoundsLeft \"0\"\n(.*\n)*?.*Summary/SummaryRow\\(Clone\\)/SummaryElement\\(Clone\\)/Hero/Amount").Count);
            // The free chest (through its rewarded ad) spends one of its two saved charges; the next waits for the cooldown.
            Assert.Contains("[Heyzap] show incentivized Ad-Free-Gacha", output);
            Assert.Equal(new[] { "Open", "1/2" }, HostPlay.Shown(output, Cell + "[4]/_savedGachasText").Distinct());
            Assert.StartsWith("3h 59m", HostPlay.Shown(output, Cell + "[4]/_freeNextInTimerText").Last());
            // The gold chest now costs 300: short of it, the more-gold popup asks for the rest and nothing is taken.
            var gold = HostPlay.Shown(output, "SCR_BuilderHUDFreemiumBar/Canvas/Resources/Gold/_goldText");
            Assert.Equal("300", HostPlay.Shown(output, Cell + "[2]/_payPriceText").Last());
            Assert.Equal((300 - int.Parse(gold.Last())).ToString(), HostPlay.Shown(output, "SCR_Popups/Canvas/PopupMoreGold(Clone)/_goldLeftText").Single());
            Assert.Equal(gold[gold.Count - 2], gold.Last());
            Assert.DoesNotContain("GachaGold_C2 / -300", output);

            // The saved profile holds the heroes and items the chests gave.
            HeroesJobTests.Boot();
            UnityEngine.Application.persistentDataPath = save;
            User.Init();
            Assert.True(User.GetAllyHeroDataCount() > heroes);
            Assert.True(User.GetInventoryTotalItems() > items);
        }

        [Fact]
        public void AChestShortOfGoldIsPaidAndGivenAfterTheMoreGoldPopupBuysTheRest()
        {
            // The gold chest (sheet id 1) shot once costs 300; the player holds 150.
            var save = HostPlay.SavePastTheTutorial(gems: 60, stage: 3, user =>
            {
                user.ModifyResource2(new CocDouble(150) - user.Resource2);
                user.SetGachaNumShots(1, 1);
            });
            const string Cell = "SCR_BuilderShopMain/Canvas/Panel/Scroll/Viewport/Content/Sections/ShopGachaCell(Clone)[2]/";

            var output = HostPlay.Launch(save, "wait 10", "tap SCR_BuilderHUDMenu/Canvas/Buttons/Shop", "wait 3",
                "tap " + Cell + "_payButton", "wait 2", "tap SCR_Popups/Canvas/PopupBuyGacha(Clone)/Buy", "wait 2", "show",
                "tap SCR_Popups/Canvas/PopupMoreGold(Clone)/_buyGoldControlInput", "wait 3", "show");

            // The missing 150 gold for 50 gems, then the chest's 300: the next shot costs 450 and the chest opens.
            Assert.Equal("150", HostPlay.Shown(output, "SCR_Popups/Canvas/PopupMoreGold(Clone)/_goldLeftText").Single());
            Assert.Contains("event BalanceCurrency_Spent / GoldPopUp_HC / -50_10_", output);
            Assert.Contains("event BalanceCurrency_Spent / GachaGold_C2 / -300_0_", output);
            Assert.Equal(new[] { "150", "0" }, HostPlay.Shown(output, "SCR_BuilderHUDFreemiumBar/Canvas/Resources/Gold/_goldText"));
            Assert.Equal(new[] { "300", "450" }, HostPlay.Shown(output, Cell + "_payPriceText"));
            Assert.Contains("== SCR_BuilderGacha\n", output);
        }

        [Fact]
        public void ASummaryEntryReusedForAHeroRewardAfterTheHeroCardsBoosterEndsHidesTheBooster()
        {
            MetaJobBoot.Boot();
            if (HeroAssetsManager.Instance == null) UnityEngine.SceneBuilder.Build(ShopBoot.Description("HeroAssetsManager"));
            var entry = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<UnityEngine.GameObject>("Gacha/SummaryElement")).GetComponent<RewardSummaryInfo>();
            entry.Init(null, null, new UnityEngine.Sprite[0]);
            var booster = entry.transform.Find("Booster").gameObject;
            var hero = new DocGachaReward { Type = (int)GachaRewardType.HERO, Count = new CocDouble(2) };

            // Booster 2 is the sheet's ExtraHeroCards: the entry shows the doubled cards.
            BoosterManager.Instance.ActivateBooster(2);
            entry.Configure(hero, 0f);
            UnityEngine.PlayerLoopRunner.RunSeconds(2);
            Assert.True(booster.activeSelf);

            // The booster ended: the same entry, reused for the next chest, shows no booster.
            User.BoostersStatus.Boosters[2].Active = false;
            entry.Configure(hero, 0f);
            UnityEngine.PlayerLoopRunner.RunSeconds(2);
            Assert.False(booster.activeSelf);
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
