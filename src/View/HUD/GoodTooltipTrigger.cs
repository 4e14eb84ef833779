/*
 * Shows the shared good tooltip while the pointer is over this element, and hides it on exit or
 * when the component is disabled. SetUp swaps the displayed good. If hideTooltipOnSetUp is set, it
 * first closes a tooltip this trigger left open, so the tooltip does not keep showing the previous
 * good. The parameterless pointer methods let other code drive the same show and hide path without
 * an event.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rendania.View.HUD
{
    public class GoodTooltipTrigger : GameMB, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private RectTransform rect;
        [SerializeField] private GoodTooltipMode tooltipMode;
        [LocalizationString, SerializeField] private string tooltipFootnoteKey;
        [SerializeField] private bool hideTooltipOnSetUp = true;

        private Model.Good good;
        /// <summary>
        /// Records whether this trigger opened the tooltip, so SetUp and OnDisable call Hide only
        /// in that case.
        /// </summary>
        private bool showingTooltip;

        public void SetUp(Model.Good good)
        {
            this.good = good;
            TryHidingTooltip();
            SetActive(true);
        }

        public void OnPointerEnter()
        {
            OnPointerEnter(null);
        }

        public void OnPointerExit()
        {
            OnPointerExit(null);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            ShowTooltip();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            HideTooltip();
        }

        private void TryHidingTooltip()
        {
            if (hideTooltipOnSetUp && showingTooltip)
                HideTooltip();
        }

        private void ShowTooltip()
        {
            showingTooltip = true;
            // The footnote is built fresh on every show from the localization key.
            GetTooltip()?.Show(rect, GetTooltipSettings(), good, tooltipMode, GetTooltipFootnote());
        }

        private void HideTooltip()
        {
            GetTooltip()?.Hide(rect);
            showingTooltip = false;
        }

        private GoodTooltip GetTooltip()
        {
            return MB.TooltipsService.Get<GoodTooltip>();
        }

        private TooltipSettings GetTooltipSettings()
        {
            // Null when no TooltipSettingsOverride sits on this object, and that null is passed on
            // to the tooltip.
            return GetComponent<TooltipSettingsOverride>()?.settings;
        }

        private void OnDisable()
        {
            if (showingTooltip)
                HideTooltip();
        }

        private string GetTooltipFootnote()
        {
            // The footnote key is localized only when set; otherwise null goes through and the
            // tooltip hides its footnote row.
            if (tooltipFootnoteKey.IsNotNone())
                return GetText(tooltipFootnoteKey);

            return null;
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(rect, out rect, null, 0);
        }
    }
}
