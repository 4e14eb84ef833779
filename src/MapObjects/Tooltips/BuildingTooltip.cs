/*
 * Plain building tooltip. Show records the building and hands it to the base class, which anchors
 * the tooltip on the building view's UI parent. OnShow then writes the name, description, category
 * label and icon from the building model.
 */
using Rendania.Buildings;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.MapObjects.Tooltips {
    public class BuildingTooltip : MapObjectTooltip {
        [SerializeField] private TMP_Text nameText;
        [SerializeField] private TMP_Text descText;
        [SerializeField] private TMP_Text labelText;
        [SerializeField] private Image icon;

        private Building building;

        public void Show(Building building) {
            // Has to be set before base.Show, because the base calls GetAnchor, which reads
            // building.
            this.building = building;
            base.Show(building);
        }

        protected override void OnShow() {
            SetUpTexts();
            SetUpIcon();
        }

        private void SetUpTexts() {
            // The display names are read through their Text property and assigned to text
            // directly.
            nameText.text = building.BuildingModel.displayName.Text;
            descText.text = building.BuildingModel.Description;
            labelText.text = building.BuildingModel.category.displayName.Text;
        }

        private void SetUpIcon() {
            icon.sprite = building.BuildingModel.icon;
        }

        protected override float GetShowDelay() {
            return MB.Settings.tooltipsConfig.buildingDelay;
        }

        protected override Transform GetAnchor() {
            return building.BuildingView.UIParent;
        }

        #region Editor Setup

        protected override void EditorSetUp() {
            this.EnsureComponent(nameText, out nameText, "Content/Name");
            this.EnsureComponent(descText, out descText, "Content/Desc");
            this.EnsureComponent(labelText, out labelText, "Content/Label");
            this.EnsureComponent(icon, out icon, "Content/IconParent/Icon");
            base.EditorSetUp();
        }

        #endregion
    }
}
