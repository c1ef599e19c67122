using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ClashOfClickers;
using ClashOfClickers.Managers;
using ClashOfClickers.UI;
using PluginsTemplate.Managers;
using TaldeNor.UI;
using UnityEngine;
using Xunit;
using static ClashOfClickers.Documents.User;

namespace Game.Tests
{
    /// <summary>
    /// Plays a job as a player: launches of the start (host/) in processes of their own, as BootTests
    /// does, on a save past the tutorial written with the game's own UserManager.
    /// </summary>
    internal static class HostPlay
    {
        /// <summary>
        /// A launch of the start with these commands, then quit: what it printed (the screens shown),
        /// then its standard error (the store's and the SDKs' lines).
        /// </summary>
        internal static string Launch(string save, params string[] commands) =>
            BootTests.LaunchWithLog(save, commands.Concat(new[] { "quit" }).ToArray());

        /// <summary>The texts shown at a path, in the order of the `show`s.</summary>
        internal static List<string> Shown(string output, string path) =>
            Regex.Matches(output, "^  " + Regex.Escape(path) + " \"(.*)\"$", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToList();

        /// <summary>The output cut at each "tap Step/N" (a path that names nothing, printed as such).</summary>
        internal static string[] Steps(string output) => output.Split(new[] { "tap: nothing to tap at Step/" }, StringSplitOptions.None);

        /// <summary>A save launched once, then finished the tutorial with some gems at a stage.</summary>
        internal static string SavePastTheTutorial(int gems, int stage, Action<UserManager> edit = null)
        {
            var save = BootTests.NewSaveFolder();
            Launch(save, "wait 10");
            Application.persistentDataPath = save;
            if (AnalyticsManager.Instance == null) SceneBuilder.Create("AnalyticsManager", typeof(AnalyticsManager));
            var user = UserManager.Instance ?? new GameObject("Managers").AddComponent<UserManager>();
            user.Init();
            user.CurrentTutorial = TutorialState.DONE;
            user.ModifyResource3Hard((CocDouble)(double)gems - user.Resource3Hard, "Test");
            user.SetStage(stage);
            if (edit != null) edit(user);
            user.SavePlayerData(true);
            return save;
        }
    }

    /// <summary>
    /// The shop (gold and items for gems, gem packs and the special offer through the store) and the
    /// offer scheduler.
    /// </summary>
    [Collection("BootData")]
    public class ShopJobTests : IDisposable
    {
        public void Dispose() => ShopBoot.End();

        const string Content = "SCR_BuilderShopMain/Canvas/Panel/Scroll/Viewport/Content/";
        const string Sections = Content + "Sections/";
        static readonly string[] OpenShop = { "wait 10", "tap SCR_BuilderHUDMenu/Canvas/Buttons/Shop", "wait 3" };

        [Fact]
        public void GoldAndAnItemAreBoughtWithGemsAndShortGemsOpenTheBuyGemsPopup()
        {
            var save = HostPlay.SavePastTheTutorial(gems: 25, stage: 1);

            var output = HostPlay.Launch(save, OpenShop.Concat(new[] { "show",
                "tap " + Sections + "ShopGoldCell(Clone)/_payButton", "wait 2",
                "tap " + Sections + "ShopItemsCell(Clone)/_payButton", "wait 2",
                "show",
                "tap " + Sections + "ShopItemsCell(Clone)/_payButton", "wait 2", "show" }).ToArray());

            // Gold pack 0: 10 gems for the gold its cell shows; item 0: an Idun apple for 10 gems.
            string goldOfPack0 = System.Text.RegularExpressions.Regex.Match(output, "ShopGoldCell\\(Clone\\)/_totalAmount \"([0-9]+)\"").Groups[1].Value;
            Assert.NotEqual("0", goldOfPack0);
            var bought = output.Substring(output.IndexOf("== SCR_Builder\n", output.IndexOf("== SCR_Builder\n") + 1));
            bought = bought.Substring(0, bought.LastIndexOf("== SCR_Builder\n"));
            Assert.Contains("Gems/_gemsText \"5\"", bought);
            Assert.Contains("Gold/_goldText \"" + goldOfPack0 + "\"", bought);
            Assert.Contains("ShopItemsCell(Clone)/_totalAmount \"Owned: 1\"", bought);
            // 5 gems are short of a second apple: nothing is bought, the buy-gems popup opens.
            var shortOfGems = output.Substring(output.LastIndexOf("== SCR_Builder\n"));
            Assert.Contains("Gems/_gemsText \"5\"", shortOfGems);
            Assert.Contains("ShopItemsCell(Clone)/_totalAmount \"Owned: 1\"", shortOfGems);
            Assert.Contains("SCR_Popups/Canvas/PopupBuyGems(Clone)/", shortOfGems);
        }

        [Fact]
        public void AGemPackAndTheOfferTheStoreAnswersUnpaidGiveNothing()
        {
            var save = HostPlay.SavePastTheTutorial(gems: 25, stage: 3);

            var output = HostPlay.Launch(save, OpenShop.Concat(new[] {
                "tap " + Sections + "ShopGemsCell(Clone)/_payButton", "wait 2",
                "tap " + Content + "ShopSpecialOfferCell(Clone)/_buyControlInput", "wait 2", "show" }).ToArray());

            Assert.Contains("[Billing] Purchase com.example.game.gems1\n", output);
            Assert.Contains("[Billing] Purchase com.example.game.starterpack\n", output);
            Assert.Contains("[Android message] Purchase Failed", output);
            Assert.Contains("Gems/_gemsText \"25\"", output);
            Assert.Contains("ShopSpecialOfferCell(Clone)/_titleText \"Starter pack\"", output);
        }

        [Fact]
        public void AGemPackTheTestsOwnCallMakesTheStoreAnswerPaidAddsItsGemsOnce()
        {
            ShopBoot.Boot();
            CocDouble gems = UserManager.Instance.Resource3Hard;
            string product = InAppsManager.Instance.GetProductID(5);
            // The test's own call: from now on the store sells gem pack 5 and takes the payment.
            AndroidInAppPurchaseManager.AllowTestPurchase(product);
            // What the shop's cell for pack 5 does.
            ShopBoot.Purchase(() => PurchasesManager.Instance.TryPurchaseProduct(EconomyManager.Instance.GetShopGems(5).Id));
            Assert.Equal(PrestigeJobTests.D(gems + EconomyManager.Instance.GetShopGems(5).Quantity), PrestigeJobTests.D(UserManager.Instance.Resource3Hard), 4);
            // Consumed: nothing is left in the store to restore (and grant again).
            Assert.False(AlleTro.Bridge.IsProductPurchased(product));
        }

        /// <summary>
        /// The scheduler (EventManager, once a second): offers unlock by record stage, one runs at a
        /// time and the next waits in the queue, the rest between offers holds the queue, a bought
        /// offer ends and counts its buy, and an offer at its buy limit never comes back.
        /// </summary>
        [Fact]
        public void OffersUnlockByStageRunOneAtATimeQueueTheRestAndStopAtTheirBuyLimit()
        {
            ShopBoot.Boot();
            var events = ShopBoot.NewEventManager();
            var status = UserManager.Instance.SpecialOffersStatus;
            var starter = status.OffersData[0];
            var second = status.OffersData[1];
            PlayerLoopRunner.RunSeconds(1.5f);
            Assert.Null(events.RunningOffer);
            Assert.Null(starter.UnlockedTime);

            // Stage 3 unlocks the starter pack (shown at once), not the second offer (stage 5).
            UserManager.Instance.SetStage(3);
            PlayerLoopRunner.RunSeconds(1.5f);
            Assert.Equal(0, events.RunningOffer.Doc.Id);
            Assert.True(UserManager.Instance.ShouldShowAlertOfPackInShop);
            Assert.Null(second.UnlockedTime);
            // Stage 5 unlocks the second one, which waits in the queue.
            UserManager.Instance.SetStage(5);
            PlayerLoopRunner.RunSeconds(1.5f);
            Assert.Equal(0, events.RunningOffer.Doc.Id);
            Assert.Equal(new[] { 1 }, status.PendingOffers);

            // Bought (the test's own call makes the store answer paid): its items are given, it ends
            // now and counts the buy.
            AndroidInAppPurchaseManager.AllowTestPurchase(InAppsManager.Instance.GetProductID(6));
            CocDouble gems = UserManager.Instance.Resource3Hard;
            ShopBoot.Purchase(() => PurchasesManager.Instance.TryPurchaseOffer(EconomyManager.Instance.GetSpecialOffer(0)));
            Assert.Equal(PrestigeJobTests.D(gems + EconomyManager.Instance.GetShopGems(0).Quantity), PrestigeJobTests.D(UserManager.Instance.Resource3Hard), 4);
            Assert.True(BoosterManager.Instance.IsBoosterActive(3));
            Assert.Equal(1, starter.Buys);
            Assert.Null(events.RunningOffer);
            // The queued offer waits for the rest between offers to pass.
            PlayerLoopRunner.RunSeconds(1.5f);
            Assert.True(events.AreOffersInRestTime());
            Assert.Null(events.RunningOffer);
            Assert.Equal(new[] { 1 }, status.PendingOffers);
            status.LastTimeOfferEnded = status.LastTimeOfferEnded.Value.AddMinutes(-EconomyManager.GlobalParameters.SpecialOffersMinutesBetweenOffers - 1);
            PlayerLoopRunner.RunSeconds(1.5f);
            Assert.Equal(1, events.RunningOffer.Doc.Id);
            Assert.Empty(status.PendingOffers);

            // When it expires, the starter pack (bought once, its limit) does not come back.
            second.LastTimeStarted = second.LastTimeStarted.Value.AddMinutes(-EconomyManager.Instance.GetSpecialOffer(1).MinutesDuration - 1);
            starter.LastTimeEnded = starter.LastTimeEnded.Value.AddDays(-30);
            status.LastTimeOfferEnded = null;
            PlayerLoopRunner.RunSeconds(3.5f);
            Assert.Null(events.RunningOffer);
            Assert.NotNull(second.LastTimeEnded);
            Assert.Empty(status.PendingOffers);
        }
    }

    /// <summary>
    /// The store's part of the boot scene for in-process purchases, over the managers MetaJobBoot
    /// makes: InAppsManager (its products as the boot scene lists them), PurchasesManager, the
    /// receipt Validator, the popups and FX screens, in Startup's order, on a new profile past the
    /// tutorial. Other tests make store listeners of their own: each boot starts the store's
    /// listeners afresh and End drops them, as a new launch would have them.
    /// </summary>
    internal static class ShopBoot
    {

        internal static void Boot()
        {
            MetaJobBoot.Boot();
            End();
            foreach (var name in new[] { "PurchasesManager", "InAppsManager", "AdsManager", "RewardsAssetsManager", "OfferingManager" })
                if (name == "InAppsManager" || GameObject.Find(name) == null) SceneBuilder.Build(Description(name));
            if (AlleTro.IAPValidator.Validator.Instance == null) SceneBuilder.Create("IAPValidator", typeof(AlleTro.IAPValidator.Validator));
            // A save past the tutorial has a state for every booster before the merchant draws offers.
            BoosterManager.Instance.Init();
            OfferingManager.Instance.Init();
            PurchasesManager.Instance.Init();
            InAppsManager.Instance.Init();
            // A screen manager of this launch, with the popups and FX screens shown as Startup shows them
            // (other tests change the screens of theirs).
            SceneBuilder.Build(Description("CocScreenManager"));
            CocScreenManager.Instance.LoadAndShowScreenPrefabAsync<PopupsScreenController>(new ScreenManager.ShowParameters(75), null, false);
            CocScreenManager.Instance.LoadAndShowScreenPrefabAsync<FXScreenController>(new ScreenManager.ShowParameters(95));
            // The HUD bars, where the FX fly the rewards to.
            CocScreenManager.Instance.LoadScreenPrefabAsync<BuilderHUDFreemiumBarScreenController>();
            CocScreenManager.Instance.LoadScreenPrefabAsync<BuilderHUDMenuScreenController>();
            Assert.True(PlayerLoopRunner.RunUntil(() => CocScreenManager.Instance.IsScreenLoaded<FXScreenController>() && CocScreenManager.Instance.IsScreenLoaded<PopupsScreenController>()
                && CocScreenManager.Instance.IsScreenLoaded<BuilderHUDFreemiumBarScreenController>() && CocScreenManager.Instance.IsScreenLoaded<BuilderHUDMenuScreenController>(), 10));
            Assert.True(PlayerLoopRunner.RunUntil(() => AlleTro.Bridge.IsStoreLoaded, 5));
        }

        /// <summary>A new EventManager (the boot's one, started on this profile); older ones stop polling.</summary>
        internal static EventManager NewEventManager()
        {
            foreach (var old in UnityEngine.Object.FindObjectsOfType<EventManager>()) old.StopAllCoroutines();
            var events = SceneBuilder.Build(Description("EventManager")).GetComponent<EventManager>();
            PlayerLoopRunner.RunFrame();
            events.Init();
            return events;
        }

        /// <summary>Starts a store purchase and runs the game until the store (and the receipt check) has answered.</summary>
        internal static void Purchase(Action start)
        {
            int completed = 0;
            Action onCompleted = () => completed++;
            InAppsManager.OnTransactionCompleted += onCompleted;
            start();
            var clock = Stopwatch.StartNew();
            while (completed == 0 && clock.Elapsed < TimeSpan.FromSeconds(20))
            {
                PlayerLoopRunner.RunFrame();
                System.Threading.Thread.Sleep(2);
            }
            InAppsManager.OnTransactionCompleted -= onCompleted;
            Assert.Equal(1, completed);
            PlayerLoopRunner.RunSeconds(1);
        }

        internal static void End()
        {
            // The store's callbacks as a launch starts them: without the InAppsManagers other tests
            // made (each one hears every purchase and would grant it again).
            foreach (var name in new[] { "OnBillingConnected", "OnRetrieveProductFinished", "OnTransactionComplete", "OnProductConsumed" })
                typeof(AlleTro.Bridge).GetField(name, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
            InAppsManager.OnProductBought = null;
            InAppsManager.OnProductConsumed = null;
            InAppsManager.OnProductRetrieved = null;
            InAppsManager.OnTransactionStarted = () => { };
            InAppsManager.OnTransactionCompleted = () => { };
        }

        internal static string Description(string name)
        {
            var scene = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(Resources.RootPath, "Scenes", "Boot.scene.json")));
            return scene["roots"].First(r => (string)r["name"] == "Managers")["children"].First(d => (string)d["name"] == name).ToString();
        }
    }
}
