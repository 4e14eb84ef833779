/*
 * Plain tooltip that writes a caller-supplied header and description and then animates in next to
 * the target.
 */
using TMPro;
using UnityEngine;

namespace Rendania.WorldMap.UI
{
    public class WorldFieldTextTooltip : Tooltip
    {
        [SerializeField] private TMP_Text headerText;
        [SerializeField] private TMP_Text descText;

        /// <summary>
        /// Only the header and description affect what is displayed.
        /// </summary>
        public void Show(RectTransform target, WorldField field, string header, string desc, TooltipSettings settings)
        {
            SetUpName(header, desc);
            AnimateShow(target, settings);
        }

        private void SetUpName(string header, string desc)
        {
            headerText.SetText(header);
            descText.SetText(desc);
        }

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent(headerText, out headerText, "Content/Name");
            this.EnsureComponent(descText, out descText, "Content/Desc");
        }
    }
}
