using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TaldeNor.DesignPatterns;

namespace TaldeNor.Audio
{
	/// <summary>
	/// Loads clips from Resources into AudioControllers (one AudioSource each on this object) and
	/// plays, stops and fades them. A source plays at clip volume x play volume x the music or
	/// sound effects volume.
	/// </summary>
	public class AudioManager : Singleton<AudioManager>
	{
		#region Attributes

		private readonly List<AudioController> _controllers = new List<AudioController>();
		private float _volumeSoundFX = 1.0f;
		private float _volumeMusic = 1.0f;

		#endregion

		#region Properties

		public float VolumeSoundFX
		{
			get { return _volumeSoundFX; }
			set
			{
				_volumeSoundFX = value;
				ApplyAllVolumes();
			}
		}

		public float VolumeMusic
		{
			get { return _volumeMusic; }
			set
			{
				_volumeMusic = value;
				ApplyAllVolumes();
			}
		}

		#endregion

		#region Loading

		/// <summary>
		/// A sound effect; is2D keeps it flat (no 3D position), a lower priority number is kept
		/// first when voices run short, pan runs from -1 (left) to 1 (right).
		/// </summary>
		public AudioController LoadSoundFX(string path, bool is2D, int priority, float volume = 1.0f, float pitch = 1.0f, float pan = 0.0f)
		{
			AudioSource audioSource = CreateSource(path, priority, pitch);
			audioSource.spatialBlend = is2D ? 0.0f : 1.0f;
			audioSource.panStereo = pan;
			return AddController(new AudioController(audioSource, volume, pitch, false));
		}

		public AudioController LoadMusic(string path, int priority, float volume = 1.0f)
		{
			AudioSource audioSource = CreateSource(path, priority, 1.0f);
			return AddController(new AudioController(audioSource, volume, 1.0f, true));
		}

		#endregion

		#region Playing

		/// <summary>
		/// Plays (or restarts) the sound on its own source after delay seconds; with a fade
		/// duration it starts silent and rises to the volume.
		/// </summary>
		public void PlayAudio(AudioController audioController, bool loop = false, float volume = 1.0f, float delay = 0.0f, float fadeDuration = 0.0f)
		{
			AudioSource audioSource = audioController.AudioSource;
			audioController.FadeId++;
			audioController.PlayVolume = fadeDuration > 0.0f ? 0.0f : volume;
			audioSource.loop = loop;
			ApplyVolume(audioController);

			if (delay > 0.0f)
			{
				audioSource.PlayDelayed(delay);
			}
			else
			{
				audioSource.Play();
			}

			if (fadeDuration > 0.0f)
			{
				StartFade(audioController, volume, fadeDuration);
			}
		}

		/// <summary>
		/// Plays the sound once on a new source of its own, so it can overlap itself; the source
		/// is destroyed when the clip ends.
		/// </summary>
		public void PlayAudioNewInstance(AudioController audioController, float volume = 1.0f, float delayInSeconds = 0.0f, float pitch = 1.0f)
		{
			AudioSource original = audioController.AudioSource;
			GameObject instance = new GameObject(original.clip != null ? original.clip.name : "AudioInstance");
			instance.transform.SetParent(transform);

			AudioSource audioSource = instance.AddComponent<AudioSource>();
			audioSource.clip = original.clip;
			audioSource.priority = original.priority;
			audioSource.spatialBlend = original.spatialBlend;
			audioSource.panStereo = original.panStereo;
			audioSource.pitch = audioController.Pitch * pitch;
			audioSource.volume = audioController.Volume * volume * CategoryVolume(audioController);
			audioSource.PlayDelayed(delayInSeconds);

			float clipLength = audioSource.clip != null ? audioSource.clip.length : 0.0f;
			Destroy(instance, delayInSeconds + clipLength / Mathf.Max(Mathf.Abs(audioSource.pitch), 0.01f));
		}

		public void StopAudio(AudioController audioController)
		{
			audioController.FadeId++;
			audioController.AudioSource.Stop();
		}

		/// <summary>
		/// Moves the play volume to targetVolume over seconds (real time); with stopAtEnd the
		/// sound stops once there. A later play, stop or fade of the same sound ends this fade.
		/// </summary>
		public void StartFade(AudioController audioController, float targetVolume, float seconds = 1.0f, bool stopAtEnd = false)
		{
			audioController.FadeId++;
			StartCoroutine(Fade(audioController, audioController.FadeId, targetVolume, seconds, stopAtEnd));
		}

		#endregion

		#region Private methods

		private AudioSource CreateSource(string path, int priority, float pitch)
		{
			AudioSource audioSource = gameObject.AddComponent<AudioSource>();
			audioSource.playOnAwake = false;
			audioSource.clip = Resources.Load<AudioClip>(path);
			audioSource.priority = priority;
			audioSource.pitch = pitch;
			return audioSource;
		}

		private AudioController AddController(AudioController audioController)
		{
			_controllers.Add(audioController);
			ApplyVolume(audioController);
			return audioController;
		}

		private IEnumerator Fade(AudioController audioController, int fadeId, float targetVolume, float seconds, bool stopAtEnd)
		{
			float startVolume = audioController.PlayVolume;
			float time = 0.0f;

			while (time < seconds)
			{
				yield return null;

				if (audioController.FadeId != fadeId)
				{
					yield break;
				}

				time += Time.unscaledDeltaTime;
				audioController.PlayVolume = Mathf.Lerp(startVolume, targetVolume, time / seconds);
				ApplyVolume(audioController);
			}

			audioController.PlayVolume = targetVolume;
			ApplyVolume(audioController);

			if (stopAtEnd)
			{
				audioController.AudioSource.Stop();
			}
		}

		private float CategoryVolume(AudioController audioController)
		{
			return audioController.IsMusic ? _volumeMusic : _volumeSoundFX;
		}

		private void ApplyVolume(AudioController audioController)
		{
			audioController.AudioSource.volume = audioController.Volume * audioController.PlayVolume * CategoryVolume(audioController);
		}

		private void ApplyAllVolumes()
		{
			for (int i = 0; i < _controllers.Count; ++i)
			{
				ApplyVolume(_controllers[i]);
			}
		}

		#endregion
	}
}
