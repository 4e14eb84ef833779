/*
 * Plays by activating its object, its optional sound and its particle system.
 */
using UnityEngine;

namespace Rendania.Controller.VFXs
{
    public class ParticlesEffect : VFX
    {
        [SerializeField] private ParticleSystem particle;

        public override void Play()
        {
            SetActive(true);
            PlaySound();
            // Passing true also plays every child particle system.
            particle.Play(true);
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(particle, out particle, "Content", 0);
        }
    }
}
