// Stand-in for Unity's ParticleSystem: playing state and the module settings the scripts read and write;
// no particles are made. The modules, like Unity's, are views that write through to their system.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constant { get; set; }

            public MinMaxCurve(float constant) { this.constant = constant; }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MinMaxGradient
        {
            public Color color { get; set; }

            public MinMaxGradient(Color color) { this.color = color; }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        public struct MainModule
        {
            readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system) { m_System = system; }

            public float duration { get { return m_System._duration; } set { m_System._duration = value; } }
            public MinMaxGradient startColor { get { return m_System._startColor; } set { m_System._startColor = value; } }
            public bool loop { get { return m_System._loop; } set { m_System._loop = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem m_System;

            internal EmissionModule(ParticleSystem system) { m_System = system; }

            public bool enabled { get { return m_System._emissionEnabled; } set { m_System._emissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return m_System._rateOverTime; } set { m_System._rateOverTime = value; } }
        }

        float _duration = 5f;
        MinMaxGradient _startColor = new MinMaxGradient(Color.white);
        bool _loop = true;
        bool _emissionEnabled = true;
        MinMaxCurve _rateOverTime = new MinMaxCurve(10f);
        bool _playing;
        float _startTime;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);

        /// <summary>True from Play until Stop; a system that does not loop stops after its duration.</summary>
        public bool isPlaying
        {
            get
            {
                // In this stub a non-looping system stops exactly when scaled Time.time passes its
                // duration, unlike Unity, which keeps isPlaying true until the last emitted
                // particle has died.
                if (_playing && !_loop && Time.time - _startTime >= _duration) _playing = false;
                return _playing;
            }
        }

        public void Play() => Play(true);

        public void Play(bool withChildren)
        {
            foreach (var ps in Systems(withChildren)) { ps._playing = true; ps._startTime = Time.time; }
        }

        public void Stop() => Stop(true);

        public void Stop(bool withChildren)
        {
            foreach (var ps in Systems(withChildren)) ps._playing = false;
        }

        ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
    }
}
