/*
 * Base for components that ease a displayed number toward a changing target value; subclasses call
 * CalculateDisplayValue every frame with the latest value.
 */
using UnityEngine;

namespace Rendania.View.HUD
{
    public abstract class SmoothAnimator : MB
    {
        [SerializeField] private float duration = 1f;
        [SerializeField] private bool unscaledTime = true;
        [SerializeField] private EasingFunc ease;

        private float animateFrom;
        private float animateTo;
        private float lastValue;
        private float lastChangeTime;

        protected float CalculateDisplayValue(float current)
        {
            // A new target restarts the animation from the value last shown, so a change during an
            // animation continues from the current display instead of jumping.
            if (animateTo != current)
            {
                animateFrom = lastValue;
                animateTo = current;
                lastChangeTime = GetTime();
            }

            // With duration 1, a change at 10 s and a current time of 10.25 s, t is 0.25.
            // Mathf.Lerp clamps the eased value, so the display holds at the target once it
            // reaches 1.
            var t = (GetTime() - lastChangeTime) / duration;
            lastValue = Lerp(t);
            return lastValue;
        }

        private float Lerp(float t)
        {
            if (animateTo == animateFrom)
            {
                return animateFrom;
            }

            return Mathf.Lerp(animateFrom, animateTo, Easing.GetEasingFunc(ease).Invoke(t));
        }

        private float GetTime() => unscaledTime
            ? Time.unscaledTime
            : Time.time;
    }
}
