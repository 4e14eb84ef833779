/*
 * Race mode, entered by the race button or the race highlight key. Listed inputs lead to a new
 * mode on the shared ModeEvents, and others return this instance. OnStart and OnExit raise and
 * clear the race flag.
 */
namespace Rendania.Services.Modes {
	public class RaceMode : IViewMode {
		private readonly ModeEvents events;

		public bool CanBeCancelled => true;

		public RaceMode(ModeEvents events) {
			this.events = events;
		}

		public IViewMode HandleInput(ModeInput input) {
			switch (input) {
				// Clicking the race button again keeps race mode rather than toggling it off. Only
				// this mode reacts to releasing the highlight key, which returns to idle.
				case ModeInput.RaceButtonClick:
					return this;
				case ModeInput.RaceHighlightKeyUp:
					return GetRaceHighlightKeyUpResult();
				case ModeInput.FireButtonClick:
					return new FireMode(events);
				case ModeInput.MoveBuildingClicked:
					return new MovingMode(events);
				case ModeInput.ConstructionStarted:
					return new ConstructionMode(events);
				case ModeInput.BuildingDestructionButtonClicked:
					return new DestructionMode(events);
				case ModeInput.HarvestSlotSelected:
					return new HarvestMode(events);
				case ModeInput.ConstructionCategoryClicked
					or ModeInput.Cancel:
					return new IdleMode(events);
			}

			return this;
		}

		private IViewMode GetRaceHighlightKeyUpResult() {
			return new IdleMode(events);
		}

		public void OnStart() {
			events.raceMode.Value = true;
		}

		public void OnExit() {
			events.raceMode.Value = false;
		}
	}
}
