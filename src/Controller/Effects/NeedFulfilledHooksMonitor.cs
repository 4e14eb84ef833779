/*
 * Follows how many times a need is currently fulfilled, as reported by ResolveService for
 * model.need. It fires the hooked effect once for every model.amount and reverts when the count
 * falls. The monitor polls the value once per second with RXService.Interval and pushes it as an
 * absolute amount through the tracker's SetAmount. Seeding uses the same path, and the tracker's
 * fire and revert loops keep hookState.currentAmount between 0 and amount minus 1.
 */
using Rendania.Model.Effects;
using Rendania.Services;
using UniRx;
using UnityEngine.Assertions;
using static Rendania.Services.Serviceable;

namespace Rendania.Controller.Effects
{
    public class NeedFulfilledHooksMonitor : HookMonitor<NeedFulfilledHook, NeedFulfilledTracker>
    {
        protected override void AddHandle(NeedFulfilledTracker tracker)
        {
            // Periodic polling rather than events. Each tick re-reads the fulfilled count.
            tracker.handle.Add(
                RXService.Interval(1f, true)
                    .Subscribe(_ => Update(tracker))
            );
        }

        protected override NeedFulfilledTracker CreateTracker(HookState state, NeedFulfilledHook model, HookedEffectModel effectModel, HookedEffectState effectState)
        {
            return new NeedFulfilledTracker(state, model, effectModel, effectState);
        }

        protected override void InitValue(NeedFulfilledTracker tracker)
        {
            // Seeds through the same helper the timer calls, so the initial and polled values
            // match.
            Update(tracker);
        }

        /// <summary>
        /// The absolute count becomes a delta inside SetAmount.
        /// </summary>
        void Update(NeedFulfilledTracker tracker)
        {
            tracker.SetAmount(GetInitValueFor(tracker.model));
        }

        protected override int GetInitValueFor(NeedFulfilledHook model)
        {
            // A current count rather than a cumulative one, so it can go down between polls.
            return ResolveService.GetAmountOfFulfilled(model.need);
        }

        protected override int GetInitProgressFor(NeedFulfilledHook model)
        {
            // 7 fulfilled with amount 3 gives progress 1 and a preview of 2 fires.
            return GetInitValueFor(model) % model.amount;
        }

        protected override int GetFiredAmountPreviewFor(NeedFulfilledHook model)
        {
            return GetInitValueFor(model) / model.amount;
        }
    }

    public class NeedFulfilledTracker : HookTracker<NeedFulfilledHook>
    {
        public NeedFulfilledTracker(
            HookState hookState,
            NeedFulfilledHook model,
            HookedEffectModel effectModel,
            HookedEffectState effectState)
            : base(hookState, model, effectModel, effectState)
        {
            // amount must be positive for the loops and the previews.
            if (DebugModes.Assertions)
                Assert.IsTrue(model.amount > 0, "Hook inside effect " + effectModel.Name + " is not valid! Revise its settings!");
        }

        public void SetAmount(int amount)
        {
            // An unchanged count produces a zero delta, and neither loop runs.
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

            // A drop reverts once per amount lost: currentAmount 1 minus 4 with amount 3 is -3,
            // which reverts once and ends at 0.
            while (hookState.currentAmount < 0)
            {
                Revert();
                hookState.currentAmount += model.amount;
            }
        }
    }
}
