// Stand-in for the engine's timelines (UnityEngine.Playables): a director plays its timeline for its duration, advancing
// with the game's frames, then stops and raises stopped. The timeline's tracks are not evaluated.
using System;
using UnityEngine;

namespace UnityEngine.Playables
{
    public enum PlayState
    {
        Paused,
        Playing
    }

    // A script here (the engine's is native) so that the engine stand-in's frames reach its Update.
    public class PlayableDirector : MonoBehaviour
    {
        [SerializeField] double m_Duration;

        public double duration => m_Duration;
        public double time { get; set; }
        public PlayState state { get; private set; }

        public event Action<PlayableDirector> stopped;

        public void Play()
        {
            state = PlayState.Playing;
        }

        public void Stop()
        {
            var wasPlaying = state == PlayState.Playing;
            state = PlayState.Paused;
            time = 0;
            if (wasPlaying)
                stopped?.Invoke(this);
        }

        void Update()
        {
            if (state != PlayState.Playing)
                return;
            time += Time.deltaTime;
            if (time >= duration)
                Stop();
        }
    }
}
