/*
 * Tracks reputation gained, either in total or from one source, and passes it as float values to a
 * ReputationGainedTracker. The starting value is the current reputation when any source counts,
 * otherwise the reputation gained from model.source. Later changes arrive through
 * OnReputationChanged.
 */
using Rendania.Model.Effects;
using Rendania.Services;
using static Rendania.Services.Serviceable;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Controller.Effects
{
  public class ReputationGainedHooksMonitor : HookMonitor<ReputationGainedHook, ReputationGainedTracker>
  {
    protected override void AddHandle(ReputationGainedTracker tracker)
    {
      tracker.handle.Add(ReputationService.OnReputationChanged.Subscribe(tracker.OnReputationChanged));
    }

    protected override ReputationGainedTracker CreateTracker(
      HookState state,
      ReputationGainedHook model,
      HookedEffectModel effectModel,
      HookedEffectState effectState)
    {
      return new ReputationGainedTracker(state, model, effectModel, effectState);
    }

    protected override void InitValue(ReputationGainedTracker tracker)
    {
      tracker.SetAmount(GetInitFloatValueFor(tracker.model));
    }

    protected override float GetInitFloatValueFor(ReputationGainedHook model)
    {
      if (model.anySource)
        return ReputationService.Reputation.Value;
      return ReputationService.GetReputationGainedFrom(model.source);
    }

    protected override float GetInitProgressFloatFor(ReputationGainedHook model)
    {
      // A float remainder: 7.5 with amount 2 gives progress 1.5, and the preview below floors 3.75
      // to 3.
      return GetInitFloatValueFor(model) % model.amount;
    }

    protected override int GetFiredAmountPreviewFor(ReputationGainedHook model)
    {
      return Mathf.FloorToInt(GetInitFloatValueFor(model) / model.amount);
    }
  }
}
