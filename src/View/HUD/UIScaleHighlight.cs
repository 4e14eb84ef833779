/*
 * Highlights by tweening this transform's scale up by a factor and back to the scale it had when
 * the object woke.
 */
using Rendania.Controller.Editor;
using UnityEngine;
using DG.Tweening;

namespace Rendania.View.HUD 
{
    public class UIScaleHighlight : MB, IHighlight
    {
        [SerializeField] private float animTargetScaleFactor = 1.2f;
        [SerializeField] private float animDuration = .25f;
        [SerializeField] private Ease animEase = Ease.OutBack;

        private float initialScale;

        private void Awake()
        {
            // Only the x axis is stored. DOScale with a single float sets every axis, so x becomes
            // the base for all three.
            initialScale = transform.localScale.x;
        }

        public void Highlight()
        {
            // With the defaults and a starting scale of 1, this tweens to 1.2 over 0.25 seconds.
            // The OutBack ease briefly overshoots the target before settling.
            transform.DOScale(initialScale * animTargetScaleFactor, animDuration).SetEase(animEase);
        }

        public void Unhighlight()
        {
            transform.DOScale(initialScale, animDuration).SetEase(animEase);
        }
    }
}
