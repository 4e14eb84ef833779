/*
 * Counts accepted trade-route offers and fires the hooked effect each time the count reaches
 * another multiple of the hook's amount. The monitor seeds the tracker from the tradeRoutesStarted
 * stat and then forwards every offer-accepted event to it as a single increment. Monitor and
 * tracker share hookState: totalAmount mirrors the stat, and currentAmount keeps the remainder
 * toward the next firing.
 */
using Rendania.Model.Effects;
using Rendania.Model.State.Stats;
using Rendania.Services;
using UnityEngine.Assertions;
using UniRx;

namespace Rendania.Controller.Effects
{
  public class TradeRouteStartedMonitor : HookMonitor<TradeRouteStartedHook, TradeRouteStartedTracker>
  {
    protected override void AddHandle(TradeRouteStartedTracker tracker)
    {
      // The event payload is ignored, so each accepted offer counts as one started route.
      tracker.handle.Add(
        TradeRoutesService.OnOfferAccepted
          .Subscribe(_ => tracker.OnRouteStarted()));
    }

    protected override TradeRouteStartedTracker CreateTracker(HookState state, TradeRouteStartedHook model, HookedEffectModel effectModel, HookedEffectState effectState)
    {
      return new TradeRouteStartedTracker(state, model, effectModel, effectState);
    }

    protected override void InitValue(TradeRouteStartedTracker tracker)
    {
      tracker.SetAmount(GetInitValueFor(tracker.model));
    }

    protected override int GetInitValueFor(TradeRouteStartedHook model)
    {
      return StateService.Stats.tradeRoutesStarted;
    }

    protected override int GetInitProgressFor(TradeRouteStartedHook model)
    {
      // For 10 routes started and amount 4, progress is 2 and the preview is 2.
      return GetInitValueFor(model) % model.amount;
    }

    protected override int GetFiredAmountPreviewFor(TradeRouteStartedHook model)
    {
      return GetInitValueFor(model) / model.amount;
    }
  }

  public class TradeRouteStartedTracker : HookTracker<TradeRouteStartedHook>
  {
    public TradeRouteStartedTracker(HookState hookState, TradeRouteStartedHook model, HookedEffectModel effectModel, HookedEffectState effectState) : base(hookState, model, effectModel,
      effectState)
    {
      // The assertion only runs when DebugModes.Assertions is set.
      if (DebugModes.Assertions)
        Assert.IsTrue(model.amount > 0, $"Hook inside effect {effectModel.Name} is not valid! Revise its settings!");
    }

    public void OnRouteStarted()
    {
      Update(1);
    }

    public void SetAmount(int amount) => Update(amount - hookState.totalAmount);

    /// <summary>
    /// Example: total 4, current 1, amount 2, then one event gives total 5 and current 2, so Fire
    /// runs once and current drops to 0.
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

      // Reached only through SetAmount with a value below the stored total; Revert runs once per
      // amount until current is no longer negative.
      while (hookState.currentAmount < 0)
      {
        Revert();
        hookState.currentAmount += model.amount;
      }
    }
  }
}
