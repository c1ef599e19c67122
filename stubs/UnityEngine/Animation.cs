// Stand-in for Unity's Animator and the legacy Animation: they keep their parameters, triggers, current state and
// what is playing; no pose is sampled.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal int m_Name;
        internal float m_NormalizedTime;

        public int shortNameHash => m_Name;
        public float normalizedTime => m_NormalizedTime;
        public bool IsName(string name) => Animator.StringToHash(name) == m_Name;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, bool> _bools = new Dictionary<int, bool>();
        readonly Dictionary<int, int> _ints = new Dictionary<int, int>();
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
        public void SetTrigger(int id)
        {
            _triggers.Add(id);
            PlayClip(id);
        }
        /// <summary>Whether a trigger has been set and not reset (nothing consumes it here).</summary>
        public bool IsTriggerSet(string name) => _triggers.Contains(StringToHash(name));

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => _bools[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) { bool v; return _bools.TryGetValue(id, out v) && v; }

        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);
        public void SetInteger(int id, int value) => _ints[id] = value;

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

        // ---- Clips and their events ---------------------------------------------------------
        // A trigger plays the controller's clip of the same name (the state it leads to); while the
        // animator is live the clip's time runs with Time.deltaTime * speed, and each event whose
        // time is passed is sent, as a message, to the scripts on the animator's object.

        static readonly List<Animator> s_Playing = new List<Animator>();
        static bool s_Hooked;
        AnimationClip _clip;
        float _clipTime;

        void PlayClip(int id)
        {
            var clips = runtimeAnimatorController != null ? runtimeAnimatorController.animationClips : null;
            if (clips == null) return;
            foreach (var c in clips)
            {
                if (c == null || StringToHash(c.name) != id) continue;
                _clip = c;
                _clipTime = -1f;
                if (!s_Playing.Contains(this)) s_Playing.Add(this);
                if (!s_Hooked) { s_Hooked = true; World.FrameStarted += Tick; }
                return;
            }
        }

        static void Tick()
        {
            foreach (var a in s_Playing.ToArray()) a.Advance(Time.deltaTime);
            s_Playing.RemoveAll(a => a._clip == null);
        }

        void Advance(float deltaTime)
        {
            // A disabled or inactive animator drops its state, as Unity's does by default.
            if (this == null || !isActiveAndEnabled) { _clip = null; return; }
            var clip = _clip;
            float from = _clipTime, to = from < 0f ? 0f : from + deltaTime * speed;
            _clipTime = to;
            foreach (var e in clip.events ?? new AnimationEvent[0])
            {
                if (_clip != clip || this == null || !isActiveAndEnabled) return;
                if (e.time > from && e.time <= to) gameObject.SendMessage(e.functionName, e.Parameter, SendMessageOptions.DontRequireReceiver);
            }
            if (_clip == clip && to >= clip.length) _clip = null;
        }
    }

    public class Animation : Behaviour
    {
        readonly HashSet<string> _playing = new HashSet<string>();

        /// <summary>The default clip, played by Play().</summary>
        public AnimationClip clip { get; set; }

        /// <summary>True while a clip played by name has not been stopped.</summary>
        public bool isPlaying => _playing.Count > 0;

        public bool Play() => clip != null && Play(clip.name);

        /// <summary>Plays the clip of that name, stopping the others.</summary>
        public bool Play(string animation)
        {
            _playing.Clear();
            _playing.Add(animation);
            return true;
        }

        public void Stop() { _playing.Clear(); }

        /// <summary>Puts the playing clips back to their start.</summary>
        public void Rewind() { }
    }
}
