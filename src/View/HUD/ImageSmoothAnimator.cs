/*
 * Shows a value as an Image fill amount. The SmoothAnimator base eases the value over time, and
 * the result is remapped into the angleMin..angleMax band.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD
{
    public class ImageSmoothAnimator : SmoothAnimator
    {
        [SerializeField] private Image image;
        [SerializeField] private float angleMin = 0.15f;
        [SerializeField] private float angleMax = 0.85f;

        public void UpdateValue(float current)
        {
            // With the defaults, a display value of 0.5 gives a fill of 0.15 + 0.5 × 0.7 = 0.5.
            image.fillAmount = Mathf.Lerp(
                angleMin,
                angleMax,
                CalculateDisplayValue(current)
            );
        }
        
        private void Reset()
        {
            this.EnsureComponent(image, out image);
        }
    }
}
