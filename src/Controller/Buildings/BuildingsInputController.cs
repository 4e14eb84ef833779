/*
 * Turns key presses over the building under the mouse into actions: sleep or wake, move, rotate in
 * place, copy, and asking ConstructionService to show the previous or next building. Each frame it
 * first skips input while a building panel is open, the game is not idle, or the pointer is over
 * UI. Each action checks its preconditions and plays a failure click when they are not met.
 */
using Rendania.Buildings;
using Rendania.Buildings.UI;
using Rendania.Model;
using UnityEngine;

namespace Rendania.Controller.Buildings
{
	public class BuildingsInputController : GameMB
	{
		private void Start() => SetUpUpdate(SelfUpdate);

		private void SelfUpdate()
		{
			if (ShouldIgnoreInput())
				return;

			// The else-if chain handles at most one action per frame, in this order, even if
			// several bindings fire together.
			if (MB.InputService.WasTriggered(MB.InputConfig.SleepBuilding)) // Sleep
				TryToSleep(GetMouseoverBuilding());
			else if (MB.InputService.WasTriggered(MB.InputConfig.MoveBuilding)) // Move
				TryToMove(GetMouseoverBuilding());
			else if (MB.InputService.WasTriggered(MB.InputConfig.BuildingRotation)) // Rotate
				TryToRotate(GetMouseoverBuilding());
			else if (MB.InputService.WasTriggered(MB.InputConfig.CopyBuilding)) // Copy
				TryToCopy(GetMouseoverBuilding());

			else if (MB.InputService.WasTriggered(MB.InputConfig.MoveToPrevBuilding)) // Show prev
				TryToShowPrev(GetMouseoverBuilding());

			else if (MB.InputService.WasTriggered(MB.InputConfig.MoveToNextBuilding)) // Show next
				TryToShowNext(GetMouseoverBuilding());
		}

		private void TryToShowPrev(Building building)
		{
			if (!CanMoveBetween(building))
			{
				PlayFailedClickSound();
				return;
			}

			ConstructionService.ShowPrev(building.Name, building.Id);
		}

		private void TryToShowNext(Building building)
		{
			if (!CanMoveBetween(building))
			{
				PlayFailedClickSound();
				return;
			}

			ConstructionService.ShowNext(building.Name, building.Id);
		}

		private bool ShouldIgnoreInput()
		{
			return BuildingPanel.currentBuilding != null ||
			       !ModeService.Idle.Value ||
			       MB.InputService.IsOverUI();
		}

		private void TryToSleep(Building building)
		{
			// Unlike the other actions, having no building under the mouse ends here silently,
			// without the failure sound.
			if (building == null)
				return;

			if (!building.CanSleep())
			{
				PlayFailedClickSound();
				return;
			}

			// Toggles the state: a sleeping building is woken, an awake one is put to sleep.
			if (building.IsSleeping.Value)
				building.WakeUp();
			else
				building.Sleep();

			PlayRegularClickSound();
		}

		private void TryToMove(Building building)
		{
			if (!CanBeMoved(building))
			{
				PlayFailedClickSound();
				return;
			}

			new BuildingMover().MoveBuilding(building);
		}

		private void TryToRotate(Building building)
		{
			if (!CanBeRotated(building))
			{
				PlayFailedClickSound();
				return;
			}

			new BuildingMover().RotateBuildingInPlace(building);
		}

		private bool CanBeMoved(Building building)
		{
			if (building == null)
				return false;

			// Moving needs both permission and enough resources to pay for the move.
			return ConstructionService.CanBeMoved(building) &&
			       ConstructionService.CanAffordMove(building);
		}

		private bool CanMoveBetween(Building building)
		{
			if (building == null)
				return false;

			// Also refused while the move-between lock is held.
			return ConstructionService.CanMoveBetween(building.BuildingModel) &&
			       !ConstructionService.MovingBetweenLock.IsLocked();
		}

		private bool CanBeRotated(Building building)
		{
			if (building == null)
				return false;

			// Rotation needs the model to allow it, the building to be movable and
			// ConstructionService to accept an in-place rotation; no affordability check is made.
			return building.BuildingModel.canRotate &&
			       ConstructionService.CanBeMoved(building) &&
			       ConstructionService.CanBeRotatedInPlace(building);
		}

		private void TryToCopy(Building building)
		{
			if (!CanCopy(building))
			{
				PlayFailedClickSound();
				return;
			}

			// Copying places nothing itself; it publishes the model as a construction request for
			// other listeners.
			GameBlackboardService.BuildingConstructionRequested.OnNext(building.BuildingModel);
		}

		private bool CanCopy(Building building) =>
			building != null
			&& GameContentService.IsUnlocked(building.BuildingModel)
			&& ConstructionService.CanConstruct(building.BuildingModel);

		/// <summary>
		/// The as cast yields null when the hovered object is not a Building, which each Try method
		/// rejects.
		/// </summary>
		private Building GetMouseoverBuilding() => GameInputService.MouseoverObject.Value as Building;
	}
}
