/*
 * Counts only those collected trade routes whose price meets the hook's minAmber threshold, and
 * fires the hooked effect once per full amount of them. On setup the monitor filters the
 * collected-routes stat. Afterwards, each route-collected event reaches the tracker with its
 * route, and the tracker increments only when the route passes the same threshold. The counters
 * live in the shared hookState as totalAmount and currentAmount.
 */
using System.Linq;
using Rendania.Model.Effects;
using Rendania.Model.State;
using Rendania.Model.State.Stats;
using Rendania.Services;
using UnityEngine.Assertions;
using UniRx;

namespace Rendania.Controller.Effects
{
  public class TradeRouteWithMinValueCollectedMonitor : HookMonitor<TradeRouteWithMinValueCollectedHook, TradeRouteWithMinValueCollectedTracker>
  {
    protected override void AddHandle(TradeRouteWithMinValueCollectedTracker tracker)
    {
      tracker.handle.Add(
        TradeRoutesService.OnRouteCollected
          .Subscribe(tracker.OnRouteCollected));
    }

    protected override TradeRouteWithMinValueCollectedTracker CreateTracker(HookState state, TradeRouteWithMinValueCollectedHook model, HookedEffectModel effectModel,
      HookedEffectState effectState)
    {
      return new TradeRouteWithMinValueCollectedTracker(state, model, effectModel, effectState);
    }

    protected override void InitValue(TradeRouteWithMinValueCollectedTracker tracker)
    {
      tracker.SetAmount(GetInitValueFor(tracker.model));
    }

    protected override int GetInitValueFor(TradeRouteWithMinValueCollectedHook model)
    {
      // The comparison is inclusive: with minAmber 50 and collected prices 30, 50 and 80, the
      // count is 2.
      return StateService.Stats.tradeRoutesCollected.Count(tr => tr.price >= model.minAmber);
    }

    protected override int GetInitProgressFor(TradeRouteWithMinValueCollectedHook model)
    {
      // With a count of 5 and amount 2, progress is 1 and the preview is 2.
      return GetInitValueFor(model) % model.amount;
    }

    protected override int GetFiredAmountPreviewFor(TradeRouteWithMinValueCollectedHook model)
    {
      return GetInitValueFor(model) / model.amount;
    }
  }

  public class TradeRouteWithMinValueCollectedTracker : HookTracker<TradeRouteWithMinValueCollectedHook>
  {
    public TradeRouteWithMinValueCollectedTracker(HookState hookState, TradeRouteWithMinValueCollectedHook model, HookedEffectModel effectModel,
      HookedEffectState effectState)
      : base(hookState, model,
        effectModel, effectState)
    {
      // Both the threshold and minAmber must be positive, though this is checked only when
      // DebugModes.Assertions is on.
      if (DebugModes.Assertions)
        Assert.IsTrue(model.amount > 0 && model.minAmber > 0,
          $"Hook inside effect {effectModel.Name} is not valid! Revise its settings!");
    }

    /// <summary>
    /// Here the price is read as route.price.amount, while the initial count compares the stat
    /// entry's price directly; a route exactly at minAmber counts in both.
    /// </summary>
    public void OnRouteCollected(RouteState route)
    {
      if (route.price.amount >= model.minAmber)
        Update(1);
    }

    /// <summary>
    /// Passes the difference from the stored total, so seeding the same filtered count again
    /// changes nothing.
    /// </summary>
    public void SetAmount(int amount) => Update(amount - hookState.totalAmount);

    /// <summary>
    /// A positive change fires once per full amount; a negative one, from a lower seeded count,
    /// reverts once per amount owed.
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
