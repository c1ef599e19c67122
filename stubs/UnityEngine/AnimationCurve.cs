// Stand-in for Unity's UnityEngine.AnimationCurve and Keyframe: keys evaluated with Unity's Hermite interpolation.
using System;

namespace UnityEngine
{
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0; outTangent = 0; }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    [Serializable]
    public class AnimationCurve
    {
        Keyframe[] _keys;

        public AnimationCurve() { _keys = new Keyframe[0]; }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        /// <summary>The keys, kept sorted by time.</summary>
        public Keyframe[] keys
        {
            get { return (Keyframe[])_keys.Clone(); }
            set { _keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone(); Array.Sort(_keys, (a, b) => a.time.CompareTo(b.time)); }
        }

        /// <summary>The curve's value at a time: 0 without keys, clamped to the end keys outside them (Unity's default wrap).</summary>
        public float Evaluate(float time)
        {
            if (_keys.Length == 0) return 0f;
            // Before the first key and after the last one the curve is always clamped to the end
            // key's value, unlike Unity, whose pre- and post-wrap modes can also loop or
            // ping-pong.
            if (time <= _keys[0].time) return _keys[0].value;
            var last = _keys[_keys.Length - 1];
            if (time >= last.time) return last.value;
            int i = 1;
            while (_keys[i].time < time) i++;
            Keyframe k0 = _keys[i - 1], k1 = _keys[i];
            float dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
            float t = (time - k0.time) / dt, t2 = t * t, t3 = t2 * t;
            float m0 = k0.outTangent * dt, m1 = k1.inTangent * dt;
            // Keys carry no weights here, so every segment takes the unweighted Hermite form,
            // unlike Unity, which uses a weighted curve for keys set to a weighted mode.
            return (2 * t3 - 3 * t2 + 1) * k0.value + (t3 - 2 * t2 + t) * m0 + (-2 * t3 + 3 * t2) * k1.value + (t3 - t2) * m1;
        }
    }
}
