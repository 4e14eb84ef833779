/*
 * Counts residents living in houses that satisfy the hook's IsMatching test, and fires or reverts
 * the hooked effect as that number crosses multiples of villagersAmount. No event drives this
 * tracker; instead a one-second interval makes it recompute the full sum from
 * BuildingsService.Houses every tick. SetAmount then turns the difference from the stored total
 * into an update. Because it is polled, the count can fall as residents move out, and the revert
 * loop handles that.
 */
using System.Linq;
using Rendania.Buildings;
using Rendania.Model.Effects;
using Rendania.Model.State.Stats;
using Rendania.Services;
using UnityEngine.Assertions;
using UniRx;

namespace Rendania.Controller.Effects
{
  public class VillagerHousedInUpgradedHouseHooksMonitor : HookMonitor<VillagerHousedInUpgradedHouseHook, VillagerHousedInUpgradedHouseTracker>
  {
    protected override void AddHandle(VillagerHousedInUpgradedHouseTracker tracker)
    {
      // Polling replaces event subscriptions, so changes are picked up within about one second
      // instead of instantly.
      tracker.handle.Add(RXService.Interval(1f, true).Subscribe(_ => tracker.OnUpdate()));
    }

    protected override VillagerHousedInUpgradedHouseTracker CreateTracker(HookState state, VillagerHousedInUpgradedHouseHook model, HookedEffectModel effectModel,
      HookedEffectState effectState)
    {
      return new VillagerHousedInUpgradedHouseTracker(state, model, effectModel, effectState);
    }

    protected override void InitValue(VillagerHousedInUpgradedHouseTracker tracker)
    {
      tracker.SetAmount(GetInitValueFor(tracker.model));
    }

    protected override int GetInitValueFor(VillagerHousedInUpgradedHouseHook model)
    {
      // Non-matching houses contribute 0, so matching houses with 2 and 3 residents plus any
      // number of others give 5.
      return BuildingsService.Houses.Values.Sum(h => SumFromMatchingHouse(h, model));
    }

    private int SumFromMatchingHouse(House house, VillagerHousedInUpgradedHouseHook model)
    {
      if (!model.IsMatching(house))
        return 0;

      return house.state.residents.Count;
    }

    protected override int GetInitProgressFor(VillagerHousedInUpgradedHouseHook model)
    {
      // This hook's threshold field is villagersAmount, not amount; 5 residents with
      // villagersAmount 2 give progress 1 and a preview of 2.
      return GetInitValueFor(model) % model.villagersAmount;
    }

    protected override int GetFiredAmountPreviewFor(VillagerHousedInUpgradedHouseHook model)
    {
      return GetInitValueFor(model) / model.villagersAmount;
    }
  }

  public class VillagerHousedInUpgradedHouseTracker : HookTracker<VillagerHousedInUpgradedHouseHook>
  {
    public VillagerHousedInUpgradedHouseTracker(HookState hookState, VillagerHousedInUpgradedHouseHook model, HookedEffectModel effectModel, HookedEffectState effectState) :
      base(hookState, model, effectModel,
        effectState)
    {
      // Checked only when DebugModes.Assertions is on; the loops below need villagersAmount above
      // zero.
      if (DebugModes.Assertions)
        Assert.IsTrue(model.villagersAmount > 0, $"Hook inside effect {effectModel.Name} is not valid! Revise its settings!");
    }

    /// <summary>
    /// Each tick sets the absolute count, so an unchanged total passes a zero change and nothing
    /// fires.
    /// </summary>
    public void OnUpdate()
    {
      SetAmount(CalculateCurrentAmount());
    }

    public void SetAmount(int amount) => Update(amount - hookState.totalAmount);

    /// <summary>
    /// Example: total 5, current 1, villagersAmount 2, then two residents leave, so current becomes
    /// -1, Revert runs once and current ends at 1.
    /// </summary>
    private void Update(int amount)
    {
      hookState.totalAmount += amount;
      hookState.currentAmount += amount;

      while (hookState.currentAmount >= model.villagersAmount)
      {
        Fire();
        hookState.currentAmount -= model.villagersAmount;
      }

      while (hookState.currentAmount < 0)
      {
        Revert();
        hookState.currentAmount += model.villagersAmount;
      }
    }

    /// <summary>
    /// The same matching rule as the monitor's initial sum is used here, so seeding and polling
    /// agree on the count.
    /// </summary>
    protected int CalculateCurrentAmount()
    {
      return BuildingsService.Houses.Values.Sum(SumFromMatchingHouse);
    }

    private int SumFromMatchingHouse(House house)
    {
      if (!model.IsMatching(house))
        return 0;

      return house.state.residents.Count;
    }
  }
}
