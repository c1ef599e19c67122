using TaldeNor.Audio;
using TaldeNor.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class FrameworkTests
    {
        /// <summary>
        /// A loaded sound plays at its own volume, follows the sound-effects setting (the settings
        /// popup's mute), leaves music alone, and a fade with stop ends it silent and stopped.
        /// </summary>
        [Fact]
        public void SoundsFollowTheVolumeSettingsAndFadeOut()
        {
            var audio = new GameObject("Audio").AddComponent<AudioManager>();
            AudioController tap = audio.LoadSoundFX("Audio/Taps/tap_house", true, 128, 0.7f);
            AudioController music = audio.LoadMusic("Audio/Music/builder_music", 128, 0.4f);

            audio.PlayAudio(tap, true);
            audio.PlayAudio(music, true);
            Assert.True(tap.AudioSource.isPlaying);
            Assert.Equal(0.7f, tap.AudioSource.volume, 3);

            audio.VolumeSoundFX = 0f;
            Assert.Equal(0f, tap.AudioSource.volume, 3);
            Assert.Equal(0.4f, music.AudioSource.volume, 3);
            audio.VolumeSoundFX = 1f;
            Assert.Equal(0.7f, tap.AudioSource.volume, 3);

            audio.StartFade(tap, 0f, 0.5f, true);
            PlayerLoopRunner.RunFrames(3);
            Assert.True(tap.AudioSource.volume > 0f && tap.AudioSource.volume < 0.7f);
            PlayerLoopRunner.RunSeconds(1f);
            Assert.Equal(0f, tap.AudioSource.volume, 3);
            Assert.False(tap.AudioSource.isPlaying);

            // A new play cancels a running fade.
            audio.StartFade(music, 0f, 0.5f, true);
            audio.PlayAudio(music, true);
            PlayerLoopRunner.RunSeconds(1f);
            Assert.True(music.AudioSource.isPlaying);
            Assert.Equal(0.4f, music.AudioSource.volume, 3);
        }

        /// <summary>
        /// A button's ControlInput raises its click for a pointer click; disabled, it raises
        /// nothing and its Selectable stops being interactable.
        /// </summary>
        [Fact]
        public void ControlInputClicksOnlyWhileEnabled()
        {
            var go = new GameObject("Button");
            var button = go.AddComponent<Button>();
            var control = go.AddComponent<ControlInput>();
            int clicks = 0;
            IControlInput clicked = null;
            control.OnInputClickEvent += (c, e) => { clicks++; clicked = c; };
            var click = new PointerEventData(null);

            ExecuteEvents.Execute(go, click, ExecuteEvents.pointerClickHandler);
            Assert.Equal(1, clicks);
            Assert.Same(go, clicked.GameObject);

            control.Enabled = false;
            Assert.False(button.interactable);
            ExecuteEvents.Execute(go, click, ExecuteEvents.pointerClickHandler);
            Assert.Equal(1, clicks);

            control.Enabled = true;
            Assert.True(button.interactable);
            ExecuteEvents.Execute(go, click, ExecuteEvents.pointerClickHandler);
            Assert.Equal(2, clicks);
        }
    }
}
