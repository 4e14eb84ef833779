/*
 * Checks on a fixed RXService interval whether hearth corruption is ongoing, and passes each
 * result to an OngoingHearthCorruptionTracker.
 */
using Rendania.Model.Effects;
using Rendania.Services;
using static Rendania.Services.Serviceable;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Controller.Effects
{
  public class OngoingHearthCorruptionMonitor : HookMonitor<OngoingHearthCorruptionHook, OngoingHearthCorruptionTracker>
  {
    protected override void AddHandle(OngoingHearthCorruptionTracker tracker)
    {
      tracker.handle.Add(RXService.Interval(1, false).Subscribe(tracker.OnUpdate));
    }

    protected override OngoingHearthCorruptionTracker CreateTracker(
      HookState state,
      OngoingHearthCorruptionHook model,
      HookedEffectModel effectModel,
      HookedEffectState effectState)
    {
      return new OngoingHearthCorruptionTracker(state, model, effectModel, effectState);
    }

    protected override void InitValue(OngoingHearthCorruptionTracker tracker)
    {
      // Checks once at the start, so the effect matches the current state without waiting for the
      // first interval tick.
      tracker.OnUpdate();
    }
  }
}
