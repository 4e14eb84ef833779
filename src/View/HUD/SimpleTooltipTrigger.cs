/*
 * Shows a SimpleTooltip on hover with texts from localization keys, preferring an assigned tooltip
 * over the one from TooltipsService. Subclasses replace GetDesc to format the description, as the
 * keybind triggers do.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rendania.View.HUD
{
    public class SimpleTooltipTrigger : GameMB, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private SimpleTooltip tooltip;
        [SerializeField] private RectTransform target;
        [LocalizationString]
        [SerializeField] private string headerKey;
        [LocalizationString]
        [SerializeField] protected string descKey;
        [SerializeField] private bool consumeInput;

        private bool showingTooltip;

        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            if (consumeInput)
                eventData.Use();
            
            Show();
        }

        private void Show()
        {
            showingTooltip = true;
            bool headerExists = !string.IsNullOrEmpty(headerKey);
            bool descExists = !string.IsNullOrEmpty(descKey);

            // Both keys give header and description, and a description key alone gives the
            // description-only layout. With no description key the tooltip keeps its previous
            // texts, so a header key by itself is not shown.
            if (headerExists && descExists)
                GetTooltip()?.Show(target, GetText(headerKey), GetDesc(), GetSettings());
            else if (descExists)
                GetTooltip()?.Show(target, header: null, GetDesc(), GetSettings());
            else 
                GetTooltip()?.Show(target, GetSettings());
        }

        protected virtual string GetDesc()
        {
            return GetText(descKey);
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            Hide();
        }

        private void Hide()
        {
            GetTooltip()?.Hide();
            showingTooltip = false;
        }
        
        private void OnDisable()
        {
            // Closes an open tooltip when this component is disabled so it is not left on screen.
            if (showingTooltip)
                Hide();
        }
        
        private SimpleTooltip GetTooltip()
        {
            // An assigned tooltip field wins; otherwise the one from TooltipsService is used.
            return tooltip ?? TooltipsService.Get<SimpleTooltip>();
        }
        
        private TooltipSettings GetSettings()
        {
            return GetComponent<TooltipSettingsOverride>()?.settings;
        }

        private void Reset()
        {
            this.EnsureComponent(target, out target);
        }
    }
}
