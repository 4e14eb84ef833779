/*
 * Wires hooks that count depleted deposits. Each OnDepositRemovalRequested event passes its
 * deposit to the tracker, so fires can carry that deposit as context. At init the tracker is set
 * to StatsService's removed-deposit count with no deposit, so catch-up fires use the effect's own
 * context.
 */
using Rendania.Model.Effects;
using Rendania.Services;
using UniRx;
using System;
using Rendania.MapObjects;

namespace Rendania.Controller.Effects
{
    public class DepositDepletedMonitor : HookMonitor<DepositDepletedHook, DepositDepletedTracker>
    {
        protected override void AddHandle(DepositDepletedTracker tracker)
        {
            tracker.handle.Add(DepositsService.OnDepositRemovalRequested.Subscribe(tracker.Update));
        }

        protected override DepositDepletedTracker CreateTracker(HookState state, DepositDepletedHook model, HookedEffectModel effectModel, HookedEffectState effectState)
            => new DepositDepletedTracker(state, model, effectModel, effectState);

        protected override void InitValue(DepositDepletedTracker tracker)
            => tracker.SetAmount(GetInitValueFor(tracker.model), null);

        protected override int GetInitValueFor(DepositDepletedHook model) => StatsService.GetDepositsRemovedAmount();

        /// <summary>
        /// Example: 5 removed deposits with amount 2 give progress 1 and a preview of 2 fires.
        /// </summary>
        protected override int GetInitProgressFor(DepositDepletedHook model) => GetInitValueFor(model) % model.amount;

        protected override int GetFiredAmountPreviewFor(DepositDepletedHook model) => GetInitValueFor(model) / model.amount;
    }
}
