/*
 * Follows how much of one good is in storage and fires the hooked effect once for every
 * model.good.amount held. It also reverts effects when stock falls. Unlike event-driven hooks, the
 * tracker re-reads StorageService on every RXService.EveryUpdate tick and sets the absolute
 * amount. SetAmount turns that into a delta, so the counters follow the stock up and down. Firing
 * and reverting keep hookState.currentAmount within 0 up to good.amount minus 1.
 */
using Rendania.Model.Effects;
using Rendania.Services;
using UnityEngine.Assertions;
using static Rendania.Services.Serviceable;

namespace Rendania.Controller.Effects
{
    public class GoodStoredAmountHooksMonitor : HookMonitor<GoodStoredAmountHook, GoodStoredAmountTracker>
    {
        protected override void AddHandle(GoodStoredAmountTracker tracker)
        {
            // Polling instead of events: every tick re-reads storage, and an unchanged amount
            // gives a zero delta and no work.
            tracker.handle.Add(
                RXService.EveryUpdate()
                    .Subscribe(tracker.OnUpdate)
            );
        }

        protected override GoodStoredAmountTracker CreateTracker(HookState state, GoodStoredAmountHook model, HookedEffectModel effectModel, HookedEffectState effectState)
        {
            return new GoodStoredAmountTracker(state, model, effectModel, effectState);
        }

        protected override void InitValue(GoodStoredAmountTracker tracker)
        {
            tracker.SetAmount(GetInitValueFor(tracker.model));
        }

        protected override int GetInitValueFor(GoodStoredAmountHook model)
        {
            // Current stock rather than a cumulative statistic, so this value can go down.
            return StorageService.GetAmount(model.good.Name);
        }

        protected override int GetInitProgressFor(GoodStoredAmountHook model)
        {
            return GetInitValueFor(model) % model.good.amount;
        }

        protected override int GetFiredAmountPreviewFor(GoodStoredAmountHook model)
        {
            return GetInitValueFor(model) / model.good.amount;
        }
    }

    public class GoodStoredAmountTracker : HookTracker<GoodStoredAmountHook>
    {
        public GoodStoredAmountTracker(
            HookState hookState,
            GoodStoredAmountHook model,
            HookedEffectModel effectModel,
            HookedEffectState effectState)
            : base(hookState, model, effectModel, effectState)
        {
            if (DebugModes.Assertions)
                Assert.IsTrue(model.good.amount > 0, "Hook inside effect " + effectModel.Name + " is not valid! Revise its settings!");
        }

        public void OnUpdate()
        {
            // Same read as GetInitValueFor, so the polled value and the seeded value agree.
            SetAmount(StorageService.GetAmount(model.good.Name));
        }

        public void SetAmount(int amount)
        {
            // A drop in stock gives a negative delta, which the revert loop in Update handles.
            Update(amount - hookState.totalAmount);
        }

        void Update(int change)
        {
            hookState.totalAmount += change;
            hookState.currentAmount += change;

            // Fires once per full good.amount gained: stock rising from 0 to 7 with good.amount 3
            // fires twice, currentAmount 1.
            while (hookState.currentAmount >= model.good.amount)
            {
                Fire();
                hookState.currentAmount -= model.good.amount;
            }

            // Undoes one fire per good.amount lost: from the state above, stock dropping to 2
            // makes currentAmount -4, which reverts twice to reach 2.
            while (hookState.currentAmount < 0)
            {
                Revert();
                hookState.currentAmount += model.good.amount;
            }
        }
    }
}
