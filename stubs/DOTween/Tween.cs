// Stand-in for DOTween (DG.Tweening): the tween itself, its settings enums and the DOTween entry class.
// A tween waits out its delay, takes its start value, then moves its target towards the end value over
// its duration with its ease, loop after loop, on scaled or unscaled frame time; it calls OnStart,
// OnUpdate and OnComplete and is killed once complete. Every live tween is advanced once a frame by a
// hidden DontDestroyOnLoad object (TweenRunner) that the first tween creates.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType { Restart, Yoyo }

    public enum RotateMode { Fast, FastBeyond360, LocalAxisAdd }

    // The order follows the library's, so a serialized ease number keeps its meaning.
    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce
    }

    public static class DOTween
    {
        // Read when a tween is made: true runs new tweens on unscaled time.
        public static bool defaultTimeScaleIndependent;

        public static TweenerCore<float, float, Plugins.Options.FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => Lerp.Float(null, getter, setter, endValue, duration);
    }

    public abstract class Tween
    {
        internal object target;
        internal bool active = true;
        internal bool isPlaying = true;
        internal bool started;
        internal float duration;
        internal float delay;
        internal float delayElapsed;
        internal float elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease easeType = Ease.OutQuad;
        internal AnimationCurve easeCurve;
        internal bool isIndependentUpdate = DOTween.defaultTimeScaleIndependent;
        internal TweenCallback onStart, onUpdate, onComplete;
        TaskCompletionSource<bool> completion;

        // Takes the start values, once, when the tween first runs.
        internal abstract void Startup();

        // Sets the target at the eased position (0 = start value, 1 = end value; may overshoot).
        internal abstract void Apply(float easedPosition);

        internal void Advance(float deltaTime)
        {
            if (!active || !isPlaying) return;
            if (delayElapsed < delay)
            {
                delayElapsed += deltaTime;
                if (delayElapsed < delay) return;
                deltaTime = delayElapsed - delay;
                delayElapsed = delay;
            }
            GoTo(elapsed + deltaTime);
        }

        // Puts the tween at a time position (loops included) and completes it once past its end.
        internal void GoTo(float position)
        {
            if (!started)
            {
                started = true;
                Startup();
                onStart?.Invoke();
                if (!active) return;
            }
            bool infinite = loops < 0;
            float fullDuration = duration * loops;
            bool complete = !infinite && position >= fullDuration;
            elapsed = complete ? fullDuration : Math.Max(0f, position);
            int loop;
            float inLoop;
            if (complete)
            {
                loop = Math.Max(0, loops - 1);
                inLoop = 1f;
            }
            else if (duration <= 0f)
            {
                loop = 0;
                inLoop = 1f;
            }
            else
            {
                loop = (int)(elapsed / duration);
                inLoop = (elapsed - loop * duration) / duration;
            }
            if (loopType == LoopType.Yoyo && loop % 2 == 1) inLoop = 1f - inLoop;
            Apply(Eased(inLoop));
            onUpdate?.Invoke();
            if (complete && active)
            {
                isPlaying = false;
                onComplete?.Invoke();
                Kill();
            }
        }

        // A curve ease spans the curve's keys from time 0 to its last key.
        float Eased(float position)
        {
            if (easeCurve == null) return EaseManager.Evaluate(easeType, position);
            var keys = easeCurve.keys;
            return easeCurve.Evaluate(position * (keys.Length > 0 ? keys[keys.Length - 1].time : 1f));
        }

        internal void Rewind(bool includeDelay)
        {
            elapsed = 0f;
            if (includeDelay) delayElapsed = 0f;
            if (started) Apply(Eased(0f));
        }

        internal void Kill()
        {
            if (!active) return;
            active = false;
            isPlaying = false;
            TweenRunner.Remove(this);
            completion?.TrySetResult(true);
        }

        internal Task WhenDone()
        {
            if (!active) return Task.CompletedTask;
            completion ??= new TaskCompletionSource<bool>();
            return completion.Task;
        }

        internal bool TargetDestroyed => target is UnityEngine.Object o && o == null;
    }

    public abstract class Tweener : Tween
    {
        internal static TweenerCore<T1, T2, TOptions> Make<T1, T2, TOptions>(object target, DOGetter<T1> getter, DOSetter<T1> setter,
            T2 endValue, float duration, TOptions options, Func<T1, T2, TOptions, float, T1> interpolate)
            where TOptions : struct, Plugins.Options.IPlugOptions
        {
            var tween = new TweenerCore<T1, T2, TOptions>(getter, setter, endValue, options, interpolate)
            {
                target = target,
                duration = duration
            };
            TweenRunner.Add(tween);
            return tween;
        }
    }
}

namespace DG.Tweening.Core
{
    // The hidden object that advances every live tween once a frame.
    internal class TweenRunner : MonoBehaviour
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static TweenRunner instance;

        internal static void Add(Tween tween)
        {
            if (instance == null)
            {
                var go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<TweenRunner>();
            }
            tweens.Add(tween);
        }

        internal static void Remove(Tween tween) => tweens.Remove(tween);

        internal static int KillFor(object target)
        {
            var killed = tweens.FindAll(tween => Equals(tween.target, target));
            foreach (var tween in killed) tween.Kill();
            return killed.Count;
        }

        internal static int PauseFor(object target)
        {
            int count = 0;
            foreach (var tween in tweens)
            {
                if (tween.isPlaying && Equals(tween.target, target))
                {
                    tween.isPlaying = false;
                    count++;
                }
            }
            return count;
        }

        void Update()
        {
            float scaled = Time.deltaTime, unscaled = Time.unscaledDeltaTime;
            // A callback may start or kill tweens, so the frame runs over a copy.
            foreach (var tween in tweens.ToArray())
            {
                if (!tween.active) continue;
                if (tween.TargetDestroyed)
                {
                    tween.Kill();
                    continue;
                }
                try
                {
                    tween.Advance(tween.isIndependentUpdate ? unscaled : scaled);
                }
                catch (Exception e)
                {
                    // As the library's safe mode does: the failing tween is dropped, the others go on.
                    Debug.LogException(e);
                    tween.Kill();
                }
            }
        }
    }
}
