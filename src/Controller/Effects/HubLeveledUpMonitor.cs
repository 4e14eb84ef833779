/*
 * Measures hearth hub progress across all buildings in BuildingsService.Hearths. It fires the
 * hooked effect once for every model.amount of that measure and reverts when the measure falls.
 * The tracker recomputes the measure itself once per second through RXService.Interval and sets it
 * as an absolute amount. Seeding also goes through the tracker's OnUpdate, while the monitor's
 * preview queries use GetInitValueFor. That is why CalculateAmount and GetInitValueFor hold the
 * same formula and must change together.
 */
using Rendania.Model.Effects;
using Rendania.Services;
using System.Linq;
using Rendania.Buildings;
using UnityEngine.Assertions;
using static Rendania.Services.Serviceable;

namespace Rendania.Controller.Effects
{
    public class HubLeveledUpMonitor : HookMonitor<HubLeveledUpHook, HubLeveledUpTracker>
    {
        protected override void AddHandle(HubLeveledUpTracker tracker)
        {
            // Periodic recompute every second instead of event subscriptions.
            tracker.handle.Add(
                RXService.Interval(1f, false)
                    .Subscribe(tracker.OnUpdate)
            );
        }

        protected override HubLeveledUpTracker CreateTracker(HookState state, HubLeveledUpHook model, HookedEffectModel effectModel, HookedEffectState effectState)
        {
            return new HubLeveledUpTracker(state, model, effectModel, effectState);
        }

        protected override void InitValue(HubLeveledUpTracker tracker)
        {
            // Seeds through the same calculation the periodic update uses.
            tracker.OnUpdate();
        }

        protected override int GetInitValueFor(HubLeveledUpHook model)
        {
            // With anyTier, each hearth adds hubIndex + 1, so hearths at indices 0 and 2 give 4.
            // Otherwise only hearths at or above tierIndex count, so tierIndex 1 gives 1 for the
            // same hearths.
            return model.anyTier
                ? BuildingsService.Hearths.Values.Sum(h => h.state.hubIndex + 1)
                : BuildingsService.Hearths.Values.Count(h => h.state.hubIndex >= model.tierIndex);
        }

        protected override int GetInitProgressFor(HubLeveledUpHook model)
        {
            return GetInitValueFor(model) % model.amount;
        }

        protected override int GetFiredAmountPreviewFor(HubLeveledUpHook model)
        {
            // A measure of 4 with amount 3 previews 1 fire and progress 1.
            return GetInitValueFor(model) / model.amount;
        }
    }

    public class HubLeveledUpTracker : HookTracker<HubLeveledUpHook>
    {
        public HubLeveledUpTracker(
            HookState hookState,
            HubLeveledUpHook model,
            HookedEffectModel effectModel,
            HookedEffectState effectState)
            : base(hookState, model, effectModel, effectState)
        {
            // amount must be positive for the loops in Update and for the previews.
            if (DebugModes.Assertions)
                Assert.IsTrue(model.amount > 0, "Hook inside effect " + effectModel.Name + " is not valid! Revise its settings!");
        }

        public void OnUpdate()
        {
            SetAmount(CalculateAmount());
        }

        public void SetAmount(int amount)
        {
            // The recomputed measure becomes a delta against totalAmount, so an unchanged measure
            // does nothing.
            Update(amount - hookState.totalAmount);
        }

        void Update(int change)
        {
            hookState.totalAmount += change;
            hookState.currentAmount += change;

            // Each full amount gained fires once and the remainder carries.
            while (hookState.currentAmount >= model.amount)
            {
                Fire();
                hookState.currentAmount -= model.amount;
            }

            // A lower measure drives currentAmount negative. Each revert adds back one amount
            // until it is at least 0.
            while (hookState.currentAmount < 0)
            {
                Revert();
                hookState.currentAmount += model.amount;
            }
        }

        /// <summary>
        /// Same formula as the monitor's GetInitValueFor.
        /// </summary>
        public int CalculateAmount()
        {
            return model.anyTier
                ? BuildingsService.Hearths.Values.Sum(h => h.state.hubIndex + 1)
                : BuildingsService.Hearths.Values.Count(h => h.state.hubIndex >= model.tierIndex);
        }
    }
}
