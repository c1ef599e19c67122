using UnityEngine;

namespace TaldeNor.Audio
{
	/// <summary>
	/// One loaded sound: the AudioSource that plays it, the clip's own volume and pitch, and whether
	/// it follows the music or the sound effects volume. Made by AudioManager.LoadSoundFX/LoadMusic.
	/// </summary>
	public class AudioController
	{
		private readonly AudioSource _audioSource;
		private readonly float _volume;
		private readonly float _pitch;
		private readonly bool _isMusic;

		public AudioController(AudioSource audioSource, float volume, float pitch, bool isMusic)
		{
			_audioSource = audioSource;
			_volume = volume;
			_pitch = pitch;
			_isMusic = isMusic;
			PlayVolume = 1.0f;
		}

		public AudioSource AudioSource { get { return _audioSource; } }

		/// <summary>
		/// The clip's own volume, given at load time.
		/// </summary>
		public float Volume { get { return _volume; } }

		public float Pitch { get { return _pitch; } }

		public bool IsMusic { get { return _isMusic; } }

		/// <summary>
		/// The volume of the current play (0..1), which a fade moves.
		/// </summary>
		public float PlayVolume { get; set; }

		/// <summary>
		/// Raised by each play, stop and fade, so a running fade knows it was superseded.
		/// </summary>
		public int FadeId { get; set; }
	}
}
