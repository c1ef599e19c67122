using System.Collections.Generic;
using System.Linq;
using ClashOfClickers.Managers;
using ClashOfClickers.Tutorial;
using TaldeNor.UI;
using UnityEngine;
using Xunit;
using static ClashOfClickers.Documents.User;

namespace Game.Tests
{
    /// <summary>
    /// The forced tutorial played through the start as a player plays it, from a save at its second lesson: the giants
    /// the recruit lesson asks for, the battle the next one points at, the chest it rewards; then the second orbs lesson.
    /// </summary>
    [Collection("BootData")]
    public class TutorialJobTests
    {
        [Fact]
        public void TheRecruitBattleAndChestLessonsPlayInOrderAndTheSaveGoesOn()
        {
            HeroesJobTests.Boot();
            UserManager.Instance.CurrentTutorial = TutorialState.RECRUIT_UNITS_1;
            UserManager.Instance.SavePlayerData(true);
            string save = Application.persistentDataPath;
            const string Continue = "tap SCR_BuilderGacha/Gacha/Animation/AfterSpin/Continue";

            var commands = new List<string> { "wait 10", "show" };
            commands.AddRange(Enumerable.Repeat(new[] { "touch 840 760", "wait 0.2" }, 12).SelectMany(c => c));
            commands.AddRange(new[] { "wait 3", "show", "tap SCR_BuilderHUD/Canvas/HUDRoot/Fight", "wait 5", "touch 540 960", "wait 60", "show",
                "tap SCR_BattleResult/Result/Continue", "wait 5", "show", "tap SCR_BuilderGacha/Gacha/Animation/TapToSummon", "wait 3", "show" });
            commands.AddRange(Enumerable.Repeat(new[] { Continue, "wait 3" }, 6).SelectMany(c => c));
            commands.AddRange(new[] { "wait 3", "show", "quit" });
            string output = BootTests.Launch(save, commands.ToArray());

            // Each lesson's mission, in order, with its progress when the lesson starts and ends.
            const string Panel = "SCR_Tutorial/Canvas/MissionPanel/";
            Assert.Equal(new[] { "Recruit giants", "Win the battle", "Win the battle", "Win the battle", "Win the battle", "Collect orbs" }, HostPlay.Shown(output, Panel + "Name"));
            Assert.Equal(new[] { "0/10", "0/1", "1/1", "1/1", "1/1", "0/55" }, HostPlay.Shown(output, Panel + "Progress"));
            // Ten giants recruited: a third of the ship's 30 units.
            Assert.Contains("SCR_Builder/Builder/Canvas/BuildingC/Rate \"33%\"", output);
            // The battle won, its gold and chest; the reward lesson's message, then the first victory's hero in the chest.
            Assert.Equal("10", HostPlay.Shown(output, "SCR_BattleResult/Result/Rewards/Gold").Single());
            Assert.Contains("SCR_Tutorial/Canvas/Message/Text \"Victory brings gold. Collect your reward!\"", output);
            Assert.Contains("Berserker", HostPlay.Shown(output, "SCR_BuilderGacha/Gacha/Animation/Rewards/Hero/Name"));
            // The first victory raised the stage; its gold and the chest's are in.
            Assert.Equal("2", HostPlay.Shown(output, "SCR_BuilderHUDFreemiumBar/Canvas/Stage/_stageText").Last());
            Assert.Equal("20", HostPlay.Shown(output, "SCR_BuilderHUDFreemiumBar/Canvas/Resources/Gold/_goldText").Last());

            // A second start on the save goes on at the lesson reached.
            output = BootTests.Launch(save, "wait 10", "show", "quit");
            Assert.Equal("0/55", HostPlay.Shown(output, Panel + "Progress").Single());
            Assert.Equal("2", HostPlay.Shown(output, "SCR_BuilderHUDFreemiumBar/Canvas/Stage/_stageText").Single());
        }

        /// <summary>
        /// The last free-time lesson played through the start from a save at stage 6 with the apples and potions lessons
        /// done: a prestige, the shop's soul chest given free (the lesson finds its cell by the chest's economy row), a
        /// skill bought; the tutorial is then DONE and its screen closed, in that run and the next.
        /// </summary>
        [Fact]
        public void ThePrestigeLessonGivesTheSoulChestAndTheTutorialEndsDone()
        {
            HeroesJobTests.Boot();
            var user = UserManager.Instance;
            user.CurrentTutorial = TutorialState.FREE_TIME;
            user.TutorialProgress.CompletedFreeTutorials[(int)PotionTutorialTrigger.APPLES_BUILDING_POPUP] = true;
            user.TutorialProgress.CompletedFreeTutorials[(int)PotionTutorialTrigger.BATTERIES_BUILDING_POPUP] = true;
            user.SetStage(6);
            user.ModifyResource2Total(400);
            user.SavePlayerData(true);
            string save = Application.persistentDataPath;
            const string Souls = "SCR_BuilderHUDFreemiumBar/Canvas/PrestigePoints/_prestigePointsText";

            var commands = new List<string> { "wait 10", "show", "tap SCR_BuilderHUDMenu/Canvas/Buttons/Prestige", "wait 3",
                "tap SCR_BuilderPrestige/Canvas/Panel/General/Prestige", "wait 2", "tap SCR_Popups/Canvas/PopupPrestigeConfirmation(Clone)/Accept", "wait 8",
                "tap SCR_Popups/Canvas/PopupPrestigeResult(Clone)/_runesButtonControlInput", "wait 5", "tap Step/Shop",
                "tap SCR_BuilderShopMain/Canvas/Panel/Scroll/Viewport/Content/Sections/ShopGachaCell(Clone)[3]/_payButton", "wait 5", "show", "tap Step/Chest" };
            commands.AddRange(Enumerable.Repeat(new[] { "tap SCR_BuilderGacha/Gacha/Animation/AfterSpin/Continue", "wait 3" }, 8).SelectMany(c => c));
            commands.AddRange(new[] { "tap SCR_BuilderHUDMenu/Canvas/Buttons/Prestige", "wait 3", "tap SCR_BuilderPrestige/Canvas/Panel/General/SkillTree", "wait 3",
                "tap SCR_BuilderSkillTree/Canvas/Panel/Info/Buy", "wait 3", "show", "tap Step/Close",
                "tap SCR_BuilderSkillTree/Canvas/Panel/Close", "wait 3", "show", "quit" });
            var run = BootTests.LaunchWithLog(save, commands.ToArray());
            var steps = HostPlay.Steps(run);

            Assert.Contains("SCR_Tutorial/Canvas/Message/Text \"Your village can start over stronger.\"", steps[0]);
            // The soul chest's cell, pointed at by the lesson, opened the chest without taking the prestige's souls.
            Assert.Contains("ShopGachaCell(Clone)[3]/_gachaTitleText \"Soul chest\"", steps[1]);
            Assert.Contains("== SCR_BuilderGacha", steps[1]);
            Assert.Equal("20", HostPlay.Shown(steps[1], Souls).Single());
            // The skill bought for 10 of them; the tutorial's screen closed at DONE.
            Assert.Equal("10", HostPlay.Shown(steps[2], Souls).Single());
            Assert.DoesNotContain("== SCR_Tutorial", steps[2]);
            // The skill tree's close after the prestige closes it and the prestige panel beneath, with no exception.
            Assert.DoesNotContain("== SCR_BuilderSkillTree", steps[3]);
            Assert.DoesNotContain("== SCR_BuilderPrestige", steps[3]);
            Assert.DoesNotContain("Exception", run);

            Assert.DoesNotContain("== SCR_Tutorial", BootTests.Launch(save, "wait 10", "show", "quit"));
            Application.persistentDataPath = save;
            user.Init();
            Assert.Equal(TutorialState.DONE, user.CurrentTutorial);
        }

        /// <summary>A lesson that hides its mask and pointer (a 0.3 s pause) and then ends.</summary>
        class HideMaskLesson : CocTutorial
        {
            public HideMaskLesson(CocTutorialParams p) : base(p) { }
            protected override void Configure() => AddSteps_WaitSeconds(0.3f);
        }

        [Fact]
        public void ALessonsPauseEndsWhileTheGameTimeIsStopped()
        {
            if (TutorialManager.Instance == null) SceneBuilder.Create("TutorialManager", typeof(TutorialManager));
            var finished = new List<CocTutorial>();
            var lesson = new HideMaskLesson(new CocTutorial.CocTutorialParams { State = TutorialState.USE_HERO, OnFinished = finished.Add });
            float timeScale = Time.timeScale;
            try
            {
                // The hero lesson holds the time scale at 0 while it points at the hero and its power-up.
                Time.timeScale = 0f;
                lesson.Run();
                Assert.True(PlayerLoopRunner.RunUntil(() => finished.Count == 1, 1f));
                Assert.Same(lesson, finished[0]);
            }
            finally
            {
                Time.timeScale = timeScale;
            }
        }
    }
}
