/*
 * Counts elapsed seasons as one running integer and fires the hooked effect each time that count
 * crosses another multiple of the hook's amount. The monitor seeds a tracker from the calendar,
 * and the tracker then adds one on every season-change event. Both work on one shared hookState,
 * where totalAmount is the absolute count and currentAmount is the progress toward the next
 * firing.
 */
using Rendania.Model.Effects;
using Rendania.Model.State.Stats;
using Rendania.Services;
using UniRx;

namespace Rendania.Controller.Effects
{
  public class SeasonsAmountMonitor : HookMonitor<SeasonsAmountHook, SeasonsAmountTracker>
  {
    protected override void AddHandle(SeasonsAmountTracker tracker)
    {
      tracker.handle.Add(
        CalendarService.OnSeasonChanged
          .Subscribe(() => tracker.OnSeasonChanged()));
    }

    protected override SeasonsAmountTracker CreateTracker(HookState state, SeasonsAmountHook model, HookedEffectModel effectModel, HookedEffectState effectState)
    {
      return new SeasonsAmountTracker(state, model, effectModel, effectState);
    }

    protected override void InitValue(SeasonsAmountTracker tracker)
    {
      tracker.SetAmount(GetInitValueFor(tracker.model));
    }

    /// <summary>
    /// The value is the year times three plus the season's integer value, so year 2 with a season
    /// that casts to 1 gives 7.
    /// </summary>
    protected override int GetInitValueFor(SeasonsAmountHook model)
    {
      return CalendarService.Year * 3 + (int)CalendarService.Season;
    }

    protected override int GetInitProgressFor(SeasonsAmountHook model)
    {
      // This is the remainder toward the next firing: a value of 7 with amount 3 leaves 1, and the
      // preview below gives 7 / 3 = 2 past firings.
      return GetInitValueFor(model) % model.amount;
    }

    protected override int GetFiredAmountPreviewFor(SeasonsAmountHook model)
    {
      return GetInitValueFor(model) / model.amount;
    }
  }

  public class SeasonsAmountTracker : HookTracker<SeasonsAmountHook>
  {
    public SeasonsAmountTracker(HookState hookState, SeasonsAmountHook model, HookedEffectModel effectModel, HookedEffectState effectState) : base(hookState, model, effectModel,
      effectState)
    {
    }

    public void OnSeasonChanged()
    {
      Update(1);
    }

    /// <summary>
    /// Turns an absolute value into a delta against the stored total, so seeding again with an
    /// unchanged value adds nothing.
    /// </summary>
    public void SetAmount(int amount) => Update(amount - hookState.totalAmount);

    /// <summary>
    /// Example: total 5, current 2, amount 3, then SetAmount(9) gives change 4 and current 6, so
    /// Fire runs twice and current ends at 0.
    /// </summary>
    private void Update(int change)
    {
      hookState.totalAmount += change;
      hookState.currentAmount += change;

      while (hookState.currentAmount >= model.amount)
      {
        Fire();
        hookState.currentAmount -= model.amount;
      }

      // A negative change runs Revert once for each amount owed until currentAmount is back at
      // zero or above.
      while (hookState.currentAmount < 0)
      {
        Revert();
        hookState.currentAmount += model.amount;
      }
    }
  }
}
