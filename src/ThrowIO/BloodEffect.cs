/*
 * Plays one-particle bursts by stepping through the ParticleSystems found under this object in
 * turn, moving each to the hit point before it emits. Awake must run before Emit.
 */
using UnityEngine;

namespace ThrowIO
{
    public class BloodEffect : MonoBehaviour
    {
        private ParticleSystem[] particles;
        private int currentIndex;
        private ParticleSystem particle;

        private void Awake()
        {
            particles = GetComponentsInChildren<ParticleSystem>();
        }

        public void Emit(Vector3 position, Vector3 rotation)
        {
            // The counter only grows and the modulo maps it back into range, so with three systems
            // successive calls use 0, 1, 2, 0.
            particle = particles[currentIndex % particles.Length];
            particle.transform.position = position;
            particle.transform.eulerAngles = rotation - new Vector3(90f, 0f, 0f);

            particle.Emit(1);

            currentIndex++;
        }
    }
}
