// Stand-in for Unity's AudioSource and AudioListener: playing state, clip and settings; no sound is made.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        bool _playing, _paused;
        float _startTime, _delay;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public int priority { get; set; } = 128;
        public float panStereo { get; set; }
        public float spatialBlend { get; set; }

        /// <summary>True from Play until Stop; a clip that does not loop ends after its length (when known).</summary>
        public bool isPlaying
        {
            get
            {
                if (!_playing || _paused) return false;
                float elapsed = (Time.unscaledTime - _startTime - _delay) * Mathf.Abs(pitch);
                if (!loop && clip != null && clip.length > 0f && elapsed >= clip.length) _playing = false;
                return _playing;
            }
        }

        public float time
        {
            get
            {
                if (!_playing) return 0f;
                float t = Mathf.Max(0f, (Time.unscaledTime - _startTime - _delay) * Mathf.Abs(pitch));
                return clip != null && clip.length > 0f ? (loop ? t % clip.length : Mathf.Min(t, clip.length)) : t;
            }
        }

        public void Play() => PlayDelayed(0f);

        public void PlayDelayed(float delay)
        {
            _playing = true;
            _paused = false;
            _startTime = Time.unscaledTime;
            _delay = delay;
        }

        public void Stop() { _playing = false; _paused = false; }

        public void Pause() { _paused = true; }

        /// <summary>
        /// UnPause keeps the old start time, so the span spent paused counts as played and time
        /// jumps ahead by it, whereas Unity resumes the clip from where Pause stopped it.
        /// </summary>
        public void UnPause() { _paused = false; }
    }

    public class AudioListener : Behaviour
    {
        /// <summary>Pauses all sound.</summary>
        public static bool pause { get; set; }

    }
}
