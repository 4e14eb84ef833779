/*
 * Configures every VisualEffect in particles and activates the object; Hide deactivates it. Radius
 * is set to twice the range, and Speed to range divided by (speed × seedFactor). For example,
 * range 10, speed 5 and factor 0.8 give Radius 20 and Speed 2.5.
 */
using UnityEngine;
using UnityEngine.VFX;

namespace Rendania.Controller.Events
{
    public class ExplosionParticle : GameMB
    {
        public void SetUp(float range, float speed)
        {
            foreach (VisualEffect particle in particles)
            {
                particle.SetFloat("Radius", range * 2f);
                particle.SetFloat("Speed",
                    range / (speed * seedFactor));
            }

            SetActive(true);
        }

        public void Hide()
        {
            SetActive(false);
        }

        [Header("Manual Refs")]
        [SerializeField] private VisualEffect[] particles;

        [Header("Settings")]
        [SerializeField] private float seedFactor = .8f;
    }
}
