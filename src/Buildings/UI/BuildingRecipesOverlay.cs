/*
 * Base for floating recipe panels placed over a building. SetUp stores the building, writes its
 * name, asks the subclass to fill the recipe slots through UpdateSlots, positions the panel on the
 * HUD canvas and shows it. Subclasses keep their own typed reference and assign it before calling
 * this SetUp, because UpdateSlots runs inside it.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rendania.Buildings.UI {
    public abstract class BuildingRecipesOverlay : GameMB, IPointerEnterHandler {

        [SerializeField] TMP_Text nameText;
        [SerializeField] protected List<BuildingRecipeSlot> slots;

        Building building;

        protected abstract void UpdateSlots();

        protected void SetUp(Building building) {
            this.building = building;
            SetUpName();
            UpdateSlots();
            UpdatePosition();
            SetActive(true);
        }

        void SetUpName() {
            nameText.SetText(building.DisplayName);
        }

        void UpdatePosition() {
            transform.position = RectUtils.WorldToCanvasPos(GameMB.GameController.OverlayCamera, GameMB.GameController.HUD, building.Center);
        }

        public void Hide() {
            SetActive(false);
        }

        public void OnPointerEnter(PointerEventData eventData) {
            transform.SetAsLastSibling();
        }

        protected virtual void EditorSetUp() {
            this.EnsureComponent(ref nameText, "Slots/Header");
            this.EnsureArray(ref slots);
            this.SetActive(false);
        }
    }
}
