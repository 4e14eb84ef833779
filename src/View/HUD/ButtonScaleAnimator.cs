/*
 * Scales a transform up while the pointer is over a button and back down when it leaves. The
 * target is the optional field or, if that is unset, this object's own transform. The resting
 * scale is read once in Awake from the X axis and applied to all axes by DOScale.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rendania.View.HUD
{
    public class ButtonScaleAnimator : MB, IPointerEnterHandler, IPointerExitHandler
    {
        [Header("Anim Settings")]
        [SerializeField] private float animTargetScaleFactor = 1.2f;
        [SerializeField] private float animDuration = .25f;
        [SerializeField] private Ease animEase = Ease.OutBack;
        [SerializeField] private Button button;
        [Header("Optional")]
        [SerializeField] private Transform target;
        
        private float initialScale;

        private void Awake()
        {
            initialScale = GetTarget().localScale.x;
        }

        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            // With a resting X scale of 1 and the default factor 1.2, hovering grows the target to
            // 1.2 and leaving returns it to 1, each over 0.25 s.
            if (button.enabled && button.interactable)
            {
                GetTarget()
                    .DOScale(initialScale * animTargetScaleFactor, animDuration)
                    .SetEase(animEase);
            }
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            GetTarget()
                .DOScale(initialScale, animDuration)
                .SetEase(animEase);
        }

        /// <summary>
        /// Resolved on every call, so assigning target at runtime redirects the next tween.
        /// </summary>
        private Transform GetTarget() => target != null ? target : transform;

        private void Reset()
        {
            this.EnsureComponent(button, out button);
        }
    }
}
