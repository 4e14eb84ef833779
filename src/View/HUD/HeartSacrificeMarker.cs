/*
 * Shows a marker over the fuel category's HUD slot while a sacrifice effect is enabled on the
 * hearth. After SetUp, a slow periodic update toggles the content and, while it is visible, moves
 * the marker onto the slot that matches fuelCategory.
 */
using Rendania.Model;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rendania.View.HUD
{
    public class HeartSacrificeMarker : GameMB
    {
        [SerializeField] private GoodCategoryModel fuelCategory;
        [SerializeField] private GameObject content;

        private List<GoodsCategoryHUDSlot> slots;

        public void SetUp(List<GoodsCategoryHUDSlot> slots)
        {
            this.slots = slots;
            SetUpSlowUpdate(SlowUpdate);
            // Runs once right away so the marker is correct before the first slow tick.
            SlowUpdate();
        }

        private void SetUpPosition()
        {
            if (slots == null) return;

            var fuelSlot = FindFuelSlot(slots);
            // If no slot matches the fuel category, the marker keeps its previous position.
            if (fuelSlot == null) return;

            transform.position = fuelSlot.Position;
        }

        private void SlowUpdate()
        {
            content.SetActive(IsAnyFuelUsed());

            if (content.activeSelf)
                SetUpPosition();
        }

        /// <summary>
        /// Reads only the first entry's value in BuildingsService.Hearths. First() throws if that
        /// collection is empty.
        /// </summary>
        private bool IsAnyFuelUsed() => BuildingsService.Hearths.First().Value.IsAnySacrificeEffectEnabled();
        private GoodsCategoryHUDSlot FindFuelSlot(List<GoodsCategoryHUDSlot> slots) => slots.FirstOrDefault(s => s.IsMatchingCategory(fuelCategory));

        private void EditorSetUp()
        {
            EnsureComponent(content, out content, name: "Content");
        }
    }
}
