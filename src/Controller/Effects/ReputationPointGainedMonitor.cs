/*
 * Tracks whole reputation points by reading the current reputation on every update through
 * RXService and passing it to a ReputationPointGainedTracker. Its CheckForInitValue override uses
 * ShouldInitValue to choose between counting reputation already held and starting from it as a
 * baseline.
 */
using Rendania.Model.Effects;
using Rendania.Services;
using static Rendania.Services.Serviceable;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Controller.Effects
{
  public class ReputationPointGainedMonitor : HookMonitor<ReputationPointGainedHook, ReputationPointGainedTracker>
  {
    protected override void AddHandle(ReputationPointGainedTracker tracker)
    {
      tracker.handle.Add(RXService.EveryUpdate().Subscribe(tracker.OnUpdate));
    }

    protected override ReputationPointGainedTracker CreateTracker(
      HookState state,
      ReputationPointGainedHook model,
      HookedEffectModel effectModel,
      HookedEffectState effectState)
    {
      return new ReputationPointGainedTracker(state, model, effectModel, effectState);
    }

    protected override void CheckForInitValue(ReputationPointGainedTracker tracker)
    {
      if (!ShouldInitValue(tracker))
      {
        // Without an initial value, the current reputation becomes the total, so only points
        // gained afterwards fire.
        SetAsInitialized(tracker);
        tracker.SetCurrentAsBaseline();
      }
      else
      {
        // Otherwise points already held count: reputation 7 with amount 3 fires twice and leaves
        // 1.
        InitValue(tracker);
        SetAsInitialized(tracker);
      }
    }

    protected override void InitValue(ReputationPointGainedTracker tracker)
    {
      tracker.SetAmount(GetInitValueFor(tracker.model));
    }

    protected override int GetInitValueFor(ReputationPointGainedHook model)
    {
      // The cast truncates toward zero, so 4.9 counts as 4.
      return (int) ReputationService.Reputation.Value;
    }

    protected override int GetInitProgressFor(ReputationPointGainedHook model)
    {
      return GetInitValueFor(model) % model.amount;
    }

    protected override int GetFiredAmountPreviewFor(ReputationPointGainedHook model)
    {
      return GetInitValueFor(model) / model.amount;
    }
  }
}
