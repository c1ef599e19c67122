// Stand-in for Unity's Animator and the legacy Animation: they keep their parameters, triggers and playing state;
// no pose is sampled.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal int m_Name;
        internal float m_NormalizedTime;
        internal float m_Length;

        public int shortNameHash => m_Name;
        public int fullPathHash => m_Name;
        public float normalizedTime => m_NormalizedTime;
        public float length => m_Length;
        public bool IsName(string name) => Animator.StringToHash(name) == m_Name;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, bool> _bools = new Dictionary<int, bool>();
        readonly Dictionary<int, int> _ints = new Dictionary<int, int>();
        readonly Dictionary<int, float> _floats = new Dictionary<int, float>();
        readonly HashSet<int> _triggers = new HashSet<int>();
        readonly Dictionary<int, AnimatorStateInfo> _states = new Dictionary<int, AnimatorStateInfo>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;

        /// <summary>A parameter or state name's number: its CRC-32, as Unity makes it.</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return (int)~crc;
        }

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id) => _triggers.Add(id);
        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
        public void ResetTrigger(int id) => _triggers.Remove(id);
        /// <summary>Whether a trigger has been set and not reset (nothing consumes it here).</summary>
        public bool IsTriggerSet(string name) => _triggers.Contains(StringToHash(name));

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => _bools[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) { bool v; return _bools.TryGetValue(id, out v) && v; }

        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);
        public void SetInteger(int id, int value) => _ints[id] = value;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) { int v; return _ints.TryGetValue(id, out v) ? v : 0; }

        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
        public void SetFloat(int id, float value) => _floats[id] = value;
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) { float v; return _floats.TryGetValue(id, out v) ? v : 0f; }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(StringToHash(stateName), layer, normalizedTime);

        /// <summary>Makes a state the current one of a layer.</summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            _states[layer < 0 ? 0 : layer] = new AnimatorStateInfo { m_Name = stateNameHash, m_NormalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime };
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo info;
            return _states.TryGetValue(layerIndex, out info) ? info : default(AnimatorStateInfo);
        }
    }

    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public class AnimationState
    {
        internal float startTime;
        internal bool playing;

        public string name { get; internal set; }
        public AnimationClip clip { get; internal set; }
        public float speed { get; set; } = 1f;
        public bool enabled { get; set; }
        public float weight { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public float length => clip != null ? clip.length : 0f;

        public float time
        {
            get { return playing ? (Time.time - startTime) * speed : 0f; }
            set { startTime = Time.time - (speed != 0f ? value / speed : 0f); }
        }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }
    }

    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();

        /// <summary>The default clip, played by Play().</summary>
        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }

        public AnimationState this[string name] { get { AnimationState s; return _states.TryGetValue(name, out s) ? s : null; } }

        public void AddClip(AnimationClip clip, string newName)
        {
            _states[newName] = new AnimationState { name = newName, clip = clip, wrapMode = clip != null ? clip.wrapMode : WrapMode.Default };
        }

        public AnimationClip GetClip(string name) => this[name]?.clip;

        AnimationState DefaultState()
        {
            if (clip == null) return null;
            var name = clip.name;
            if (!_states.ContainsKey(name)) AddClip(clip, name);
            return _states[name];
        }

        // A clip that does not loop ends once its length has run (when its length is known).
        bool Running(AnimationState s)
        {
            if (!s.playing) return false;
            var wrap = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode;
            if (wrap != WrapMode.Loop && wrap != WrapMode.PingPong && wrap != WrapMode.ClampForever && s.length > 0f && s.time >= s.length)
                s.playing = s.enabled = false;
            return s.playing;
        }

        public bool isPlaying { get { foreach (var s in _states.Values) if (Running(s)) return true; return false; } }

        public bool IsPlaying(string name) { var s = this[name]; return s != null && Running(s); }

        public bool Play() => Play(PlayMode.StopSameLayer);

        public bool Play(PlayMode mode) { var s = DefaultState(); return s != null && Play(s.name, mode); }

        public bool Play(string animation) => Play(animation, PlayMode.StopSameLayer);

        /// <summary>Starts a clip from its beginning, stopping the others.</summary>
        public bool Play(string animation, PlayMode mode)
        {
            if (clip != null && clip.name == animation) DefaultState();
            var s = this[animation];
            if (s == null) return false;
            foreach (var other in _states.Values) other.playing = other.enabled = false;
            s.playing = s.enabled = true;
            s.startTime = Time.time;
            return true;
        }

        public void Stop() { foreach (var s in _states.Values) s.playing = s.enabled = false; }

        public void Stop(string name) { var s = this[name]; if (s != null) s.playing = s.enabled = false; }

        public void Rewind() { foreach (var s in _states.Values) s.startTime = Time.time; }

        public void Rewind(string name) { var s = this[name]; if (s != null) s.startTime = Time.time; }
    }
}
