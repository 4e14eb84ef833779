/*
 * Counts water used by workshops and fires the hook once for every model.amount uses. A model with
 * no water set counts every type. Init reads the total from stats and applies it as an absolute
 * amount, after which each OnWaterUsed event adds one. The preview helpers split the same stat
 * into completed firings and leftover progress.
 */
using Rendania.Buildings;
using Rendania.Model;
using Rendania.Model.Effects;
using static Rendania.Services.Serviceable;
using System.Linq;
using UniRx;
using UnityEngine.Assertions;

namespace Rendania.Controller.Effects
{
    public class WaterUsedHooksMonitor : HookMonitor<WaterUsedHook, WaterUsedTracker>
    {
        protected override void AddHandle(WaterUsedTracker tracker)
        {
            tracker.handle.Add(GameBlackboardService.OnWaterUsed.Subscribe(tracker.OnWaterUsed));
        }

        protected override WaterUsedTracker CreateTracker(HookState state, WaterUsedHook model, HookedEffectModel effectModel, HookedEffectState effectState) =>
            new WaterUsedTracker(state, model, effectModel, effectState);

        /// <summary>
        /// SetAmount applies only the difference from hookState.totalAmount, so water already
        /// counted in the stored state does not fire again.
        /// </summary>
        protected override void InitValue(WaterUsedTracker tracker) => tracker.SetAmount(GetInitValueFor(tracker.model));

        protected override int GetInitValueFor(WaterUsedHook model)
        {
            // A null water means any type, so usage is summed across every entry of
            // Settings.Waters.
            return model.water == null
                ? Settings.Waters.Sum(StatsService.GetWaterUsed)
                : StatsService.GetWaterUsed(model.water);
        }

        /// <summary>
        /// Example: 23 units used with amount 10 gives progress 3 here and a preview of 2 firings
        /// below.
        /// </summary>
        protected override int GetInitProgressFor(WaterUsedHook model) => GetInitValueFor(model) % model.amount;
        protected override int GetFiredAmountPreviewFor(WaterUsedHook model) => GetInitValueFor(model) / model.amount;
    }

    public class WaterUsedTracker : HookTracker<WaterUsedHook>
    {
        public WaterUsedTracker(HookState hookState, WaterUsedHook model, HookedEffectModel effectModel,
            HookedEffectState effectState)
            : base(hookState, model, effectModel, effectState)
        {
            // Checks that model.amount is positive, since the loop in Update steps by it.
            if (DebugModes.Assertions)
            {
                Assert.IsTrue(model.amount > 0,
                    $"Hook inside effect {effectModel.Name} is not valid! Revise its settings!");
            }
        }

        public void OnWaterUsed(Workshop workshop)
        {
            // Each event counts as one unit, and only when the workshop's water matches the hook's
            // type or the hook accepts any type.
            if (IsMatchingType(workshop.GetWaterType()))
            {
                Update(1);
            }
        }

        private bool IsMatchingType(WaterModel water)
        {
            return model.water == null || model.water == water;
        }

        public void SetAmount(int amount) => Update(amount - hookState.totalAmount);

        /// <summary>
        /// Only counts upward. A negative change from SetAmount lowers currentAmount without
        /// reverting any firing.
        /// </summary>
        private void Update(int amount)
        {
            hookState.totalAmount += amount;
            hookState.currentAmount += amount;
            while (hookState.currentAmount >= model.amount)
            {
                Fire();
                hookState.currentAmount -= model.amount;
            }
        }
    }
}
