/*
 * Plays a rise-and-fade animation on a text label each time its button is clicked. Awake records
 * the label's resting anchored Y, Start registers AnimateShow as the button callback, and each
 * click moves the label back to that Y at full alpha before tweening it upward and toward
 * targetAlpha.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.HUD
{
    public class ButtonFloatingText : MB
    {
        [Header("Settings")]
        [SerializeField] private float animationDuration = .5f;
        [SerializeField] private float targetPositionOffset = 40f;
        [SerializeField] private Ease positionEase = Ease.OutSine;
        [SerializeField] private Ease fadeEase = Ease.OutSine;
        [SerializeField] private Button button;
        [SerializeField] private TMP_Text text;
        [SerializeField] private float targetAlpha;
        
        /// <summary>
        /// Resting anchored Y, read in Awake before any tween has moved the label, so every replay
        /// starts from the same height.
        /// </summary>
        private float initialPosition;

        private void Awake()
        {
            initialPosition = text.rectTransform.anchoredPosition.y;
        }

        void Start()
        {
            button.AddCallback(AnimateShow);
        }

        private void AnimateShow()
        {
            // Position and alpha are reset first so each click starts from the resting state; with
            // a resting Y of 10 and the default offset 40, the label moves from 10 to 50 over 0.5
            // s.
            text.rectTransform.SetAnchoredY(initialPosition);
            text.SetAlpha(1f);
            // SetUpdate(true) runs both tweens on unscaled time, so they still play while
            // Time.timeScale is zero.
            text.rectTransform
                .DOAnchorPos3DY(initialPosition + targetPositionOffset, animationDuration)
                .SetUpdate(true)
                .SetEase(positionEase);

            text
                .DOFade(targetAlpha, animationDuration)
                .SetUpdate(true)
                .SetEase(fadeEase);
        }
        
        private void EditorSetUp()
        {
            this.EnsureComponent(button, out button);
            this.EnsureComponent(text, out text, "FloatingText");
            // Starts the label fully transparent, so it only shows while the click animation
            // plays.
            text.SetAlpha(0);
        }
    }
}
