/*
 * Counts how many times any need in a hook's list has been satisfied and hands that count to a
 * NeedSatisfiedByListTracker, which fires once per model.amount. The starting value sums the
 * StatsService counts over the listed needs. After that, each need's OnNeedServed stream passes
 * its value straight to tracker.Update as a change.
 */
using System.Linq;
using Rendania.Model;
using Rendania.Model.Effects;
using Rendania.Services;
using static Rendania.Services.Serviceable;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Controller.Effects
{
  public class NeedSatisfiedByListHooksMonitor : HookMonitor<NeedSatisfiedByListHook, NeedSatisfiedByListTracker>
  {
    protected override void AddHandle(NeedSatisfiedByListTracker tracker)
    {
      // One subscription is made per listed need, so a need listed twice is subscribed twice and
      // also summed twice.
      foreach (NeedModel model in tracker.model.needs)
        tracker.handle.Add(ProductionService.OnNeedServed(model.Name).Subscribe(tracker.Update));
    }

    protected override NeedSatisfiedByListTracker CreateTracker(
      HookState state,
      NeedSatisfiedByListHook model,
      HookedEffectModel effectModel,
      HookedEffectState effectState)
    {
      return new NeedSatisfiedByListTracker(state, model, effectModel, effectState);
    }

    protected override void InitValue(NeedSatisfiedByListTracker tracker)
    {
      tracker.SetAmount(GetInitValueFor(tracker.model));
    }

    protected override int GetInitValueFor(NeedSatisfiedByListHook model)
    {
      return model.needs.Sum(g => StatsService.GetSatisfiedNeedsAmount(g.Name));
    }

    protected override int GetInitProgressFor(NeedSatisfiedByListHook model)
    {
      // This is the remainder toward the next firing: a sum of 7 with amount 3 gives progress 1,
      // and the preview below gives 2 firings.
      return GetInitValueFor(model) % model.amount;
    }

    protected override int GetFiredAmountPreviewFor(NeedSatisfiedByListHook model)
    {
      return GetInitValueFor(model) / model.amount;
    }
  }
}
