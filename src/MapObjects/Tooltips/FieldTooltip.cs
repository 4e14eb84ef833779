/*
 * Tooltip for a map field, anchored on the field's own transform. Its header, description and show
 * delay all come from the FieldTooltipConfig passed to Show.
 */
using Rendania.Model.Configs;
using Rendania.View;
using TMPro;
using UnityEngine;

namespace Rendania.MapObjects.Tooltips {
    public class FieldTooltip : MapObjectTooltip {
        [SerializeField] private TMP_Text nameText;
        [SerializeField] private TMP_Text descText;

        private FieldTooltipConfig config;
        private Field field;

        public void Show(Field field, FieldTooltipConfig config) {
            this.field = field;
            // Both fields must be set before Show(field). The base Show calls GetAnchor, which
            // reads field, and GetShowDelay and SetUpTexts read config.
            this.config = config;
            Show(field);
        }

        protected override void OnShow() {
            SetUpTexts();
        }

        private void SetUpTexts() {
            nameText.text = config.header.Text;
            descText.text = config.description.Text;
        }

        protected override float GetShowDelay() {
            return config.delay;
        }

        protected override Transform GetAnchor() {
            return field.transform;
        }

        #region Editor Setup

        protected override void EditorSetUp() {
            this.EnsureComponent(nameText, out nameText, "Content/Name");
            this.EnsureComponent(descText, out descText, "Content/Desc");
            base.EditorSetUp();
        }

        #endregion
    }
}
