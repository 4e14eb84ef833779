/*
 * World marker over a spring that reacts to an extractor: it grows and takes the in-range colour
 * while the extractor stands on the spring's field, then shrinks back with the out colour when it
 * leaves. SetUp applies the starting look without animation. Update polls every frame and tweens
 * only when the on-field result changes.
 */
using DG.Tweening;
using Rendania.Buildings;
using Rendania.Services;
using Rendania.View.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.MapObjects.UI
{
    public class SpringIndicator : GameMB
    {
    #region UI
        [SerializeField] Image icon;
        [SerializeField] Image highlight;
        [SerializeField] WorldIndicator indicator;
    #endregion

    #region Anim
        [Header("Anim")]
        [SerializeField] Ease easeIn = Ease.OutQuad;
        [SerializeField] Ease easeOut = Ease.OutSine;
        [SerializeField] float duration = 0.1f;
        [SerializeField] float targetScale = 1.5f;
    #endregion

    #region Colors
        [Header("Colors")]
        [SerializeField] Color inColor;
        [SerializeField] Color outColor;
    #endregion

        Spring spring;
        Extractor extractor;
        /// <summary>
        /// Last on-field result, so Update starts a tween only on a change instead of restarting it
        /// every frame.
        /// </summary>
        bool inRange;

        public void SetUp(Spring spring, Extractor extractor)
        {
            this.spring = spring;
            this.extractor = extractor;

            SetUpIcon();
            SetUpInRange();
            SetUpIndicator();

            SetActive(true);
        }

        void SetUpIcon()
        {
            icon.sprite = spring.Model.Icon;
        }

        void SetUpIndicator()
        {
            indicator.SetTarget(spring.Center);
        }

        /// <summary>
        /// Resets to normal size and the out colour whatever inRange is, and leaves inRange
        /// unchanged.
        /// </summary>
        public void Highlight()
        {
            highlight.color = outColor;
            transform.localScale = Vector3.one;
            SetActive(true);
        }

        public void Unhiglight()
        {
            SetActive(false);
        }

        /// <summary>
        /// A placed extractor gets the colour but no growth, matching SetUpInRange's scale of 1 for
        /// placed extractors.
        /// </summary>
        void ShowInRange()
        {
            inRange = true;
            highlight.color = inColor;
            if (!extractor.state.placed)
                transform.DOScale(targetScale, duration).SetEase(easeIn);
        }

        void ShowOutsideRange()
        {
            inRange = false;
            highlight.color = outColor;
            transform.DOScale(1, duration).SetEase(easeOut);
        }

        /// <summary>
        /// Sets the starting look directly instead of tweening, so SetUp shows the right state at
        /// once.
        /// </summary>
        void SetUpInRange()
        {
            if (!IsOnTop())
            {
                transform.localScale = Vector3.one;
                highlight.color = outColor;
                inRange = false;
                return;
            }

            float scale = extractor.state.placed ? 1f : targetScale;
            transform.localScale = new Vector3(scale, scale, scale);
            highlight.color = inColor;
            inRange = true;
        }

        void Update()
        {
            if (extractor == null)
                return;

            var isCurrentlyInRange = IsOnTop();
            if (isCurrentlyInRange && !inRange)
                ShowInRange();
            else if (!isCurrentlyInRange && inRange)
                ShowOutsideRange();
        }

        /// <summary>
        /// False while no extractor is set. On top means the extractor occupies the same field as
        /// the spring.
        /// </summary>
        bool IsOnTop()
        {
            return extractor != null && extractor.Field == spring.Field;
        }
    #region Editor

        void EditorSetUp()
        {
            this.EnsureComponent(icon, out icon, "Icon");
            this.EnsureComponent(highlight, out highlight, "BG");
        }
    #endregion
    }
}
