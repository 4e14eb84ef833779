namespace Rendania.Services.Modes {
	/// <summary>
	/// Default mode, reached when another mode is cancelled or toggled off. It reports
	/// CanBeCancelled as false, and Cancel and other unlisted inputs keep this instance. Listed
	/// inputs build the matching mode on the same ModeEvents, and the idle flag is set and cleared
	/// on start and exit.
	/// </summary>
	public class IdleMode : IViewMode {
		private readonly ModeEvents events;

		public bool CanBeCancelled => false;

		public IdleMode(ModeEvents events) {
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
				case ModeInput.BuildingDestructionButtonClicked:
					return new DestructionMode(events);
				case ModeInput.HarvestSlotSelected:
					return new HarvestMode(events);
			}

			return this;
		}

		public void OnStart() {
			events.idle.Value = true;
		}

		public void OnExit() {
			events.idle.Value = false;
		}
	}
}
