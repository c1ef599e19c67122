using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ClashOfClickers;
using ClashOfClickers.Documents;
using ClashOfClickers.Managers;
using ClashOfClickers.Tutorial;
using AlleTro.IAPValidator;
using PluginsTemplate.Managers;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Ads, analytics and the games services joined to the game: what the game sends reaches the
    /// stand-ins (seen in their log lines) with the player's data.
    /// </summary>
    [Collection("BootData")]
    public class AdsAnalyticsJobTests
    {
        const string AchievementsJson = "{\"name\": \"LeaderboardAchievementsManager\", \"components\": [{\"type\": \"LeaderboardAchievementsManager\", " +
            "\"fields\": {\"_conquistadorGoals\": {\"Goal1\": 2, \"Goal2\": 3, \"Goal3\": 4}, \"_leaderboardIdAndroid\": \"leaderboard_stage\", \"_achievementsIdAndroid\": [\"a0\", \"a1\", \"a2\", \"a3\", \"a4\", \"a5\", \"a6\", \"a7\", \"a8\", \"a9\"]}}]}";

        /// <summary>
        /// A new player with the economy loaded, as Startup leaves them, and the analytics, AppsFlyer,
        /// tutorial and achievements managers of the boot scene.
        /// </summary>
        static void Boot()
        {
            TestWorld.LoadEconomy("ads-analytics-tests");
            UserManager.Instance.Init();
            if (BehaviourModifiersManager.Instance == null) new GameObject("BehaviourModifiers").AddComponent<BehaviourModifiersManager>().Init();
            EconomyManager.Instance.InitPostDocumentLoad();
            UserManager.Instance.InitPostDocumentLoad();
            EconomyManager.Instance.InitCaches();
            if (CocTutorialManager.Instance == null) new GameObject("CocTutorialManager").AddComponent<CocTutorialManager>();
            if (AnalyticsManager.Instance == null) SceneBuilder.Create("AnalyticsManager", typeof(AnalyticsManager));
            if (AppsFlyerManager.Instance == null) new GameObject("AppsFlyerManager").AddComponent<AppsFlyerManager>();
            if (LeaderboardAchievementsManager.Instance == null) SceneBuilder.Build(AchievementsJson);
        }

        /// <summary>The stand-ins' log lines written while the action runs.</summary>
        static List<string> Logged(Action action)
        {
            var lines = new List<string>();
            Application.LogCallback onLog = (message, stack, type) => lines.Add(message);
            Application.logMessageReceived += onLog;
            try { action(); }
            finally { Application.logMessageReceived -= onLog; }
            return lines;
        }

        /// <summary>The Google Analytics event with this category, split as category, action, label and its dimensions.</summary>
        static (string action, string label, string[] dimensions) GaEvent(List<string> lines, string category)
        {
            var m = lines.Select(l => Regex.Match(l, @"^\[GoogleAnalytics\] event " + category + @" / (.*) / (.*) \[cd1=(.*), cd2=(.*), cd3=(.*), cd4=(.*)\]$"))
                .Single(x => x.Success);
            return (m.Groups[1].Value, m.Groups[2].Value, new[] { m.Groups[3].Value, m.Groups[4].Value, m.Groups[5].Value, m.Groups[6].Value });
        }

        /// <summary>
        /// A claimed achievement star goes to Google Analytics with the four custom dimensions of
        /// the moment: the player's stats (prestiges, stage, record, wins, losses... in their
        /// fixed order), the shots of each chest, the measured frame rates and the advertising id.
        /// The first launch sends Install once; labels carry "_ftue" only in the first ten minutes
        /// after install.
        /// </summary>
        [Fact]
        public void AGameEventReachesGoogleAnalyticsWithThePlayersDimensionsAndFtueOnlyAtFirst()
        {
            Boot();
            UserManager user = UserManager.Instance;
            user.CurrentTutorial = User.TutorialState.DONE;
            user.UpdateWinBattle();
            user.UpdateWinBattle();
            user.IncreaseLoses();
            user.NumPrestigeDone = 2;
            user.SetGachaNumShots(0, 3);
            user.SetGachaNumShots(1, 5);

            var firstLaunch = Logged(() =>
            {
                AnalyticsManager.Instance.Init();
                PlayerLoopRunner.RunSeconds(16f);
                LeaderboardAchievementsManager.Instance.ClaimStar(LeaderboardAchievementsManager.Achieve.Conquistador);
            });

            Assert.Equal("-_ftue", GaEvent(firstLaunch, "Install").label);
            var (action, label, dims) = GaEvent(firstLaunch, "Achievement");
            Assert.Equal(("A09", "1_ftue"), (action, label));
            string[] stats = dims[0].Split('_');
            Assert.Equal(15, stats.Length);
            Assert.Equal(new[] { "2", "3", "3" }, stats.Skip(6).Take(3));
            Assert.Equal(new[] { "2", "1" }, stats.Skip(13));
            int gachas = EconomyManager.Instance.GetGachasCount();
            Assert.Equal(string.Join("_", new[] { "3", "5" }.Concat(Enumerable.Repeat("0", gachas - 2))), dims[1]);
            Assert.True(float.Parse(dims[2].Split('_')[0], System.Globalization.CultureInfo.InvariantCulture) > 0f);

            // A later launch, an hour after install: no Install, no "_ftue".
            PlayerPrefs.SetString("dateInstallEvent", TimeUtil.Instance.Now().AddHours(-1).ToString());
            var laterLaunch = Logged(() =>
            {
                AnalyticsManager.Instance.Init();
                LeaderboardAchievementsManager.Instance.ClaimStar(LeaderboardAchievementsManager.Achieve.Conquistador);
            });
            Assert.DoesNotContain(laterLaunch, l => l.Contains("event Install"));
            Assert.Equal(("A09", "2"), (GaEvent(laterLaunch, "Achievement").action, GaEvent(laterLaunch, "Achievement").label));
        }

        /// <summary>
        /// The achievements manager signs the player in to the games service at start; after each
        /// won battle the game reports the new stage to the leaderboard, and the stage achievement
        /// is unlocked once the stage reaches its last goal.
        /// </summary>
        [Fact]
        public void AfterSignInAWonBattlesStageIsReportedAndTheStageAchievementUnlocksAtItsLastGoal()
        {
            Boot();
            // This test's own managers, signed out (other tests may have signed theirs in).
            new GameObject("NativeManager").AddComponent<NativeManager>();
            var achievements = SceneBuilder.Build(AchievementsJson).GetComponent<LeaderboardAchievementsManager>();
            UserManager user = UserManager.Instance;

            var lines = Logged(() =>
            {
                achievements.Init();
                PlayerLoopRunner.RunFrames(2);
                for (int i = 0; i < 3; i++)
                {
                    // As GameBattleManager does after a win.
                    user.UpdateWinBattle();
                    achievements.CheckAchievement(LeaderboardAchievementsManager.Achieve.Conquistador);
                    achievements.ReportScore(user.Stage);
                }
            });

            Assert.Contains("[Google Play] Connect", lines);
            Assert.True(NativeManager.Instance.IsAutenticated);
            var sent = lines.Where(l => l.StartsWith("[Google Play] SubmitScore") || l.StartsWith("[Google Play] UnlockAchievement"));
            Assert.Equal(new[] { "[Google Play] SubmitScore leaderboard_stage 2", "[Google Play] SubmitScore leaderboard_stage 3",
                "[Google Play] UnlockAchievement a9", "[Google Play] SubmitScore leaderboard_stage 4" }, sent);
        }

        /// <summary>
        /// The games service keeps what it was told: on a save with 20,000 gold the first launch
        /// unlocks the gold achievement once, and the next launch (the service answers it unlocked)
        /// sends it no more. Played through the start (host/).
        /// </summary>
        [Fact]
        public void AnUnlockedAchievementIsSentOnceAndNotAgainAtTheNextLaunch()
        {
            var save = HostPlay.SavePastTheTutorial(0, 3, user => user.ModifyResource2(new CocDouble(20000)));
            int Unlocks() => Regex.Matches(BootTests.LaunchWithLog(save, "wait 10", "quit"), @"\[Google Play\] UnlockAchievement achievement_zillionaire").Count;
            Assert.Equal(1, Unlocks());
            Assert.Equal(0, Unlocks());
        }

        /// <summary>
        /// A store purchase's receipt goes to the validator (here a server on this machine); the
        /// purchase is counted by its validation: validated ("V"), the server unreachable ("SF",
        /// the purchase still goes through), or rejected (no purchase, nothing counted). Only a
        /// validated purchase is sent as revenue to Google Analytics and AppsFlyer.
        /// </summary>
        [Fact]
        public void APurchaseIsCountedByItsReceiptValidationAndOnlyAValidatedOneIsSentAsRevenue()
        {
            Boot();
            AnalyticsManager.Instance.Init();
            if (UnityEngine.Object.FindObjectOfType<Validator>() == null) new GameObject("Validator").AddComponent<Validator>();
            var inApps = SceneBuilder.Build("{\"name\": \"InApps\", \"components\": [{\"type\": \"InAppsManager\", \"fields\": " +
                "{\"_IDs\": [\"Receipt1\", \"Receipt2\", \"Receipt3\"], \"_names\": [\"1\", \"2\", \"3\"]}}]}").GetComponent<InAppsManager>();
            string validated = inApps.Prefix + "receipt1", unreachable = inApps.Prefix + "receipt2", rejected = inApps.Prefix + "receipt3";
            // The test's own call: the store sells these and takes the payment.
            foreach (string product in new[] { validated, unreachable, rejected }) AndroidInAppPurchaseManager.AllowTestPurchase(product);
            inApps.Init();
            PlayerLoopRunner.RunFrames(3);
            int[] Counters() => new[] { "counterValidated", "counterNoValidated", "counterServerFailed" }.Select(k => PlayerPrefs.GetInt(k)).ToArray();
            int[] before = Counters();
            var notBought = new List<string>();
            int ended = 0;
            Action<string> onNotBought = notBought.Add;
            Action onEnded = () => ended++;
            InAppsManager.OnProductNotBought += onNotBought;
            InAppsManager.OnTransactionCompleted += onEnded;
            string savedUrl = Validator.ServerUrl;
            var lines = new List<string>();
            try
            {
                using var server = new ReceiptServer();
                foreach (var (product, url, status) in new[] { (validated, server.Url, 200), (unreachable, ClosedPortUrl(), 0), (rejected, server.Url, 400) })
                {
                    Validator.ServerUrl = url;
                    server.Status = status;
                    int endedBefore = ended;
                    lines.AddRange(Logged(() =>
                    {
                        inApps.BuyProduct(product);
                        // The validator's timeout is in real seconds: frames at a real pace.
                        var clock = System.Diagnostics.Stopwatch.StartNew();
                        while (ended == endedBefore && clock.Elapsed < TimeSpan.FromSeconds(20))
                        {
                            PlayerLoopRunner.RunFrame();
                            System.Threading.Thread.Sleep(5);
                        }
                        PlayerLoopRunner.RunFrames(2);
                    }));
                }
            }
            finally
            {
                Validator.ServerUrl = savedUrl;
                InAppsManager.OnProductNotBought -= onNotBought;
                InAppsManager.OnTransactionCompleted -= onEnded;
            }

            string[] Counted(string product) => lines.Select(l => Regex.Match(l, @"^\[GoogleAnalytics\] event Purchase / " + Regex.Escape(product) + @" / ([A-Z]+)_")).Where(m => m.Success).Select(m => m.Groups[1].Value).Distinct().ToArray();
            bool Revenue(string product) => lines.Any(l => l.StartsWith("[AppsFlyer] trackRichEvent af_purchase {af_content_id=" + product + ","))
                && lines.Any(l => l.StartsWith("[GoogleAnalytics] item ") && l.Contains(" " + product + " ("));
            Assert.Equal(new[] { "V" }, Counted(validated));
            Assert.True(Revenue(validated));
            Assert.Equal(new[] { "SF" }, Counted(unreachable));
            Assert.False(Revenue(unreachable));
            Assert.Empty(Counted(rejected));
            Assert.Equal(new[] { rejected }, notBought.Distinct());
            int[] after = Counters();
            Assert.True(after[0] > before[0] && after[1] == before[1] && after[2] > before[2]);
        }

        /// <summary>A receipt server on this machine answering every receipt with the status set.</summary>
        sealed class ReceiptServer : IDisposable
        {
            readonly System.Net.HttpListener listener = new System.Net.HttpListener();
            public int Status = 200;
            public readonly string Url = ClosedPortUrl();

            public ReceiptServer()
            {
                listener.Prefixes.Add(Url + "/");
                listener.Start();
                listener.BeginGetContext(OnRequest, null);
            }

            void OnRequest(IAsyncResult result)
            {
                System.Net.HttpListenerContext context;
                try { context = listener.EndGetContext(result); } catch (Exception) { return; }
                listener.BeginGetContext(OnRequest, null);
                context.Response.StatusCode = Status;
                context.Response.Close();
            }

            public void Dispose() => listener.Close();
        }

        /// <summary>A loopback URL on a port nothing listens on.</summary>
        static string ClosedPortUrl()
        {
            var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return "http://localhost:" + port;
        }

        /// <summary>
        /// The offline-earnings popup that the builder opens on a return after half an hour away
        /// offers the orbs earned meanwhile, or twice as many for a rewarded ad: its double button
        /// asks the ads manager for the "Ad-Double-Offline" ad, and the doubled orbs are paid when
        /// the ad closes; the plain accept pays them once. Played through the start (host/).
        /// </summary>
        [Fact]
        public void TheOfflineEarningsDoubleIsPaidWhenItsRewardedAdCloses()
        {
            string save = BootTests.NewSaveFolder();
            BootTests.Launch(save, BootTests.FirstLesson);
            // The player is past the tutorial with one orb upgrade, and left half an hour ago.
            Application.persistentDataPath = save;
            var user = UserManager.Instance ?? new GameObject("Managers").AddComponent<UserManager>();
            user.Init();
            user.CurrentTutorial = User.TutorialState.DONE;
            user.UpgradeResources.DataUpgradeResourcesList[0].Level = 1;
            user.LastBuilderSessionDate = TimeUtil.Instance.Now().AddMinutes(-30);
            user.SavePlayerData(true);
            string sameSave = BootTests.NewSaveFolder();
            CopyFolder(save, sameSave);

            var doubled = ReturnAndTap(save, "_acceptDoubleButtonControlInput");
            // The counters show three figures ("1.81K"), hence the margins.
            Assert.InRange(doubled.doubleOffer, 2 * doubled.total - 20, 2 * doubled.total + 20);
            Assert.InRange(doubled.orbsAfter - doubled.orbsBefore, doubled.doubleOffer - 20, doubled.doubleOffer + 20);
            Assert.False(doubled.popupStays);

            var plain = ReturnAndTap(sameSave, "_acceptButtonControlInput");
            Assert.InRange(plain.orbsAfter - plain.orbsBefore, plain.total - 20, plain.total + 20);
            Assert.False(plain.popupStays);
        }

        /// <summary>A launch on the save: the offer the popup shows, then one of its buttons tapped.</summary>
        static (double orbsBefore, double total, double doubleOffer, double orbsAfter, bool popupStays) ReturnAndTap(string save, string button)
        {
            const string Popup = "SCR_Popups/Canvas/PopupOfflineEarnings(Clone)/";
            string output = BootTests.Launch(save, "wait 10", "show", "tap " + Popup + button, "wait 1", "show", "quit");
            var orbs = Regex.Matches(output, "_orbsText \"([^\"]*)\"").Select(m => Amount(m.Groups[1].Value)).ToList();
            double Offer(string text) => Amount(Regex.Match(output, Regex.Escape(Popup + text) + " \"([^\"]*)\"").Groups[1].Value);
            Assert.Equal(2, orbs.Count);
            return (orbs[0], Offer("_totalC1Text"), Offer("_doubleC1Text"), orbs[1],
                output.Substring(output.LastIndexOf("_orbsText", StringComparison.Ordinal)).Contains(Popup));
        }

        /// <summary>A counter's text as a number ("85", "3.68K").</summary>
        static double Amount(string text) => text.EndsWith("K")
            ? double.Parse(text.TrimEnd('K'), System.Globalization.CultureInfo.InvariantCulture) * 1000
            : double.Parse(text, System.Globalization.CultureInfo.InvariantCulture);

        static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
        }
    }
}
