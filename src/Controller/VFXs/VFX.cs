/*
 * Base class for the pooled effects. Each subclass defines Play, and Duration tells callers how
 * long to wait before returning an instance. Sound is optional.
 */
using Rendania.Model.Sound;
using UnityEngine;

namespace Rendania.Controller.VFXs
{
    public abstract class VFX : MB
    {
        /// <summary>
        /// Seconds the effect is expected to last; GameVFXsController waits this long before
        /// returning it to the pool.
        /// </summary>
        [SerializeField] float duration = 2;
        [Header("Optional")]
        [SerializeField] private SoundRef sound;

        public float Duration => duration;
        public abstract void Play();

        protected void PlaySound()
        {
            // With no sound assigned, nothing plays; otherwise the sound plays in 3D at the
            // effect's Position.
            if (sound != null)
            {
                MB.SoundsManager.Play3DSoundEffect(sound.GetNext(), Position);
            }
        }
    }
}
