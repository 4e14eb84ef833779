// Stand-in for DOTween (DG.Tweening.Core, DG.Tweening.Plugins.Options): the tweener of one value, read
// through a getter and written through a setter, and the per-value options that its interpolation reads.
using System;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct, IPlugOptions
    {
        public T1 startValue;
        /// <summary>
        /// Apply reads endValue every frame, so writing this field redirects a running tween; the
        /// library fixes its change at startup and uses ChangeEndValue for that.
        /// </summary>
        public T2 endValue;
        public TPlugOptions plugOptions;
        public DOGetter<T1> getter;
        public DOSetter<T1> setter;
        readonly Func<T1, T2, TPlugOptions, float, T1> interpolate;

        internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, TPlugOptions options,
            Func<T1, T2, TPlugOptions, float, T1> interpolate)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            plugOptions = options;
            this.interpolate = interpolate;
        }

        internal override void Startup() => startValue = getter();

        internal override void Apply(float easedPosition) =>
            setter(interpolate(startValue, endValue, plugOptions, easedPosition));
    }
}

namespace DG.Tweening.Plugins.Options
{
    public interface IPlugOptions { }

    public struct FloatOptions : IPlugOptions
    {
        public bool snapping;
    }

    public struct VectorOptions : IPlugOptions
    {
        public bool snapping;
    }

    public struct ColorOptions : IPlugOptions { }

    public struct QuaternionOptions : IPlugOptions
    {
        public RotateMode rotateMode;
    }
}
