/*
 * Fires the hook once each time the year count passes another multiple of model.amount, and
 * reverts if the count falls back. The year is read from CalendarService at init and on every year
 * change. It is applied as an absolute value, so only the difference from the stored total counts.
 */
using Rendania.Model.Effects;
using static Rendania.Services.Serviceable;
using UniRx;

namespace Rendania.Controller.Effects
{
    public class YearChangeMonitor : HookMonitor<YearChangeHook, YearChangeTracker>
    {
        protected override void AddHandle(YearChangeTracker tracker)
        {
            tracker.handle.Add(CalendarService.OnYearChanged.Subscribe(tracker.SetAmount));
        }

        protected override YearChangeTracker CreateTracker(HookState state, YearChangeHook model, HookedEffectModel effectModel,
            HookedEffectState effectState) =>
            new YearChangeTracker(state, model, effectModel, effectState);

        protected override void InitValue(YearChangeTracker tracker) => tracker.SetAmount(GetInitValueFor(tracker.model));

        protected override int GetInitValueFor(YearChangeHook model) => CalendarService.Year;
        /// <summary>
        /// Example: year 7 with amount 3 gives progress 1 here and a preview of 2 firings below.
        /// </summary>
        protected override int GetInitProgressFor(YearChangeHook model) => GetInitValueFor(model) % model.amount;
        protected override int GetFiredAmountPreviewFor(YearChangeHook model) => GetInitValueFor(model) / model.amount;
    }

    public class YearChangeTracker : HookTracker<YearChangeHook>
    {
        public YearChangeTracker(HookState hookState, YearChangeHook model, HookedEffectModel effectModel,
            HookedEffectState effectState)
            : base(hookState, model, effectModel, effectState) { }

        /// <summary>
        /// The year arrives as an absolute value and becomes a change relative to totalAmount.
        /// </summary>
        public void SetAmount(int amount) => Update(amount - hookState.totalAmount);

        private void Update(int change)
        {
            hookState.totalAmount += change;
            hookState.currentAmount += change;
            // Example with amount 3, starting from 0: year 7 fires twice and leaves 1. Year 8
            // leaves 2, and year 9 fires once and leaves 0.
            while (hookState.currentAmount >= model.amount)
            {
                Fire();
                hookState.currentAmount -= model.amount;
            }
            while (hookState.currentAmount < 0)
            {
                Revert();
                hookState.currentAmount += model.amount;
            }
        }
    }
}
