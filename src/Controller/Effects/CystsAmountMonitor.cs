/*
 * Keeps the tracker in step with the global number of active cysts. Spawn and removal events from
 * GameBlackboardService each move the count by one. At init, SetAmount applies BlightService's
 * current total, so the difference from the stored total is caught up at once as fires or reverts.
 */
using Rendania.Buildings;
using Rendania.Model.Effects;
using Rendania.Services;
using UnityEngine.Assertions;
using UniRx;

namespace Rendania.Controller.Effects
{
    public class CystsAmountMonitor : HookMonitor<CystsAmountHook, CystsAmountTracker>
    {
        protected override void AddHandle(CystsAmountTracker tracker)
        {
            tracker.handle.Add(GameBlackboardService.OnBlightCystSpawned.Subscribe(tracker.CystSpawned));
            tracker.handle.Add(GameBlackboardService.OnBlightCystRemoved.Subscribe(tracker.CystRemoved));
        }

        protected override CystsAmountTracker CreateTracker(HookState state, CystsAmountHook model, HookedEffectModel effectModel, HookedEffectState effectState)
            => new CystsAmountTracker(state, model, effectModel, effectState);

        protected override void InitValue(CystsAmountTracker tracker)
            => tracker.SetAmount(GetInitValueFor(tracker.model));

        protected override int GetInitValueFor(CystsAmountHook model) => BlightService.GetGlobalActiveCysts();

        /// <summary>
        /// Example: 11 active cysts with amount 4 give progress 3 and a preview of 2 fires.
        /// </summary>
        protected override int GetInitProgressFor(CystsAmountHook model) => GetInitValueFor(model) % model.amount;

        protected override int GetFiredAmountPreviewFor(CystsAmountHook model) => GetInitValueFor(model) / model.amount;
    }
}
