/*
 * Counts production of every good that the hook model's GetGoods returns, and fires the hooked
 * effect once for every model.amount units or cycles. The model's cycles flag decides, in both
 * seeding and subscriptions, whether cycle events or amount events from ProductionService are
 * counted. The monitor seeds the tracker with totals summed from StatsService. It then subscribes
 * the tracker to one stream per good, and every stream adds its deltas to the same hookState
 * counters.
 */
using System.Linq;
using Rendania.Model.Effects;
using Rendania.Services;
using UniRx;
using UnityEngine.Assertions;
using static Rendania.Services.Serviceable;

namespace Rendania.Controller.Effects
{
    public class GoodProducedByCategoryHooksMonitor : HookMonitor<GoodProducedByCategoryHook, GoodProducedByCategoryTracker>
    {
        protected override void AddHandle(GoodProducedByCategoryTracker tracker)
        {
            // One subscription per good. Every stream feeds the same tracker, so the counter is a
            // combined total across the category.
            foreach (var good in tracker.model.GetGoods())
                tracker.handle.Add(
                    Subscribe(tracker, good.Name)
                );
        }

        System.IDisposable Subscribe(GoodProducedByCategoryTracker tracker, string goodName)
        {
            // Both streams pass int deltas straight into tracker.Update, which expects changes
            // rather than totals.
            return tracker.model.cycles
                ? ProductionService.OnGoodProducedCycles(goodName).Subscribe(tracker.Update)
                : ProductionService.OnGoodProducedAmount(goodName).Subscribe(tracker.Update);
        }

        protected override GoodProducedByCategoryTracker CreateTracker(HookState state, GoodProducedByCategoryHook model, HookedEffectModel effectModel, HookedEffectState effectState)
        {
            return new GoodProducedByCategoryTracker(state, model, effectModel, effectState);
        }

        protected override void InitValue(GoodProducedByCategoryTracker tracker)
        {
            tracker.SetAmount(GetInitValueFor(tracker.model));
        }

        protected override int GetInitValueFor(GoodProducedByCategoryHook model)
        {
            // Summed across goods. With 5 and 4 produced and amount 3, the total is 9, so the
            // previews below report progress 0 and 3 fires.
            return model.cycles
                ? model.GetGoods().Sum(g => StatsService.GetProducedCycles(g.Name))
                : model.GetGoods().Sum(g => StatsService.GetProducedAmount(g.Name));
        }

        protected override int GetInitProgressFor(GoodProducedByCategoryHook model)
        {
            return GetInitValueFor(model) % model.amount;
        }

        protected override int GetFiredAmountPreviewFor(GoodProducedByCategoryHook model)
        {
            return GetInitValueFor(model) / model.amount;
        }
    }

    public class GoodProducedByCategoryTracker : HookTracker<GoodProducedByCategoryHook>
    {
        public GoodProducedByCategoryTracker(
            HookState hookState,
            GoodProducedByCategoryHook model,
            HookedEffectModel effectModel,
            HookedEffectState effectState)
            : base(hookState, model, effectModel, effectState)
        {
            // A non-positive amount would stall the firing loop in Update and break the % and /
            // previews.
            if (DebugModes.Assertions)
                Assert.IsTrue(model.amount > 0, "Hook inside effect " + effectModel.Name + " is not valid! Revise it's settings!");
        }

        public void SetAmount(int amount)
        {
            // Delta from the stored total, so seeding with a total that already matches changes
            // nothing.
            Update(amount - hookState.totalAmount);
        }

        public void Update(int change)
        {
            hookState.totalAmount += change;
            hookState.currentAmount += change;

            // Each full model.amount fires once and the remainder carries: currentAmount 10 with
            // amount 3 fires three times and leaves 1.
            while (hookState.currentAmount >= model.amount)
            {
                Fire();
                hookState.currentAmount -= model.amount;
            }
        }
    }
}
