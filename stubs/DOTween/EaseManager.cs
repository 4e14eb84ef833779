// Stand-in for DOTween (DG.Tweening.Core.Easing): the ease curves, from a linear position in [0, 1] to an
// eased one (the common closed forms of each curve; Back and Elastic overshoot).
using System;

namespace DG.Tweening.Core.Easing
{
    public static class EaseManager
    {
        const float Pi = MathF.PI;
        /// <summary>
        /// The Back overshoot is fixed at the library's default, whereas in the library a tween can
        /// set its own through SetEase.
        /// </summary>
        const float Back = 1.70158f;

        /// <summary>
        /// Takes a position already in [0, 1] and no further arguments, whereas the library's
        /// Evaluate takes elapsed time, duration, overshoot or amplitude, and period.
        /// </summary>
        public static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - MathF.Cos(t * Pi / 2f);
                case Ease.OutSine: return MathF.Sin(t * Pi / 2f);
                case Ease.InOutSine: return (1f - MathF.Cos(Pi * t)) / 2f;
                case Ease.InQuad: return In(t, 2);
                case Ease.OutQuad: case Ease.Unset: return Out(t, 2);
                case Ease.InOutQuad: return InOut(t, 2);
                case Ease.InCubic: return In(t, 3);
                case Ease.OutCubic: return Out(t, 3);
                case Ease.InOutCubic: return InOut(t, 3);
                case Ease.InQuart: return In(t, 4);
                case Ease.OutQuart: return Out(t, 4);
                case Ease.InOutQuart: return InOut(t, 4);
                case Ease.InQuint: return In(t, 5);
                case Ease.OutQuint: return Out(t, 5);
                case Ease.InOutQuint: return InOut(t, 5);
                case Ease.InExpo: return t <= 0f ? 0f : MathF.Pow(2f, 10f * t - 10f);
                case Ease.OutExpo: return t >= 1f ? 1f : 1f - MathF.Pow(2f, -10f * t);
                case Ease.InOutExpo:
                    if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                    return t < .5f ? MathF.Pow(2f, 20f * t - 10f) / 2f : (2f - MathF.Pow(2f, -20f * t + 10f)) / 2f;
                case Ease.InCirc: return 1f - MathF.Sqrt(Math.Max(0f, 1f - t * t));
                case Ease.OutCirc: return MathF.Sqrt(Math.Max(0f, 1f - (t - 1f) * (t - 1f)));
                case Ease.InOutCirc:
                    return t < .5f
                        ? (1f - MathF.Sqrt(Math.Max(0f, 1f - 4f * t * t))) / 2f
                        : (MathF.Sqrt(Math.Max(0f, 1f - (2f - 2f * t) * (2f - 2f * t))) + 1f) / 2f;
                // The elastic curves here have a fixed amplitude and period; the library's elastic
                // eases take both from the tween's ease settings.
                case Ease.InElastic:
                    if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                    return -MathF.Pow(2f, 10f * t - 10f) * MathF.Sin((10f * t - 10.75f) * (2f * Pi / 3f));
                case Ease.OutElastic:
                    if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                    return MathF.Pow(2f, -10f * t) * MathF.Sin((10f * t - .75f) * (2f * Pi / 3f)) + 1f;
                case Ease.InOutElastic:
                    if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                    float s = MathF.Sin((20f * t - 11.125f) * (2f * Pi / 4.5f));
                    return t < .5f ? -MathF.Pow(2f, 20f * t - 10f) * s / 2f : MathF.Pow(2f, -20f * t + 10f) * s / 2f + 1f;
                case Ease.InBack: return (Back + 1f) * t * t * t - Back * t * t;
                case Ease.OutBack:
                    float u = t - 1f;
                    return 1f + (Back + 1f) * u * u * u + Back * u * u;
                case Ease.InOutBack:
                    const float b = Back * 1.525f;
                    return t < .5f
                        ? 4f * t * t * ((b + 1f) * 2f * t - b) / 2f
                        : ((2f * t - 2f) * (2f * t - 2f) * ((b + 1f) * (2f * t - 2f) + b) + 2f) / 2f;
                case Ease.InBounce: return 1f - OutBounce(1f - t);
                case Ease.OutBounce: return OutBounce(t);
                case Ease.InOutBounce: return t < .5f ? (1f - OutBounce(1f - 2f * t)) / 2f : (1f + OutBounce(2f * t - 1f)) / 2f;
                default: return t;
            }
        }

        static float In(float t, int power) => MathF.Pow(t, power);

        static float Out(float t, int power) => 1f - MathF.Pow(1f - t, power);

        static float InOut(float t, int power) =>
            t < .5f ? MathF.Pow(2f, power - 1) * MathF.Pow(t, power) : 1f - MathF.Pow(2f - 2f * t, power) / 2f;

        static float OutBounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1f / d) return n * t * t;
            if (t < 2f / d) { t -= 1.5f / d; return n * t * t + .75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + .9375f; }
            t -= 2.625f / d;
            return n * t * t + .984375f;
        }
    }
}
