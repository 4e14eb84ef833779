/*
 * Runtime record tying an AudioSource to the sound model it plays. The constructor chosen sets
 * whether the sound is 3D at a position or 2D.
 */
using UnityEngine;

namespace Rendania.Model.Sound
{
    public class SoundState
    {
        public readonly AudioSource source;
        public readonly SoundModel model;
        public readonly Vector3 pos;
        public readonly bool is3D;
        public readonly bool isLooped;
        /// <summary>
        /// Mutable flags, unlike the readonly fields above.
        /// </summary>
        public bool wasMuted;
        public bool wasPaused;

        public SoundState(AudioSource source, SoundModel model, Vector3 pos, bool isLooped = false)
        {
            this.pos = pos;
            this.source = source;
            this.model = model;
            this.isLooped = isLooped;
            is3D = true;
        }
        
        public SoundState(AudioSource source, SoundModel model, bool isLooped = false)
        {
            // 2D sounds have no position, so pos is left at the origin and is3D is false.
            this.pos = Vector3.zero;
            this.source = source;
            this.model = model;
            this.isLooped = isLooped;
            is3D = false;
        }
    }
}
