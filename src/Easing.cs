using System;
using UnityEngine;

namespace Rendania
{
    /// <summary>
    /// Easing curves over t from 0 to 1, each giving 0 at 0 and 1 at 1. t outside that range is
    /// not clamped, so callers that need it clamp the result themselves (Mathf.Lerp does).
    /// </summary>
    public static class Easing
    {
        public static Func<float, float> GetEasingFunc(EasingFunc ease) => ease switch
        {
            EasingFunc.InQuad => t => t * t,
            EasingFunc.OutQuad => t => 1 - (1 - t) * (1 - t),
            EasingFunc.InOutQuad => t => t < .5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t),
            EasingFunc.InCubic => t => t * t * t,
            EasingFunc.OutCubic => t => 1 - (1 - t) * (1 - t) * (1 - t),
            EasingFunc.InOutCubic => t => t < .5f ? 4 * t * t * t : 1 - 4 * (1 - t) * (1 - t) * (1 - t),
            EasingFunc.InSine => t => 1 - Mathf.Cos(t * Mathf.PI / 2),
            EasingFunc.OutSine => t => Mathf.Sin(t * Mathf.PI / 2),
            EasingFunc.InOutSine => t => (1 - Mathf.Cos(t * Mathf.PI)) / 2,
            _ => t => t
        };
    }
}
