// Stand-in for the engine's video playback (UnityEngine.Video): a player that holds a clip and its play state. No frames
// are decoded or shown; a clip plays until it is paused or stopped.
using UnityEngine;

namespace UnityEngine.Video
{
    public sealed class VideoClip : Object
    {
    }

    public sealed class VideoPlayer : Behaviour
    {
        public VideoClip clip;

        public bool isPlaying { get; private set; }

        /// <summary>Without a clip there is nothing to play.</summary>
        public void Play() => isPlaying = clip != null;

        public void Pause() => isPlaying = false;

        public void Stop() => isPlaying = false;
    }
}
