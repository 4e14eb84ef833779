/*
 * Wires hooks that count active trade routes to their trackers. Each tracker is polled on
 * RXService.Interval ticks. At init it is set to the current route count, so progress made before
 * the hook existed is caught up at once. Initial progress and the preview come from the same
 * count: the remainder and the whole quotient by model.amount.
 */
using Rendania.Model.Effects;
using Rendania.Services;
using System;
using UnityEngine.Assertions;
using UniRx;

namespace Rendania.Controller.Effects
{
    public class ActiveTradeRoutesMonitor : HookMonitor<ActiveTradeRoutesHook, ActiveTradeRoutesTracker>
    {
        protected override void AddHandle(ActiveTradeRoutesTracker tracker)
        {
            tracker.handle.Add(RXService.Interval(1, true).Subscribe(tracker.OnUpdate));
        }

        protected override ActiveTradeRoutesTracker CreateTracker(HookState state, ActiveTradeRoutesHook model, HookedEffectModel effectModel, HookedEffectState effectState)
            => new ActiveTradeRoutesTracker(state, model, effectModel, effectState);

        protected override void InitValue(ActiveTradeRoutesTracker tracker)
            => tracker.SetAmount(GetInitValueFor(tracker.model));

        protected override int GetInitValueFor(ActiveTradeRoutesHook model) => TradeRoutesService.CountActiveRoutes();

        /// <summary>
        /// Example: 7 active routes with amount 3 give progress 1 and a preview of 2 fires.
        /// </summary>
        protected override int GetInitProgressFor(ActiveTradeRoutesHook model) => GetInitValueFor(model) % model.amount;

        protected override int GetFiredAmountPreviewFor(ActiveTradeRoutesHook model) => GetInitValueFor(model) / model.amount;
    }
}
