/*
 * Extension methods that change only the alpha of an Image or TMP text color, or only its RGB.
 */
using TMPro;
using UnityEngine.UI;
using Color = UnityEngine.Color;

namespace Rendania
{
    public static class UnityExtensions
    {
        public static void SetAlpha(this Image image, float alpha)
        {
            var color = image.color;
            image.color = new Color(color.r, color.g, color.b, alpha);
        }

        /// <summary>
        /// Takes RGB from color and keeps the image's current alpha, ignoring color.a.
        /// </summary>
        public static void SetWithoutAlpha(this Image image, Color color)
        {
            image.color = new Color(color.r, color.g, color.b, image.color.a);
        }

        public static void SetAlpha(this TMP_Text text, float alpha)
        {
            var color = text.color;
            text.color = new Color(color.r, color.g, color.b, alpha);
        }
    }
}
