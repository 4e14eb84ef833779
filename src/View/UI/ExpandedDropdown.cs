/*
 * Extends the TMP dropdown so that opening it scrolls the option list to the currently selected
 * entry.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rendania.View.UI
{
    public class ExpandedDropdown : TMP_Dropdown
    {
        public override void OnPointerClick(PointerEventData eventData)
        {
            base.OnPointerClick(eventData);

            // Skips the scroll when the click landed on something holding a Scrollbar, so dragging
            // the list's own scrollbar is not undone.
            if (!IsActive() || !IsInteractable() || (eventData.selectedObject != null && eventData.selectedObject.GetComponentInChildren<Scrollbar>() != null))
                return;

            var scrollbar = gameObject.GetComponentInChildren<ScrollRect>()?.verticalScrollbar;
            // Needs at least two options, which also keeps the division below from dividing by
            // zero.
            if (options.Count > 1 && scrollbar != null)
            {
                // For 5 options with value 2 the ratio is 2/4 = 0.5; value 0 gives 0.001
                // top-to-bottom (clamped up from 0) or 1 otherwise.
                if (scrollbar.direction == Scrollbar.Direction.TopToBottom)
                    scrollbar.value = Mathf.Max(0.001f, (float)value / (options.Count - 1));
                else
                    scrollbar.value = Mathf.Max(0.001f, 1f - (float)value / (options.Count - 1));
            }
        }
    }
}
