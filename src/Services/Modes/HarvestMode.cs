/*
 * Harvest mode, entered when a harvest slot is selected. Listed inputs lead to a new mode sharing
 * the ModeEvents, and others return this instance. The harvest flag is set on start and cleared on
 * exit.
 */
namespace Rendania.Services.Modes {
	public class HarvestMode : IViewMode {
		private readonly ModeEvents events;

		public bool CanBeCancelled => true;

		public HarvestMode(ModeEvents events) {
			this.events = events;
		}

		public IViewMode HandleInput(ModeInput input) {
			switch (input) {
				case ModeInput.RaceButtonClick:
					return new RaceMode(events);
				// Unlike the other modes, the race highlight key does not switch to race mode
				// here. Only the race button click does.
				case ModeInput.RaceHighlightKeyDown:
					return this;
				case ModeInput.MoveBuildingClicked:
					return new MovingMode(events);
				case ModeInput.ConstructionStarted:
					return new ConstructionMode(events);
				case ModeInput.BuildingDestructionButtonClicked:
					return new DestructionMode(events);
				case ModeInput.FireButtonClick:
					return new FireMode(events);
				case ModeInput.BuildingPanelShown
					or ModeInput.ConstructionCategoryClicked
					or ModeInput.HarvestSlotUnselected
					or ModeInput.Cancel:
					return new IdleMode(events);
			}

			return this;
		}

		public void OnStart() {
			events.harvestMode.Value = true;
		}

		public void OnExit() {
			events.harvestMode.Value = false;
		}
	}
}
