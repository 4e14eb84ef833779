/*
 * Fire mode of the view state machine. Listed inputs build the next mode on the shared ModeEvents,
 * and any other input keeps this instance. OnStart and OnExit raise and clear the fire flag.
 */
namespace Rendania.Services.Modes {
	public class FireMode : IViewMode {
		private readonly ModeEvents events;

		public bool CanBeCancelled => true;

		public FireMode(ModeEvents events) {
			this.events = events;
		}

		public IViewMode HandleInput(ModeInput input) {
			switch (input) {
				case ModeInput.RaceButtonClick or ModeInput.RaceHighlightKeyDown:
					return new RaceMode(events);
				case ModeInput.MoveBuildingClicked:
					return new MovingMode(events);
				case ModeInput.ConstructionStarted:
					return new ConstructionMode(events);
				case ModeInput.BuildingDestructionButtonClicked:
					return new DestructionMode(events);
				case ModeInput.HarvestSlotSelected:
					return new HarvestMode(events);
				// A second fire button click toggles back to idle, as does showing a building
				// panel, clicking a category or cancelling.
				case ModeInput.FireButtonClick
					or ModeInput.BuildingPanelShown
					or ModeInput.ConstructionCategoryClicked
					or ModeInput.Cancel:
					return new IdleMode(events);
			}

			return this;
		}

		public void OnStart() {
			events.fireMode.Value = true;
		}

		public void OnExit() {
			events.fireMode.Value = false;
		}
	}
}
