/*
 * Tracks production of a single good and fires the hooked effect once for every model.good.amount
 * units or cycles. The model's cycles flag chooses cycle counts or amount counts, both for the
 * StatsService seed and for the ProductionService subscription. Here the threshold sits on
 * model.good.amount rather than on a separate model field. The tracker turns the seeded total into
 * a delta and adds live deltas the same way, keeping the progress remainder in
 * hookState.currentAmount.
 */
using Rendania.Model.Effects;
using Rendania.Services;
using UniRx;
using UnityEngine.Assertions;
using static Rendania.Services.Serviceable;

namespace Rendania.Controller.Effects
{
    public class GoodProducedHooksMonitor : HookMonitor<GoodProducedHook, GoodProducedTracker>
    {
        protected override void AddHandle(GoodProducedTracker tracker)
        {
            // One stream for the single good. Its int values are deltas added by tracker.Update.
            tracker.handle.Add(tracker.model.cycles
                ? ProductionService.OnGoodProducedCycles(tracker.model.good.Name).Subscribe(tracker.Update)
                : ProductionService.OnGoodProducedAmount(tracker.model.good.Name).Subscribe(tracker.Update));
        }

        protected override GoodProducedTracker CreateTracker(HookState state, GoodProducedHook model, HookedEffectModel effectModel, HookedEffectState effectState)
        {
            return new GoodProducedTracker(state, model, effectModel, effectState);
        }

        protected override void InitValue(GoodProducedTracker tracker)
        {
            tracker.SetAmount(GetInitValueFor(tracker.model));
        }

        protected override int GetInitValueFor(GoodProducedHook model)
        {
            // Starting total for the one good, in the unit that model.cycles selects.
            return model.cycles
                ? StatsService.GetProducedCycles(model.good.Name)
                : StatsService.GetProducedAmount(model.good.Name);
        }

        protected override int GetInitProgressFor(GoodProducedHook model)
        {
            // Progress uses the good's own amount as the divisor: 14 produced with good.amount 5
            // gives 4.
            return GetInitValueFor(model) % model.good.amount;
        }

        protected override int GetFiredAmountPreviewFor(GoodProducedHook model)
        {
            // Fires reached so far: 14 / 5 = 2.
            return GetInitValueFor(model) / model.good.amount;
        }
    }

    public class GoodProducedTracker : HookTracker<GoodProducedHook>
    {
        public GoodProducedTracker(
            HookState hookState,
            GoodProducedHook model,
            HookedEffectModel effectModel,
            HookedEffectState effectState)
            : base(hookState, model, effectModel, effectState)
        {
            // good.amount is the threshold, so it must be positive for the firing loop and the
            // previews to work.
            if (DebugModes.Assertions)
                Assert.IsTrue(model.good.amount > 0, "Hook inside effect " + effectModel.Name + " is not valid! Revise it's settings!");
        }

        public void SetAmount(int amount)
        {
            // Converts an absolute total into a change from hookState.totalAmount.
            Update(amount - hookState.totalAmount);
        }

        public void Update(int change)
        {
            hookState.totalAmount += change;
            hookState.currentAmount += change;

            // Fires once per full good.amount: currentAmount 11 with good.amount 5 fires twice and
            // leaves 1.
            while (hookState.currentAmount >= model.good.amount)
            {
                Fire();
                hookState.currentAmount -= model.good.amount;
            }
        }
    }
}
