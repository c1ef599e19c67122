using System;
using System.Linq;
using ClashOfClickers;
using ClashOfClickers.Managers;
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
            Assert.Equal(3, shows[2].Split("MerchantCell(Clone)/Title").Length - 1);
            // 7 gems are short of another refresh: the buy-gems popup opens, the offers stay.
            Assert.Contains("Gems/_gemsText \"7\"", shows[3]);
            Assert.Contains("SCR_Popups/Canvas/PopupBuyGems(Clone)/", shows[3]);
            Assert.Equal(3, shows[3].Split("MerchantCell(Clone)/Title").Length - 1);
        }
    }
}
