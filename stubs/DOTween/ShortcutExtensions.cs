// Stand-in for DOTween (DG.Tweening): the shortcut tweens that the game starts on engine objects (Transform,
// Material, Light, AudioSource, SpriteRenderer, UI and TMP text), as the library's shortcuts and modules
// name them. Each reads its target's value when the tween starts and writes the tweened value each frame.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    // The interpolation of each kind of value, unclamped so that overshooting eases overshoot.
    static class Lerp
    {
        static float Snap(float v, bool snapping) => snapping ? System.MathF.Round(v) : v;

        internal static float Mix(float a, float b, FloatOptions o, float t) => Snap(a + (b - a) * t, o.snapping);

        internal static Vector3 Mix(Vector3 a, Vector3 b, VectorOptions o, float t) => new Vector3(
            Snap(a.x + (b.x - a.x) * t, o.snapping), Snap(a.y + (b.y - a.y) * t, o.snapping), Snap(a.z + (b.z - a.z) * t, o.snapping));

        internal static Vector2 Mix(Vector2 a, Vector2 b, VectorOptions o, float t) => new Vector2(
            Snap(a.x + (b.x - a.x) * t, o.snapping), Snap(a.y + (b.y - a.y) * t, o.snapping));

        internal static Color Mix(Color a, Color b, ColorOptions o, float t) => new Color(
            a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);

        // Fast turns each axis the short way round; FastBeyond360 goes through the given angles as they
        // are; LocalAxisAdd turns by the given angles on top of the start rotation.
        internal static Quaternion Mix(Quaternion start, Vector3 end, QuaternionOptions o, float t)
        {
            if (o.rotateMode == RotateMode.LocalAxisAdd)
                return start * Quaternion.Euler(end.x * t, end.y * t, end.z * t);
            Vector3 from = start.eulerAngles;
            Vector3 by = end - from;
            if (o.rotateMode == RotateMode.Fast)
                by = new Vector3(ShortWay(by.x), ShortWay(by.y), ShortWay(by.z));
            return Quaternion.Euler(from.x + by.x * t, from.y + by.y * t, from.z + by.z * t);
        }

        static float ShortWay(float degrees)
        {
            degrees %= 360f;
            if (degrees > 180f) degrees -= 360f;
            else if (degrees < -180f) degrees += 360f;
            return degrees;
        }

        internal static TweenerCore<float, float, FloatOptions> Float(object target, DOGetter<float> getter, DOSetter<float> setter,
            float endValue, float duration, bool snapping = false)
            => Tweener.Make(target, getter, setter, endValue, duration, new FloatOptions { snapping = snapping }, Mix);

        internal static TweenerCore<Vector3, Vector3, VectorOptions> Vector3(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter,
            Vector3 endValue, float duration, bool snapping = false)
            => Tweener.Make(target, getter, setter, endValue, duration, new VectorOptions { snapping = snapping }, Mix);

        internal static TweenerCore<Vector2, Vector2, VectorOptions> Vector2(object target, DOGetter<Vector2> getter, DOSetter<Vector2> setter,
            Vector2 endValue, float duration, bool snapping = false)
            => Tweener.Make(target, getter, setter, endValue, duration, new VectorOptions { snapping = snapping }, Mix);

        internal static TweenerCore<Color, Color, ColorOptions> Color(object target, DOGetter<Color> getter, DOSetter<Color> setter,
            Color endValue, float duration)
            => Tweener.Make(target, getter, setter, endValue, duration, default(ColorOptions), Mix);

        internal static TweenerCore<Quaternion, Vector3, QuaternionOptions> Rotation(object target, DOGetter<Quaternion> getter,
            DOSetter<Quaternion> setter, Vector3 endValue, float duration, RotateMode mode)
            => Tweener.Make(target, getter, setter, endValue, duration, new QuaternionOptions { rotateMode = mode }, Mix);
    }

    public static class ShortcutExtensions
    {
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
            => Lerp.Vector3(target, () => target.localScale, v => target.localScale = v, endValue, duration);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
            => DOScale(target, new Vector3(endValue, endValue, endValue), duration);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => Lerp.Vector3(target, () => target.position, v => target.position = v, endValue, duration, snapping);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => Lerp.Vector3(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, snapping);

        public static TweenerCore<float, float, FloatOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => Lerp.Float(target, () => target.localPosition.y, y =>
            {
                var p = target.localPosition;
                target.localPosition = new Vector3(p.x, y, p.z);
            }, endValue, duration, snapping);

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration,
            RotateMode mode = RotateMode.Fast)
            => Lerp.Rotation(target, () => target.rotation, q => target.rotation = q, endValue, duration, mode);

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration,
            RotateMode mode = RotateMode.Fast)
            => Lerp.Rotation(target, () => target.localRotation, q => target.localRotation = q, endValue, duration, mode);

        // A color property of the material, such as "_EmissionColor".
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Material target, Color endValue, string property, float duration)
            => Lerp.Color(target, () => target.GetColor(property), c => target.SetColor(property, c), endValue, duration);

        public static TweenerCore<float, float, FloatOptions> DOIntensity(this Light target, float endValue, float duration)
            => Lerp.Float(target, () => target.intensity, v => target.intensity = v, endValue, duration);

        public static TweenerCore<float, float, FloatOptions> DOShadowStrength(this Light target, float endValue, float duration)
            => Lerp.Float(target, () => target.shadowStrength, v => target.shadowStrength = v, endValue, duration);

        // Pauses every tween of this target; returns how many it paused.
        public static int DOPause(this Component target) => TweenRunner.PauseFor(target);

        // Kills every tween of this target where it stands; returns how many it killed.
        public static int DOKill(this Component target) => TweenRunner.KillFor(target);
    }

    public static class DOTweenModuleAudio
    {
        public static TweenerCore<float, float, FloatOptions> DOFade(this AudioSource target, float endValue, float duration)
            => Lerp.Float(target, () => target.volume, v => target.volume = v, endValue, duration);

        public static TweenerCore<float, float, FloatOptions> DOPitch(this AudioSource target, float endValue, float duration)
            => Lerp.Float(target, () => target.pitch, v => target.pitch = v, endValue, duration);
    }

    public static class DOTweenModuleSprite
    {
        public static TweenerCore<float, float, FloatOptions> DOFade(this SpriteRenderer target, float endValue, float duration)
            => Lerp.Float(target, () => target.color.a, a =>
            {
                var c = target.color;
                target.color = new Color(c.r, c.g, c.b, a);
            }, endValue, duration);
    }

    public static class DOTweenModuleUI
    {
        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
            => Lerp.Float(target, () => target.alpha, v => target.alpha = v, endValue, duration);

        public static TweenerCore<float, float, FloatOptions> DOFade(this Image target, float endValue, float duration)
            => Lerp.Float(target, () => target.color.a, a =>
            {
                var c = target.color;
                target.color = new Color(c.r, c.g, c.b, a);
            }, endValue, duration);

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Image target, Color endValue, float duration)
            => Lerp.Color(target, () => target.color, c => target.color = c, endValue, duration);

        public static TweenerCore<float, float, FloatOptions> DOValue(this Slider target, float endValue, float duration, bool snapping = false)
            => Lerp.Float(target, () => target.value, v => target.value = v, endValue, duration, snapping);

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration,
            bool snapping = false)
            => Lerp.Vector2(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, snapping);

        public static TweenerCore<float, float, FloatOptions> DOAnchorPosX(this RectTransform target, float endValue, float duration,
            bool snapping = false)
            => Lerp.Float(target, () => target.anchoredPosition.x, x =>
            {
                var p = target.anchoredPosition;
                target.anchoredPosition = new Vector2(x, p.y);
            }, endValue, duration, snapping);

        public static TweenerCore<float, float, FloatOptions> DOAnchorPosY(this RectTransform target, float endValue, float duration,
            bool snapping = false)
            => Lerp.Float(target, () => target.anchoredPosition.y, y =>
            {
                var p = target.anchoredPosition;
                target.anchoredPosition = new Vector2(p.x, y);
            }, endValue, duration, snapping);

        public static TweenerCore<float, float, FloatOptions> DOAnchorPos3DY(this RectTransform target, float endValue, float duration,
            bool snapping = false)
            => Lerp.Float(target, () => target.anchoredPosition3D.y, y =>
            {
                var p = target.anchoredPosition3D;
                target.anchoredPosition3D = new Vector3(p.x, y, p.z);
            }, endValue, duration, snapping);

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOSizeDelta(this RectTransform target, Vector2 endValue, float duration,
            bool snapping = false)
            => Lerp.Vector2(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration, snapping);
    }

    public static class ShortcutExtensionsTMPText
    {
        public static TweenerCore<float, float, FloatOptions> DOFade(this TMP_Text target, float endValue, float duration)
            => Lerp.Float(target, () => target.alpha, a => target.alpha = a, endValue, duration);
    }
}
