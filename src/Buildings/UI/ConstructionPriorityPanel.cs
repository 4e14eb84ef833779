/*
 * Lets the priority widget read and set a building's construction priority, either for that
 * building alone or globally when the "more" modifier is held.
 */
namespace Rendania.Buildings.UI {

public class ConstructionPriorityPanel : BasePriorityPanel {

    protected override int Prio => building.BuildingState.constructionPriority;

    Building building;


    public void SetUp(Building building) {
        this.building = building;
        SetUp();
    }


    protected override void ChangePriority(int newValue) {
        // With the modifier held, the new value goes to ChangeGlobalPriorityTo for this building.
        // Otherwise only this building's priority changes.
        if (InputService.IsTriggering(InputConfig.InputModifierMore)) {
            BuildingsService.ChangeGlobalPriorityTo(building, newValue);
        }
        else {
            BuildingsService.ChangePriorityTo(building, newValue);
        }
    }
}

}
