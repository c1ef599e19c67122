using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ClashOfClickers;
using ClashOfClickers.Documents;
using ClashOfClickers.Managers;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The builder's jobs as a player plays them: a profile past the tutorial is written through
    /// UserManager, then the start (host/) is launched on it and fed touches and taps; what the
    /// screens show is read back from its `show` output. The totem is at screen (540, 1160), the
    /// buildings A, B and C at (240, 760), (540, 560) and (840, 760).
    /// </summary>
    [Collection("BootData")]
    public class BuilderJobTests
    {
        const string Totem = "touch 540 1160";
        const string Bar = "SCR_BuilderHUDFreemiumBar/Canvas/";
        const string Orbs = Bar + "Resources/Orbs/_orbsText";
        const string Canvas = "SCR_Builder/Builder/Canvas/";
        const string Row = "SCR_BuilderPanelUpgrades/Upgrades/Panel/Rows/UpgradeRow(Clone)/";
        const string Ship = "SCR_BuilderShipUpgrades/Ship/Panel/";

        /// <summary>
        /// Loaded, then the merchant that opens at start (no battle won in this run) closed.
        /// </summary>
        static readonly string[] Start = { "wait 5", "tap SCR_BuilderMerchant/Canvas/Panel/CloseButton", "wait 1" };

        /// <summary>
        /// A saved profile past the tutorial (its ship lesson leaves the ship and the units at
        /// level 1) with these orbs; the save folder.
        /// </summary>
        static string SavePastTheTutorial(double orbs, Action<UserManager> setup = null)
        {
            HeroesJobTests.Boot();
            UserManager user = UserManager.Instance;
            user.CurrentTutorial = User.TutorialState.DONE;
            user.Ship.CurrentLevel = 1;
            user.LevelUnitUp();
            user.ModifyResource1(new CocDouble(orbs));
            setup?.Invoke(user);
            user.SavePlayerData(true);
            return Application.persistentDataPath;
        }

        static string Play(string save, params string[] commands) =>
            BootTests.Launch(save, Start.Concat(commands).Concat(new[] { "quit" }).ToArray());

        /// <summary>
        /// The orbs counter of each `show`. Below 1000 it shows the whole part, so a sum that
        /// lands a hair under a whole number (97.999...) reads one lower.
        /// </summary>
        static List<double> ShownOrbs(string output) =>
            HostPlay.Shown(output, Orbs).Select(t => t.EndsWith("K") ? double.Parse(t.TrimEnd('K')) * 1000 : double.Parse(t)).ToList();

        static void AssertOrbs(double expected, double shown) => Assert.InRange(shown, expected - 1, expected);

        static IEnumerable<string> Repeat(string command, int times) => Enumerable.Repeat(command, times);

        // ---- Orbs -----------------------------------------------------------------------

        /// <summary>
        /// Each touch on the totem gives the tap value (1 orb with nothing bought) and floats a
        /// "+1"; a swipe counts its length as taps, measured from its own first move.
        /// </summary>
        [Fact]
        public void TouchesOnTheTotemGiveTheTapValueAndASwipeCountsItsLengthAsTaps()
        {
            string output = Play(SavePastTheTutorial(0), Repeat(Totem, 5).Concat(new[] { "wait 0.5", "show" }).ToArray());

            Assert.Equal(5, Regex.Matches(output, "NotificationElementOrb[^ ]*/Text \"\\+1\"").Count);
            AssertOrbs(5, ShownOrbs(output).Single());

            // The swipe through InputManager as the builder reads it: 960 px over 10 moves on a
            // 1920 px high screen, scaled by 2000/1920, one tap every SwipeDistToTap (50). The
            // first move only sets the start point, so 9 moves of 96 px count: 900 / 50 = 18,
            // with the finger's touch down: 19.
            HeroesJobTests.Boot();
            if (InputManager.Instance == null) new GameObject("Input").AddComponent<InputManager>();
            PlayerLoopRunner.RunFrames(2);
            Input.Swipe(new Vector2(100f, 100f), new Vector2(100f, 1060f), 10);
            int taps = 0;
            for (int i = 0; i < 13; i++)
            {
                PlayerLoopRunner.RunFrame();
                taps += InputManager.Instance.GetLastFrameTaps(true);
            }
            Assert.Equal(1 + 18, taps);
        }

        /// <summary>
        /// Ten quick touches complete level 0's step: the totem shows its x1.5 multiplier and the
        /// next touches give 1.5 orbs each.
        /// </summary>
        [Fact]
        public void QuickTouchesRaiseTheComboAndItsTapMultiplier()
        {
            string output = Play(SavePastTheTutorial(0),
                Repeat(Totem, 9).Concat(new[] { "show", Totem, "show" }).Concat(Repeat(Totem, 4)).Concat(new[] { "wait 0.5", "show" }).ToArray());

            Assert.Equal(new[] { "x1.5", "x1.5" }, HostPlay.Shown(output, Canvas + "ComboInfo/Label"));
            var orbs = ShownOrbs(output);
            AssertOrbs(9, orbs[0]);
            AssertOrbs(10, orbs[1]);
            AssertOrbs(10 + 4 * 1.5, orbs[2]);
        }

        /// <summary>
        /// A bought upgrade produces while the builder plays: upgrade 1 at level 1 makes 1 orb a
        /// batch, a batch about every second. The passive timer fires PassiveFrequencyProduction
        /// batches a second.
        /// </summary>
        [Fact]
        public void ABoughtUpgradeProducesOrbsWhileTheBuilderPlays()
        {
            string output = Play(SavePastTheTutorial(0, user => user.UpgradeResources.DataUpgradeResourcesList[0].Level = 1),
                "show", "wait 5", "show");
            var orbs = ShownOrbs(output);
            Assert.InRange(orbs[1] - orbs[0], 4 - 1, 5);

            // In-process: the builder's frame update with two batches a second.
            HeroesJobTests.Boot();
            if (InputManager.Instance == null) new GameObject("Input").AddComponent<InputManager>();
            UserManager.Instance.UpgradeResources.DataUpgradeResourcesList[0].Level = 1;
            EconomyManager.Instance.InitCaches();
            GameBuilderManager.Instance.ComboTotemManager.Init();
            float frequency = EconomyManager.GlobalParameters.PassiveFrequencyProduction;
            int batches = 0;
            GameBuilderManager.PassiveGenerationOrbEventHandler onBatch = amount => batches++;
            GameBuilderManager.Instance.OnPassiveResourceProduced += onBatch;
            try
            {
                EconomyManager.GlobalParameters.PassiveFrequencyProduction = 2f;
                for (int frame = 0; frame < 32; frame++)
                {
                    PlayerLoopRunner.RunFrame();
                    GameBuilderManager.Instance.UpdatePlaying(Time.deltaTime);
                }
            }
            finally
            {
                EconomyManager.GlobalParameters.PassiveFrequencyProduction = frequency;
                GameBuilderManager.Instance.OnPassiveResourceProduced -= onBatch;
            }
            Assert.Equal(2, batches);
            Assert.Equal(new CocDouble(2), UserManager.Instance.Resource1);
        }

        /// <summary>
        /// Thirty minutes away with 1 orb a second: the start shows the offline popup with 1.80K
        /// (3.60K doubled by an ad); accepting pays it and closes it, the ad pays the double.
        /// </summary>
        [Fact]
        public void ATimeAwayShowsTheOfflinePopupAndAcceptingPaysTheEarnings()
        {
            const string Popup = "SCR_Popups/Canvas/PopupOfflineEarnings(Clone)/";
            Action<UserManager> away = user =>
            {
                user.UpgradeResources.DataUpgradeResourcesList[0].Level = 1;
                user.LastBuilderSessionDate = TimeUtil.Instance.Now().AddMinutes(-30);
            };

            string output = Play(SavePastTheTutorial(0, away), "show", "tap " + Popup + "_acceptButtonControlInput", "wait 1", "show");

            Assert.Equal(new[] { "1.80K" }, HostPlay.Shown(output, Popup + "_totalC1Text"));
            Assert.Equal(new[] { "3.60K" }, HostPlay.Shown(output, Popup + "_doubleC1Text"));
            Assert.Equal("1.80K", HostPlay.Shown(output, Orbs).Last());

            // The double: a rewarded ad, whose close pays twice.
            output = Play(SavePastTheTutorial(0, away), "tap " + Popup + "_acceptDoubleButtonControlInput", "wait 1", "show");
            Assert.Equal("3.60K", HostPlay.Shown(output, Orbs).Last());
            Assert.Empty(HostPlay.Shown(output, Popup + "_totalC1Text"));
        }

        /// <summary>
        /// The app sent to the background from the builder ends the builder session (offline
        /// minutes count from then) and saves the profile; out of the builder it moves nothing,
        /// and during a lesson (saving off) the profile is not written.
        /// </summary>
        [Fact]
        public void GoingToTheBackgroundFromTheBuilderEndsTheSessionAndSaves()
        {
            HeroesJobTests.Boot();
            UserManager user = UserManager.Instance;
            DateTime away = TimeUtil.Instance.Now().AddMinutes(-30);
            user.LastBuilderSessionDate = away;
            user.SavePlayerData();
            PlayerLoopRunner.Pause(true);
            Assert.Equal(away, user.LastBuilderSessionDate);

            GameBuilderManager.Instance.ResumePlaying();
            user.ModifyResource1(new CocDouble(7));
            CocDouble orbs = user.Resource1;
            PlayerLoopRunner.Pause(true);
            user.Init();
            Assert.InRange(user.GetOfflineMinutes(), 0, 0.1);
            Assert.Equal(orbs, user.Resource1);

            user.ActiveSave = false;
            user.ModifyResource1(new CocDouble(5));
            PlayerLoopRunner.Pause(true);
            user.Init();
            Assert.Equal(orbs, user.Resource1);
        }

        // ---- Troops ---------------------------------------------------------------------

        /// <summary>
        /// A touch on each building recruits a unit of its type for 2 orbs (ship level 1); the
        /// unproduce button gives one back with its refund; ten more units of A make the army
        /// stronger than stage 1's enemy and the gauge reads so.
        /// </summary>
        [Fact]
        public void TouchesOnTheBuildingsRecruitAndTheUnproduceButtonDismisses()
        {
            var commands = new[] { "touch 240 760", "wait 0.2", "touch 540 560", "wait 0.2", "touch 840 760", "wait 0.2", "show",
                "tap " + Canvas + "BuildingA/Unproduce", "wait 0.2", "show" }
                .Concat(Enumerable.Range(0, 10).SelectMany(i => new[] { "touch 240 760", "wait 0.2" })).Concat(new[] { "show" });

            string output = Play(SavePastTheTutorial(100), commands.ToArray());

            // The rate is the units over the ship's strength (30); one unit shows as two.
            Assert.Equal(new[] { "6%", "0%", "33%" }, HostPlay.Shown(output, Canvas + "BuildingA/Rate"));
            Assert.Equal(new[] { "6%", "6%", "6%" }, HostPlay.Shown(output, Canvas + "BuildingB/Rate"));
            Assert.Equal(new[] { "6%", "6%", "6%" }, HostPlay.Shown(output, Canvas + "BuildingC/Rate"));
            var orbs = ShownOrbs(output);
            AssertOrbs(100 - 3 * 2, orbs[0]);
            AssertOrbs(100 - 2 * 2, orbs[1]);
            AssertOrbs(100 - 12 * 2, orbs[2]);
            Assert.Equal(new[] { "Hard", "Very hard", "Easy" }, HostPlay.Shown(output, "SCR_BuilderHUD/Canvas/HUDRoot/Fight/Difficulty"));
        }

        /// <summary>
        /// A unit costs the building cost at the ship's level and fits while the army is under
        /// the ship's strength (30): the 31st touch adds nothing and says the ship is full; a
        /// touch with fewer orbs than the cost adds nothing and says there aren't enough orbs.
        /// </summary>
        [Fact]
        public void AUnitNeedsItsCostInOrbsAndRoomInTheShip()
        {
            string full = Play(SavePastTheTutorial(100, user => user.IncreaseUnit(GameBuilderManager.BuildingType.A, 29, 29)),
                "touch 540 560", "wait 0.2", "show", "touch 540 560", "wait 0.2", "show");

            Assert.Equal(new[] { "6%", "6%" }, HostPlay.Shown(full, Canvas + "BuildingB/Rate"));
            var orbs = ShownOrbs(full);
            AssertOrbs(98, orbs[0]);
            Assert.Equal(orbs[0], orbs[1]);
            Assert.Single(Regex.Matches(full, "NotificationElementText[^ ]*/Text \"The ship is full\""));

            string poor = Play(SavePastTheTutorial(1), "touch 540 560", "wait 0.2", "show");

            Assert.Equal(new[] { "0%" }, HostPlay.Shown(poor, Canvas + "BuildingB/Rate"));
            AssertOrbs(1, ShownOrbs(poor).Single());
            Assert.Single(Regex.Matches(poor, "NotificationElementText[^ ]*/Text \"Not enough orbs\""));
        }

        // ---- Upgrades and the ship ------------------------------------------------------

        /// <summary>
        /// The upgrades panel buys upgrade 1 at x1, then at x10 up to its evolve level (10),
        /// where the button turns to Evolve at the level's cost times the perk's factor (2);
        /// the evolve unlocks the first perk and the next x10 buy runs to level 20. Upgrade 1
        /// can't be bought with fewer orbs than its price; its info panel shows it and its perks.
        /// </summary>
        [Fact]
        public void UpgradesBuyLevelsAtTheMultiplierStopAtTheEvolveAndEvolve()
        {
            string output = Play(SavePastTheTutorial(300),
                "tap SCR_BuilderHUDMenu/Canvas/Buttons/Upgrades", "wait 2", "show",
                "tap " + Row + "Buy", "wait 0.2", "show",
                "tap SCR_BuilderPanelUpgrades/Upgrades/Panel/Multiplier", "tap " + Row + "Buy", "wait 0.2", "show",
                "tap " + Row + "Buy", "wait 0.2", "show");

            // Upgrade 1's row comes first in each `show`.
            var shows = Regex.Split(output, "\n== SCR_BuilderPanelUpgrades\n").Skip(1).ToList();
            string First(string show, string field) => Regex.Match(show, Regex.Escape(Row + field) + " \"(.*)\"").Groups[1].Value;
            Assert.Equal(new[] { "Level 0", "Level 1", "Level 10", "Level 10" }, shows.Select(x => First(x, "Level")));
            Assert.Equal(new[] { "10", "10", "39", "271" }, shows.Select(x => First(x, "Buy/Cost")));
            Assert.Equal(new[] { "", "", "Evolve", "" }, shows.Select(x => First(x, "Buy/Evolve")));
            Assert.Equal(new[] { "", "Level\\n10", "Level\\n10", "" }, shows.Select(x => First(x, "Perk0/Text")));
            Assert.Equal(new[] { "x1", "x1", "x10", "x10" }, HostPlay.Shown(output, "SCR_BuilderPanelUpgrades/Upgrades/Panel/Multiplier/Text"));
            var orbs = ShownOrbs(output);
            AssertOrbs(300 - 10, orbs[1]);
            // Levels 1 to 9 at 10 * 1.07^level: 128.2; the evolve: 10 * 1.07^10 * 2 = 39.3, less
            // a production batch (about 11 orbs at level 10) when one lands in between.
            Assert.InRange(orbs[1] - orbs[2], 126, 130);
            Assert.InRange(orbs[2] - orbs[3], 39 - 12, 40);

            // Unpaid: nothing bought. The info button opens the upgrade's panel.
            string poor = Play(SavePastTheTutorial(5), "tap SCR_BuilderHUDMenu/Canvas/Buttons/Upgrades", "wait 2",
                "tap " + Row + "Buy", "tap " + Row + "Info", "wait 0.5", "show");
            Assert.Equal("Level 0", First(poor, "Level"));
            AssertOrbs(5, ShownOrbs(poor).Single());
            const string Info = "SCR_BuilderPanelUpgrades/Upgrades/Panel/Info/";
            Assert.Equal(new[] { "Upgrade 1", "Level 0", "0/s" }, new[] { "Title", "Level", "Ratio" }.Select(f => HostPlay.Shown(poor, Info + f).Single()));
            // Perk texts by perk type: upgrade 1's first perk raises the orbs of every upgrade.
            Assert.Equal("+10% orbs of every upgrade", HostPlay.Shown(poor, Info + "Perk0/Description").Single());
            Assert.Equal(5, Enumerable.Range(0, 5).Count(i => HostPlay.Shown(poor, Info + "Perk" + i + "/Description").Single().StartsWith("+10% ")));
        }

        /// <summary>
        /// The ship panel levels the ship up for its cost when the player can pay: with 5 orbs
        /// the button does nothing; after five totem touches it levels the ship to 2, the disband
        /// popup refunds the units on board, the unit cost doubles and the next level waits for
        /// a later stage.
        /// </summary>
        [Fact]
        public void TheShipLevelsUpForItsCostAndDisbandsTheUnitsOnBoard()
        {
            const string Menu = "tap SCR_BuilderHUDMenu/Canvas/Buttons/Ship";
            string output = Play(SavePastTheTutorial(5, user => user.IncreaseUnit(GameBuilderManager.BuildingType.A, 2, 2)),
                new[] { Menu, "wait 2", "tap " + Ship + "Upgrade", "wait 1", "show", Menu, "wait 2" }.Concat(Repeat(Totem, 5))
                    .Concat(new[] { Menu, "wait 2", "tap " + Ship + "Upgrade", "wait 3", "show" }).ToArray());

            Assert.Equal(new[] { "1", "2" }, HostPlay.Shown(output, Ship + "Current/Level"));
            Assert.Equal(new[] { "2", "4" }, HostPlay.Shown(output, Ship + "Current/UnitCost"));
            Assert.Equal(new[] { "10" }, HostPlay.Shown(output, Ship + "Upgrade/Cost"));
            Assert.Equal(new[] { "Unlocks at stage 5" }, HostPlay.Shown(output, Ship + "Locked/Text"));
            Assert.Equal(new[] { "1", "2" }, HostPlay.Shown(output, Bar + "Ship/_shipLevelText"));
            Assert.Equal(new[] { "4" }, HostPlay.Shown(output, "SCR_Popups/Canvas/PopupDisband(Clone)/_resourceC1Text"));
            Assert.Equal(new[] { "6%", "0%" }, HostPlay.Shown(output, Canvas + "BuildingA/Rate"));
            var orbs = ShownOrbs(output);
            AssertOrbs(5, orbs[0]);
            AssertOrbs(5 + 5 - 10 + 2 * 2, orbs[1]);
        }
    }
}
