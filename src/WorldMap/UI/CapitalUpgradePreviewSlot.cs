/*
 * Shows one capital upgrade as an icon and, while the pointer hovers it, shows the shared
 * CapitalUpgradeTooltip for that upgrade. SetUp must run first, because the icon and the tooltip
 * both read the stored model.
 */
using Rendania.Model.Meta;
using Rendania.View;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI
{
    public class CapitalUpgradePreviewSlot : WorldMB, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] Image icon;

        CapitalUpgradeModel model;
        /// <summary>
        /// Set only between ShowTooltip and HideTooltip, so it marks that this slot currently has
        /// the tooltip open.
        /// </summary>
        CapitalUpgradeModel shownOnTooltip;

        public void SetUp(CapitalUpgradeModel model)
        {
            this.model = model;
            SetUpIcon();
            SetActive(true);
        }

        void SetUpIcon() => icon.sprite = model.icon;

        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            ShowTooltip();
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            HideTooltip();
        }

        void ShowTooltip()
        {
            shownOnTooltip = model;
            // The null-conditional skips showing when the tooltips service returns no
            // CapitalUpgradeTooltip.
            GetTooltip()?.Show(RectTransform, model);
        }

        void HideTooltip()
        {
            GetTooltip()?.Hide(RectTransform);
            shownOnTooltip = null;
        }

        void OnDisable()
        {
            // Closes the tooltip when the slot is disabled while this slot has it open, so the
            // tooltip does not stay on screen.
            if (shownOnTooltip != null)
                HideTooltip();
        }

        CapitalUpgradeTooltip GetTooltip() => MB.TooltipsService.Get<CapitalUpgradeTooltip>();

        void EditorSetUp()
        {
            EnsureComponent(icon, out icon, "Mask/Icon");
        }
    }
}
