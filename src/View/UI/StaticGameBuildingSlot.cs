/*
 * Wraps a StaticBuildingSlot for a placed building: SetUp hands the building's model to the slot
 * for display, and clicking the multi-button focuses the game input on that building.
 */
using Rendania.Buildings;
using Rendania.Services.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Rendania.View.UI
{
    public class StaticGameBuildingSlot: GameMB, ISlot
    {
        [SerializeField] private StaticBuildingSlot slot;
        [SerializeField] private MultiButton multiButton;

        private Building building;

        private void Start()
        {
            multiButton.AddListener(OnClick);
        }

        public void SetUp(Building building)
        {
            this.building = building;

            slot.SetUp(building.BuildingModel);
        }

        private void OnClick()
        {
            // Uses the building stored by SetUp, so a click before SetUp passes null.
            GameInputService.Focus(building, true);
        }

        private void EditorSetUp()
        {
            this.EnsureComponent(slot, out slot);
            this.EnsureComponent(multiButton, out multiButton, "Image");
        }
    }
}
