/*
 * A category tab of the wiki popup. SetUp binds it to one panel, whose tooltip text becomes the
 * tab's label, and to a callback. Clicking the button hands that panel to the callback, and Pick
 * and Unpick turn the highlight on and off.
 */
using Rendania.View;
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using QFSW.QC;
using Rendania.Model.Configs;

namespace Rendania.View.UI.Wiki
{
    public class WikiCategoryButton : MB
    {
        public WikiCategoryPanel Panel => panel;

        [SerializeField] private Button button;
        [SerializeField] private TMP_Text text;
        [SerializeField] private GameObject highlight;
        
        private WikiCategoryPanel panel;
        private Action<WikiCategoryPanel> callback;

        // ---

        public void Start()
        {
            button.AddCallback(OnClick);
        }

        public void SetUp(WikiCategoryPanel panel, Action<WikiCategoryPanel> callback)
        {
            this.panel = panel;
            this.callback = callback;
            
            SetUpText();
        }

        private void SetUpText() => text.text = Panel.tooltipText.Text;
        
        public void Pick() => highlight.SetActive(true);

        public void Unpick() => highlight.SetActive(false);
        
        /// <summary>
        /// SetUp must have run before the first click, since the callback is only set there.
        /// </summary>
        private void OnClick() => callback(panel);

        // ---
        

        private string GetTooltipDesc() => panel.tooltipText.Text;

        #region Editor
        private void EditorSetUp()
        {
            EnsureComponent(button, out button);
            EnsureComponent(highlight, out highlight, "Glow");
            EnsureComponent(text, out text, "Text");
            // The highlight starts off, so no tab looks picked until the popup picks one.
            highlight.SetActive(false);
        }
        #endregion
    }
}
