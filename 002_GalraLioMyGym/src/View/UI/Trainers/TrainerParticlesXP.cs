/*
 * Plays a child particle system as an experience burst and caps how many particles it may hold;
 * with no child system, both Awake and Play do nothing.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Trainers
{
    public class TrainerParticlesXP : MonoBehaviour
    {
        public int maxParticles = 25;
        private ParticleSystem particles;
        private ParticleSystem.MainModule mainModule;

        void Awake()
        {
            particles = GetComponentInChildren<ParticleSystem>();
            if (particles != null)
                mainModule = particles.main;
        }

        public void Play(int count = 20)
        {
            if (particles != null)
            {                
                // The cap is the smaller of count and maxParticles, so Play(40) with the default
                // of 25 allows 25.
                mainModule.maxParticles = Mathf.Min(maxParticles, count);
                particles.Play();
            }
        }
    }
}
