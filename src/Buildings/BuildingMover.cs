/*
 * Runs one interactive relocation of a placed building. MoveBuilding charges any moving cost,
 * hides the original and lifts it off the grid, creates a fresh copy of the same model that
 * mirrors its rotation and properties, and enters moving mode. Move then awaits the copy's
 * placing. If placing finishes, the original takes the copy's position and rotation, its workers
 * are interrupted and construction may be reset. If moving mode turns off first, the cost is
 * refunded and a cancel event fires. The completed flag lets only one of these outcomes run.
 * Dispose then puts the original back on the grid if it still exists and removes the copy.
 */
using System;
using Cysharp.Threading.Tasks;
using Rendania.Characters.Villagers;
using Rendania.Model;
using Rendania.Model.State;
using Rendania.Services;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Buildings
{
  public class BuildingMover : Serviceable, IDisposable
  {
    /// <summary>
    /// Holds the mode and removal subscriptions; they are released together in Dispose.
    /// </summary>
    private readonly CompositeDisposable disposables = new();

    private Building original;
    private Building copy;
    private bool disposed;
    private bool completed;
    /// <summary>
    /// Records whether a cost was actually taken, so a cancel refunds only what was paid.
    /// </summary>
    private bool pricePaid;

    public void MoveBuilding(Building building)
    {
      if (DebugModes.Assertions)
      {
        Assert.IsFalse(ModeService.BuildingMovingMode.Value);
      }

      Log.Info($"[Mov] Start moving {building}");
      // Payment comes first, while the original is still intact and its model is readable.
      PayForMoving(building);
      // Sets the shared static Building.lastRotation to the building's current rotation.
      PrepareRotation(building);
      PrepareOriginal(building);
      // Must follow PrepareOriginal, because the copy is built from the stored original.
      PrepareCopy();
      PrepareMode();
      PrepareForDestruction();

      PlayMoveStartedSound();
      DispatchStartEvent();

      Move().Forget();
    }

    /// <summary>
    /// ConstructionService decides whether a cost applies. If it does, the model's movingCost is
    /// removed from main storage.
    /// </summary>
    private void PayForMoving(Building building)
    {
      if (!ConstructionService.HasMovingCost(building))
      {
        pricePaid = false;
        return;
      }

      pricePaid = true;
      StorageService.Main.Remove(building.BuildingModel.movingCost.ToGood());
    }

    private void RefundMoving(Building building)
    {
      if (!pricePaid)
      {
        return;
      }

      StorageService.Main.Store(building.BuildingModel.movingCost.ToGood());
    }

    private void PrepareRotation(Building building)
    {
      Building.lastRotation = building.BuildingState.rotation;
    }

    private void PrepareOriginal(Building building)
    {
      original = building;
      original.Hide();
      original.BuildingState.lifted = true;
      ConstructionService.RemoveFromGrid(original);
    }

    private void PrepareCopy()
    {
      // The copy is created at rotation 0 and then turned to match the original. Creating it uses
      // a new unique id.
      copy = new BuildingCreator().CreateBuilding(original.BuildingModel, 0);
      CopyRotation(original, copy);
      CopyProperties(original, copy);
    }

    /// <summary>
    /// The subscription is made after the mode call that switches moving mode on. A reactive
    /// property passes its current value to new subscribers, so subscribing while the mode was
    /// still off would cancel at once.
    /// </summary>
    private void PrepareMode()
    {
      ModeService.MoveBuildingButtonClicked();
      ModeService.BuildingMovingMode
        .Where(isOn => !isOn)
        .Subscribe(OnCancel)
        .AddTo(disposables);
    }

    /// <summary>
    /// When the original is removed mid-move, this makes the same mode call that EndMode uses to
    /// leave moving mode, which leads to OnCancel.
    /// </summary>
    private void PrepareForDestruction()
    {
      original
        .IsRemoved
        .Where(isRemoved => isRemoved)
        .Subscribe(ModeService.MoveBuildingButtonClicked)
        .AddTo(disposables);
    }

    /// <summary>
    /// Ignored after a successful placement, because EndMode also turns the mode off and would
    /// otherwise trigger a refund.
    /// </summary>
    private void OnCancel()
    {
      if (completed)
      {
        Log.Info("[Mov] Mover will ignore cancel as it's already completed!");
        return;
      }

      Log.Info($"[Mov] Cancel");
      completed = true;
      RefundMoving(original);
      DispatchCanceledEvent();
      Dispose();
    }

    private async UniTaskVoid Move()
    {
      // Cancellation can finish first, while this await is pending. The completed check below
      // keeps the success path from running after a cancel.
      await copy.StartPlacing();
      if (completed)
      {
        Log.Info("[Mov] Mover will ignore placing finished as it's already completed!");
        return;
      }

      Log.Info("[Mov] Building placed");
      // Set before EndMode, so the mode-off notification it causes is ignored by OnCancel.
      completed = true;

      MoveOriginalToNewLocation();
      PlayMoveFinishedSound();
      DispatchFinishedEvent();

      ResetConstruction();
      EndMode();
      Dispose();
    }

    /// <summary>
    /// Construction is reset only for an unfinished building when the move-all effect is off and
    /// the model is not freely movable. For example, an unfinished building whose model is movable
    /// with no moving cost keeps its progress.
    /// </summary>
    private void ResetConstruction()
    {
      if (original.BuildingState.finished)
      {
        return;
      }
      if (EffectsService.IsMovingAllBuildingsEnabled())
      {
        return;
      }
      if (original.BuildingModel.movable && !original.BuildingModel.HasMovingCost())
      {
        return;
      }

      original.ResetConstruction();
    }

    private void MoveOriginalToNewLocation()
    {
      SetNewGridPosition();
      ResetWorkers();
      PlayMovingSound();
      MarkAsMoved();
    }

    private void MarkAsMoved()
    {
      original.BuildingMoved();
    }

    /// <summary>
    /// Only position, view and rotation change here. The original goes back onto the grid later, at
    /// its new place, when Dispose calls RestoreOriginal.
    /// </summary>
    private void SetNewGridPosition()
    {
      Log.Info($"[Mov] Place {original} to {copy.Field}");
      original.BuildingState.lifted = false;
      original.SetPosition(copy.Position);
      original.BuildingView.ShowMoved(copy.Field, copy.Size);
      CopyRotation(copy, original);
    }

    private void ResetWorkers()
    {
      if (original is ProductionBuilding productionBuilding)
      {
        foreach (int villagerId in productionBuilding.Workers)
        {
          // An id of 0 marks an empty workplace slot and is skipped.
          if (villagerId != 0)
          {
            Role villager = VillagersService.GetVillager(villagerId).role;
            if (!villager.IsReadyForTask())
            {
              villager.StopCurrentAction();
            }
          }
        }
      }
    }

    private void PlayMovingSound() => original.PlayPlacedSound();

    private void EndMode()
    {
      if (DebugModes.Assertions)
      {
        Assert.IsTrue(ModeService.BuildingMovingMode.Value);
      }
      ModeService.MoveBuildingButtonClicked();
    }

    /// <summary>
    /// Repeated calls do nothing, because disposed is checked first.
    /// </summary>
    public void Dispose()
    {
      if (disposed)
      {
        return;
      }

      Log.Info("[Mov] Clean up moving process");
      RestoreOriginal();
      copy?.Remove(false);
      disposables.Dispose();
      disposed = true;
    }

    private void RestoreOriginal()
    {
      // A building removed during the move is not put back on the grid.
      if (original == null || original.IsRemoved.Value)
      {
        return;
      }

      original.BuildingState.lifted = false;
      ConstructionService.PlaceOnGrid(original);
      original.Show();
    }

    private void CopyRotation(Building from, Building to)
    {
      to.Rotate(from.BuildingState.rotation);
    }

    private void CopyProperties(Building from, Building to)
    {
      to.OnMovedAsCopy(from);
    }

    private void PlayMoveStartedSound()
    {
      SoundsManager.PlaySoundEffect(Sounds.BuildingMoveStarted);
    }

    private void PlayMoveFinishedSound()
    {
      SoundsManager.PlaySoundEffect(Sounds.BuildingMoveFinished);
    }

    /// <summary>
    /// In the start, finish and cancel events, the copy's event is always sent before the
    /// original's.
    /// </summary>
    private void DispatchStartEvent()
    {
      GameBlackboardService
        .BuildingMoveStartedCopy
        .OnNext(copy);
      GameBlackboardService
        .BuildingMoveStarted
        .OnNext(original);
    }

    private void DispatchFinishedEvent()
    {
      GameBlackboardService
        .BuildingMoveFinishedCopy
        .OnNext(copy);
      GameBlackboardService
        .BuildingMoveFinished
        .OnNext(original);
    }

    private void DispatchCanceledEvent()
    {
      GameBlackboardService
        .BuildingMoveCanceledCopy
        .OnNext(copy);
      GameBlackboardService
        .BuildingMoveCanceled
        .OnNext(original);
    }

    /// <summary>
    /// This path has no copy, payment or mode. The building is passed as both original and copy, so
    /// the start and finish events carry it twice, and it is re-placed through MapService after
    /// rotating.
    /// </summary>
    public void RotateBuildingInPlace(Building building)
    {
      Log.Info($"[Mov] {building} moved in place");

      original = building;
      copy = building;
      DispatchStartEvent();
      MapService.RemoveFromGrid(building);
      building.Rotate();
      MapService.PlaceOnGrid(building);
      DispatchFinishedEvent();
    }
  }
}
