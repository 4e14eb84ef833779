/*
 * One header and description block of a tooltip; SetUp writes both texts and activates the block,
 * and nothing here deactivates it.
 */
using TMPro;
using UnityEngine;

namespace Rendania.View.HUD
{
    public class TooltipSegment : MB
    {
        [SerializeField] private TMP_Text header;
        [SerializeField] private TMP_Text desc;

        public void SetUp(string header, string desc)
        {
            this.header.text = header;
            this.desc.text = desc;
            SetActive(true);
        }
        
        private void EditorSetUp()
        {
            this.EnsureComponent(header, out header, "Header");
            this.EnsureComponent(desc, out desc, "Desc");
        }
    }
}
