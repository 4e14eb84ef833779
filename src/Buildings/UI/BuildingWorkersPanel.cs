/*
 * Lays out one BuildingWorkerSlot for each workplace of a production building. SetUp stores the
 * building, moves the panel's top edge down to make room for the move and sleep buttons, and fills
 * the slots. All slots share one radial race menu. Slots beyond the building's workplace count are
 * hidden.
 */
using System.Collections.Generic;
using Rendania.Characters.Villagers;
using Rendania.Model;
using UnityEngine;

namespace Rendania.Buildings.UI {

public class BuildingWorkersPanel : GameMB {

    [Header("Settings")]
    [SerializeField] float topOffsetPerExtraButton = 105;

    [Header("Sections")]
    [SerializeField] List<BuildingWorkerSlot> slots;
    [SerializeField] RacesMenu menu;

    ProductionBuilding building;


    public void SetUp(ProductionBuilding building) {
        this.building = building;
        SetUpHeight();
        Update();
    }


    void SetUpHeight() {
        RectTransform.SetTop(GetTopOffset());
    }


    /// <summary>
    /// Each extra button adds one step to the offset. For example, a building that can be moved and
    /// can sleep gets 2 × 105 = 210 with the default setting.
    /// </summary>
    float GetTopOffset() {
        var offset = 0f;

        if (ConstructionService.CanBeMoved(building)) {
            offset += topOffsetPerExtraButton;
        }

        if (building.CanSleep()) {
            offset += topOffsetPerExtraButton;
        }

        return offset;
    }


    void Update() {
        UpdatSlots();
    }


    void UpdatSlots() {
        var slot = 0;

        foreach (var workplace in building.Workplaces) {
            // The arguments are evaluated left to right, so GetOrCreate and Workplaces[slot] see
            // the current index before GetWorkerAt(slot++) advances it. All three refer to the
            // same workplace.
            GetOrCreate(slots, slot).SetUp(building, building.Workplaces[slot], GetWorkerAt(slot++), menu);
        }

        HideRest(slots, slot);
    }


    Villager GetWorkerAt(int index) {
        // A worker id of 0 marks an unoccupied workplace, which the slot shows as empty.
        if (building.Workers[index] == 0) {
            return null;
        }
        return VillagersService.GetVillager(building.Workers[index]);
    }


    public void Show() {
        // The panel appears only when the building has workplaces and they are active. Otherwise
        // it is hidden.
        SetActive(building.Workplaces.Length != 0 && building.AreWorkplacesActive);
    }


    public void Hide() {
        // The shared race menu is closed along with the panel so it does not stay open on its own.
        menu.Hide();
        SetActive(false);
    }


    public bool Initilized() {
        return building != null;
    }


    protected virtual void EditorSetUp() {
        this.EnsureArray(slots, out slots);
        this.EnsureComponent(menu, out menu, "RacesMenu");

        menu.SetActive(false);
    }

}

}
