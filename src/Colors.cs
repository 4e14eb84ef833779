/*
 * Shared UI colors, plus a mapping from a signed amount to a tint.
 */
using UnityEngine;

namespace Rendania
{
    public static class Colors
    {
        public static readonly Color LightRed = new Color(0.792f, 0.325f, 0.325f, 1f);
        public static readonly Color LightGreen = new Color(0.678f, 1f, 0.184f, 1f);
        public static readonly Color LightYellow = new Color(0.924f, 0.648f, 0.152f, 1f);

        public static readonly Color DarkRed = new Color(0.623f, 0.333f, 0.333f, 1f);
        public static readonly Color DarkGreen = new Color(0.364f, 0.427f, 0.274f, 1f);
        public static readonly Color DarkYellow = new Color(0.924f, 0.648f, 0.152f, 1f);

        public static readonly Color AvailableBlue = new Color(0.1177f, 0.7686f, 0.9245f, 1f);

        /// <summary>
        /// Positive amounts get DarkGreen, negative ones DarkRed, and exactly zero DarkYellow; for
        /// example, 5 gives green and -1 gives red.
        /// </summary>
        public static Color GetColorForAmount(int amount)
        {
            if (amount > 0)
                return DarkGreen;

            if (amount < 0)
                return DarkRed;

            return DarkYellow;
        }
    }
}
