// Stand-in for Unity's Gradient, GradientColorKey and GradientAlphaKey: colour and alpha keys blended over 0..1.
using System;

namespace UnityEngine
{
    public enum GradientMode { Blend = 0, Fixed = 1 }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        GradientColorKey[] _colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        GradientAlphaKey[] _alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientMode mode { get; set; }

        public GradientColorKey[] colorKeys
        {
            get { return (GradientColorKey[])_colorKeys.Clone(); }
            set { _colorKeys = (GradientColorKey[])value.Clone(); Array.Sort(_colorKeys, (a, b) => a.time.CompareTo(b.time)); }
        }

        public GradientAlphaKey[] alphaKeys
        {
            get { return (GradientAlphaKey[])_alphaKeys.Clone(); }
            set { _alphaKeys = (GradientAlphaKey[])value.Clone(); Array.Sort(_alphaKeys, (a, b) => a.time.CompareTo(b.time)); }
        }


        /// <summary>The colour at a time in 0..1, clamped to the end keys.</summary>
        public Color Evaluate(float time)
        {
            Color c = Color.white;
            if (_colorKeys.Length > 0)
            {
                int i = Index(_colorKeys.Length, k => _colorKeys[k].time, time);
                c = i <= 0 || i >= _colorKeys.Length || mode == GradientMode.Fixed && i < _colorKeys.Length
                    ? _colorKeys[Mathf.Clamp(i, 0, _colorKeys.Length - 1)].color
                    : Color.Lerp(_colorKeys[i - 1].color, _colorKeys[i].color, Fraction(_colorKeys[i - 1].time, _colorKeys[i].time, time));
            }
            float a = 1f;
            if (_alphaKeys.Length > 0)
            {
                int i = Index(_alphaKeys.Length, k => _alphaKeys[k].time, time);
                a = i <= 0 || i >= _alphaKeys.Length || mode == GradientMode.Fixed
                    ? _alphaKeys[Mathf.Clamp(i, 0, _alphaKeys.Length - 1)].alpha
                    : Mathf.Lerp(_alphaKeys[i - 1].alpha, _alphaKeys[i].alpha, Fraction(_alphaKeys[i - 1].time, _alphaKeys[i].time, time));
            }
            c.a = a;
            return c;
        }

        static float Fraction(float from, float to, float time) => to > from ? (time - from) / (to - from) : 0f;

        // The first key at or after the time (the key count when there is none).
        static int Index(int count, Func<int, float> timeOf, float time)
        {
            int i = 0;
            while (i < count && timeOf(i) < time) i++;
            return i;
        }
    }
}
