/*
 * Inputs passed to IViewMode.HandleInput, covering button clicks, race highlight key down and key
 * up, construction start and completion, harvest slot selection, and cancel.
 */
namespace Rendania.Services {
  public enum ModeInput {
    RaceButtonClick,
    RaceHighlightKeyDown,
    RaceHighlightKeyUp,
    FireButtonClick,
    BuildingPanelShown,
    MoveBuildingClicked,
    SleepButtonClicked,
    ConstructionStarted,
    ConstructionCompleted,
    BuildingDestructionButtonClicked,
    ConstructionCategoryClicked,
    MonitorAlertClicked,
    HarvestSlotSelected,
    HarvestSlotUnselected,
    Cancel
  }
}
