/*
 * Tracks the current villager count for a hook. The monitor seeds the tracker with
 * VillagersService.VillagerCount and then forwards new-villager and villager-removed events to it.
 * Progress and preview are the remainder and quotient of that count against the hook's amount.
 */
using Rendania.Characters.Villagers;
using Rendania.Model.Effects;
using Rendania.Services;
using UnityEngine.Assertions;
using UniRx;

namespace Rendania.Controller.Effects
{
  public class VillagersAmountHooksMonitor : HookMonitor<VillagersAmountHook, VillagersAmountTracker>
  {
    protected override void AddHandle(VillagersAmountTracker tracker)
    {
      // Arrivals and removals go to separate tracker handlers, so the tracker hears about change
      // in both directions.
      tracker.handle.Add(VillagersService.OnNewVillager.Subscribe(tracker.NewVillager));
      tracker.handle.Add(VillagersService.OnVillagerRemoved.Subscribe(tracker.VillagerRemoved));
    }

    protected override VillagersAmountTracker CreateTracker(HookState state, VillagersAmountHook model, HookedEffectModel effectModel, HookedEffectState effectState)
    {
      return new VillagersAmountTracker(state, model, effectModel, effectState);
    }

    protected override void InitValue(VillagersAmountTracker tracker)
    {
      // The absolute villager count is passed, and the tracker gets nothing else at setup.
      tracker.SetAmount(GetInitValueFor(tracker.model));
    }

    protected override int GetInitValueFor(VillagersAmountHook model)
    {
      return VillagersService.VillagerCount;
    }

    protected override int GetInitProgressFor(VillagersAmountHook model)
    {
      // With 25 villagers and amount 10, progress is 5 and the preview is 2.
      return GetInitValueFor(model) % model.amount;
    }

    protected override int GetFiredAmountPreviewFor(VillagersAmountHook model)
    {
      return GetInitValueFor(model) / model.amount;
    }
  }
}
