/*
 * Tests the settings popup, the languages popup, the quit question and the rating questions in two
 * ways. Some run in this process: they boot with the popups screen, click through EventSystem and
 * read UserManager, AudioManager and I2's LocalizationManager directly. Others launch the game on
 * a save with a script of commands and assert on its printed output. That output is cut into
 * segments at the "tap Step/N" markers by HostPlay.Steps. The rating tests change the saved
 * profile between sessions through MetaJobBoot.Profile. The language test puts I2's static
 * language and event back in a finally block so later tests in the process start in English.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClashOfClickers;
using ClashOfClickers.Documents;
using ClashOfClickers.Managers;
using ClashOfClickers.UI;
using TaldeNor.Audio;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The settings popup (sound, music, notifications, social pages, mail), the languages popup, the
    /// quit question and the rating questions asked by RateManager.
    /// </summary>
    [Collection("BootData")]
    public class SettingsJobTests
    {
        /// <summary>
        /// The user singleton, read back after each tap.
        /// </summary>
        static UserManager User => UserManager.Instance;

        /// <summary>The popups screen shown, with the HUD a language change updates loaded.</summary>
        static void BootWithPopups()
        {
            // Screens are loaded only when the popups screen is not already visible, so repeated
            // boots in one process reuse them; the HUD is loaded because a language change redraws
            // its difficulty text.
            MetaJobBoot.Boot();
            if (!CocScreenManager.Instance.IsScreenVisible<PopupsScreenController>())
            {
                bool loaded = false;
                CocScreenManager.Instance.LoadAndShowScreenPrefabAsync<PopupsScreenController>(new TaldeNor.UI.ScreenManager.ShowParameters(75), null, false);
                CocScreenManager.Instance.LoadScreenPrefabAsync<BuilderHUDScreenController>(() => loaded = true);
                // Waits up to 5 seconds for both the HUD load callback and the visible popups
                // screen.
                PlayerLoopRunner.RunUntil(() => loaded && CocScreenManager.Instance.IsScreenVisible<PopupsScreenController>(), 5f);
            }
        }

        static void Tap(string popup, string button)
        {
            // Instantiated prefabs carry the "(Clone)" suffix in their path; the button name is
            // the assert message so a failed click names its button, and the extra frame lets the
            // click's handlers run.
            Assert.True(EventSystem.Click("SCR_Popups/Canvas/" + popup + "(Clone)/" + button), button);
            PlayerLoopRunner.RunFrame();
        }

        [Fact]
        public void TheSettingsSwitchSoundMusicAndNotifications()
        {
            BootWithPopups();
            var audio = AudioManager.Instance;
            // Both volumes start at 1 so that switching off must give 0 and switching back on must
            // restore 1.
            audio.VolumeSoundFX = 1f;
            audio.VolumeMusic = 1f;
            PopupsScreenController.GetAndShowPopup(PopupsScreenController.SettingsPopup);

            Tap("PopupSettings", "Sound");
            Tap("PopupSettings", "Music");
            Tap("PopupSettings", "Notifications");
            Assert.False(User.SoundOn);
            Assert.False(User.MusicOn);
            Assert.False(User.NotificationOn);
            Assert.Equal(0f, audio.VolumeSoundFX);
            Assert.Equal(0f, audio.VolumeMusic);
            // GameObject.Find returns only active objects, so the Music/Off marker is shown while
            // music is off and Sound/Off is hidden again after sound is switched back on.
            Assert.NotNull(GameObject.Find("SCR_Popups/Canvas/PopupSettings(Clone)/Music/Off"));
            Tap("PopupSettings", "Sound");
            Assert.True(User.SoundOn);
            Assert.Equal(1f, audio.VolumeSoundFX);
            Assert.Null(GameObject.Find("SCR_Popups/Canvas/PopupSettings(Clone)/Sound/Off"));
            Tap("PopupSettings", "Close");
        }

        [Fact]
        public void ScriptsSwitchMusicAndSoundKeptAcrossARestartChangeTheLanguageOpenTheLinksAndTheBackKeyAsksToQuit()
        {
            // Some units recruited: a fight needs them.
            var save = HostPlay.SavePastTheTutorial(gems: 0, stage: 3, user => user.IncreaseUnit(GameBuilderManager.BuildingType.A, 10, 1));
            // Path prefix of the settings popup's buttons, used in both launches.
            const string Settings = "SCR_Popups/Canvas/PopupSettings(Clone)/";
            const string OpenSettings = "tap SCR_BuilderHUDFreemiumBar/Canvas/Settings/_settingsControlInput";
            const string Difficulty = "SCR_BuilderHUD/Canvas/HUDRoot/Fight/Difficulty";

            // The back key closes the offer popup, then asks to quit; "no" goes on. Music and sound off, the
            // links, the mail, Spanish; then a fight, which saves the profile as the game does before a battle.
            var first = HostPlay.Steps(HostPlay.Launch(save, "wait 10", "back", "wait 1", "back", "wait 1", "show", "tap Step/1",
                "tap SCR_Popups/Canvas/PopupCloseGame(Clone)/No", "wait 1", OpenSettings, "wait 2",
                "tap " + Settings + "Music", "tap " + Settings + "Sound", "show", "tap Step/2",
                "tap " + Settings + "Facebook", "tap " + Settings + "Twitter", "tap " + Settings + "GooglePlus", "tap " + Settings + "RateUs", "tap " + Settings + "Mail",
                "tap " + Settings + "Language", "wait 2", "tap SCR_Popups/Canvas/PopupLanguages(Clone)/Spanish", "wait 2",
                "tap SCR_Popups/Canvas/PopupLanguages(Clone)/Close", "wait 1", "back", "wait 1", "show", "tap Step/3",
                "tap SCR_BuilderHUD/Canvas/HUDRoot/Fight", "wait 2", "tap SCR_BuilderHUD/Canvas/HUDRoot/Fight", "wait 4"));
            // A show lists the tappable buttons with "[tap]", so the quit question's No is on
            // screen and the offer popup is already closed by the first back.
            Assert.Contains("SCR_Popups/Canvas/PopupCloseGame(Clone)/No [tap]", first[0]);
            Assert.DoesNotContain("PopupSpecialOffer", first[0]);
            Assert.Contains(Settings + "Music/Off/Label \"off\"", first[1]);
            Assert.Contains(Settings + "Sound/Off/Label \"off\"", first[1]);
            Assert.Contains("== Audio music=1 sound=1", first[0]);
            Assert.Contains("== Audio music=0 sound=0", first[1]);
            // Shown collects the difficulty label in show order: the English one from the first
            // show, then the Spanish one after the language change; first[1] is left out.
            Assert.Equal(new[] { "Very hard", "Muy difícil" }, HostPlay.Shown(first[0] + first[2], Difficulty));
            Assert.DoesNotContain("PopupSettings", first[2]);
            // The OpenURL and mail lines come from standard error, which Launch puts after all
            // printed output, so they land in the last segment.
            var log = first[3];
            Assert.Contains("Application.OpenURL: https://www.facebook.com/ExampleStudioGames", log);
            Assert.Contains("Application.OpenURL: https://twitter.com/examplestudio", log);
            Assert.Contains("Application.OpenURL: https://plus.google.com/+ExampleStudioGames/posts", log);
            Assert.Contains("Application.OpenURL: https://play.google.com/store/apps/details?id=" + Application.identifier, log);
            Assert.Contains("[Android mail] to support@studio.example: Support v" + Application.version, log);

            // Launched again: still off, still in Spanish; switched on. Back twice closes the settings and asks to
            // quit, and "yes" ends the run before its last show.
            var second = HostPlay.Steps(HostPlay.Launch(save, "wait 10", "back", "wait 1", OpenSettings, "wait 2", "show", "tap Step/1",
                "tap " + Settings + "Music", "tap " + Settings + "Sound", "show", "tap Step/2",
                "back", "wait 1", "back", "wait 1", "tap SCR_Popups/Canvas/PopupCloseGame(Clone)/Yes", "wait 1", "show"));
            Assert.Contains(Settings + "Music/Off/Label \"off\"", second[0]);
            Assert.Contains(Settings + "Sound/Off/Label \"off\"", second[0]);
            Assert.Equal("Muy difícil", HostPlay.Shown(second[0], Difficulty).Single());
            Assert.Contains("== Audio music=0 sound=0", second[0]);
            Assert.DoesNotContain("/Off/Label", second[1]);
            Assert.Contains("== Audio music=1 sound=1", second[1]);
            Assert.DoesNotContain("== SCR_", second[2]);
        }

        /// <summary>
        /// The gems widget goes to the shop, closing all popups when none is open; back in the builder,
        /// closing the languages popup leaves the settings popup under it open.
        /// </summary>
        [Fact]
        public void AfterTheShopClosingTheLanguagesKeepsTheSettingsOpen()
        {
            var save = HostPlay.SavePastTheTutorial(gems: 0, stage: 3);
            // The shop opened from the gems widget, then back; steps[0] holds the only show, taken
            // after the languages popup is closed.
            var steps = HostPlay.Steps(HostPlay.Launch(save, "wait 10", "back", "wait 1",
                "tap SCR_BuilderHUDFreemiumBar/Canvas/Resources/Gems/_moreGemsControlInput", "wait 3", "back", "wait 2",
                "tap SCR_BuilderHUDFreemiumBar/Canvas/Settings/_settingsControlInput", "wait 2",
                "tap SCR_Popups/Canvas/PopupSettings(Clone)/Language", "wait 2",
                "tap SCR_Popups/Canvas/PopupLanguages(Clone)/Close", "wait 2", "show", "tap Step/1"));
            Assert.DoesNotContain("PopupLanguages", steps[0]);
            Assert.Contains("SCR_Popups/Canvas/PopupSettings(Clone)/Close [tap]", steps[0]);
        }

        [Fact]
        public void AChosenLanguageIsKeptAndTheTextsAreDrawnInIt()
        {
            BootWithPopups();
            // Start from English so the first tap is a real change.
            I2.Loc.LocalizationManager.CurrentLanguage = "English";
            int redrawn = 0;
            I2.Loc.LocalizationManager.OnLocalizeCallback onLocalize = () => redrawn++;
            I2.Loc.LocalizationManager.OnLocalizeEvent += onLocalize;
            // The finally block removes the counter and restores English even when an assert
            // fails.
            try
            {
                PopupsScreenController.GetAndShowPopup(PopupsScreenController.LanguagesPopup);
                Assert.Equal(Languages.English, User.Language);

                Tap("PopupLanguages", "Spanish");
                Assert.Equal(Languages.Spanish, User.Language);
                Assert.Equal("Spanish", I2.Loc.LocalizationManager.CurrentLanguage);
                // One localize event per language change; it is 2 after switching back.
                Assert.Equal(1, redrawn);
                Assert.Equal("Sigue jugando", TextsInGameData.Instance.KEEP_PLAYING);
                var hud = (BuilderHUDScreenView)BuilderHUDScreenController.ScreenController.View;
                // Any of the four labels is accepted because the level shown depends on the
                // profile's stage.
                Assert.Contains(hud.FightButtonDifficultyText.text, new[] { "Fácil", "Normal", "Difícil", "Muy difícil" });
                // I2 keeps the choice for the next start.
                Assert.Equal("Spanish", PlayerPrefs.GetString("I2 Language"));

                Tap("PopupLanguages", "English");
                Assert.Equal(2, redrawn);
                Assert.Contains(hud.FightButtonDifficultyText.text, new[] { "Easy", "Normal", "Hard", "Very hard" });
                Tap("PopupLanguages", "Close");
            }
            finally
            {
                I2.Loc.LocalizationManager.OnLocalizeEvent -= onLocalize;
                I2.Loc.LocalizationManager.CurrentLanguage = "English";
            }
        }

        // ---- The rating, through the host (the HUD shown, its screen transitions) ----

        /// <summary>A session: the rating is asked once the builder has been calm a moment.</summary>
        static string Session(string save, params string[] answers)
        {
            // The offer popup is closed and the builder left idle before the show, so the rating
            // question has time to appear; the answers are tapped after that show and the final
            // wait lets the last one be handled.
            var lines = new List<string> { "wait 5", "tap SCR_Popups/Canvas/PopupSpecialOffer(Clone)/_closeControlInput", "wait 2", "pause 400", "wait 2", "show" };
            lines.AddRange(answers);
            lines.Add("wait 2");
            // One launch of the game on this save running these commands.
            return MetaJobBoot.Play(save, lines.ToArray());
        }

        [Fact]
        public void TheRatingIsAskedAfterItsDelaysAndTheAnswerIsKeptUntilTheNextDelay()
        {
            // A fresh folder per run, so no profile is shared with other tests.
            string save = Path.Combine(Path.GetTempPath(), "meta-job-tests", Guid.NewGuid().ToString("N"));
            MetaJobBoot.Profile(save, user =>
            {
                // The stage is set to the minimum rating stage and the first play to three days
                // ago, so the first session already asks.
                user.SetStage(EconomyManager.GlobalParameters.RateMinimumStage);
                user.FirstPlayDate = DateTime.Now.AddDays(-3);
            });

            // Enjoying? No. Mail us? Yes: the mail is written and the question postponed.
            string first = Session(save, "tap SCR_Popups/Canvas/PopupEnjoying(Clone)/No", "tap SCR_Popups/Canvas/PopupMail(Clone)/Yes");
            // The Enjoying popup's Yes listed as tappable shows the question was asked in this
            // session.
            Assert.Contains("SCR_Popups/Canvas/PopupEnjoying(Clone)/Yes [tap]", first);
            Assert.Contains("[Android mail] to support@studio.example", first);
            DateTime asked = DateTime.MinValue;
            MetaJobBoot.Profile(save, user =>
            {
                Assert.True(user.RatePostponed);
                Assert.False(user.RateCompleted);
                Assert.Equal(1, user.NumberTimesPopUpRateShown);
                // No_Yes is the No-to-enjoying, Yes-to-mail answer pair, counted once.
                Assert.Equal(1, user.GetRateComboSolutionTimes(ClashOfClickers.Documents.User.RateComboSolution.No_Yes));
                asked = user.PopUpRateLastShown;
            });
            // The last-asked time was written during the session just run.
            Assert.True(DateTime.Now - asked < TimeSpan.FromMinutes(5));

            // Not asked again before its delay.
            Assert.DoesNotContain("PopupEnjoying", Session(save));

            // After it: Enjoying? Yes. Rate us? Yes: the store page, and never asked again.
            MetaJobBoot.Profile(save, user => user.PopUpRateLastShown = DateTime.Now.AddSeconds(-EconomyManager.GlobalParameters.RateSecondsAfterFirstDayPopUpShown - 60));
            // PopUpRateLastShown was backdated by the after-first-day delay plus 60 seconds, so
            // this session is past the delay and asks again.
            string third = Session(save, "tap SCR_Popups/Canvas/PopupEnjoying(Clone)/Yes", "tap SCR_Popups/Canvas/PopupRate(Clone)/Yes");
            Assert.Contains("Application.OpenURL: https://play.google.com/store/apps/details?id=", third);
            MetaJobBoot.Profile(save, user => Assert.True(user.RateCompleted));
            // Even ten days later the question is not asked, because RateCompleted is set.
            MetaJobBoot.Profile(save, user => user.PopUpRateLastShown = DateTime.Now.AddDays(-10));
            Assert.DoesNotContain("PopupEnjoying", Session(save));
        }
    }
}
