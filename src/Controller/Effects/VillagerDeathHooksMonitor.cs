/*
 * Counts villagers lost, whether dead or departed, and fires the hooked effect once per full
 * amount of them. The monitor seeds the tracker with the sum of the deadVillagers and
 * leftVillagers stats. After that, every villager-removed event adds one through the tracker. The
 * counters in hookState only ever grow, so this tracker has no revert path.
 */
using Rendania.Characters.Villagers;
using Rendania.Model.Effects;
using Rendania.Model.State.Stats;
using Rendania.Services;
using UnityEngine.Assertions;
using UniRx;

namespace Rendania.Controller.Effects
{
  public class VillagerDeathHooksMonitor : HookMonitor<VillagerDeathHook, VillagerDeathTracker>
  {
    protected override void AddHandle(VillagerDeathTracker tracker)
    {
      tracker.handle.Add(
        VillagersService.OnVillagerRemoved
          .Subscribe(tracker.Update));
    }

    protected override VillagerDeathTracker CreateTracker(HookState state, VillagerDeathHook model, HookedEffectModel effectModel, HookedEffectState effectState)
    {
      return new VillagerDeathTracker(state, model, effectModel, effectState);
    }

    protected override void InitValue(VillagerDeathTracker tracker)
    {
      tracker.SetAmount(GetInitValueFor(tracker.model));
    }

    protected override int GetInitValueFor(VillagerDeathHook model)
    {
      // Deaths and departures are added together: 3 dead and 2 left give 5.
      return StateService.Stats.deadVillagers + StateService.Stats.leftVillagers;
    }

    protected override int GetInitProgressFor(VillagerDeathHook model)
    {
      // With 5 lost and amount 2, progress is 1 and the preview is 2.
      return GetInitValueFor(model) % model.amount;
    }

    protected override int GetFiredAmountPreviewFor(VillagerDeathHook model)
    {
      return GetInitValueFor(model) / model.amount;
    }
  }

  public class VillagerDeathTracker : HookTracker<VillagerDeathHook>
  {
    public VillagerDeathTracker(HookState hookState, VillagerDeathHook model, HookedEffectModel effectModel, HookedEffectState effectState) : base(hookState, model, effectModel,
      effectState)
    {
      if (DebugModes.Assertions)
        Assert.IsTrue(model.amount > 0, $"Hook inside effect {effectModel.Name} is not valid! Revise its settings!");
    }

    /// <summary>
    /// The public overload discards the villager and delegates to the private integer Update.
    /// </summary>
    public void Update(Villager villager) => Update(1);

    /// <summary>
    /// A seeded value lower than totalAmount would lower currentAmount, but nothing reverts it.
    /// </summary>
    public void SetAmount(int amount) => Update(amount - hookState.totalAmount);

    /// <summary>
    /// Example: current 1, amount 2, one removal makes current 2, so Fire runs once and current
    /// returns to 0.
    /// </summary>
    private void Update(int amount)
    {
      hookState.totalAmount += amount;
      hookState.currentAmount += amount;

      while (hookState.currentAmount >= model.amount)
      {
        Fire();
        hookState.currentAmount -= model.amount;
      }
    }
  }
}
