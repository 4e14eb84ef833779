/*
 * Counts glade events whose investigation is running and that pass the hook's filters, and passes
 * the count to a RelicsInProgressTracker. Investigation start and stop events from
 * GameBlackboardService move the count up or down by one, after the same IsMatch filter. The
 * starting value counts the relics in BuildingsService that are already in progress.
 */
using System.Linq;
using Rendania.Buildings;
using Rendania.Model.Effects;
using Rendania.Services;
using static Rendania.Services.Serviceable;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Controller.Effects
{
  public class RelicsInProgressHooksMonitor : HookMonitor<RelicsInProgressHook, RelicsInProgressTracker>
  {
    protected override void AddHandle(RelicsInProgressTracker tracker)
    {
      tracker.handle.Add(GameBlackboardService.OnRelicInvestigationStarted.Where(relic => IsMatch(relic.model, tracker.model)).Subscribe(tracker.OnMatchingRelicInvestigationStarted));
      tracker.handle.Add(GameBlackboardService.OnRelicInvestigationStopped.Where(relic => IsMatch(relic.model, tracker.model)).Subscribe(tracker.OnMatchingRelicInvestigationStopped));
    }

    protected override RelicsInProgressTracker CreateTracker(
      HookState state,
      RelicsInProgressHook model,
      HookedEffectModel effectModel,
      HookedEffectState effectState)
    {
      return new RelicsInProgressTracker(state, model, effectModel, effectState);
    }

    protected override void InitValue(RelicsInProgressTracker tracker)
    {
      // An existing total means the count is already present in the state, so it is not added
      // again.
      if (tracker.hookState.totalAmount > 0)
        return;
      tracker.Update(GetInitValueFor(tracker.model));
    }

    protected override int GetInitValueFor(RelicsInProgressHook model)
    {
      return BuildingsService.Relics.Values.Count(relic => IsInProgress(relic) && IsMatch(relic.model, model));
    }

    protected override int GetFiredAmountPreviewFor(RelicsInProgressHook model)
    {
      return GetInitValueFor(model) / model.amount;
    }

    protected override int GetInitProgressFor(RelicsInProgressHook model)
    {
      return GetInitValueFor(model) % model.amount;
    }

    /// <summary>
    /// Uses the same rules as for resolved relics, without the decision check: only glade events,
    /// only dangerous ones when dangerousOnly is set, and a null label accepts any label.
    /// </summary>
    private bool IsMatch(RelicModel relic, RelicsInProgressHook model)
    {
      if (!relic.isGladeEvent)
        return false;
      if (model.dangerousOnly && !relic.IsDangerous)
        return false;
      if (model.label != null && model.label != relic.label)
        return false;
      return true;
    }

    private bool IsInProgress(Relic relic) 
    {
      // Relics that have not started, or that have finished, do not count.
      return relic.IsInvestigationStarted() && !relic.IsInvestigationFinished();
    }
  }
}
