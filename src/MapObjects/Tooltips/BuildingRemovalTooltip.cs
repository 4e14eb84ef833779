/*
 * Tooltip shown before a building is removed. It fills the name, category label and icon, switches
 * between a removal-possible and a removal-impossible panel, and lists the goods that would be
 * refunded. All content is written in Show before the base Show call rather than in OnShow, so it
 * reflects the building at the moment the tooltip was requested.
 */
using System.Collections.Generic;
using Rendania.Buildings;
using Rendania.Model;
using Rendania.View.HUD;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.MapObjects.Tooltips {
    public class BuildingRemovalTooltip : MapObjectTooltip {
        [SerializeField] private TMP_Text nameText;
        [SerializeField] private TMP_Text labelText;
        [SerializeField] private Image icon;
        [SerializeField] private GameObject removalPossibleParent;
        [SerializeField] private GameObject removalInpossibleParent;
        [SerializeField] private List<GoodSlot> slots;

        private Building building;

        public void Show(Building building) {
            this.building = building;
            SetUpTexts();
            SetUpIcon();
            SetUpRemovalPanel();
            SetUpSlots();
            base.Show(building);
        }

        private void SetUpTexts() {
            nameText.SetText(building.BuildingModel.displayName);
            labelText.SetText(building.BuildingModel.category.displayName);
        }

        private void SetUpIcon() {
            icon.sprite = building.BuildingModel.icon;
        }

        private void SetUpSlots() {
            // When nothing is refunded, HideRest is called with index 0, so the whole slot list is
            // passed to it and no slot is filled here.
            if (!building.ShouldRefundGoodsOnRemoval()) {
                HideRest(slots, 0);
                return;
            }

            int i = 0;
            foreach (var good in building.BuildingState.deliveredGoods.goods) {
                // Each delivered good is copied into a new Good and multiplied by the refund rate
                // that EffectsService returns for the model's base refund rate.
                GetOrCreate(slots, i++).SetUp(new Good(good) * EffectsService.GetBuildingRefundRate(building.BuildingModel.baseRefundRate));
            }

            HideRest(slots, i);
        }

        private void SetUpRemovalPanel() {
            // The two panels get opposite values from CanBeDestroyed, so only the matching panel
            // is active.
            removalPossibleParent.SetActive(building.CanBeDestroyed());
            removalInpossibleParent.SetActive(!building.CanBeDestroyed());
        }

        protected override void OnHide() {
            building = null;
        }

        protected override float GetShowDelay() {
            return MB.Settings.tooltipsConfig.buildingRemovalDelay;
        }

        protected override Transform GetAnchor() {
            return building.BuildingView.UIParent;
        }

        #region Editor Setup

        protected override void EditorSetUp() {
            this.EnsureComponent(nameText, out nameText, "Content/Name");
            this.EnsureComponent(labelText, out labelText, "Content/Label");
            this.EnsureComponent(icon, out icon, "Content/IconParent/Icon");
            EnsureComponent(removalPossibleParent, out removalPossibleParent, "Content/RemovePossiblePanel");
            EnsureComponent(removalInpossibleParent, out removalInpossibleParent, "Content/RemoveNotPossiblePanel");
            EnsureArray(slots, out slots);
            base.EditorSetUp();
        }

        #endregion
    }
}
