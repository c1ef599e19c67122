using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Linq;
using ClashOfClickers;
using ClashOfClickers.Managers;
using ClashOfClickers.UI;
using Newtonsoft.Json.Linq;
using TaldeNor.DesignPatterns;
using TaldeNor.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The boot scene's managers that the prestige, skill tree, fast forward, settings and rating jobs
    /// reach, each made from its description in Resources/Scenes/Boot.scene.json unless an earlier
    /// test made it (a singleton can't be made again once destroyed), initialised in Startup's order,
    /// with a new profile past the tutorial.
    /// </summary>
    internal static class MetaJobBoot
    {
        static readonly Type[] Managers =
        {
            typeof(CocScreenManager), typeof(BehaviourModifiersManager), typeof(GachaManager), typeof(GameBuilderManager),
            typeof(GameBattleManager), typeof(BoosterManager), typeof(MetaSkillManager), typeof(PowerupManager),
            typeof(FastForwardManager), typeof(LeaderboardAchievementsManager), typeof(RateManager), typeof(CallToActionManager),
            typeof(TaldeNor.Audio.AudioManager), typeof(ClashOfClickers.Tutorial.CocTutorialManager), typeof(PrestigeManager),
            typeof(PluginsTemplate.Managers.AnalyticsManager), typeof(AppsFlyerManager), typeof(TextsInGameData), typeof(TweenManager),
            typeof(PluginsTemplate.Managers.SocialManager), typeof(PluginsTemplate.Managers.NativeManager), typeof(OfferingManager), typeof(PluginsTemplate.Managers.AdsManager),
        };

        static UnityEngine.Object[] s_initialised;

        internal static void Boot()
        {
            TestWorld.LoadEconomy("meta-job-tests");
            var scene = JObject.Parse(File.ReadAllText(Path.Combine(Resources.RootPath, "Scenes", "Boot.scene.json")));
            var descriptions = scene["roots"].First(r => (string)r["name"] == "Managers")["children"];
            var instances = new UnityEngine.Object[Managers.Length];
            for (int i = 0; i < Managers.Length; i++)
            {
                var singleton = Managers[i];
                while (!singleton.IsGenericType || singleton.GetGenericTypeDefinition() != typeof(Singleton<>)) singleton = singleton.BaseType;
                if (singleton.GetProperty("Instance").GetValue(null) as UnityEngine.Object == null || (Managers[i] == typeof(CocScreenManager) && CocScreenManager.Instance == null))
                    SceneBuilder.Build(descriptions.First(d => (string)d["name"] == Managers[i].Name).ToString());
                instances[i] = singleton.GetProperty("Instance").GetValue(null) as UnityEngine.Object;
            }

            UserManager.Instance.Init();
            UserManager.Instance.ActiveSave = true;
            while (UserManager.Instance.CurrentTutorial < ClashOfClickers.Documents.User.TutorialState.DONE) UserManager.Instance.GoToNextTutorial();
            EconomyManager.Instance.InitPostDocumentLoad();
            UserManager.Instance.InitPostDocumentLoad();
            EconomyManager.Instance.InitCaches();
            // Startup's per-launch padding of the profile's booster states.
            BoosterManager.Instance.Init();
            // Other tests' boots may have put other instances in place: those are initialised too.
            if (s_initialised == null || !s_initialised.SequenceEqual(instances))
            {
                s_initialised = instances;
                PluginsTemplate.Managers.AnalyticsManager.Instance.Init();
                BehaviourModifiersManager.Instance.Init();
                GachaManager.Instance.Init();
                GameBuilderManager.Instance.Init();
                GameBattleManager.Instance.Init();
                OfferingManager.Instance.Init();
                HeroesManager.Instance.Init();
                MetaSkillManager.Instance.Init();
                PowerupManager.Instance.Init();
                FastForwardManager.Instance.Init();
                LeaderboardAchievementsManager.Instance.Init();
                PrestigeManager.Instance.Init();
                Sounds.LoadData();
            }
            RateManager.Instance.enabled = false;
            if (!CocScreenManager.Instance.IsScreenLoaded<BuilderHUDFreemiumBarScreenController>())
            {
                // The top bar a prestige or a fast forward updates.
                bool loaded = false;
                CocScreenManager.Instance.LoadScreenPrefabAsync<BuilderHUDFreemiumBarScreenController>(() => loaded = true);
                PlayerLoopRunner.RunUntil(() => loaded, 5f);
            }
            BehaviourModifiersManager.Instance.ComputeGlobalModifiers();
            EconomyManager.Instance.UpdateGlobalResourcesProductionRatio();
            FastForwardManager.Instance.RecalculateFastForward();
        }

        /// <summary>
        /// Plays the game from the host (host/) on a save folder; "pause MS" lets real time pass between
        /// commands (the rating's timers read the device clock). Returns what the host printed.
        /// </summary>
        internal static string Play(string save, params string[] lines)
        {
            var start = new ProcessStartInfo("dotnet")
            {
                WorkingDirectory = Directory.GetParent(Resources.RootPath).FullName, UseShellExecute = false,
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
            };
            foreach (var arg in new[] { typeof(Host.Boot).Assembly.Location, "--save", save }) start.ArgumentList.Add(arg);
            var output = new StringBuilder();
            using (var process = Process.Start(start))
            {
                process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
                process.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                int shown = 0;
                foreach (var line in lines)
                {
                    if (!line.StartsWith("pause "))
                    {
                        process.StandardInput.WriteLine(line);
                        continue;
                    }
                    // Once the commands so far have run (a show printed), real time passes.
                    process.StandardInput.WriteLine("show");
                    process.StandardInput.Flush();
                    shown++;
                    var clock = Stopwatch.StartNew();
                    while (Count(output, "== SCR_FX") < shown && clock.Elapsed < TimeSpan.FromSeconds(30)) System.Threading.Thread.Sleep(10);
                    System.Threading.Thread.Sleep(int.Parse(line.Substring(6)));
                }
                process.StandardInput.WriteLine("quit");
                process.StandardInput.Close();
                Assert.True(process.WaitForExit(60000));
                process.WaitForExit();
            }
            lock (output) return output.ToString();
        }

        static int Count(StringBuilder output, string text)
        {
            lock (output) return (output.Length - output.ToString().Replace(text, "").Length) / text.Length;
        }

        /// <summary>The player's profile (past the tutorial) in a save folder, read or changed through UserManager.</summary>
        internal static void Profile(string save, Action<UserManager> change)
        {
            Boot();
            Application.persistentDataPath = save;
            UserManager.Instance.Init();
            while (UserManager.Instance.CurrentTutorial < ClashOfClickers.Documents.User.TutorialState.DONE) UserManager.Instance.GoToNextTutorial();
            UserManager.Instance.InitPostDocumentLoad();
            BoosterManager.Instance.Init();
            change(UserManager.Instance);
            UserManager.Instance.SavePlayerData(true);
        }
    }

    /// <summary>
    /// Prestige (souls for the gold earned since the last one), the skill tree bought with souls in
    /// dependency order, and fast forward after a prestige.
    /// </summary>
    [Collection("BootData")]
    public class PrestigeJobTests
    {
        static UserManager User => UserManager.Instance;

        internal static double D(CocDouble value) => double.Parse(value.ToStringDouble(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.CurrentCulture);

        /// <summary>
        /// From the builder (through the host): the prestige panel shows the souls a prestige gives,
        /// the confirmation starts the village over, the result shows them; the skill tree sells a
        /// skill for souls and refuses its child until then.
        /// </summary>
        [Fact]
        public void APrestigeFromTheBuilderGivesSoulsThatBuyASkillInTheTree()
        {
            string save = Path.Combine(Path.GetTempPath(), "meta-job-tests", Guid.NewGuid().ToString("N"));
            MetaJobBoot.Profile(save, user =>
            {
                user.SetStage(12);
                user.ModifyResource2(400);
                user.ModifyResource2Total(400);
            });
            const string Panel = "SCR_BuilderPrestige/Canvas/Panel/General/", Tree = "SCR_BuilderSkillTree/Canvas/Panel/";
            string output = MetaJobBoot.Play(save, "wait 5", "tap SCR_Popups/Canvas/PopupSpecialOffer(Clone)/_closeControlInput", "wait 1",
                "tap SCR_BuilderHUDMenu/Canvas/Buttons/Prestige", "wait 2", "show",
                "tap " + Panel + "Prestige", "wait 1", "tap SCR_Popups/Canvas/PopupPrestigeConfirmation(Clone)/Accept", "wait 6", "show",
                "tap SCR_BuilderHUDMenu/Canvas/Buttons/Prestige", "wait 2", "tap " + Panel + "SkillTree", "wait 2",
                "tap " + Tree + "Tabs/Resources", "tap " + Tree + "Pages/Resources/Skill01", "show",
                "tap " + Tree + "Pages/Resources/Skill00", "tap " + Tree + "Info/Buy", "tap " + Tree + "Pages/Resources/Skill01", "wait 1", "show");

            Assert.Contains(Panel + "Souls \"20\"", output);
            Assert.Contains(Panel + "NewBonus \"300%\"", output);
            Assert.Contains("PopupPrestigeResult(Clone)/_soulsText \"20\"", output);
            Assert.Contains("SCR_BuilderHUDFreemiumBar/Canvas/Stage/_stageText \"1\"", output);
            Assert.Contains(Tree + "Info/Locked/Text \"Learn the previous skill first\"", output);
            // Bought: the child opens, at a price the 10 souls left can't pay.
            Assert.Contains(Tree + "Pages/Resources/Skill00/LevelBackground/Level \"1/3\"", output);
            Assert.Contains(Tree + "Pages/Resources/Skill01/LevelBackground/Level \"0/2\"", output);
            Assert.Contains(Tree + "Info/Buy [tap, off]\n  " + Tree + "Info/Buy/Price \"20\"", output);
            Assert.Contains("PrestigePoints/_prestigePointsText \"10\"", output.Substring(output.LastIndexOf("== SCR_Builder\n")));
            // The prestige saved the profile.
            MetaJobBoot.Profile(save, user =>
            {
                Assert.Equal(1, user.NumPrestigeDone);
                Assert.Equal(1, user.Stage);
                Assert.Equal(12, user.RecordStage);
                Assert.Equal(20.0, D(user.LifetimePrestigePoints), 6);
            });
        }

        /// <summary>
        /// Souls are the square root of the gold earned since the last prestige (none before the
        /// first), shown by the confirmation popup; they raise the orb multiplier by 0.1 each.
        /// </summary>
        [Fact]
        public void PrestigeSoulsAreTheRootOfTheGoldEarnedSinceTheLastOneAndRaiseTheMultiplier()
        {
            MetaJobBoot.Boot();
            var prestige = PrestigeManager.Instance;
            Assert.Equal(0.0, D(prestige.GetBasePrestigePoints()), 6);
            Assert.Equal(1.0, D(EconomyManager.Instance.CalculatePrestigeMultiplier()), 6);

            GameBuilderManager.Instance.UpdateResource2(400, true, true, "Battle");
            GameBuilderManager.Instance.UpdateResource2(-150, false, false, "Shop");
            Assert.Equal(20.0, D(prestige.GetBasePrestigePoints()), 6);
            Assert.Equal(1 + 0.1 * 20, D(EconomyManager.Instance.CalculatePrestigeMultiplier(prestige.GetBasePrestigePoints())), 5);

            // After a prestige the count starts again from the gold total then.
            User.SetPreviousResource2Total(User.Resource2Total);
            GameBuilderManager.Instance.ModifyPrestigePoints(20, true);
            Assert.Equal(0.0, D(prestige.GetBasePrestigePoints()), 6);
            GameBuilderManager.Instance.UpdateResource2(100, true, true, "Battle");
            Assert.Equal(10.0, D(prestige.GetBasePrestigePoints()), 6);
            Assert.Equal(1 + 0.1 * 20, D(EconomyManager.Instance.CalculatePrestigeMultiplier()), 5);

            // Recommended once the record stage is reached again.
            User.SetStage(6);
            User.SetStage(5);
            Assert.False(prestige.IsPrestigeRecommended());
            User.SetStage(6);
            Assert.True(prestige.IsPrestigeRecommended());
        }

        /// <summary>
        /// A skill costs souls at its next level's price, needs its parent learned, stops at its
        /// last level, and its value applies (passive orbs +10% at level 1).
        /// </summary>
        [Fact]
        public void ASkillIsBoughtWithSoulsAfterItsParentAndItsEffectApplies()
        {
            MetaJobBoot.Boot();
            var skills = MetaSkillManager.Instance;
            var economy = EconomyManager.Instance;
            GameBuilderManager.Instance.UpdateResource1(100000);
            economy.TryToBuyNextUpgradeLevelsOrEvolve(0, economy.CalculateMaxUpgradableLevels(0, 1));
            CocDouble passive = economy.GetPassiveResourceGeneration(1);
            Assert.True(D(passive) > 0);

            GameBuilderManager.Instance.UpdatePrestigePoints(25, true);
            Assert.False(skills.IsMetaSkillAvailable(1));
            Assert.False(skills.TryToBuyMetaSkill(1));
            Assert.Equal(-1, User.MetaSkillState[1]);

            Assert.True(skills.TryToBuyMetaSkill(0));
            Assert.Equal(0, User.MetaSkillState[0]);
            Assert.Equal(15.0, D(User.PrestigePoints), 6);
            Assert.Equal(D(passive) * 1.1, D(economy.GetPassiveResourceGeneration(1)), 3);
            Assert.True(skills.IsMetaSkillAvailable(1));

            // Level 2 of the root and level 1 of the child cost 20 each: not enough souls.
            Assert.False(skills.TryToBuyMetaSkill(0));
            Assert.False(skills.TryToBuyMetaSkill(1));
            Assert.Equal(15.0, D(User.PrestigePoints), 6);

            GameBuilderManager.Instance.UpdatePrestigePoints(100, true);
            Assert.True(skills.TryToBuyMetaSkill(1));
            Assert.Equal(0.25, BehaviourModifiersManager.Instance.ResOfflineTimeModifierValue, 5);
            Assert.True(skills.TryToBuyMetaSkill(0));
            Assert.True(skills.TryToBuyMetaSkill(0));
            Assert.True(skills.IsMetaSkillMaxed(0));
            Assert.False(skills.TryToBuyMetaSkill(0));
            Assert.Equal(115.0 - 20 - 20 - 40, D(User.PrestigePoints), 6);
            Assert.Equal(D(passive) * 1.3, D(economy.GetPassiveResourceGeneration(1)), 3);
        }

        /// <summary>
        /// Fast forward opens after a prestige below the record stage minus its offset, jumps to the
        /// first fifth of that range past the stage, costs orbs (more each prestige) or gems, needs
        /// the ship for the target stage, and pays the battles' gold it skips.
        /// </summary>
        [Fact]
        public void FastForwardAfterAPrestigeSkipsStagesForOrbsOrGemsAndPaysTheirGold()
        {
            MetaJobBoot.Boot();
            var fastForward = FastForwardManager.Instance;
            var economy = EconomyManager.Instance;
            User.SetStage(20);
            User.SetStage(1);
            fastForward.RecalculateFastForward();
            Assert.False(fastForward.CheckCanFastForward());

            User.NumPrestigeDone = 1;
            fastForward.RecalculateFastForward();
            Assert.True(fastForward.CheckCanFastForward());
            // Record 20 less offset 5 in 5 steps: 3, 6, 9, 12, 15.
            Assert.Equal(3, economy.GetFastForwardTargetStage());
            CocDouble reward = economy.CalculateEnemyArmyRewardAtStage(1) + economy.CalculateEnemyArmyRewardAtStage(2);
            Assert.Equal(D(reward), D(economy.GetFastForwardReward()), 6);
            CocDouble cost = economy.GetFastForwardC1Cost(true);
            User.NumPrestigeDone = 2;
            Assert.Equal(D(cost) * 1.2 / 1.1, D(economy.GetFastForwardC1Cost(true)), 2);
            User.NumPrestigeDone = 1;

            // The ship must be ready for the target stage.
            GameBuilderManager.Instance.UpdateResource1(cost);
            Assert.False(fastForward.CanDoFastForwardSpendingC1());
            GameBuilderManager.Instance.UpdateResource1(100000);
            while (User.Ship.CurrentLevel < economy.GetFastForwardShipLevel()) economy.TryShipLevelUp();
            GameBuilderManager.Instance.UpdateResource1(-User.Resource1 + cost - 1);
            Assert.False(fastForward.CanDoFastForwardSpendingC1());
            GameBuilderManager.Instance.UpdateResource1(1);
            Assert.True(fastForward.CanDoFastForwardSpendingC1());

            // The HUD, whose fast forward listener shows the new stage on the top bar.
            bool hud = CocScreenManager.Instance.IsScreenLoaded<BuilderHUDScreenController>();
            if (!hud) CocScreenManager.Instance.LoadScreenPrefabAsync<BuilderHUDScreenController>(() => hud = true);
            PlayerLoopRunner.RunUntil(() => hud, 5f);
            CocDouble gold = User.Resource2;
            fastForward.DoFastForwardSpendingC1();
            Assert.Equal(0.0, D(User.Resource1), 3);
            Assert.Equal(3, User.Stage);
            var topBar = (BuilderHUDFreemiumBarScreenView)BuilderHUDFreemiumBarScreenController.ScreenController.View;
            Assert.Equal("3", topBar.WidgetStage.GetComponentInChildren<UnityEngine.UI.Text>(true).text);
            Assert.Equal(D(gold + reward), D(User.Resource2), 6);
            Assert.Equal(6, economy.GetFastForwardTargetStage());

            // Gems: a flat price.
            Assert.False(fastForward.CanDoFastForwardSpendingC3());
            GameBuilderManager.Instance.UpdateResource3Hard(EconomyManager.GlobalParameters.SkipStageGemPrice, "Test");
            while (User.Ship.CurrentLevel < economy.GetFastForwardShipLevel()) { GameBuilderManager.Instance.UpdateResource1(100000); economy.TryShipLevelUp(); }
            Assert.True(fastForward.CanDoFastForwardSpendingC3());
            fastForward.DoFastForwardSpendingC3();
            Assert.Equal(0.0, D(User.Resource3Hard), 6);
            Assert.Equal(6, User.Stage);

            // No skipping at or past record less offset (15).
            User.SetStage(15);
            fastForward.RecalculateFastForward();
            Assert.False(fastForward.CheckCanFastForward());
        }
    }
}
