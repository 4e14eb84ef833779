/*
 * Mode for relocating a building. Listed inputs switch to a new mode sharing the ModeEvents, and
 * anything else keeps this instance. The moving flag is raised on start and cleared on exit.
 */
namespace Rendania.Services.Modes {
	public class MovingMode : IViewMode {
		private readonly ModeEvents events;

		public bool CanBeCancelled => true;

		public MovingMode(ModeEvents events) {
			this.events = events;
		}

		public IViewMode HandleInput(ModeInput input) {
			switch (input) {
				case ModeInput.RaceButtonClick or ModeInput.RaceHighlightKeyDown:
					return new RaceMode(events);
				case ModeInput.FireButtonClick:
					return new FireMode(events);
				case ModeInput.ConstructionStarted:
					return new ConstructionMode(events);
				case ModeInput.BuildingDestructionButtonClicked:
					return new DestructionMode(events);
				case ModeInput.HarvestSlotSelected:
					return new HarvestMode(events);
				// A second move click toggles back to idle. SleepButtonClicked also ends moving
				// here, the only mode in which that input does anything.
				case ModeInput.MoveBuildingClicked
					or ModeInput.SleepButtonClicked
					or ModeInput.ConstructionCategoryClicked
					or ModeInput.Cancel
					or ModeInput.BuildingPanelShown:
					return new IdleMode(events);
			}

			return this;
		}

		public void OnStart() {
			events.buildingMovingMode.Value = true;
		}

		public void OnExit() {
			events.buildingMovingMode.Value = false;
		}
	}
}
