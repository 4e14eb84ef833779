/*
 * Connects a SeasonChangeTracker to CalendarService season changes and, at the start, counts the
 * current season if it is the hooked one.
 */
using Rendania.Model;
using Rendania.Model.Effects;
using static Rendania.Services.Serviceable;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Controller.Effects
{
  public class SeasonChangeHooksMonitor : HookMonitor<SeasonChangeHook, SeasonChangeTracker>
  {
    protected override void AddHandle(SeasonChangeTracker tracker)
    {
      tracker.handle.Add(CalendarService.OnSeasonChanged.Subscribe(tracker.Update));
    }

    protected override SeasonChangeTracker CreateTracker(
      HookState state,
      SeasonChangeHook model,
      HookedEffectModel effectModel,
      HookedEffectState effectState)
    {
      return new SeasonChangeTracker(state, model, effectModel, effectState);
    }

    protected override void InitValue(SeasonChangeTracker tracker)
    {
      // Skipped for anySeason hooks, so for them the season already running does not count; only a
      // specific season that matches is applied.
      if (tracker.model.anySeason || tracker.model.season != CalendarService.Season)
        return;
      tracker.Update(CalendarService.Season);
    }
  }
}
