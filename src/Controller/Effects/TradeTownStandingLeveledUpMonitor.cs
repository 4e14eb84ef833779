/*
 * Follows the sum of standing levels across all trade towns and fires the hooked effect each time
 * that sum reaches another multiple of the hook's amount. On setup the monitor seeds the tracker
 * with the current sum. After that, each standing-level-up event adds exactly one, whichever town
 * rose. The tracker's hookState holds totalAmount as the running sum and currentAmount as the
 * progress since the last firing.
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
  public class TradeTownStandingLeveledUpMonitor : HookMonitor<TradeTownStandingLeveledUpHook, TradeTownStandingLeveledUpTracker>
  {
    protected override void AddHandle(TradeTownStandingLeveledUpTracker tracker)
    {
      tracker.handle.Add(
        TradeRoutesService.OnStandingLeveledUp
          .Subscribe(_ => tracker.OnRouteStarted()));
    }

    protected override TradeTownStandingLeveledUpTracker CreateTracker(HookState state, TradeTownStandingLeveledUpHook model, HookedEffectModel effectModel,
      HookedEffectState effectState)
    {
      return new TradeTownStandingLeveledUpTracker(state, model, effectModel, effectState);
    }

    protected override void InitValue(TradeTownStandingLeveledUpTracker tracker)
    {
      tracker.SetAmount(GetInitValueFor(tracker.model));
    }

    protected override int GetInitValueFor(TradeTownStandingLeveledUpHook model)
    {
      // Levels are summed, not counted, so towns at levels 2, 0 and 3 give 5.
      return StateService.Trade.tradeTowns.Sum(t => t.standingLevel);
    }

    protected override int GetInitProgressFor(TradeTownStandingLeveledUpHook model)
    {
      // A sum of 5 with amount 2 gives progress 1 and a preview of 2 firings.
      return GetInitValueFor(model) % model.amount;
    }

    protected override int GetFiredAmountPreviewFor(TradeTownStandingLeveledUpHook model)
    {
      return GetInitValueFor(model) / model.amount;
    }
  }

  public class TradeTownStandingLeveledUpTracker : HookTracker<TradeTownStandingLeveledUpHook>
  {
    public TradeTownStandingLeveledUpTracker(HookState hookState, TradeTownStandingLeveledUpHook model, HookedEffectModel effectModel,
      HookedEffectState effectState)
      : base(hookState, model,
        effectModel, effectState)
    {
      // Active only when DebugModes.Assertions is set; a zero amount would break the modulo and
      // loops.
      if (DebugModes.Assertions)
        Assert.IsTrue(model.amount > 0, $"Hook inside effect {effectModel.Name} is not valid! Revise its settings!");
    }

    public void OnRouteStarted()
    {
      Update(1);
    }

    /// <summary>
    /// Passes the difference from totalAmount, so repeating the stored sum leaves the counters as
    /// they are.
    /// </summary>
    public void SetAmount(int amount) => Update(amount - hookState.totalAmount);

    /// <summary>
    /// Example: total 5, current 1, amount 2, then one level-up makes current 2, so Fire runs once
    /// and current returns to 0.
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

      // Only a seeded sum below the stored total drives current negative, and each Revert here
      // restores one amount.
      while (hookState.currentAmount < 0)
      {
        Revert();
        hookState.currentAmount += model.amount;
      }
    }
  }
}
