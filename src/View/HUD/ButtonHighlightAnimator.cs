/*
 * Drives a UIHighlight from pointer hover over a button. Entering highlights only while the button
 * component is enabled and interactable, but leaving always unhighlights, so a highlight shown
 * before the button was disabled still clears on exit.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rendania.View.HUD
{
    public class ButtonHighlightAnimator : MB, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private Button button;
        [SerializeField] private UIHighlight highlight;

        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            if (button.enabled && button.interactable)
            {
                highlight.Highlight();
            }
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            highlight.Unhighlight();
        }

        private void Reset()
        {
            this.EnsureComponent(button, out button);
            this.EnsureComponent(highlight, out highlight, "Highlight");
        }
    }
}
