/*
 * Stops, then plays again the assigned particle system when OnParticleEnable is called, restarting
 * its emission.
 */
using UnityEngine;

namespace TaldeNor.CodeTemplates
{
    public class HeroFX : MonoBehaviour
    {
        [SerializeField]
        private ParticleSystem _particleSystem = null;

        public void OnParticleEnable()
        {
            _particleSystem.Stop();
            _particleSystem.Play();
        }
    }
}
