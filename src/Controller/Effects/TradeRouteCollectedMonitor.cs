/*
 * Counts collected trade routes and fires the hooked effect once for every full amount collected.
 * The monitor seeds its tracker from the length of the collected-routes list in the stats. After
 * that, the tracker adds one for each route-collected event. Both share hookState, where
 * totalAmount holds the absolute count and currentAmount holds the progress since the last firing.
 */
using Rendania.Model.Effects;
using Rendania.Model.State.Stats;
using Rendania.Services;
using UnityEngine.Assertions;
using UniRx;

namespace Rendania.Controller.Effects
{
  public class TradeRouteCollectedMonitor : HookMonitor<TradeRouteCollectedHook, TradeRouteCollectedTracker>
  {
    protected override void AddHandle(TradeRouteCollectedTracker tracker)
    {
      // The emitted route is discarded, so every collection counts as one whatever its value.
      tracker.handle.Add(
        TradeRoutesService.OnRouteCollected
          .Subscribe(_ => tracker.OnRouteCollected()));
    }

    protected override TradeRouteCollectedTracker CreateTracker(HookState state, TradeRouteCollectedHook model, HookedEffectModel effectModel, HookedEffectState effectState)
    {
      return new TradeRouteCollectedTracker(state, model, effectModel, effectState);
    }

    protected override void InitValue(TradeRouteCollectedTracker tracker)
    {
      tracker.SetAmount(GetInitValueFor(tracker.model));
    }

    protected override int GetInitValueFor(TradeRouteCollectedHook model)
    {
      return StateService.Stats.tradeRoutesCollected.Count;
    }

    protected override int GetInitProgressFor(TradeRouteCollectedHook model)
    {
      // With 7 routes collected and amount 3, progress is 1 and the preview of past firings is 2.
      return GetInitValueFor(model) % model.amount;
    }

    protected override int GetFiredAmountPreviewFor(TradeRouteCollectedHook model)
    {
      return GetInitValueFor(model) / model.amount;
    }
  }

  public class TradeRouteCollectedTracker : HookTracker<TradeRouteCollectedHook>
  {
    public TradeRouteCollectedTracker(HookState hookState, TradeRouteCollectedHook model, HookedEffectModel effectModel, HookedEffectState effectState) : base(hookState, model,
      effectModel, effectState)
    {
      // The positive-amount check runs only when DebugModes.Assertions is on, yet the modulo, the
      // division and both loops assume amount is above zero.
      if (DebugModes.Assertions)
        Assert.IsTrue(model.amount > 0, $"Hook inside effect {effectModel.Name} is not valid! Revise its settings!");
    }

    public void OnRouteCollected()
    {
      Update(1);
    }

    /// <summary>
    /// Passes the difference from totalAmount, so seeding with the count that is already stored
    /// leaves both counters unchanged.
    /// </summary>
    public void SetAmount(int amount) => Update(amount - hookState.totalAmount);

    private void Update(int change)
    {
      hookState.totalAmount += change;
      hookState.currentAmount += change;

      while (hookState.currentAmount >= model.amount)
      {
        Fire();
        hookState.currentAmount -= model.amount;
      }

      // This runs when a lower count is seeded: current 1 with change -3 becomes -2, so Revert
      // runs once and current returns to 1 with amount 3.
      while (hookState.currentAmount < 0)
      {
        Revert();
        hookState.currentAmount += model.amount;
      }
    }
  }
}
