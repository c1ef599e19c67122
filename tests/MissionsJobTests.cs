using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClashOfClickers;
using ClashOfClickers.DailyLogin;
using ClashOfClickers.Documents;
using ClashOfClickers.Managers;
using ClashOfClickers.MissionSystem;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Missions, achievements and daily login: the whole job played through the start (a launch of
    /// its own on a save past the tutorial), then the daily series and the mission draw rules on
    /// the managers in this process.
    /// </summary>
    [Collection("BootData")]
    public class MissionsJobTests
    {
        const string Panel = "SCR_BuilderPanelMissions/Canvas/";
        const string Tab = Panel + "Contents/TabMissions(Clone)/";
        const string Row = Tab + "Rows/MissionRow(Clone)/";
        /// <summary>A pattern for a mission row, the first or a later one (`MissionRow(Clone)[2]/`).</summary>
        const string AnyRow = "MissionRow\\(Clone\\)(\\[\\d\\])?/";
        const string Widget = "SCR_BuilderHUDFreemiumBar/Canvas/Missions/";
        const string Gems = "SCR_BuilderHUDFreemiumBar/Canvas/Resources/Gems/_gemsText ";

        /// <summary>
        /// MetaJobBoot's managers and the boot scene's daily login, offering, mission and tutorial
        /// managers, with the call-to-action badges initialised as Startup does.
        /// </summary>
        static void Boot()
        {
            var scene = JObject.Parse(File.ReadAllText(Path.Combine(Resources.RootPath, "Scenes", "Boot.scene.json")));
            var descriptions = scene["roots"].First(r => (string)r["name"] == "Managers")["children"];
            Action<string> build = name => SceneBuilder.Build(descriptions.First(d => (string)d["name"] == name).ToString());
            // As in the boot scene, the daily login manager has started (it listens for the data a
            // frame later) when the data load begins.
            if (DailyLoginManager.Instance == null) { build("DailyLoginManager"); PlayerLoopRunner.RunFrame(); }
            MetaJobBoot.Boot();
            if (OfferingManager.Instance == null) build("OfferingManager");
            if (MissionSystemManager.Instance == null) build("MissionSystemManager");
            if (TaldeNor.UI.TutorialManager.Instance == null) build("TutorialManager");
            if (TutorialData.Instance == null) build("TutorialData");
            BoosterManager.Instance.Init();
            OfferingManager.Instance.Init();
            MissionSystemManager.Instance.Init();
            CallToActionManager.Instance.Init();
            PlayerLoopRunner.RunFrames(2);
        }

        static Mission.PersistenceData Running(string id, int target, int reward) =>
            new Mission.PersistenceData { Id = id, State = Mission.State.InProgress, CurrentAmount = CocDouble.Zero, TargetAmount = new CocDouble(target), RewardAmount = new CocDouble(reward) };

        /// <summary>
        /// From a save past the tutorial (three missions running, the chest one mission short, 100
        /// gold): totem taps complete the orbs mission, which is claimed for its gems and replaced,
        /// raising the chest bar; the gold star is claimed for gems; today's daily reward is claimed
        /// and then counts down to tomorrow; a mission is skipped for gems. A second launch finds
        /// the skip paid and the day claimed, and the full chest is claimed (last: the chest then
        /// waits for the chests screen, which has no prefab yet).
        /// </summary>
        [Fact]
        public void FromASavePastTheTutorialMissionsStarsAndTheDailyRewardAreClaimedAndAMissionSkipped()
        {
            Boot();
            UserManager user = UserManager.Instance;
            user.CurrentTutorial = ClashOfClickers.Documents.User.TutorialState.DONE;
            user.SetStage(5);
            for (int i = 0; i < user.TutorialProgress.CompletedFreeTutorials.Count; i++) user.TutorialProgress.CompletedFreeTutorials[i] = true;
            user.TutorialMissionsState = Enumerable.Repeat(Mission.State.Claimed, TutorialData.Instance.Missions.Length).ToArray();
            user.CurrentMissions = new[] { Running("M1", 20, 3), Running("M2", 18, 3), Running("M0", 50, 2) };
            user.ChestMission = new ChestMission.PersistenceData { Progress = 4 };
            user.ModifyResource2(new CocDouble(100) - user.Resource2);
            user.ModifyResource3Hard(-user.Resource3Hard, "Test");
            user.SavePlayerData(true);
            string save = Application.persistentDataPath;

            var commands = new List<string> { "wait 10", "tap SCR_Popups/Canvas/PopupSpecialOffer(Clone)/_closeControlInput", "wait 1" };
            commands.AddRange(Enumerable.Repeat("touch 540 1160", 40));
            commands.AddRange(new[]
            {
                "tap " + Widget + "_openPanelButton", "wait 2", "show", "tap Step/1",
                "tap " + Row + "Claim", "wait 3", "show", "tap Step/2",
                "tap " + Panel + "Tabs/Achievements", "wait 1", "tap " + Panel + "Contents/TabAchievements(Clone)/Scroll/Content/AchievementRow(Clone)/Claim", "wait 3", "show", "tap Step/3",
                "tap " + Panel + "Tabs/Daily", "wait 1", "tap " + Panel + "Contents/TabDailyLogin(Clone)/Claim", "wait 3", "show", "tap Step/4",
                "tap " + Panel + "Close", "wait 2", "tap " + Widget + "_openPanelButton", "wait 2",
                "tap " + Row + "Skip", "wait 1", "tap SCR_Popups/Canvas/PopupConfirmSkipMission(Clone)/_acceptButtonControlInput", "wait 2", "show", "quit",
            });
            string[] steps = HostPlay.Steps(BootTests.Launch(save, commands.ToArray()));

            // The completed mission waits to be claimed, badged on the widget and its tab.
            Assert.Equal(5, steps.Length);
            Assert.Contains(Widget + "Badge \"!\"", steps[0]);
            Assert.Contains(Panel + "Tabs/Missions/Badge \"!\"", steps[0]);
            Assert.Contains(Row + "_description \"Collect 20 orbs\"", steps[0]);
            Assert.Contains(Row + "_progressText \"20/20\"", steps[0]);
            Assert.Contains(Row + "Claim [tap]", steps[0]);
            Assert.Contains(Tab + "_chestMissionProgressText \"4/5\"", steps[0]);

            // Claimed: its gems paid, the one mission not running in its place, the chest full.
            Assert.Contains(Gems + "\"3\"", steps[1]);
            Assert.DoesNotContain("\"Collect 20 orbs\"", steps[1]);
            Assert.Matches(AnyRow + "_description \"Open \\d chests\"", steps[1]);
            Assert.Contains(Tab + "_chestMissionProgressText \"5/5\"", steps[1]);

            // The gold star: 10 gems, then the next goal and reward.
            Assert.Contains(Gems + "\"13\"", steps[2]);
            Assert.Contains("AchievementRow(Clone)/_description \"Reach 1.00K gold\"", steps[2]);
            Assert.Contains("AchievementRow(Clone)/_reward \"100\"", steps[2]);

            // Day 1 claimed (its gold paid), the button counting down to tomorrow.
            Assert.Contains("SCR_BuilderHUDFreemiumBar/Canvas/Resources/Gold/_goldText \"600\"", steps[3]);
            Assert.Contains("TabDailyLogin(Clone)/Grid/DailyLoginReward(Clone)/Tick \"\u2713\"", steps[3]);
            Assert.DoesNotContain("TabDailyLogin(Clone)/Claim [tap]", steps[3]);
            Assert.Matches("TabDailyLogin\\(Clone\\)/Claim/Text \"[0-9hms ]+\"", steps[3]);
            Assert.DoesNotContain(Panel + "Tabs/Daily/Badge", steps[3]);
            // At record stage 5 the hero card day asks for a rarity-1 text; the days after it still show.
            Assert.Contains("TabDailyLogin(Clone)/Day21/Day \"21\"", steps[3]);

            // Skipped: the chests mission gone, the orbs mission running again in its place; the
            // completed gold mission waits, its claim held while the full chest waits.
            Assert.DoesNotContain(" chests\"", steps[4]);
            Assert.Matches(AnyRow + "_description \"Collect \\d+ orbs\"", steps[4]);
            Assert.Matches(AnyRow + "Claim \\[tap, off\\]", steps[4]);
            // The counter shows the skip's 10 gems paid at once.
            Assert.Contains(Gems + "\"3\"", steps[4]);

            // Launched again: the skip paid, the day still claimed; the full chest claimed, the next
            // chest of the data starts from nothing.
            string[] again = HostPlay.Steps(BootTests.Launch(save, "wait 10", "tap " + Widget + "_openPanelButton", "wait 2", "tap " + Panel + "Tabs/Daily", "wait 1", "show", "tap Step/1",
                "tap " + Panel + "Tabs/Missions", "wait 1", "tap " + Tab + "_claimChestButton", "wait 3", "show", "quit"));
            Assert.Contains(Gems + "\"3\"", again[0]);
            Assert.Matches("TabDailyLogin\\(Clone\\)/Claim/Text \"[0-9hms ]+\"", again[0]);
            Assert.Contains(Tab + "_chestMissionProgressText \"0/10\"", again[1]);
            Assert.Matches(AnyRow + "Claim \\[tap\\]", again[1]);
        }

        /// <summary>
        /// The tutorial's three missions, complete on a save past the tutorial, stay on their rows
        /// after the Daily tab and after the panel is reopened; a claim replaces its row.
        /// </summary>
        [Fact]
        public void TheTutorialMissionsKeepTheirRowsUntilClaimed()
        {
            string save = HostPlay.SavePastTheTutorial(0, 5);
            string[] steps = HostPlay.Steps(BootTests.Launch(save, "wait 10", "tap SCR_Popups/Canvas/PopupSpecialOffer(Clone)/_closeControlInput", "wait 1",
                "tap " + Widget + "_openPanelButton", "wait 2", "tap " + Panel + "Tabs/Daily", "wait 1", "tap " + Panel + "Tabs/Missions", "wait 1", "show", "tap Step/1",
                "tap " + Panel + "Close", "wait 2", "tap " + Widget + "_openPanelButton", "wait 2", "show", "tap Step/2",
                "tap " + Row + "Claim", "wait 3", "show", "quit"));
            int TutorialRows(string step) => System.Text.RegularExpressions.Regex.Matches(step, AnyRow + "_progressText \"1/1\"").Count;
            Assert.Equal(3, TutorialRows(steps[0]));
            Assert.Equal(3, TutorialRows(steps[1]));
            Assert.Equal(2, TutorialRows(steps[2]));
            Assert.Contains(Gems + "\"5\"", steps[2]);
        }

        /// <summary>
        /// A save from a build with fewer tutorial missions, its first claimed: the panel shows the
        /// second and the added one, complete.
        /// </summary>
        [Fact]
        public void ASaveWithFewerTutorialMissionsShowsTheAddedOne()
        {
            string save = HostPlay.SavePastTheTutorial(0, 5, user => user.TutorialMissionsState = new[] { Mission.State.Claimed, Mission.State.Complete });
            string output = HostPlay.Launch(save, "wait 10", "tap SCR_Popups/Canvas/PopupSpecialOffer(Clone)/_closeControlInput", "wait 1",
                "tap " + Widget + "_openPanelButton", "wait 2", "show");
            Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(output, AnyRow + "_progressText \"1/1\"").Count);
            Assert.DoesNotContain("Exception", output);
        }

        /// <summary>The day's deadline passes: the manager's once-a-second check sees it.</summary>
        static void DeadlinePasses()
        {
            UserManager.Instance.DailyLoginNextDayDate = TimeUtil.Instance.Now().AddSeconds(-1);
            PlayerLoopRunner.RunSeconds(1.5f);
        }

        /// <summary>
        /// One reward a day: a claim pays the day's reward and the next day opens only when the day
        /// ends; after the 21st day the series starts again at day 1. A day that ends unclaimed
        /// restarts the series too. (The chest days open the chests screen, which has no prefab
        /// yet, so this test gives gems on those days.)
        /// </summary>
        [Fact]
        public void TheDailySeriesGivesOneRewardADayAndAMissedDayRestartsIt()
        {
            Boot();
            DailyLoginManager daily = DailyLoginManager.Instance;
            UserManager user = UserManager.Instance;
            var claimed = new List<OfferingManager.RewardInfo>();
            int resets = 0;
            Action<OfferingManager.RewardInfo> onClaimed = info => claimed.Add(info);
            Action onReset = () => resets++;
            daily.OnDailyLoginRewardClaimed += onClaimed;
            daily.OnDailyLoginProgressWasReset += onReset;
            List<DocOfferingDailyLogin> chestDays = Enumerable.Range(0, DailyLoginManager.AmountOfDailyRewards)
                .Select(daily.GetRewardForDay).Where(d => d.OfferKind == GlobalConstants.OfferGacha).ToList();
            chestDays.ForEach(d => d.OfferKind = GlobalConstants.OfferGems);
            try
            {
                Assert.True(daily.IsCurrentDailyLoginRewardClaimable());
                Assert.Equal(0, daily.GetCurrentDay());
                Assert.True(CallToActionManager.C2ADailyMission);

                // Day 1: its gold paid, then nothing more until tomorrow.
                CocDouble gold = user.Resource2;
                daily.ClaimCurrentDailyReward();
                Assert.Equal(gold + OfferingManager.Instance.CalculateResource2(daily.GetRewardForDay(0).Amount, ClashOfClickers.Documents.User.OfferingDealer.DailyLogin), user.Resource2);
                Assert.False(daily.IsCurrentDailyLoginRewardClaimable());
                Assert.False(CallToActionManager.C2ADailyMission);
                Assert.Equal(DateTime.Today.AddDays(1), user.DailyLoginNextDayDate.Value);
                PlayerLoopRunner.RunSeconds(1.5f);
                Assert.False(daily.IsCurrentDailyLoginRewardClaimable());

                for (int day = 1; day < DailyLoginManager.AmountOfDailyRewards; day++)
                {
                    DeadlinePasses();
                    Assert.True(daily.IsCurrentDailyLoginRewardClaimable());
                    Assert.Equal(day, daily.GetCurrentDay());
                    Assert.True(CallToActionManager.C2ADailyMission);
                    Assert.False(daily.HasRewardBeenClaimed(day));
                    daily.ClaimCurrentDailyReward();
                    Assert.Same(daily.GetRewardForDay(day), claimed[day].DocOffering);
                }
                Assert.Equal(DailyLoginManager.AmountOfDailyRewards, claimed.Count);
                Assert.All(Enumerable.Range(0, DailyLoginManager.AmountOfDailyRewards), d => Assert.Equal(1, user.DailyLoginClaimedDaysRegister[d]));

                // The series done, day 1 comes round again; claimed, its next day opens, but that
                // day ends unclaimed: the series restarts from day 1.
                Assert.Equal(1, resets);
                Assert.Equal(0, daily.GetCurrentDay());
                daily.ClaimCurrentDailyReward();
                DeadlinePasses();
                Assert.Equal(1, daily.GetCurrentDay());
                DeadlinePasses();
                Assert.Equal(2, resets);
                Assert.Equal(0, daily.GetCurrentDay());
                Assert.True(daily.IsCurrentDailyLoginRewardClaimable());
                Assert.False(daily.HasRewardBeenClaimed(0));
            }
            finally
            {
                chestDays.ForEach(d => d.OfferKind = GlobalConstants.OfferGacha);
                daily.OnDailyLoginRewardClaimed -= onClaimed;
                daily.OnDailyLoginProgressWasReset -= onReset;
            }
        }

        /// <summary>
        /// A mission is drawn only once the player's record stage reaches its minimum and its
        /// restriction can be met: two heroes of one type let the twin-heroes mission in, and it
        /// counts gold only while the deck holds two heroes of one type (by type, not by id).
        /// </summary>
        [Fact]
        public void AMissionIsDrawnOnlyWhenReachedAndPossibleAndItsDeckRestrictionCountsHeroTypes()
        {
            DocMission Gold(string id, int minStage, string restriction, params string[] parameters) => new DocMission
            {
                Id = id, Type = "EarnGold", RestrictionType = restriction, RestrictionParameters = parameters.ToList(),
                MinStageReachedToStartMission = minStage, TargetAmountRange = new NumericRange(50, 50),
                RewardType = "Gems", RewardAmountRange = new NumericRange(1, 1), ChestMissionPoints = 1,
            };
            var savedDocs = new List<DocMission>();
            try
            {
                MetaJobBoot.Boot();
                MissionSystemManager missions = MissionsTests.Boot(savedDocs,
                    Gold("Later", 99, "NoRestriction"), Gold("Twins", 1, "SameHeroesAmountInDeckRestriction", "2"), Gold("Plain", 1, "NoRestriction"));
                HeroesManager.Instance.Init();
                Assert.Equal("Plain", missions.CurrentMissions[0].Id);

                List<int> ids = HeroesManager.Instance.AddHero(0, 0, 2);
                missions.SkipMission(missions.CurrentMissions[0]);
                Mission twins = missions.CurrentMissions[0];
                Assert.Equal("Twins", twins.Id);

                Assert.True(HeroesManager.Instance.AddHeroAllyDeck(0, ids[0]));
                GameBuilderManager.Instance.ModifyResource2(new CocDouble(5), true, true, "Test");
                Assert.Equal(CocDouble.Zero, twins.CurrentAmount);
                Assert.True(HeroesManager.Instance.AddHeroAllyDeck(1, ids[1]));
                GameBuilderManager.Instance.ModifyResource2(new CocDouble(5), true, true, "Test");
                Assert.Equal(new CocDouble(5), twins.CurrentAmount);

                // Skipped, the plain one comes back: the out-of-reach one is never drawn.
                missions.SkipMission(twins);
                Assert.Equal("Plain", missions.CurrentMissions[0].Id);
            }
            finally
            {
                HeroesManager.Instance.RemoveHeroAllyDeck(0);
                HeroesManager.Instance.RemoveHeroAllyDeck(1);
                MissionsTests.RestoreData(savedDocs);
            }
        }
    }
}
