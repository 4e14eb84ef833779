/*
 * Flashes an Image once: it activates the image, fades it up to targetAlpha and then fades it back
 * to zero.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Rendania.Controller.Editor;

namespace Rendania.View.HUD 
{
    public class UIBlink : MB
    {
        [SerializeField] private float inDuration = .25f;
        [SerializeField] private float outDuration = .25f;
        [SerializeField] private float targetAlpha = 1f;
        [SerializeField] private Ease inEase = Ease.Linear;
        [SerializeField] private Ease outEase = Ease.Linear;
        [SerializeField] private Image image;

        public void Blink()
        {
            image.SetActive(true);
            DOTweenModuleUI.DOFade(image, targetAlpha, inDuration)
                .SetEase(inEase);
            // The fade-out is delayed by inDuration, so the two tweens run back to back. With the
            // defaults, the blink peaks at 0.25 seconds and ends at 0.5 seconds, leaving the image
            // active at alpha 0.
            DOTweenModuleUI.DOFade(image, 0, outDuration)
                .SetEase(outEase)
                .SetDelay(inDuration);            
        }

        public void EditorSetUp()
        {
            EnsureComponent(image, out image);
            // The image starts inactive, and Blink is what turns it on.
            image.SetActive(false);
        }

        private void Reset() => EnsureComponent(image, out image);
    }
}
