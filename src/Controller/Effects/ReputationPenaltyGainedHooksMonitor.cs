/*
 * Gives the reputation penalty value to a ReputationPenaltyGainedTracker, once at the start and
 * again for each value the ReputationPenalty stream emits. Each value is taken as the new total,
 * not as a change, so a rise fires and a fall reverts.
 */
using Rendania.Model.Effects;
using Rendania.Services;
using static Rendania.Services.Serviceable;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Controller.Effects
{
  public class ReputationPenaltyGainedHooksMonitor : HookMonitor<ReputationPenaltyGainedHook, ReputationPenaltyGainedTracker>
  {
    protected override void AddHandle(ReputationPenaltyGainedTracker tracker)
    {
      tracker.handle.Add(ReputationService.ReputationPenalty.Subscribe(tracker.SetAmount));
    }

    protected override ReputationPenaltyGainedTracker CreateTracker(
      HookState state,
      ReputationPenaltyGainedHook model,
      HookedEffectModel effectModel,
      HookedEffectState effectState)
    {
      return new ReputationPenaltyGainedTracker(state, model, effectModel, effectState);
    }

    protected override void InitValue(ReputationPenaltyGainedTracker tracker)
    {
      tracker.SetAmount(GetInitFloatValueFor(tracker.model));
    }

    protected override float GetInitFloatValueFor(ReputationPenaltyGainedHook model)
    {
      return ReputationService.ReputationPenalty.Value;
    }

    protected override float GetInitProgressFloatFor(ReputationPenaltyGainedHook model)
    {
      // A penalty of 2.5 with amount 1 gives progress 0.5 and a preview of 2 firings.
      return GetInitFloatValueFor(model) % model.amount;
    }

    protected override int GetFiredAmountPreviewFor(ReputationPenaltyGainedHook model)
    {
      return Mathf.FloorToInt(GetInitFloatValueFor(model) / model.amount);
    }
  }
}
