/*
 * World-space tooltip with a header and a description; Show either replaces both texts or reuses
 * the current ones, and Hide deactivates the object directly.
 */
using TMPro;
using UnityEngine;

namespace Rendania.View.HUD
{
    public class SimpleWorldTooltip : WorldTooltip
    {
        [SerializeField] private TMP_Text header;
        [SerializeField] private TMP_Text desc;

        public void Show(Transform target, string header, string desc, TooltipSettings settings = null)
        {
            SetTexts(header, desc);
            AnimateShow(target, settings);
        }
        
        public void Show(Transform target, TooltipSettings settings = null)
        {
            AnimateShow(target, settings);
        }

        private void SetTexts(string header, string desc)
        {
            // There is no layout switch for a missing header, unlike SimpleTooltip.
            this.header.text = header;
            this.desc.text = desc;
        }

        public void Hide()
        {
            SetActive(false);
        }

        protected override void EditorSetUp()
        {
            base.EditorSetUp();
            this.EnsureComponent(header, out header, "Header");
            this.EnsureComponent(desc, out desc, "Desc");
            // EditorSetUp leaves the tooltip inactive so it starts hidden.
            SetActive(false);
        }
    }
}
