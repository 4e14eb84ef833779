/*
 * Wires hooks that count burned cysts. Each OnBlightCystBurned event reaches the tracker's
 * CystBurned. At init the tracker is aligned with StateService.Stats.cystsBurned, so burns from
 * before the hook was attached still count. Preview and initial progress divide that same stat by
 * model.amount.
 */
using Rendania.Buildings;
using Rendania.Model.Effects;
using Rendania.Services;
using System;
using UnityEngine.Assertions;
using UniRx;

namespace Rendania.Controller.Effects
{
    public class CystsRemovedMonitor : HookMonitor<CystRemovedHook, CystRemovedTracker>
    {
        protected override void AddHandle(CystRemovedTracker tracker)
        {
            tracker.handle.Add(GameBlackboardService.OnBlightCystBurned.Subscribe(tracker.CystBurned));
        }

        protected override CystRemovedTracker CreateTracker(HookState state, CystRemovedHook model, HookedEffectModel effectModel, HookedEffectState effectState)
            => new CystRemovedTracker(state, model, effectModel, effectState);

        protected override void InitValue(CystRemovedTracker tracker)
            => tracker.SetAmount(GetInitValueFor(tracker.model));

        /// <summary>
        /// Example with a fresh hook state: 10 burned and amount 3 give 3 fires at init, with 1
        /// carried over as progress.
        /// </summary>
        protected override int GetInitValueFor(CystRemovedHook model) => StateService.Stats.cystsBurned;

        protected override int GetInitProgressFor(CystRemovedHook model) => GetInitValueFor(model) % model.amount;

        protected override int GetFiredAmountPreviewFor(CystRemovedHook model) => GetInitValueFor(model) / model.amount;
    }
}
