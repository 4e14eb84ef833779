/*
 * Rotates a RectTransform around Z to show a smoothly eased value. The band angleMin..angleMax is
 * given as fractions of a full clockwise turn.
 */
using UnityEngine;

namespace Rendania.View.HUD
{
    public class UIRotationSmoothAnimator : SmoothAnimator
    {
        [SerializeField] private RectTransform toRotate;
        [SerializeField] private float angleMin = 0.15f;
        [SerializeField] private float angleMax = 0.85f;

        public void UpdateValue(float current)
        {
            // With the defaults, a display value of 0 gives -54° and a value of 1 gives -306°.
            toRotate.localRotation =
                Quaternion.Euler(new Vector3(0f, 0f, Mathf.Lerp(
                    -360 * angleMin,
                    -360 * angleMax,
                    CalculateDisplayValue(current))
                ));
        }

        private void Reset()
        {
            this.EnsureComponent(toRotate, out toRotate);
        }
    }
}
