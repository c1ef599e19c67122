/*
 * Each test runs the host program as a child `dotnet` process, giving it a save folder and
 * newline-separated commands on standard input, then checks what it printed. `Launch` and
 * `LaunchWithLog` both go through `Run`; only `LaunchWithLog` keeps standard error, collected
 * under a lock and appended after the output. Tests that reuse one save folder across launches
 * depend on each child having written its save before it exits. One test edits the saved profile
 * in this process between two launches, through the `UserManager` singleton.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using ClashOfClickers.Managers;
using UnityEngine;
using Xunit;
using static ClashOfClickers.Documents.User;

namespace Game.Tests
{
    /// <summary>
    /// The start (host/) boots the game from its boot scene as a player launch does: each launch is the host program in
    /// a process of its own (a launch ends by destroying the whole world, and the game's singletons are process-wide),
    /// given a save folder and its commands on standard input.
    /// </summary>
    public class BootTests
    {
        const string TotemTap = "touch 540 1160";

        /// <summary>The tutorial's first lesson played: its message dismissed, then the totem tapped for the orbs it asks.</summary>
        internal static readonly string[] FirstLesson = new[] { "wait 10", "tap SCR_Tutorial/Canvas/ScreenMask", "wait 2" }
            .Concat(Enumerable.Repeat(TotemTap, 55)).Concat(new[] { "wait 2", "quit" }).ToArray();

        /// <summary>
        /// The GUID's "N" format gives 32 hex digits with no dashes, so every call returns a fresh
        /// path and tests never share a save; the folder is not created here.
        /// </summary>
        internal static string NewSaveFolder() => Path.Combine(Path.GetTempPath(), "boot-tests", Guid.NewGuid().ToString("N"));

        internal static string Launch(string save, params string[] commands) => Run(save, commands, null);

        /// <summary>What the launch printed, then its standard error (the store's and the SDKs' lines).</summary>
        internal static string LaunchWithLog(string save, params string[] commands)
        {
            var log = new System.Text.StringBuilder();
            var output = Run(save, commands, log);
            // The lock waits out any error-line handler still appending on another thread.
            lock (log) return output + log;
        }

        static string Run(string save, string[] commands, System.Text.StringBuilder log)
        {
            // The host assembly's path is run through `dotnet`, with the save folder passed as
            // "--save".
            var host = typeof(Host.Boot).Assembly.Location;
            var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
            foreach (var arg in new[] { host, "--save", save }) start.ArgumentList.Add(arg);
            using (var process = Process.Start(start))
            {
                // The handler is attached before BeginErrorReadLine so no line is missed; when log
                // is null, standard error is still read and its lines dropped.
                process.ErrorDataReceived += (sender, e) => { if (log != null) lock (log) log.AppendLine(e.Data); };
                process.BeginErrorReadLine();
                process.StandardInput.Write(string.Join("\n", commands) + "\n");
                // Closing input marks the end of the commands.
                process.StandardInput.Close();
                // Output is read to the end before waiting, so a child filling its output pipe
                // cannot block the wait.
                var output = process.StandardOutput.ReadToEnd();
                // The first wait times out after two minutes; the second, without a timeout, also
                // waits for the asynchronous error reads to finish, so the log is complete.
                Assert.True(process.WaitForExit(120000));
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
                return output;
            }
        }

        [Fact]
        public void ANewSaveBootsToTheBuilderWithItsHudAndTheTutorialsFirstLesson()
        {
            var output = Launch(NewSaveFolder(), "wait 10", "tap Nowhere/Button", "show", "quit");

            Assert.Contains("(Loading.OnAllLoaded: the game is loaded)", output);
            // A tap on a path that does not exist is reported in the output, and the launch
            // carries on.
            Assert.Contains("tap: nothing to tap at Nowhere/Button", output);
            Assert.Contains("== SCR_Builder\n", output);
            Assert.Contains("SCR_BuilderHUDFreemiumBar/Canvas/Resources/Orbs/_orbsText \"0\"", output);
            Assert.Contains("SCR_BuilderHUDFreemiumBar/Canvas/Resources/Gold/_goldText \"0\"", output);
            Assert.Contains("SCR_BuilderHUDFreemiumBar/Canvas/Resources/Gems/_gemsText \"0\"", output);
            Assert.DoesNotContain("_moreGoldControlInput", output);
            Assert.Contains("SCR_Tutorial/Canvas/MissionPanel/Name \"Collect orbs\"", output);
            Assert.Contains("SCR_Tutorial/Canvas/Message/Text \"Welcome, chief! Tap the totem to collect orbs.\"", output);
        }

        [Fact]
        public void ASecondLaunchOnTheSameSaveGoesOnFromWhatTheFirstSaved()
        {
            var save = NewSaveFolder();
            Assert.Contains("(Loading.OnAllLoaded", Launch(save, FirstLesson));

            // This second launch uses the same folder, so it starts from the first launch's save.
            var output = Launch(save, "wait 10", "show", "quit");

            Assert.Contains("(Loading.OnAllLoaded", output);
            Assert.DoesNotContain("\"Collect orbs\"", output);
            Assert.Contains("SCR_Tutorial/Canvas/MissionPanel/Progress \"0/10\"", output);
            Assert.DoesNotContain("Orbs/_orbsText \"0\"", output);
        }

        [Fact]
        public void ASavePastTheTutorialBootsToTheBuilderWithEveryMenuUnlocked()
        {
            var save = NewSaveFolder();
            Launch(save, FirstLesson);
            // The player finishes the tutorial: the saved profile says so.
            Application.persistentDataPath = save;
            // The singleton is reused if another test has already created it in this process.
            var user = UserManager.Instance ?? new GameObject("Managers").AddComponent<UserManager>();
            user.Init();
            user.CurrentTutorial = TutorialState.DONE;
            user.SavePlayerData(true);

            var output = Launch(save, "wait 10", "show", "quit");

            Assert.Contains("(Loading.OnAllLoaded", output);
            Assert.Contains("== SCR_Builder\n", output);
            Assert.DoesNotContain("== SCR_Tutorial", output);
            Assert.Contains("SCR_BuilderHUDFreemiumBar/Canvas/Resources/Gold/_moreGoldControlInput [tap]", output);
            Assert.Contains("SCR_BuilderHUDFreemiumBar/Canvas/Settings/_settingsControlInput [tap]", output);
        }
    }
}
