using System;
using System.IO;
using ClashOfClickers;
using ClashOfClickers.Managers;
using ClashOfClickers.UI;
using PluginsTemplate.Managers;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using TaldeNor.UI;

namespace Game.Tests
{
    /// <summary>
    /// The game as the host starts it: the boot scene (Resources/Scenes/Boot.scene.json) built once,
    /// its Startup chain run until every manager is up, on a save past the tutorial.
    /// </summary>
    static class GameBoot
    {
        static bool s_booted;

        public static void Start()
        {
            if (!s_booted)
            {
                s_booted = true;
                Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "job-tests", Guid.NewGuid().ToString("N"));
                SceneBuilder.LoadSceneFile("Boot");
                Assert.True(PlayerLoopRunner.RunUntil(() => InAppsManager.Instance != null && InAppsManager.Instance.IsInitialized(), 60));
                PlayerLoopRunner.RunSeconds(2);
            }
            SetBuilderRunning(true);
            UserManager.Instance.CurrentTutorial = ClashOfClickers.Documents.User.TutorialState.DONE;
            GameBuilderManager.Instance.AllowBuilderMenu(new[] { true, true, true, true, true });
        }

        /// <summary>
        /// Tests that build their own pieces run in the same world: between the jobs' tests the
        /// builder screen (its input and its per-frame builder update) is switched off.
        /// </summary>
        public static void SetBuilderRunning(bool running)
        {
            var builder = CocScreenManager.Instance.GetScreen<BuilderScreenController>();
            if (builder != null) builder.gameObject.SetActive(running);
        }

        /// <summary>Clicks the active object at a path of the screen's hierarchy, then runs a frame.</summary>
        public static void Tap(string path)
        {
            Assert.True(EventSystem.Click(path), "nothing to tap at " + path);
            PlayerLoopRunner.RunFrame();
        }
    }

    public class ShopJobTests : IDisposable
    {
        public void Dispose() => GameBoot.SetBuilderRunning(false);

        const string Sections = "SCR_BuilderShopMain/Canvas/Panel/Scroll/Viewport/Content/Sections/";

        /// <summary>The pay button of the shop's gem pack cell for that pack (the cells share one name).</summary>
        static GameObject GemPackButton(int pack)
        {
            var cells = new System.Collections.Generic.List<Transform>();
            foreach (Transform cell in GameObject.Find(Sections.TrimEnd('/')).transform)
                if (cell.name == "ShopGemsCell(Clone)") cells.Add(cell);
            return cells[pack].Find("_payButton").gameObject;
        }

        const string Content = "SCR_BuilderShopMain/Canvas/Panel/Scroll/Viewport/Content/";

        /// <summary>Opens the shop from the game (a fresh build of it: a shown shop is closed first).</summary>
        static void OpenShop(string section)
        {
            GameBoot.Start();
            if (CocScreenManager.Instance.IsScreenVisible<BuilderShopMainScreenController>())
            {
                GameBoot.Tap("SCR_BuilderShopMain/Canvas/Panel/CloseButton");
                Assert.True(PlayerLoopRunner.RunUntil(() => !CocScreenManager.Instance.IsScreenLoaded<BuilderShopMainScreenController>(), 10));
            }
            GameBuilderManager.Instance.GoToShop(section);
            Assert.True(PlayerLoopRunner.RunUntil(() => CocScreenManager.Instance.IsScreenVisible<BuilderShopMainScreenController>()
                && BuilderShopMainScreenController.ScreenController.AnimState == AnimatedScreenController.State.Open, 10));
            PlayerLoopRunner.RunSeconds(1);
        }

        [Fact]
        public void GoldAndItemsAreBoughtWithGemsAndShortGemsOpenTheBuyGemsPopup()
        {
            OpenShop(BuilderShopMainScreenController.GoldSectionId);
            var user = UserManager.Instance;
            GameBuilderManager.Instance.ModifyResource3Hard((CocDouble)25.0 - user.Resource3Hard, "test");
            CocDouble gold = user.Resource2;
            int apples = user.IdunApples;

            // Gold pack 0: 10 gems for GoldFactor 1 times the stage's reward.
            GameBoot.Tap(Sections + "ShopGoldCell(Clone)/_payButton");
            Assert.Equal((CocDouble)15.0, user.Resource3Hard);
            Assert.Equal(gold + EconomyManager.Instance.GetRewardForStage(user.RecordStage), user.Resource2);

            // Item 0: an Idun apple for 10 gems.
            GameBoot.Tap(Sections + "ShopItemsCell(Clone)/_payButton");
            Assert.Equal((CocDouble)5.0, user.Resource3Hard);
            Assert.Equal(apples + 1, user.IdunApples);

            // 5 gems are short of the next apple: nothing is bought, the buy-gems popup opens.
            GameBoot.Tap(Sections + "ShopItemsCell(Clone)/_payButton");
            Assert.Equal((CocDouble)5.0, user.Resource3Hard);
            Assert.Equal(apples + 1, user.IdunApples);
            Assert.True(PopupsScreenController.IsPopupActive(PopupsScreenController.BuyGemsPopup));
        }

        /// <summary>
        /// Presses a shop button that starts a store purchase: while the store (and, for a paid
        /// purchase, the receipt check over the network) has not answered, the popups' input
        /// blocker (the purchase wait) is up.
        /// </summary>
        static void StartPurchase(GameObject button)
        {
            GameObject wait = ((PopupsScreenView)CocScreenManager.Instance.GetScreen<PopupsScreenController>().View).InputBlocker;
            ExecuteEvents.Execute(button, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            Assert.True(wait.activeSelf);
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (wait.activeSelf && clock.Elapsed < TimeSpan.FromSeconds(20))
            {
                PlayerLoopRunner.RunFrame();
                System.Threading.Thread.Sleep(2);
            }
            Assert.False(wait.activeSelf);
        }

        [Fact]
        public void AGemPackTheStoreAnswersUnpaidGivesNothing()
        {
            OpenShop(BuilderShopMainScreenController.GemsSectionId);
            CocDouble gems = UserManager.Instance.Resource3Hard;
            string notBought = null;
            Action<string> onNotBought = id => notBought = id;
            InAppsManager.OnProductNotBought += onNotBought;
            try
            {
                StartPurchase(GemPackButton(0));
                PlayerLoopRunner.RunSeconds(1);
            }
            finally
            {
                InAppsManager.OnProductNotBought -= onNotBought;
            }
            Assert.Equal(InAppsManager.Instance.GetProductID(0), notBought);
            Assert.Equal(gems, UserManager.Instance.Resource3Hard);
        }

        [Fact]
        public void AGemPackTheStoreAnswersPaidAddsItsGemsOnce()
        {
            OpenShop(BuilderShopMainScreenController.GemsSectionId);
            CocDouble gems = UserManager.Instance.Resource3Hard;
            // The test's own call: from now on the store sells gem pack 5 and takes the payment.
            string product = InAppsManager.Instance.GetProductID(5);
            AndroidInAppPurchaseManager.AllowTestPurchase(product);
            StartPurchase(GemPackButton(5));
            PlayerLoopRunner.RunSeconds(2);
            Assert.Equal(gems + EconomyManager.Instance.GetShopGems(5).Quantity, UserManager.Instance.Resource3Hard);
            // The purchase was consumed: nothing is left to restore.
            Assert.False(AlleTro.Bridge.IsProductPurchased(product));
        }

        /// <summary>
        /// The scheduler (EventManager, once a second): offers unlock by record stage, one runs at a
        /// time and the others queue; an unpaid offer purchase changes nothing, a paid one grants its
        /// items, ends the offer and counts the buy (the starter pack sells once); the queued offer
        /// waits out the rest between offers.
        /// </summary>
        [Fact]
        public void OffersUnlockByStageRunOneAtATimeQueueTheRestAndStopSellingAtTheirBuyLimit()
        {
            GameBoot.Start();
            var status = UserManager.Instance.SpecialOffersStatus;
            var starter = status.OffersData[0];
            var second = status.OffersData[1];
            Assert.True(UserManager.Instance.RecordStage < 3);
            PlayerLoopRunner.RunSeconds(1.5f);
            Assert.Null(EventManager.Instance.RunningOffer);
            Assert.Null(starter.UnlockedTime);

            // Stage 3 unlocks the starter pack (shown at once), not the second offer (stage 5).
            UserManager.Instance.SetStage(3);
            PlayerLoopRunner.RunSeconds(1.5f);
            Assert.Equal(0, EventManager.Instance.RunningOffer.Doc.Id);
            Assert.Null(second.UnlockedTime);
            // Stage 5 unlocks the second one, which waits in the queue.
            UserManager.Instance.SetStage(5);
            PlayerLoopRunner.RunSeconds(1.5f);
            Assert.Equal(0, EventManager.Instance.RunningOffer.Doc.Id);
            Assert.Equal(new[] { 1 }, status.PendingOffers);

            // The running offer is the shop's banner; the store answers unpaid: nothing changes.
            OpenShop(BuilderShopMainScreenController.GoldSectionId);
            GameObject buy = GameObject.Find(Content + "ShopSpecialOfferCell(Clone)/_buyControlInput");
            CocDouble gems = UserManager.Instance.Resource3Hard;
            StartPurchase(buy);
            Assert.Equal(0, EventManager.Instance.RunningOffer.Doc.Id);
            Assert.Equal(0, starter.Buys);
            Assert.Equal(gems, UserManager.Instance.Resource3Hard);

            // Paid (the test's own call): gems, gold and the booster are given once, the offer ends.
            AndroidInAppPurchaseManager.AllowTestPurchase(InAppsManager.Instance.GetProductID(6));
            CocDouble gold = UserManager.Instance.Resource2;
            StartPurchase(buy);
            PlayerLoopRunner.RunSeconds(1.5f);
            Assert.Equal(gems + EconomyManager.Instance.GetShopGems(0).Quantity, UserManager.Instance.Resource3Hard);
            Assert.True(UserManager.Instance.Resource2 > gold);
            Assert.True(BoosterManager.Instance.IsBoosterActive(3));
            Assert.Equal(1, starter.Buys);
            Assert.Null(EventManager.Instance.RunningOffer);
            Assert.False(GameObject.Find(Content + "ShopSpecialOfferCell(Clone)"));

            // The queued offer waits for the rest between offers to pass.
            Assert.True(EventManager.Instance.AreOffersInRestTime());
            Assert.Equal(new[] { 1 }, status.PendingOffers);
            status.LastTimeOfferEnded = status.LastTimeOfferEnded.Value.AddMinutes(-EconomyManager.GlobalParameters.SpecialOffersMinutesBetweenOffers - 1);
            PlayerLoopRunner.RunSeconds(1.5f);
            Assert.Equal(1, EventManager.Instance.RunningOffer.Doc.Id);
            Assert.Empty(status.PendingOffers);

            // When it expires, the starter pack (bought once, its limit) never comes back.
            second.LastTimeStarted = second.LastTimeStarted.Value.AddMinutes(-EconomyManager.Instance.GetSpecialOffer(1).MinutesDuration - 1);
            starter.LastTimeEnded = starter.LastTimeEnded.Value.AddDays(-30);
            status.LastTimeOfferEnded = null;
            PlayerLoopRunner.RunSeconds(3.5f);
            Assert.Null(EventManager.Instance.RunningOffer);
            Assert.NotNull(second.LastTimeEnded);
            Assert.Empty(status.PendingOffers);
        }
    }
}
