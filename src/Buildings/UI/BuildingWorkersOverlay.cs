/*
 * Shows a production building's workers over it: a header with the name and filled versus total
 * workplaces, one slot per workplace, and icons for the building's visible tags. SetUp refreshes
 * the slots, icons and text but not the position. UpdatePositon does that separately and does
 * nothing until a building has been set. The races menu is handed to every slot and is hidden
 * along with the overlay.
 */
using MyBox;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Rendania.View;
using System.Collections.Generic;
using Rendania.Characters.Villagers;
using Rendania.Services;
using Rendania.Model;

namespace Rendania.Buildings.UI {
    public class BuildingWorkersOverlay : GameMB, IPointerEnterHandler {

        [SerializeField] TMP_Text workersText;
        [SerializeField] RacesMenu menu;
        [SerializeField] HorizontalLayout layout;
        [SerializeField] SimpleHorizontalResizer resizer;
        [SerializeField] VerticalLayout iconsLayout;
        [SerializeField] List<BuildingWorkerSlot> slots;
        [SerializeField] List<SpecializationIcon> specializationIcons;

        ProductionBuilding building;

        public void SetUp(ProductionBuilding building) {
            this.building = building;
            UpdatSlots();
            UpdateSpecIcons();
            UpdateWorkersText();
            SetActive(true);
        }

        void UpdatSlots() {

            int index = 0;
            foreach(var model in building.Workplaces) {
                // Workers run parallel to Workplaces, so each slot gets its workplace model and
                // the worker at the same index. At the end, index is the slot count passed to the
                // layout and the resizer.
                this
                    .GetOrCreate(slots, index)
                    .SetUp(building, model, GetWorkerAt(index++), menu);
            }
            this.HideRest(slots, index);
            layout.Rebuild(slots);
            resizer.Resize(index);

        }

        Villager GetWorkerAt(int index) {
            // A worker id of 0 marks an empty workplace and yields null instead of a villager
            // lookup.
            return building.Workers[index] == 0
                ? null
                : GameMB.VillagersService.GetVillager(building.Workers[index]);
        }

        void UpdateWorkersText() {
            // A building with two of its three workplaces filled reads as its name followed by
            // 2/3.
            workersText.text = $"{building.DisplayName} {building.CountWorkers()}/{building.Workplaces.Length}";
        }

        void UpdateSpecIcons() {

            int index = 0;
            foreach(var model in building.BuildingModel.tags) {

                if(!model.visible) {
                    continue;
                }

                this.GetOrCreate(specializationIcons, index++).SetUp(model);

            }
            this.HideRest(specializationIcons, index);
            iconsLayout.Rebuild(specializationIcons);
        }

        public void Hide() {
            menu.Hide();
            SetActive(false);
        }

        public void OnPointerEnter(PointerEventData eventData) {
            // Making the overlay the last sibling draws it above other overlays under the same
            // parent.
            transform.SetAsLastSibling();
        }

        public void UpdatePositon() {

            if(building == null) {
                return;
            }

            transform.position = RectUtils.WorldToCanvasPos(GameMB.GameController.OverlayCamera, GameMB.GameController.HUD, building.Center);
        }

        protected virtual void EditorSetUp() {
            this.EnsureComponent(ref workersText, "Header");
            this.EnsureComponent(ref menu, "RacesMenu");
            this.EnsureComponent(ref layout, "Slots");
            this.EnsureComponent(ref resizer, "Slots");
            this.EnsureComponent(ref iconsLayout, "Slots/SpecIcons");
            this.EnsureArray(ref slots);
            this.EnsureArray(ref specializationIcons);
            menu.SetActive(false);
        }
    }
}
