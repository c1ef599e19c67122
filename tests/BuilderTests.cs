using System;
using System.Collections.Generic;
using System.IO;
using ClashOfClickers;
using ClashOfClickers.Managers;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The totem's combo on the builder: taps on the TapZone (raycast from the camera as the
    /// builder screen does each frame) count toward the "Combo - Totem" steps of the economy data
    /// (level 0: 10 taps within 1.5 s, level 1: 15 within 1.2 s, level 2 the last).
    /// </summary>
    [Collection("BootData")]
    public class BuilderTests
    {
        static Camera s_camera;

        static void Boot()
        {
            TestWorld.LoadEconomy("builder-tests");
            if (GameBuilderManager.Instance == null)
            {
                new GameObject("Builder").AddComponent<GameBuilderManager>().Init();
            }
            UserManager.Instance.Init();
            TestWorld.InitAfterData();
            if (InputManager.Instance == null)
            {
                new GameObject("Input").AddComponent<InputManager>();
            }
            if (s_camera == null)
            {
                s_camera = new GameObject("BuilderCamera").AddComponent<Camera>();
                s_camera.transform.position = new Vector3(0f, 0f, -10f);
                var totem = new GameObject("TapZone") { tag = "TapZone" };
                totem.AddComponent<BoxCollider>().size = new Vector3(4f, 4f, 1f);
            }
            GameBuilderManager.Instance.ComboTotemManager.Init();
        }

        /// <summary>
        /// One builder frame while playing: input first, then the game update.
        /// </summary>
        static void PlayFrames(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                PlayerLoopRunner.RunFrame();
                InputManager.Instance.GetInputRaycast(s_camera);
                GameBuilderManager.Instance.UpdatePlaying(Time.deltaTime);
            }
        }

        /// <summary>
        /// Taps on the totem, one every framesApart frames (a finger goes down on the next frame).
        /// </summary>
        static void TapTotem(int taps, int framesApart = 2)
        {
            for (int i = 0; i < taps; i++)
            {
                Input.Tap(new Vector2(Screen.width / 2f, Screen.height / 2f));
                PlayFrames(framesApart);
            }
        }

        [Fact]
        public void TapsWithinTheStepTimeRaiseTheComboAndItsOrbMultiplierAndAMissedStepLowersIt()
        {
            Boot();
            ComboManager combo = GameBuilderManager.Instance.ComboTotemManager;
            var ups = new List<int>();
            var downs = new List<int>();
            ComboManager.ComboLevelEventHandler onUp = level => ups.Add(level);
            ComboManager.ComboLevelEventHandler onDown = level => downs.Add(level);
            combo.OnComboLevelUp += onUp;
            combo.OnComboLevelDown += onDown;
            try
            {
                CocDouble orbsAtLevel0 = GameBuilderManager.Instance.GenerateResourceTap();

                TapTotem(9);
                Assert.Equal(0, combo.ComboLv);
                TapTotem(1);
                Assert.Equal(1, combo.ComboLv);
                Assert.Equal(new[] { 1 }, ups);

                // The tap's orbs grow with the level's multiplier (1.5 at level 1).
                CocDouble orbsAtLevel1 = GameBuilderManager.Instance.GenerateResourceTap();
                Assert.True(orbsAtLevel0 > 0.0);
                Assert.Equal(orbsAtLevel0 * 1.5, orbsAtLevel1);

                TapTotem(15, 1);
                Assert.Equal(2, combo.ComboLv);
                Assert.True(combo.LastCombo());

                // At the last level a completed step keeps the level.
                TapTotem(20, 1);
                Assert.Equal(2, combo.ComboLv);
                Assert.Equal(new[] { 1, 2 }, ups);

                // No tap for longer than the step time (1 s at level 2): down one level, and again
                // after level 1's 1.2 s.
                PlayFrames(33);
                Assert.Equal(1, combo.ComboLv);
                PlayFrames(37);
                Assert.Equal(0, combo.ComboLv);
                Assert.Equal(new[] { 1, 0 }, downs);

                // Ten taps spread over more than level 0's 1.5 s raise nothing.
                TapTotem(10, 6);
                Assert.Equal(0, combo.ComboLv);

                TapTotem(10);
                Assert.Equal(1, combo.ComboLv);
                combo.CancelCombo();
                Assert.Equal(0, combo.ComboLv);
                Assert.Equal(new[] { 1, 0, 0 }, downs);
            }
            finally
            {
                combo.OnComboLevelUp -= onUp;
                combo.OnComboLevelDown -= onDown;
            }
        }
    }
}
