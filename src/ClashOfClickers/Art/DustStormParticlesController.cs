/*
 * Runs a pooled sprite particle effect that emits a burst of dust particles once per accumulated
 * second at random points on a plane around the object. Play builds _maxParticles child renderers
 * into a stack pool. Each frame, Update ages the active particles, returns dead ones to the pool,
 * and pops pooled ones into the active list when a burst is due. Active plus pooled particles
 * never exceed _maxParticles, so a burst emits fewer particles when the pool runs dry. Awake runs
 * Init then Play, and the Play context menu rebuilds the effect with Reset then Play.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ClashOfClickers.Art 
{
    public class DustStormParticlesController : MonoBehaviour 
    {
        [System.Serializable]
        class Range 
        {
            [SerializeField] 
            private float _minValue;
            [SerializeField] 
            private float _maxValue;

            public float RandomValue => Random.Range(_minValue, _maxValue);

            /// <summary>
            /// Mathf.Lerp clamps lerpValue to 0..1, so values past a particle's lifetime still give
            /// _maxValue.
            /// </summary>
            public float Lerp(float lerpValue) 
            {
                return Mathf.Lerp(_minValue, _maxValue, lerpValue);
            }
        }

        [System.Serializable]
        class ParametersOverLifetime 
        {
            [SerializeField] 
            private Gradient _color;
            [SerializeField] 
            private Range _rotation;

            public Color GetColor(float lerpValue) 
            {
                return _color.Evaluate(lerpValue);
            }

            public float GetAngularVelocity(float lerpValue) 
            {
                return _rotation.Lerp(lerpValue);
            }
        }

        /// <summary>
        /// Wraps one renderer and tracks its age. The age divided by the duration drives color and
        /// spin, so with a duration of 2 and an age of 0.5 both are sampled at 0.25.
        /// </summary>
        class Particle 
        {
            private SpriteRenderer _renderer;
            private ParametersOverLifetime _parametersOverLifetime;
            private float _lifetime;
            private float _duration;

            /// <summary>
            /// With a zero duration, a particle counts as dead after its first update.
            /// </summary>
            public bool IsDead => _lifetime >= _duration;

            public Particle(SpriteRenderer renderer, ParametersOverLifetime parametersOverLifetime, float duration) 
            {
                _renderer = renderer;
                _parametersOverLifetime = parametersOverLifetime;
                _duration = duration;
                
                // Pooled particles start hidden and stay invisible until Activate enables them.
                Deactivate();
            }

            public void Activate(Vector3 position, Vector3 size, Vector3 rotation)
            {
                _renderer.enabled = true;
                
                _lifetime = 0f;

                _renderer.transform.localPosition = position;
                _renderer.transform.localScale = size;
                _renderer.transform.localRotation = Quaternion.Euler(rotation);
                
                // A zero-delta update applies the gradient's starting color before the first
                // frame, without adding age or rotation.
                Update(0f);
            }

            public void Deactivate()
            {
                _renderer.enabled = false;
            }

            public void Update(float deltaTime)
            {
                _lifetime += deltaTime;
                float lerpValue = _lifetime / _duration;
                
                _renderer.color = _parametersOverLifetime.GetColor(lerpValue);
                // Spin accumulates about Z: the angular velocity, in degrees per second, times
                // deltaTime is added to the current angles.
                _renderer.transform.localRotation = Quaternion.Euler(_renderer.transform.localRotation.eulerAngles + Vector3.forward * _parametersOverLifetime.GetAngularVelocity(lerpValue) * deltaTime);
            }

            public void Destroy() 
            {
                // DestroyImmediate lets the context menu methods remove renderers in edit mode.
                Object.DestroyImmediate(_renderer.gameObject);
            }
        }

        #region Serialized Encapsulation Fields

        [SerializeField] 
        private SpriteRenderer _particlePrefab;
         
        [SerializeField] 
        private float _particleLifetime;
        [SerializeField] 
        private int _maxParticles;
        [SerializeField] 
        private int _particlesEmittedPerSecond;
        [SerializeField] 
        private Vector3 _planeEmissionSize;
        [SerializeField] 
        private Range _sizeRange;
        [SerializeField] 
        private Range _rotationRange;
        
        [SerializeField] 
        private ParametersOverLifetime _parametersOverLifetime;

        #endregion

        #region Private Fields

        private List<Particle> _particles;
        private Stack<Particle> _pool;
        
        /// <summary>
        /// Indexes are pushed in ascending order, so popping removes the highest first and later
        /// RemoveAt calls never shift an index still waiting.
        /// </summary>
        private Stack<int> _deadParticleIndexes;

        private float _time;

        #endregion

        #region MonoBehaviour Methods

        private void Awake() 
        {
            Init();
            Play();
        }

        private void Update() 
        {
            // The active count is read once, before removals or emissions change the list.
            for (int i = _particles.Count, j = 0; j < i; j++) 
            {
                _particles[j].Update(Time.deltaTime);

                if (_particles[j].IsDead) 
                    _deadParticleIndexes.Push(j);
            }
            
            while (_deadParticleIndexes.Count > 0) 
            {
                int index = _deadParticleIndexes.Pop();
                Particle particle = _particles[index];
                
                particle.Deactivate();
                
                _particles.RemoveAt(index);
                _pool.Push(particle);
            }

            // Leftover time carries over. For example, 1.03 s triggers one burst and keeps 0.03 s.
            // Only one burst fires per frame, even if more than two seconds pass.
            _time += Time.deltaTime;
            
            if (_time >= 1f) 
            {
                _time %= 1f;
                
                for (int i = 0; i < _particlesEmittedPerSecond; i++) 
                {
                    if (_pool.Count > 0) 
                    {
                        Particle particle = _pool.Pop();

                        Vector3 position = Vector3.zero;
                        // Positions fall within plus or minus the emission size on x and y, local
                        // to this object, and z stays zero.
                        position.x = Random.Range(-_planeEmissionSize.x, _planeEmissionSize.x);
                        position.y = Random.Range(-_planeEmissionSize.y, _planeEmissionSize.y);

                        // Scale is uniform, and the starting rotation is only about Z.
                        particle.Activate(position, Vector3.one * _sizeRange.RandomValue, Vector3.forward * _rotationRange.RandomValue);
                        
                        _particles.Add(particle);
                    }
                }
            }
        }
        #endregion

        private void Init() 
        {
            _particles = new List<Particle>(_maxParticles);
            _pool = new Stack<Particle>(_maxParticles);

            _deadParticleIndexes = new Stack<int>();
        }

        private void Play() 
        {
            _time = 0f;

            for (int i = 0; i < _maxParticles; i++) 
            {
                // Renderers are children of this transform, so the particles' local positions
                // follow the emitter.
                _pool.Push(new Particle(Instantiate(_particlePrefab, transform), _parametersOverLifetime, _particleLifetime));
            }
        }

        #region Context Menu Methods

        [ContextMenu("Reset")]
        private void Reset()
        {
            // Before Init has run, this only creates empty collections and leaves nothing to
            // destroy.
            if (_particles == null)
            {
                Init();

                return;
            }
            
            foreach (var particle in _particles)
            {
                particle.Destroy();
            }
            
            // Both the active list and the pool end up empty, so Preview's Play call recreates a
            // full set of _maxParticles.
            _particles.Clear();

            while (_pool.Count > 0)
            {
                var particle = _pool.Pop();
                particle.Destroy();
            }
        }
        
        [ContextMenu("Play")]
        private void Preview()
        {
            Reset();
            Play();
        }

        #endregion
    }
}
