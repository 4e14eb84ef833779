/*
 * Screen-space tooltip with two layouts, header plus description or description alone, and an
 * optional footnote. Each text-setting path hides the footnote and picks the layout from whether a
 * header was given; only the footnote overload shows the footnote again afterwards. The text-free
 * Show keeps whatever texts were last set.
 */
using TMPro;
using UnityEngine;

namespace Rendania.View.HUD
{
    public class SimpleTooltip : Tooltip
    {
        [Header("Both")]
        [SerializeField] private GameObject bothContent;
        [SerializeField] private TMP_Text   header;
        [SerializeField] private TMP_Text   desc;
        [SerializeField] private TMP_Text   footnote;
        [Header("Desc Only")]
        [SerializeField] private GameObject descOnlyContent;
        [SerializeField] private TMP_Text   descOnly;

        public void Show(RectTransform target, string header, string desc, TooltipSettings settings = null)
        {
            SetTexts(header, desc);
            AnimateShow(target, settings);
        }
        
        /// <summary>
        /// Reuses the texts already in place, including the layout and footnote state.
        /// </summary>
        public void Show(RectTransform target, TooltipSettings settings = null)
        {
            AnimateShow(target, settings);
        }

        public void Show(RectTransform target, string header, string desc, string footnote, TooltipSettings settings = null)
        {
            Show(target, header, desc, settings);
            // Must follow the Show call, because SetTexts inside it hides the footnote.
            SetUpFootnote(footnote);
        }

        public void SetTexts(string header, string desc)
        {
            // A null or empty header selects the description-only layout.
            SetContent(hasHeader: !string.IsNullOrEmpty(header));
            HideFootnote();
            this.header.text = header;
            this.desc.text = desc;
            // The description goes to both layouts, so switching layout never shows stale text.
            descOnly.text = desc;
        }

        private void SetContent(bool hasHeader)
        {
            bothContent.SetActive(hasHeader);
            descOnlyContent.SetActive(!hasHeader);
        }

        private void SetUpFootnote(string text)
        {
            footnote.text = text;
            footnote.SetParentActive(true);
        }

        private void HideFootnote()
        {
            footnote.SetParentActive(false);
        }

        public void Hide()
        {
            // Hiding goes through ForceHide of the base tooltip rather than a plain deactivation.
            ForceHide();
        }

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            EnsureComponent(bothContent, out bothContent, "BothContent");
            this.EnsureComponent(header, out header, "BothContent/Header");
            this.EnsureComponent(desc, out desc, "BothContent/Desc");
            this.EnsureComponent(footnote, out footnote, "Footnote/Text");
            EnsureComponent(descOnlyContent, out descOnlyContent, "DescOnlyContent");
            this.EnsureComponent(descOnly, out descOnly, "DescOnlyContent/Desc");
            SetActive(false);
        }
    }
}
