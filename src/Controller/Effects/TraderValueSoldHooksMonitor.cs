/*
 * Accumulates the amber value of goods sold to traders as a float and fires the hooked effect once
 * per full amount of value. The monitor seeds the tracker from the goodsSoldInAmbers stat. After
 * that, each wares-sold event passes its value straight into the tracker's Update. The counters
 * live in hookState's float fields, separate from the integer ones used by count-based hooks.
 */
using Rendania.Model.Effects;
using Rendania.Model.State.Stats;
using Rendania.Services;
using UnityEngine;
using UnityEngine.Assertions;
using UniRx;

namespace Rendania.Controller.Effects
{
  public class TraderValueSoldHooksMonitor : HookMonitor<TraderValueSoldHook, TraderValueSoldTracker>
  {
    protected override void AddHandle(TraderValueSoldTracker tracker)
    {
      tracker.handle.Add(
        TradeService.OnWaresSold
          .Subscribe(tracker.Update));
    }

    protected override TraderValueSoldTracker CreateTracker(HookState state, TraderValueSoldHook model, HookedEffectModel effectModel, HookedEffectState effectState)
    {
      return new TraderValueSoldTracker(state, model, effectModel, effectState);
    }

    protected override void InitValue(TraderValueSoldTracker tracker)
    {
      tracker.SetAmount(GetInitFloatValueFor(tracker.model));
    }

    protected override float GetInitFloatValueFor(TraderValueSoldHook model)
    {
      return StateService.Stats.goodsSoldInAmbers;
    }

    protected override float GetInitProgressFloatFor(TraderValueSoldHook model)
    {
      // Float modulo keeps the fraction: 250.5 sold with amount 100 gives progress 50.5.
      return GetInitFloatValueFor(model) % model.amount;
    }

    protected override int GetFiredAmountPreviewFor(TraderValueSoldHook model)
    {
      // Floored so a partial amount never counts; 250.5 / 100 previews 2 firings.
      return Mathf.FloorToInt(GetInitFloatValueFor(model) / model.amount);
    }
  }

  public class TraderValueSoldTracker : HookTracker<TraderValueSoldHook>
  {
    public TraderValueSoldTracker(HookState hookState, TraderValueSoldHook model, HookedEffectModel effectModel, HookedEffectState effectState) : base(hookState, model, effectModel,
      effectState)
    {
      if (DebugModes.Assertions)
        Assert.IsTrue(model.amount > 0, $"Hook inside effect {effectModel.Name} is not valid! Revise its settings!");
    }

    /// <summary>
    /// Converts an absolute total into a delta against totalFloatAmount for Update.
    /// </summary>
    public void SetAmount(float amount) => Update(amount - hookState.totalFloatAmount);

    /// <summary>
    /// There is no revert pass here, so a lower seeded total leaves currentFloatAmount below zero
    /// until later sales lift it. Example: current 80, amount 100, a sale of 130 makes 210, so Fire
    /// runs twice and 10 remains.
    /// </summary>
    public void Update(float value)
    {
      hookState.totalFloatAmount += value;
      hookState.currentFloatAmount += value;

      while (hookState.currentFloatAmount >= model.amount)
      {
        Fire();
        hookState.currentFloatAmount -= model.amount;
      }
    }
  }
}
