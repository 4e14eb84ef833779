/*
 * Counts villagers whose profession carries the hook's tag and keeps a ProfessionTagAmountTracker
 * in step with that count. The starting value is a full count over VillagersService. After that,
 * the WorkerAssigned and WorkerUnassigned blackboard streams move the count by one, and the
 * tracker does the tag filtering.
 */
using System.Linq;
using Rendania.Characters.Villagers;
using Rendania.Model;
using Rendania.Model.Effects;
using Rendania.Services;
using static Rendania.Services.Serviceable;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Controller.Effects
{
  public class ProfessionTagAmountHooksMonitor : HookMonitor<ProfessionTagAmountHook, ProfessionTagAmountTracker>
  {
    protected override void AddHandle(ProfessionTagAmountTracker tracker)
    {
      tracker.handle.Add(GameBlackboardService.WorkerAssigned.Subscribe(tracker.WorkerAssigned));
      tracker.handle.Add(GameBlackboardService.WorkerUnassigned.Subscribe(tracker.WorkerUnassigned));
    }

    protected override ProfessionTagAmountTracker CreateTracker(
      HookState state,
      ProfessionTagAmountHook model,
      HookedEffectModel effectModel,
      HookedEffectState effectState)
    {
      return new ProfessionTagAmountTracker(state, model, effectModel, effectState);
    }

    protected override void InitValue(ProfessionTagAmountTracker tracker)
    {
      tracker.SetAmount(GetInitValueFor(tracker.model));
    }

    protected override int GetInitValueFor(ProfessionTagAmountHook model)
    {
      // Villagers without a profession are skipped before HasTag is called.
      return VillagersService.Villagers.Values.Count(v => v.professionModel != null && v.professionModel.HasTag(model.tag));
    }

    protected override int GetInitProgressFor(ProfessionTagAmountHook model)
    {
      // With a count of 5 and amount 2, progress is 1 and the preview below gives 2 firings.
      return GetInitValueFor(model) % model.amount;
    }

    protected override int GetFiredAmountPreviewFor(ProfessionTagAmountHook model)
    {
      return GetInitValueFor(model) / model.amount;
    }
  }
}
