/*
 * Counts how many building models from the hook's list are currently owned at least once, and
 * fires or reverts the hooked effect as that count crosses multiples of the hook's amount. The
 * tracker listens for buildings being finished and finished buildings being removed. On either
 * event it recomputes the whole count from BuildingsService, but only when the affected building's
 * model is in the list. The stored totalAmount is the last count, and currentAmount is the
 * progress toward the next firing.
 */
using System.Linq;
using Rendania.Buildings;
using Rendania.Model.Effects;
using Rendania.Model.State.Stats;
using Rendania.Services;
using UniRx;

namespace Rendania.Controller.Effects
{
  public class UniqueBuildingsOwnedMonitor : HookMonitor<UniqueBuildingsOwnedHook, UniqueBuildingsOwnedTracker>
  {
    protected override void AddHandle(UniqueBuildingsOwnedTracker tracker)
    {
      // Both subscriptions go into the same handle, so they are disposed together.
      tracker.handle.Add(GameBlackboardService.BuildingFinished.Subscribe(tracker.BuildingFinished));
      tracker.handle.Add(GameBlackboardService.FinishedBuildingRemoved.Subscribe(tracker.FinishedBuildingRemoved));
    }

    protected override UniqueBuildingsOwnedTracker CreateTracker(HookState state, UniqueBuildingsOwnedHook model, HookedEffectModel effectModel, HookedEffectState effectState)
    {
      return new UniqueBuildingsOwnedTracker(state, model, effectModel, effectState);
    }

    protected override void InitValue(UniqueBuildingsOwnedTracker tracker)
    {
      // Seeding uses the tracker's own recount, which applies the same formula as GetInitValueFor.
      tracker.RecalculateAmount();
    }

    protected override int GetInitValueFor(UniqueBuildingsOwnedHook model)
    {
      // Each listed model counts once no matter how many copies exist, so owning three of one
      // model and none of another gives 1.
      return model.buildings.Count(bm => BuildingsService.GetBuildingAmount(bm) > 0);
    }

    protected override int GetInitProgressFor(UniqueBuildingsOwnedHook model)
    {
      return GetInitValueFor(model) % model.amount;
    }

    protected override int GetFiredAmountPreviewFor(UniqueBuildingsOwnedHook model)
    {
      return GetInitValueFor(model) / model.amount;
    }
  }

  public class UniqueBuildingsOwnedTracker : HookTracker<UniqueBuildingsOwnedHook>
  {
    public UniqueBuildingsOwnedTracker(HookState hookState, UniqueBuildingsOwnedHook model, HookedEffectModel effectModel, HookedEffectState effectState) : base(hookState, model,
      effectModel,
      effectState)
    {
    }

    public void BuildingFinished(Building building)
    {
      // Events for models outside the list are ignored without recounting.
      if (!model.buildings.Contains(building.BuildingModel)) return;
      RecalculateAmount();
    }

    /// <summary>
    /// Removal can lower the count, which in turn leads Update to revert.
    /// </summary>
    public void FinishedBuildingRemoved(Building building)
    {
      if (!model.buildings.Contains(building.BuildingModel)) return;
      RecalculateAmount();
    }

    /// <summary>
    /// Always recounts from the service rather than stepping by one, so missed or repeated events
    /// cannot push the count away from reality.
    /// </summary>
    public void RecalculateAmount() => SetAmount(CalculateAmount());

    private int CalculateAmount() => model.buildings.Count(bm => BuildingsService.GetBuildingAmount(bm) > 0);

    private void SetAmount(int amount) => Update(amount - hookState.totalAmount);

    /// <summary>
    /// Example: amount 2, current 1, and losing the only copy of a model makes the count drop by
    /// one, leaving current 0 with no Revert; a further loss makes current -1, so Revert runs once
    /// and current becomes 1.
    /// </summary>
    private void Update(int change)
    {
      hookState.totalAmount += change;
      hookState.currentAmount += change;

      while (hookState.currentAmount >= model.amount)
      {
        Fire();
        hookState.currentAmount -= model.amount;
      }

      while (hookState.currentAmount < 0)
      {
        Revert();
        hookState.currentAmount += model.amount;
      }
    }
  }
}
