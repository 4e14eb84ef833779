/*
 * Displays a good's icon with a range text built from the good's amount and a second number, and
 * shows the shared good tooltip on hover. reverseTexts swaps which number comes first. The
 * footnote comes from the footnoteSource delegate if given, otherwise from the serialized
 * localization key, otherwise there is none. Public parameterless pointer methods let other code
 * use the same show and hide path.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using Rendania.Model;

namespace Rendania.View.HUD
{
    public class RangeGoodSlot : GameMB, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private Image icon;
        [SerializeField] private TMP_Text counter;
        [LocalizationString, SerializeField] private string tooltipFootnoteKey;

        private Good good;
        /// <summary>
        /// The second value of the range text, supplied by the caller; IngredientsMenuSlot, for
        /// example, passes the available amount.
        /// </summary>
        private int range;
        private bool reverseTexts;
        private bool showingTooltip;
        private Func<string> footnoteSource;

        public void SetUp(Good good, int range, bool reverseTexts = false, Func<string> footnoteSource = null)
        {
            this.good = good;
            this.range = range;
            this.reverseTexts = reverseTexts;
            this.footnoteSource = footnoteSource;

            SetUpIcon();
            SetUpCounter();
            SetActive(true);
        }

        private void SetUpIcon()
        {
            icon.sprite = MB.Settings.GetGood(good).icon;
        }

        public void SetDimmed(bool isDimmed)
        {
            // SetUp never touches the material, so a reused slot keeps its last dimmed look until
            // this is called again.
            icon.material = isDimmed ? MB.Prefabs.UIGreyscaleMaterial : null;
        }

        private void SetUpCounter()
        {
            counter.text = GetText();
        }

        private string GetText()
        {
            // For example, with amount 5 and range 12 the normal order passes (5, 12) and the
            // reversed order passes (12, 5).
            return !reverseTexts ? MB.RichTextService.GetRichRangeText(good.amount, range)
                                 : MB.RichTextService.GetRichRangeText(range, good.amount);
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
            if (showingTooltip)
                HideTooltip();
        }

        private void ShowTooltip()
        {
            showingTooltip = true;
            GetTooltip()?.Show(RectTransform, GetTooltipSettings(), MB.Settings.GetGood(good), GoodTooltipMode.Default, GetTooltipFootnote());
        }

        private void HideTooltip()
        {
            GetTooltip()?.Hide(RectTransform);
            showingTooltip = false;
        }

        private GoodTooltip GetTooltip()
        {
            return MB.TooltipsService.Get<GoodTooltip>();
        }

        private TooltipSettings GetTooltipSettings()
        {
            return GetComponent<TooltipSettingsOverride>()?.settings;
        }

        private void OnDisable()
        {
            TryHidingTooltip();
        }

        private string GetTooltipFootnote()
        {
            // The delegate takes precedence over the key, even when it returns null.
            if (footnoteSource != null)
                return footnoteSource.Invoke();
            
            if (tooltipFootnoteKey.IsNotNone())
                return GetText(tooltipFootnoteKey);

            return null;
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(icon, out icon, "Icon", 0);
            this.EnsureComponent(counter, out counter, "Counter/Text", 0);
        }
    }
}
