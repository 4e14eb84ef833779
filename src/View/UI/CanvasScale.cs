using UnityEngine;

namespace Rendania.View.UI
{
    /// <summary>
    /// The canvas size in UI units, as RuntimeCanvasScaler last measured it after a UI-size or
    /// resolution change.
    /// </summary>
    public static class CanvasScale
    {
        public static Vector2 Resolution { get; set; }
    }
}
