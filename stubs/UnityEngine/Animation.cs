// Stand-in for the engine (UnityEngine): animators, audio and particle systems as plain holders. Nothing is played:
// an Animator keeps its parameters, an AudioSource its clip and settings, a ParticleSystem whether it plays.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = Array.Empty<AnimationClip>();
    }

    public struct AnimatorStateInfo { }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> m_Parameters = new Dictionary<int, object>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public static int StringToHash(string name)
        {
            // a stable hash of the name, as the engine's is
            unchecked
            {
                int h = (int)2166136261;
                foreach (var ch in name ?? "") h = (h ^ ch) * 16777619;
                return h;
            }
        }

        /// <summary>
        /// Any name is stored here, whether defined or not, and a trigger stays set; Unity warns
        /// about parameters the controller lacks and resets a trigger once a transition uses it.
        /// </summary>
        public void SetBool(string name, bool value) => m_Parameters[StringToHash(name)] = value;
        public void SetFloat(string name, float value) => m_Parameters[StringToHash(name)] = value;
        public void SetTrigger(string name) => m_Parameters[StringToHash(name)] = true;
        /// <summary>
        /// Nothing is played or updated, so no state is ever entered and no StateMachineBehaviour
        /// callback is ever called.
        /// </summary>
        public void Play(string stateName) { }
        public void Play(int stateNameHash, int layer, float normalizedTime) { }
        public void Update(float deltaTime) { }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
        public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
    }

    // ---- audio ----
    public sealed class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public enum AudioRolloffMode { Logarithmic, Linear, Custom }
    public enum AudioSourceCurveType { CustomRolloff, SpatialBlend, ReverbZoneMix, Spread }

    public sealed class AudioSource : Behaviour
    {
        readonly Dictionary<AudioSourceCurveType, AnimationCurve> m_Curves = new Dictionary<AudioSourceCurveType, AnimationCurve>();
        bool m_Playing, m_Paused;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public float spread { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }
        public float time { get; set; }
        /// <summary>
        /// No time passes here, so this stays true after a non-looping clip would have ended in
        /// Unity; only Stop clears it.
        /// </summary>
        public bool isPlaying => m_Playing && !m_Paused && isActiveAndEnabled;

        public void Play() { m_Playing = true; m_Paused = false; time = 0; }
        public void Stop() { m_Playing = false; m_Paused = false; }
        public void Pause() => m_Paused = true;
        public void SetCustomCurve(AudioSourceCurveType type, AnimationCurve curve) => m_Curves[type] = curve;
        public AnimationCurve GetCustomCurve(AudioSourceCurveType type) => m_Curves.TryGetValue(type, out var c) ? c : null;
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    // ---- particles ----
    public sealed class ParticleSystem : Component
    {
        bool m_Playing, m_Emission = true;
        Color m_StartColor = Color.white;
        Vector3 m_ShapeScale = Vector3.one;

        public bool isPlaying => m_Playing;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);

        IEnumerable<ParticleSystem> Tree(bool withChildren)
            => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            foreach (var p in Tree(withChildren)) p.m_Playing = true;
        }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren)
        {
            foreach (var p in Tree(withChildren)) p.m_Playing = false;
        }
        public void Clear() => Clear(true);
        /// <summary>
        /// No particles exist, so Clear does nothing. isPlaying also stays true until Stop, even
        /// for a system that in Unity would end after its duration.
        /// </summary>
        public void Clear(bool withChildren) { }

        public struct MainModule
        {
            readonly ParticleSystem m_Owner;
            internal MainModule(ParticleSystem owner) { m_Owner = owner; }
            public MinMaxGradient startColor { get => m_Owner.m_StartColor; set => m_Owner.m_StartColor = value.color; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem m_Owner;
            internal EmissionModule(ParticleSystem owner) { m_Owner = owner; }
            public bool enabled { get => m_Owner.m_Emission; set => m_Owner.m_Emission = value; }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem m_Owner;
            internal ShapeModule(ParticleSystem owner) { m_Owner = owner; }
            public Vector3 scale { get => m_Owner.m_ShapeScale; set => m_Owner.m_ShapeScale = value; }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
    }

}
