/*
 * Tooltip listing what a building under construction costs, pairing each cost good with the amount
 * held in storage. It is anchored on the building view's UI parent and does nothing while
 * building-moving mode is on.
 */
using System.Collections.Generic;
using Rendania.Buildings;
using Rendania.Model;
using Rendania.View.HUD;
using UnityEngine;

namespace Rendania.MapObjects.Tooltips {
    public class BuildingConstructionTooltip : MapObjectTooltip {
        [SerializeField] private List<RangeGoodSlot> requirementsSlots;

        private Building building;

        public void Show(Building building) {
            // While buildings are being moved the call returns early, leaving the stored building
            // and the tooltip's state as they were.
            if (ModeService.BuildingMovingMode.Value) {
                return;
            }

            this.building = building;
            base.Show(building);
        }

        protected override void OnShow() {
            // OnHide clears this field, so null means the tooltip was hidden. A destroyed building
            // is skipped as well.
            if (building == null || building.Destroyed) {
                return;
            }

            SetUpSlots();
        }

        private void SetUpSlots() {
            // i counts filled slots, in cost order. For three costs, slots 0 to 2 are set up and
            // HideRest is called with 3.
            int i = 0;
            foreach (Good good in ConstructionService.GetConstructionCostFor(building.BuildingModel)) {
                GetOrCreate(requirementsSlots, i++)
                    .SetUp(good, StorageService.GetAmount(good.name), true);
            }

            HideRest(requirementsSlots, i);
        }

        protected override void OnHide() {
            building = null;
        }

        protected override float GetShowDelay() {
            return MB.Settings.tooltipsConfig.buildingConstructionDelay;
        }

        protected override Transform GetAnchor() {
            return building.BuildingView.UIParent;
        }

        #region Editor Setup

        protected override void EditorSetUp() {
            this.EnsureArray(requirementsSlots, out requirementsSlots);
            base.EditorSetUp();
        }

        #endregion
    }
}
