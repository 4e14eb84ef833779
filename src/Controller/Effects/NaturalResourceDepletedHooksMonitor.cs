/*
 * Counts natural resources removed from the map and fires the hooked effect once for every
 * model.amount removals. The monitor seeds the tracker from
 * StatsService.GetResourcesRemovedAmount. It subscribes the tracker to
 * ResourcesService.OnResourceRemoved, where each removal adds one. Both feed the private int
 * Update, which keeps the running total and the progress remainder in hookState.
 */
using Rendania.Model.Effects;
using Rendania.Services;
using Rendania.MapObjects;
using UniRx;
using UnityEngine.Assertions;
using static Rendania.Services.Serviceable;

namespace Rendania.Controller.Effects
{
    public class NaturalResourceDepletedHooksMonitor : HookMonitor<NaturalResourceDepletedHook, NaturalResourceDepletedTracker>
    {
        protected override void AddHandle(NaturalResourceDepletedTracker tracker)
        {
            // Binds to the public Update overload that takes a NaturalResource, which adds one per
            // event.
            tracker.handle.Add(
                ResourcesService.OnResourceRemoved.Subscribe(tracker.Update)
            );
        }

        protected override NaturalResourceDepletedTracker CreateTracker(HookState state, NaturalResourceDepletedHook model, HookedEffectModel effectModel, HookedEffectState effectState)
        {
            return new NaturalResourceDepletedTracker(state, model, effectModel, effectState);
        }

        protected override void InitValue(NaturalResourceDepletedTracker tracker)
        {
            tracker.SetAmount(GetInitValueFor(tracker.model));
        }

        protected override int GetInitValueFor(NaturalResourceDepletedHook model)
        {
            // The seed is one overall removal count, with no filter by resource type.
            return StatsService.GetResourcesRemovedAmount();
        }

        protected override int GetInitProgressFor(NaturalResourceDepletedHook model)
        {
            // 10 removals with amount 4 gives progress 2, and the preview gives 2 fires.
            return GetInitValueFor(model) % model.amount;
        }

        protected override int GetFiredAmountPreviewFor(NaturalResourceDepletedHook model)
        {
            return GetInitValueFor(model) / model.amount;
        }
    }

    public class NaturalResourceDepletedTracker : HookTracker<NaturalResourceDepletedHook>
    {
        public NaturalResourceDepletedTracker(
            HookState hookState,
            NaturalResourceDepletedHook model,
            HookedEffectModel effectModel,
            HookedEffectState effectState)
            : base(hookState, model, effectModel, effectState)
        {
            // amount must be positive, or the firing loop cannot end and the previews divide by
            // zero.
            if (DebugModes.Assertions)
                Assert.IsTrue(model.amount > 0, "Hook inside effect " + effectModel.Name + " is not valid! Revise its settings!");
        }

        /// <summary>
        /// The resource argument is not inspected, so every removal counts the same.
        /// </summary>
        public void Update(NaturalResource resource)
        {
            Update(1);
        }

        public void SetAmount(int amount)
        {
            // Seeding turns the stored statistic into a delta against totalAmount.
            Update(amount - hookState.totalAmount);
        }

        void Update(int amount)
        {
            hookState.totalAmount += amount;
            hookState.currentAmount += amount;

            // Fires once per full amount: currentAmount 9 with amount 4 fires twice and leaves 1.
            while (hookState.currentAmount >= model.amount)
            {
                Fire();
                hookState.currentAmount -= model.amount;
            }
        }
    }
}
