/*
 * View mode active while a building is being placed. HandleInput returns the next mode, built on
 * the same ModeEvents, or this instance for inputs not listed. OnStart and OnExit set and clear
 * the construction flag.
 */
namespace Rendania.Services.Modes {
	public class ConstructionMode : IViewMode {
		private readonly ModeEvents events;

		public bool CanBeCancelled => true;

		public ConstructionMode(ModeEvents events) {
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
				case ModeInput.BuildingDestructionButtonClicked:
					return new DestructionMode(events);
				case ModeInput.HarvestSlotSelected:
					return new HarvestMode(events);
				// Finishing construction, clicking a category or cancelling drops back to idle.
				// ConstructionStarted is not listed, so it keeps this mode.
				case ModeInput.ConstructionCompleted
					or ModeInput.ConstructionCategoryClicked
					or ModeInput.Cancel:
					return new IdleMode(events);
			}

			return this;
		}

		public void OnStart() {
			events.buildingConstructionMode.Value = true;
		}

		public void OnExit() {
			events.buildingConstructionMode.Value = false;
		}
	}
}
