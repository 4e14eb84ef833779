/*
 * Displays one good as an icon with an amount counter, and shows or hides the shared GoodTooltip
 * as the pointer enters or leaves. SetUp stores the good, refreshes the icon and counter, may hide
 * a tooltip still open for the previous good, and activates the slot. The showingTooltip flag
 * records whether this slot opened the tooltip, so OnDisable and a repeated SetUp can close it.
 * The footnote comes from a dynamic text source if one is assigned, otherwise from a localization
 * key, and is suppressed during the first tutorial in an active game.
 */
using Rendania.Model;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Rendania.View.HUD
{
    public class GoodSlot : GameMB, IPointerEnterHandler, IPointerExitHandler, ISlot
    {
        [SerializeField]
        private Image icon;
        [SerializeField]
        private TMP_Text counter;
        [SerializeField]
        private RectTransform rect;
        /// <summary>
        /// When this is GoodTooltipMode.None, ShowTooltip and HideTooltip both return early, so the
        /// tooltip is never touched.
        /// </summary>
        [SerializeField]
        private GoodTooltipMode tooltipMode;
        [SerializeField]
        private bool autoHideCounter;
        /// <summary>
        /// When true, calling SetUp again while this slot's tooltip is open hides it, so the
        /// tooltip does not keep describing the previous good.
        /// </summary>
        [SerializeField]
        private bool hideTooltipOnSetUp = true;
        [SerializeField]
        [LocalizationString]
        private string tooltipFootnoteKey;
        [SerializeField]
        private DynamicText dynamicFootnoteTextSource;
        private Good good;
        private bool showingTooltip;

        public void SetUp(Good good)
        {
            this.good = good;

            SetUpIcon();
            SetUpCounter();
            TryHidingTooltip();

            SetActive(true);
        }

        public void SetDimmed(bool isDimmed)
        {
            // Passing null returns the Image to its default material.
            icon.material = isDimmed
                ? MB.Prefabs.UIGreyscaleMaterial
                : null;
        }

        private void SetUpIcon()
        {
            icon.sprite = MB.Settings.GetGood(good).icon;
        }

        private void SetUpCounter()
        {
            // With autoHideCounter on, an amount of 0 or 1 hides the counter's parent. For
            // example, amount 1 shows no number, while amount 3 shows "3".
            if (good.amount <= 1 && autoHideCounter)
            {
                counter.transform.parent.SetActive(false);
                return;
            }

            counter.text = good.amount.ToString();
            counter.transform.parent.SetActive(true);
        }

        /// <summary>
        /// These parameterless overloads let other code trigger the same tooltip behavior without a
        /// pointer event. The event data is not used.
        /// </summary>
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
            if (tooltipMode == GoodTooltipMode.None)
                return;

            // The flag is set even when GetTooltip returns null, so OnDisable will still run
            // HideTooltip later.
            showingTooltip = true;
            GetTooltip()
                ?.Show(
                    rect,
                    GetTooltipSettings(),
                    good,
                    tooltipMode,
                    GetTooltipFootnote()
                );
        }

        private void HideTooltip()
        {
            if (tooltipMode == GoodTooltipMode.None)
                return;

            GetTooltip()?.Hide(rect);
            showingTooltip = false;
        }

        private GoodTooltip GetTooltip()
        {
            return MB.TooltipsService.Get<GoodTooltip>();
        }

        private TooltipSettings GetTooltipSettings()
        {
            // Returns null when the slot has no TooltipSettingsOverride component, and that null
            // is passed on to the tooltip's Show.
            return GetComponent<TooltipSettingsOverride>()?.settings;
        }

        /// <summary>
        /// Closes the shared tooltip if this slot had opened it, so the tooltip does not stay on
        /// screen after its slot is disabled.
        /// </summary>
        private void OnDisable()
        {
            if (showingTooltip)
                HideTooltip();
        }

        private string GetTooltipFootnote()
        {
            // This check comes first, so during the first tutorial neither the dynamic source nor
            // the key produces a footnote.
            if (IsGameActive && MB.TutorialService.IsFirstTutorial(Biome))
                return null;

            if (dynamicFootnoteTextSource != null)
                return dynamicFootnoteTextSource.GetDynamicText();

            if (!tooltipFootnoteKey.IsNone())
                return GetText(tooltipFootnoteKey);

            return null;
        }

        public Image GetIcon()
        {
            return icon;
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(ref rect);
            this.EnsureComponent(ref icon, "Icon");
            this.EnsureComponent(ref counter, "Counter/Text");
        }
    }
}
