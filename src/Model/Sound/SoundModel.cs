/*
 * Serializable clip settings with randomized volume and pitch, plus a weight that is exposed
 * through IWeightable for weighted selection.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Rendania.Model.Sound
{
    [Serializable]
    public class SoundModel : IWeightable<SoundModel>
    {
        public const float hearDistance = 10;
        
        [SerializeField] AudioClip audioClip;
        [Range(0, 1)]
        [SerializeField] float volume = 1;
        [Range(-5, 5)]
        [SerializeField] float randomVolume;
        [Range(0, 1)]
        [SerializeField] float pitch = 1;
        [Range(-5, 5)]
        [SerializeField] float randomPitch;
        [Range(0, 100)]
        [SerializeField] int maxSoundsInOnePlace = 3;
        [SerializeField] bool reduceMaxSounds;
        [Range(1, 100)]
        [SerializeField] int weight = 1;
        [SerializeField] bool stopOnPause;

        public int Weight => weight;
        public SoundModel Value => this;
        public AudioClip Clip => audioClip;
        public bool ShouldReduceMaxSounds => reduceMaxSounds;
        public int MaxAmount => maxSoundsInOnePlace;
        public bool ShouldBePaused => stopOnPause;

        /// <summary>
        /// Adds a uniform offset within plus or minus randomVolume, then clamps the result to 0..1.
        /// For example, a volume of 0.8 with a randomVolume of 0.5 gives values from 0.3 to 1.3,
        /// and anything above 1 is clamped to 1.
        /// </summary>
        public float GetVolume() => Mathf.Clamp01(volume + Random.Range(-randomVolume, randomVolume));
        /// <summary>
        /// Pitch is also clamped to 0..1, so random variation can lower the pitch but never raise
        /// it above 1.
        /// </summary>
        public float GetPitch() => Mathf.Clamp01(pitch + Random.Range(-randomPitch, randomPitch));
    }
}
