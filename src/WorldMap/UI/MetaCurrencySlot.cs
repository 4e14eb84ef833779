/*
 * Shows one meta currency with an icon, an optional name and an amount counter, and opens the
 * shared good tooltip for that currency's good on hover unless tooltips are disabled. SetUp can
 * run again and again on the same slot, as WorldCurrenciesBar does on an interval, so it can close
 * an open tooltip each time and can move the slot to the end of its siblings. The icon, the name
 * and the good are looked up in the settings by the currency's name.
 */
using Rendania.Model;
using Rendania.View;
using Rendania.View.HUD;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rendania.WorldMap.UI
{
    public class MetaCurrencySlot : WorldMB, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] Image icon;
        [SerializeField] TextPlate counter;
        [SerializeField] TMP_Text nameText;
        [SerializeField] RectTransform rect;

        /// <summary>
        /// When true, every SetUp closes a tooltip this slot has open; when false, the tooltip
        /// stays up across refreshes.
        /// </summary>
        [SerializeField] bool hideTooltipOnSetUp = true;
        [SerializeField] bool disableTooltip;
        [SerializeField] bool autoColorCounter;

        MetaCurrency currency;
        bool showingTooltip;

        public void SetUp(MetaCurrency currency, bool setAsLast = false)
        {
            this.currency = currency;

            SetUpIcon();
            SetUpName();
            SetUpCounter();
            SetAsLast(setAsLast);
            TryHidingTooltip();
            SetActive(true);
        }

        void SetUpIcon() => icon.sprite = MB.Settings.GetMetaCurrency(currency.name).Icon;

        void SetUpName()
        {
            // The name text is optional; a slot without one shows only the icon and the amount.
            if (nameText == null) return;

            nameText.text = MB.Settings.GetMetaCurrency(currency.name).DisplayName;
        }

        void SetUpCounter()
        {
            counter.SetText(currency.amount.ToString(), RectTransform.rect.width);

            // With auto coloring, the amount is white when MetaEconomyService.Have accepts this
            // currency and amount, and red otherwise.
            if (autoColorCounter)
                counter.SetColor(MB.MetaEconomyService.Have(currency) ? Color.white : Color.red);
        }

        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
        {
            if (disableTooltip) return;

            ShowTooltip();
        }

        void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
        {
            if (disableTooltip) return;

            HideTooltip();
        }

        void TryHidingTooltip()
        {
            if (hideTooltipOnSetUp && showingTooltip)
                HideTooltip();
        }

        void ShowTooltip()
        {
            showingTooltip = true;
            // Anchors to the serialized rect and shows the good in None mode.
            GetTooltip()?.Show(rect, GetTooltipSettings(), MB.Settings.GetMetaCurrency(currency.name).good, GoodTooltipMode.None);
        }

        void HideTooltip()
        {
            GetTooltip()?.Hide(rect);
            showingTooltip = false;
        }

        GoodTooltip GetTooltip() => MB.TooltipsService.Get<GoodTooltip>();
        /// <summary>
        /// Uses the settings of a TooltipSettingsOverride on this object when one is attached.
        /// </summary>
        TooltipSettings GetTooltipSettings() => GetComponent<TooltipSettingsOverride>()?.settings;

        void OnDisable()
        {
            // Closes the tooltip when this slot is disabled while it has the tooltip open.
            if (showingTooltip)
                HideTooltip();
        }

        /// <summary>
        /// Moves the slot only when the flag is true; false leaves the sibling order unchanged and
        /// does not move the slot back.
        /// </summary>
        public void SetAsLast(bool setAsLast)
        {
            if (setAsLast)
                transform.SetAsLastSibling();
        }

        void EditorSetUp()
        {
            EnsureComponent(rect, out rect);
            EnsureComponent(icon, out icon, "Icon");
            EnsureComponent(counter, out counter, "Counter/Text");
            EnsureComponent(nameText, out nameText, "NameText");
        }
    }
}
