/*
 * Pointer-driven trigger for the SimpleTooltip from TooltipsService, whose texts come from
 * functions supplied by another component and are evaluated anew on each show or refresh.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rendania.View.HUD
{
    public class SimpleTooltipRemoteTrigger : GameMB, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private bool consumeInput;

        private Func<string> headerSource;
        private Func<string> descSource;
        private bool        showingTooltip;


        /// <summary>
        /// Leaves headerSource untouched, so without an earlier two-argument call the header is
        /// null and the tooltip shows the description only.
        /// </summary>
        public void SetUp(Func<string> descSource)
        {
            this.descSource = descSource;
        }
        
        public void SetUp(Func<string> headerSource, Func<string> descSource)
        {
            this.headerSource = headerSource;
            this.descSource = descSource;
        }

        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            if (consumeInput)
                eventData.Use();

            Show();
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            Hide();
        }

        private void Show()
        {
            showingTooltip = true;
            GetTooltip()?.Show(RectTransform, headerSource?.Invoke(), descSource?.Invoke(), GetSettings());
        }

        private void Hide()
        {
            GetTooltip()?.Hide();
            showingTooltip = false;
        }

        private void OnDisable()
        {
            // Hides on disable so a tooltip opened by this trigger does not stay up after it is
            // gone.
            if (showingTooltip)
                Hide();
        }

        public void RefreshTexts()
        {
            // Re-reads both sources into an open tooltip; SetTexts also hides any footnote.
            GetTooltip()?.SetTexts(headerSource?.Invoke(), descSource?.Invoke());
        }

        private TooltipSettings GetSettings()
        {
            // Null when no override component is present, which Show treats as its default.
            return GetComponent<TooltipSettingsOverride>()?.settings;
        }

        private SimpleTooltip GetTooltip()
        {
            return TooltipsService.Get<SimpleTooltip>();
        }
    }
}
