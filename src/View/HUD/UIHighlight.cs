/*
 * Highlights by fading an Image in and out, tracking the wanted state in isOn. Highlight turns the
 * image on and fades it to targetAlpha over 0.2 seconds. Unhighlight fades it to zero and then
 * turns it off only if no Highlight arrived during the fade. The Force variants set alpha
 * immediately without tweens.
 */
using Rendania.Controller.Editor;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Rendania.View.HUD 
{
    public class UIHighlight : MB, IHighlight
    {
        [SerializeField] private float targetAlpha = 1;
        [SerializeField] private Ease ease = Ease.Linear;

        [SerializeField] Image image;

        /// <summary>
        /// The most recently requested state. The fade-out callback reads it, so a late-finishing
        /// fade does not hide a highlight requested in the meantime.
        /// </summary>
        private bool isOn;

        public void Highlight()
        {
            isOn = true;
            image.SetActive(true);
            DOTweenModuleUI.DOFade(image, targetAlpha, .2f)
                .SetEase(ease);       
        }

        public void Unhighlight()
        {
            // An inactive image is already hidden, so no fade is started and isOn is left as it
            // is.
            if (!image.gameObject.activeSelf) return;

            isOn = false;
            DOTweenModuleUI.DOFade(image, 0, .2f).OnComplete(OnUnhilightCompleted);            
        }

        private void OnUnhilightCompleted()
        {
            // If Highlight ran while the fade-out was playing, isOn is true again and the image
            // stays active.
            if (!isOn) 
                image.SetActive(false);
        }


        public void ForceHighlight()
        {
            isOn = true;
            image.SetAlpha(1);
            image.SetActive(true);
        }

        public void ForceUnhighlight()
        {
            isOn = false;
            // Only alpha is cleared here, so the image stays active but invisible.
            image.SetAlpha(0);
        }

        public void SwitchForceHighlight(bool isOn)
        {
            if (isOn) ForceHighlight();
            else ForceUnhighlight();
        }

        public void SwitchHighlight(bool isOn)
        {
            if (isOn) Highlight();
            else Unhighlight();
        }

        private void EditorShow()
        {
            image.SetActive(true);
            image.SetAlpha(1);
        }

        private void EditorHide()
        {
            image.SetActive(false);
            image.SetAlpha(0);
        }

        public void EditorSetUp()
        {
            EnsureComponent(image, out image);
            // Puts the image into its hidden state: inactive and at alpha 0.
            EditorHide();
        }

        private void Reset()
        {
            EnsureComponent(image, out image);
        }
    }
}
