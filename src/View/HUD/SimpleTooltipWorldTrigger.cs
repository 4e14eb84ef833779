/*
 * Hover trigger for the SimpleWorldTooltip, anchored to a Transform rather than a RectTransform,
 * with texts from localization keys.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rendania.View.HUD
{
    public class SimpleTooltipWorldTrigger : GameMB, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private Transform target;
        [Header("Texts")]
        [LocalizationString]
        [SerializeField] private string headerKey;
        [LocalizationString]
        [SerializeField] private string descKey;
        [Header("Settings")]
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

            // Both keys set header and description. A description key alone passes a null header,
            // which SimpleWorldTooltip writes as is with no layout switch. Without a description
            // key the last texts are reused.
            if (headerExists && descExists)
                GetTooltip()?.Show(target, GetText(headerKey), GetText(descKey), GetSettings());
            else if(descExists)
                GetTooltip()?.Show(target, header: null, GetText(descKey), GetSettings());
            else
                GetTooltip()?.Show(target, GetSettings());
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            // Unlike the screen trigger, consumeInput marks exit events as used as well as enter
            // events.
            if (consumeInput)
                eventData.Use();
            
            Hide();
        }

        private void Hide()
        {
            GetTooltip()?.Hide();
            showingTooltip = false;
        }
        
        private void OnDisable()
        {
            // Hides on disable only while this trigger's own show is still open, so an object
            // turned off mid-hover leaves no tooltip behind.
            if (showingTooltip)
                Hide();
        }
        
        private SimpleWorldTooltip GetTooltip()
        {
            return TooltipsService.Get<SimpleWorldTooltip>();
        }
        
        private TooltipSettings GetSettings()
        {
            return GetComponent<TooltipSettingsOverride>()?.settings;
        }
        
        private void Reset()
        {
            // Unity calls Reset when the component is added or reset in the Inspector, and this
            // fills target through EnsureComponent.
            this.EnsureComponent(target, out target);
        }
    }
}
