using System;
using System.Linq;
using ClashOfClickers;
using ClashOfClickers.Documents;
using ClashOfClickers.Managers;
using ClashOfClickers.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static ClashOfClickers.Documents.User;

namespace Game.Tests
{
    /// <summary>
    /// The merchant (offers claimed free, for gems or after an ad, refilled on its timer or for
    /// gems), the crows' reward choices and the boosters.
    /// </summary>
    [Collection("BootData")]
    public class MerchantJobTests : IDisposable
    {
        const string Merchant = "SCR_BuilderMerchant/Canvas/Panel/";
        const string FirstCell = Merchant + "Scroll/Viewport/Content/MerchantCell(Clone)/";

        public void Dispose() => ShopBoot.End();

        /// <summary>How many offer cells a `show` lists, the first and the later ones (`MerchantCell(Clone)[2]`).</summary>
        static int Offers(string shown) => System.Text.RegularExpressions.Regex.Matches(shown, "MerchantCell\\(Clone\\)(\\[\\d\\])?/Title").Count;

        /// <summary>The merchant's three offers in the save: orbs free, an apple for 5 gems, a small potion after an ad.</summary>
        static void ThreeOffers(UserManager user)
        {
            user.PendingMerchantOfferings.Clear();
            user.PendingMerchantOfferings.Add(new PendingMerchantOfferingData(0, MerchandOfferingState.READY_TO_CLAIM));
            user.PendingMerchantOfferings.Add(new PendingMerchantOfferingData(1, MerchandOfferingState.READY_TO_CLAIM));
            user.PendingMerchantOfferings.Add(new PendingMerchantOfferingData(2, MerchandOfferingState.LOCKED));
            user.LastTimeMerchantRefreshed = TimeUtil.Instance.Now();
        }

        [Fact]
        public void TheMerchantGivesAnOfferFreeOneForGemsOneAfterAnAdAndRefreshesForGems()
        {
            var save = HostPlay.SavePastTheTutorial(gems: 22, stage: 1, edit: ThreeOffers);
            string tapFirstOffer = "tap " + FirstCell + "Button", refresh = "tap " + Merchant + "Refresh", accept = "tap " + Merchant + "RefreshPopup/Accept";

            var output = HostPlay.Launch(save, "wait 10", "touch 940 960", "wait 3",
                tapFirstOffer, "wait 2", tapFirstOffer, "wait 2", tapFirstOffer, "wait 2", tapFirstOffer, "wait 1", "show",
                "tap " + Merchant + "AdDoublePopup/Claim", "wait 2", "show",
                refresh, "wait 1", accept, "wait 2", "show",
                refresh, "wait 1", accept, "wait 2", "show");
            string[] shows = output.Split("== SCR_Builder\n").Skip(1).ToArray();
            Assert.Equal(4, shows.Length);

            // Free orbs (60 times the passive rate of 1), an apple for 5 of the 22 gems; the potion's
            // ad unlocked it, and a tap on it offers the reward or, after a second ad, its double.
            Assert.Contains("Orbs/_orbsText \"60\"", shows[0]);
            Assert.Contains("Gems/_gemsText \"17\"", shows[0]);
            Assert.Contains("AdDoublePopup/ClaimReward \"+1\"", shows[0]);
            Assert.Contains("AdDoublePopup/Double/DoubleReward \"+2\"", shows[0]);
            Assert.Contains("Heyzap] show incentivized Ad-Reward-Merchant", output);
            // Claimed: no offer is left and the timer counts to the next one (4 h between offers).
            Assert.DoesNotContain("MerchantCell(Clone)", shows[1]);
            Assert.Contains(Merchant + "NewOffers/Timer \"3h 59m", shows[1]);
            // A refresh for 10 gems fills the three slots again.
            Assert.Contains("Gems/_gemsText \"7\"", shows[2]);
            Assert.Equal(3, Offers(shows[2]));
            // 7 gems are short of another refresh: the buy-gems popup opens, the offers stay.
            Assert.Contains("Gems/_gemsText \"7\"", shows[3]);
            Assert.Contains("SCR_Popups/Canvas/PopupBuyGems(Clone)/", shows[3]);
            Assert.Equal(3, Offers(shows[3]));
        }

        /// <summary>
        /// A crow crosses the sky (y 6) within two minutes: a touch on its way drops its bag, a
        /// touch on the bag brings the crow's offer in the crow popup.
        /// </summary>
        [Fact]
        public void ACrowTouchedDropsItsBagWhoseTouchOpensTheCrowPopup()
        {
            // No merchant offers (a full merchant opens at the start).
            var save = HostPlay.SavePastTheTutorial(gems: 0, stage: 1, edit: user =>
            {
                user.PendingMerchantOfferings.Clear();
                user.LastTimeMerchantRefreshed = TimeUtil.Instance.Now();
            });
            var touches = Enumerable.Repeat(new[] { "touch 540 1560", "wait 0.2" }, 400).SelectMany(c => c);

            // The start shows the merchant (no battle won yet): closed first.
            var output = HostPlay.Launch(save, new[] { "wait 10", "tap " + Merchant + "CloseButton", "wait 50" }.Concat(touches)
                .Concat(new[] { "show", "tap SCR_Popups/Canvas/PopupCrowRewards(Clone)/_freeButtonControlInput", "wait 2", "show" }).ToArray());

            string[] shows = output.Split("== SCR_Builder\n").Skip(1).ToArray();
            Assert.Contains("SCR_Popups/Canvas/PopupCrowRewards(Clone)/_rewardDescription", shows[0]);
            Assert.Contains("SCR_Popups/Canvas/PopupCrowRewards(Clone)/_freeButtonControlInput [tap]", shows[0]);
            // Taken free: the popup closes.
            Assert.DoesNotContain("PopupCrowRewards", shows[1]);
        }

        static OfferingMerchantManager Merchant0 => OfferingManager.Instance.OfferingMerchant;

        static void SetGems(int gems) => GameBuilderManager.Instance.ModifyResource3Hard((CocDouble)(double)gems - UserManager.Instance.Resource3Hard, "Test");

        /// <summary>
        /// The merchant's slots fill one offer per interval (a backlog at once) up to
        /// MerchantNewOffersPerRefresh; taking an offer from a full list restarts the interval; an
        /// ad offer is claimed only once its ad unlocked it, a paid one only with the gems, doubled
        /// after the second ad; a refresh needs its price; a running booster keeps its offer out.
        /// </summary>
        [Fact]
        public void TheMerchantRefillsOnItsTimerAndClaimsOnlyWhatIsUnlockedAndPaid()
        {
            ShopBoot.Boot();
            var user = UserManager.Instance;
            user.PendingMerchantOfferings.Clear();
            user.LastTimeMerchantRefreshed = null;
            PlayerLoopRunner.RunFrames(5);
            Assert.Equal(3, user.PendingMerchantOfferings.Count);
            Assert.True(Merchant0.IsFull());

            Merchant0.RemovePendingOffer(0);
            PlayerLoopRunner.RunFrames(3);
            Assert.Equal(2, user.PendingMerchantOfferings.Count);
            Assert.InRange(Merchant0.GetNextRefreshRemainingTimeSpan().TotalMinutes, 239, 240);
            user.LastTimeMerchantRefreshed = TimeUtil.Instance.Now().AddMinutes(-241);
            PlayerLoopRunner.RunFrames(3);
            Assert.Equal(3, user.PendingMerchantOfferings.Count);

            ThreeOffers(user);
            int apples = user.IdunApples, potions = user.LifePotionS;
            Assert.Null(Merchant0.TryClaimOffer(2, false));
            SetGems(4);
            Assert.Null(Merchant0.TryClaimOffer(1, false));
            Assert.Equal(apples, user.IdunApples);
            SetGems(10);
            Assert.NotNull(Merchant0.TryClaimOffer(1, false));
            Assert.Equal(apples + 1, user.IdunApples);
            Assert.Equal(5.0, PrestigeJobTests.D(user.Resource3Hard), 4);
            Merchant0.UnlockOffer(1);
            Assert.NotNull(Merchant0.TryClaimOffer(1, true));
            Assert.Equal(potions + 2, user.LifePotionS);
            Assert.Single(user.PendingMerchantOfferings);

            Assert.False(Merchant0.TryBuyRefreshOffers());
            SetGems(15);
            Assert.True(Merchant0.TryBuyRefreshOffers());
            Assert.Equal(5.0, PrestigeJobTests.D(user.Resource3Hard), 4);
            Assert.Equal(3, user.PendingMerchantOfferings.Count);

            // The booster offer (4) is drawn unless its booster runs (nothing else to draw: offer 0).
            user.PendingMerchantOfferings.Clear();
            Assert.Equal(4, OfferingManager.Instance.ChooseRewardId(User.OfferingDealer.Merchandant, 5, new[] { 4 }));
            BoosterManager.Instance.ActivateBooster(3);
            Assert.Equal(0, OfferingManager.Instance.ChooseRewardId(User.OfferingDealer.Merchandant, 5, new[] { 4 }));
        }

        /// <summary>
        /// A crow's bag brings an offer from its crow's list in the crow popup: taken free, doubled
        /// by an ad or boosted for gems (each counted), and a booster offer also has the orbs
        /// alternative; short gems open the buy-gems popup.
        /// </summary>
        [Fact]
        public void TheCrowPopupOffersTheRewardFreeByAdForGemsOrTheAlternative()
        {
            ShopBoot.Boot();
            var user = UserManager.Instance;
            var crow = OfferingManager.Instance.OfferingCrow;
            string popup = "SCR_Popups/Canvas/PopupCrowRewards(Clone)/";
            Action<int> newCrowOffer = id => crow.CreateNewReward(new DocBuilderCrowReward { Id = 0, OfferingsId = new[] { id } });
            Action<string> tap = path => ExecuteEvents.Execute(GameObject.Find(popup + path), new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);

            // The gems crow (free 2, ad 4, 8 for 5 gems): no alternative option.
            SetGems(10);
            newCrowOffer(1);
            PlayerLoopRunner.RunFrames(2);
            Assert.NotNull(GameObject.Find(popup + "_freeParent"));
            Assert.NotNull(GameObject.Find(popup + "_adParent"));
            Assert.NotNull(GameObject.Find(popup + "_hcParent"));
            Assert.Null(GameObject.Find(popup + "_extraOptionParent"));
            Assert.Equal("5", GameObject.Find(popup + "_hcPriceText").GetComponent<UnityEngine.UI.Text>().text);
            tap("_freeButtonControlInput");
            PlayerLoopRunner.RunFrames(2);
            Assert.Equal(12.0, PrestigeJobTests.D(user.Resource3Hard), 4);
            Assert.Equal(1, user.CrowStats.FreeTimes);
            Assert.Null(crow.CurrentOffering);
            Assert.Null(GameObject.Find(popup + "_freeParent"));

            newCrowOffer(1);
            PlayerLoopRunner.RunFrames(2);
            tap("_hcButtonControlInput");
            PlayerLoopRunner.RunFrames(2);
            Assert.Equal(15.0, PrestigeJobTests.D(user.Resource3Hard), 4);
            Assert.Equal(1, user.CrowStats.HCTimes);

            // The ad: its close opens the result popup, whose collect gives the ad value.
            newCrowOffer(1);
            PlayerLoopRunner.RunFrames(2);
            tap("_adButtonControlInput");
            PlayerLoopRunner.RunFrames(2);
            ExecuteEvents.Execute(GameObject.Find("SCR_Popups/Canvas/PopupCrowAdResult(Clone)/_collectControlInput"), new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            PlayerLoopRunner.RunFrames(2);
            Assert.Equal(19.0, PrestigeJobTests.D(user.Resource3Hard), 4);
            Assert.Equal(1, user.CrowStats.AdTimes);

            // Short of the 5 gems: the buy-gems popup, nothing given.
            SetGems(3);
            newCrowOffer(1);
            PlayerLoopRunner.RunFrames(2);
            tap("_hcButtonControlInput");
            PlayerLoopRunner.RunFrames(2);
            Assert.Equal(3.0, PrestigeJobTests.D(user.Resource3Hard), 4);
            Assert.NotNull(GameObject.Find("SCR_Popups/Canvas/PopupBuyGems(Clone)"));
            PopupsScreenController.CloseAllPopUps();
            PlayerLoopRunner.RunFrames(2);

            // The booster crow: the alternative gives orbs instead of the booster.
            newCrowOffer(2);
            PlayerLoopRunner.RunFrames(2);
            Assert.NotNull(GameObject.Find(popup + "_extraOptionParent"));
            CocDouble orbs = user.Resource1;
            tap("_extraOptionParent/_extraOptionButtonControlInput");
            PlayerLoopRunner.RunFrames(2);
            Assert.True(user.Resource1 > orbs);
            Assert.False(BoosterManager.Instance.IsBoosterActive(1));
            // Taken free: its booster starts (half an hour) and the popup closes.
            newCrowOffer(2);
            PlayerLoopRunner.RunFrames(2);
            tap("_freeButtonControlInput");
            PlayerLoopRunner.RunFrames(2);
            Assert.True(BoosterManager.Instance.IsBoosterActive(1));
            Assert.Null(GameObject.Find(popup + "_freeParent"));
            Assert.False(PopupsScreenController.IsAnyPopupActive());
        }

        /// <summary>
        /// Three boosters that each take one of the HUD's two timers, running at once, bring no
        /// exception at the builder's start.
        /// </summary>
        [Fact]
        public void ThreeRunningBoostersWithTwoHudTimersStartTheBuilderWithoutAnException()
        {
            string save = HostPlay.SavePastTheTutorial(0, 1, user =>
            {
                while (user.BoostersStatus.Boosters.Count < 5) user.BoostersStatus.Boosters.Add(new BoostersData.BoosterData());
                foreach (int id in new[] { 2, 3, 4 })
                    user.BoostersStatus.Boosters[id] = new BoostersData.BoosterData { Active = true, BonusValue = 1f, EndTime = TimeUtil.Instance.Now().AddMinutes(30) };
            });

            string run = HostPlay.Launch(save, "wait 10", "show");

            Assert.Contains("(Loading.OnAllLoaded", run);
            Assert.DoesNotContain("Exception", run);
        }

        /// <summary>
        /// A booster (the crow's or the offer's) runs for its minutes, adds its bonus to its target
        /// (offline earnings doubled), adds time when given again, and ends on its time.
        /// </summary>
        [Fact]
        public void ABoosterMultipliesItsTargetUntilItsTimeEnds()
        {
            ShopBoot.Boot();
            var boosters = BoosterManager.Instance;
            var data = UserManager.Instance.BoostersStatus.Boosters[4];
            int ended = -1;
            Action<int> onEnd = id => ended = id;
            BoosterManager.OnBoosterDeactivated += onEnd;
            try
            {
                UserManager.Instance.MinutesOffline = 10;
                CocDouble plain = GameBuilderManager.Instance.GetOfflineC1Earnings();
                Assert.Equal(plain, GameBuilderManager.Instance.GetOfflineC1EarningsWithoutBoosters());

                boosters.ActivateBooster(4);
                Assert.True(boosters.IsBoosterActive(4));
                Assert.Equal(1f, boosters.GetBonusValue(DocBooster.EnumType.ExtraOfflineEarnings));
                Assert.Equal(2 * PrestigeJobTests.D(plain), PrestigeJobTests.D(GameBuilderManager.Instance.GetOfflineC1Earnings()), 4);
                Assert.InRange(boosters.GetBoosterRemainingTime(4).TotalMinutes, 29.9, 30);
                boosters.ActivateBooster(4);
                Assert.InRange(boosters.GetBoosterRemainingTime(4).TotalMinutes, 59.9, 60);
                Assert.Equal(1f, boosters.GetBonusValue(DocBooster.EnumType.ExtraOfflineEarnings));

                // Its time passes: the next check ends it.
                data.EndTime = DateTime.Now.AddSeconds(-1);
                PlayerLoopRunner.RunSeconds(1.5f);
                Assert.False(boosters.IsBoosterActive(4));
                Assert.Equal(4, ended);
                Assert.Equal(0f, boosters.GetBonusValue(DocBooster.EnumType.ExtraOfflineEarnings));
                Assert.Equal(plain, GameBuilderManager.Instance.GetOfflineC1Earnings());
            }
            finally
            {
                BoosterManager.OnBoosterDeactivated -= onEnd;
            }
        }
    }
}
