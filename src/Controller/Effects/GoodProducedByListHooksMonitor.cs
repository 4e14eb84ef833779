/*
 * Counts production across the goods listed in the hook model and fires the hooked effect once for
 * every model.amount units or cycles, as chosen by the model's cycles flag. The monitor seeds the
 * tracker with the sum of StatsService figures for the listed goods. It then subscribes the
 * tracker to one ProductionService stream per good. Seeding and live events both reach the
 * tracker's Update, which adds the change to the hookState counters and fires for each full
 * threshold reached.
 */
using System.Linq;
using Rendania.Model.Effects;
using Rendania.Services;
using UniRx;
using UnityEngine.Assertions;
using static Rendania.Services.Serviceable;

namespace Rendania.Controller.Effects
{
    public class GoodProducedByListHooksMonitor : HookMonitor<GoodProducedByListHook, GoodProducedByListTracker>
    {
        protected override void AddHandle(GoodProducedByListTracker tracker)
        {
            // Each listed good gets its own subscription, and all of them add to one shared
            // counter.
            foreach (var good in tracker.model.goods)
                tracker.handle.Add(
                    Subscribe(tracker, good.Name)
                );
        }

        System.IDisposable Subscribe(GoodProducedByListTracker tracker, string goodName)
        {
            // The same cycles flag picks the stream here and the statistic in GetInitValueFor, so
            // seeded and live values measure the same thing.
            return tracker.model.cycles
                ? ProductionService.OnGoodProducedCycles(goodName).Subscribe(tracker.Update)
                : ProductionService.OnGoodProducedAmount(goodName).Subscribe(tracker.Update);
        }

        protected override GoodProducedByListTracker CreateTracker(HookState state, GoodProducedByListHook model, HookedEffectModel effectModel, HookedEffectState effectState)
        {
            return new GoodProducedByListTracker(state, model, effectModel, effectState);
        }

        protected override void InitValue(GoodProducedByListTracker tracker)
        {
            tracker.SetAmount(GetInitValueFor(tracker.model));
        }

        protected override int GetInitValueFor(GoodProducedByListHook model)
        {
            // Totals across the list. Goods at 2, 3 and 6 give 11, which with amount 4 means
            // progress 3 and 2 fires.
            return model.cycles
                ? model.goods.Sum(g => StatsService.GetProducedCycles(g.Name))
                : model.goods.Sum(g => StatsService.GetProducedAmount(g.Name));
        }

        protected override int GetInitProgressFor(GoodProducedByListHook model)
        {
            return GetInitValueFor(model) % model.amount;
        }

        protected override int GetFiredAmountPreviewFor(GoodProducedByListHook model)
        {
            return GetInitValueFor(model) / model.amount;
        }
    }

    public class GoodProducedByListTracker : HookTracker<GoodProducedByListHook>
    {
        public GoodProducedByListTracker(
            HookState hookState,
            GoodProducedByListHook model,
            HookedEffectModel effectModel,
            HookedEffectState effectState)
            : base(hookState, model, effectModel, effectState)
        {
            // A positive amount is required, otherwise the while loop in Update cannot end and the
            // previews divide by zero.
            if (DebugModes.Assertions)
                Assert.IsTrue(model.amount > 0, "Hook inside effect " + effectModel.Name + " is not valid! Revise it's settings!");
        }

        public void SetAmount(int amount)
        {
            // Seeds by delta against totalAmount, so the effects that the starting total reaches
            // are fired here.
            Update(amount - hookState.totalAmount);
        }

        public void Update(int change)
        {
            hookState.totalAmount += change;
            hookState.currentAmount += change;

            // A change can cross several thresholds at once: currentAmount 1 plus 9 with amount 4
            // fires twice and leaves 2.
            while (hookState.currentAmount >= model.amount)
            {
                Fire();
                hookState.currentAmount -= model.amount;
            }
        }
    }
}
