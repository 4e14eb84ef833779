/*
 * Mode for picking buildings to destroy. Each listed input switches to a new mode sharing the same
 * ModeEvents, and other inputs return this instance. The destruction flag is raised on start and
 * cleared on exit.
 */
namespace Rendania.Services.Modes {
	public class DestructionMode : IViewMode {
		private readonly ModeEvents events;

		public bool CanBeCancelled => true;

		public DestructionMode(ModeEvents events) {
			this.events = events;
		}

		public IViewMode HandleInput(ModeInput input) {
			switch (input) {
				case ModeInput.RaceButtonClick or ModeInput.RaceHighlightKeyDown:
					return new RaceMode(events);
				case ModeInput.FireButtonClick:
					return new FireMode(events);
				case ModeInput.MoveBuildingClicked:
					return new MovingMode(events);
				case ModeInput.ConstructionStarted:
					return new ConstructionMode(events);
				case ModeInput.HarvestSlotSelected:
					return new HarvestMode(events);
				// Clicking the destruction button again toggles back to idle, and so do a monitor
				// alert click, a category click or Cancel.
				case ModeInput.BuildingDestructionButtonClicked
					or ModeInput.ConstructionCategoryClicked
					or ModeInput.MonitorAlertClicked
					or ModeInput.Cancel:
					return new IdleMode(events);
			}

			return this;
		}

		public void OnStart() {
			events.buildingDestructionMode.Value = true;
		}

		public void OnExit() {
			events.buildingDestructionMode.Value = false;
		}
	}
}
