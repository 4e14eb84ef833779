/*
 * Sets the effects panel's minimum height from the building's controls and workplaces before
 * handing the slot count to a vertical resizer. For production buildings, the minimum is the space
 * for the move and sleep buttons plus one step per workplace. Other buildings keep whatever
 * minimum the resizer already had.
 */
using Rendania.Services;
using Rendania.View;
using UnityEngine;

namespace Rendania.Buildings.UI {

public class EffectsPanelHeightManager : GameMB {

    [SerializeField]
    float minHeightWithMoveButton = 105;
    [SerializeField]
    float minHeightPerWorker = 50;
    [SerializeField]
    SimpleVerticalResizer resizer;


    public void Resize(Building building, int slots) {
        if (building is ProductionBuilding pb) {
            AdjustMinSize(building, pb.Workplaces.Length);
        }

        resizer.Resize(slots);
    }


    void AdjustMinSize(Building building, int workers) {
        // For example, a movable building that can sleep and has 3 workplaces gets 105 + 105 + 3 ×
        // 50 = 360 with the default settings.
        resizer.minHeight = GetMoveButtonHeight(building)
            + GetSleepButtonHeight(building)
            + GetWorkersHeight(workers);
    }


    float GetMoveButtonHeight(Building building) {
        if (!ConstructionService.CanBeMoved(building)) {
            return 0;
        }
        return minHeightWithMoveButton;
    }

    /// <summary>
    /// The sleep button reserves the same height as the move button, minHeightWithMoveButton.
    /// </summary>
    float GetSleepButtonHeight(Building building) {
        if (!building.CanSleep()) {
            return 0;
        }
        return minHeightWithMoveButton;
    }


    float GetWorkersHeight(int workers) {
        return workers * minHeightPerWorker;
    }
}

}
