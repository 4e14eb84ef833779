/*
 * Wires hooks that count used deposit charges. Every OnChargeUsed event adds one through the
 * tracker, and at init the tracker is set to StatsService's recorded total, so earlier uses count
 * as well. Initial progress is the remainder and the preview the whole quotient of that total by
 * model.amount: 8 uses with amount 5 give 3 and 1.
 */
using Rendania.Model.Effects;
using Rendania.Services;
using UniRx;
using System;
using Rendania.MapObjects;

namespace Rendania.Controller.Effects
{
    public class DepositChargeUsedMonitor : HookMonitor<DepositChargeUsedHook, DepositChargeUsedTracker>
    {
        protected override void AddHandle(DepositChargeUsedTracker tracker)
        {
            tracker.handle.Add(DepositsService.OnChargeUsed.Subscribe(tracker.Update));
        }

        protected override DepositChargeUsedTracker CreateTracker(HookState state, DepositChargeUsedHook model, HookedEffectModel effectModel, HookedEffectState effectState)
            => new DepositChargeUsedTracker(state, model, effectModel, effectState);

        protected override void InitValue(DepositChargeUsedTracker tracker)
            => tracker.SetAmount(GetInitValueFor(tracker.model));

        protected override int GetInitValueFor(DepositChargeUsedHook model) => StatsService.GetDepositsChargeUsedAmount();

        protected override int GetInitProgressFor(DepositChargeUsedHook model) => GetInitValueFor(model) % model.amount;

        protected override int GetFiredAmountPreviewFor(DepositChargeUsedHook model) => GetInitValueFor(model) / model.amount;
    }
}
