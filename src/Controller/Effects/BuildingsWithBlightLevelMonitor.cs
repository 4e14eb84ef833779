/*
 * Wires hooks that count buildings whose active cysts reach model.cysts. The tracker recounts on
 * each RXService.Interval tick, and once at init through OnUpdate, which applies the current count
 * immediately.
 */
using Rendania.Buildings;
using Rendania.Model.Effects;
using Rendania.Services;
using System.Linq;
using UniRx;

namespace Rendania.Controller.Effects
{
    public class BuildingsWithBlightLevelMonitor : HookMonitor<BuildingsWithBlightLevelHook, BuildingsWithBlightLevelTracker>
    {
        protected override void AddHandle(BuildingsWithBlightLevelTracker tracker)
        {
            tracker.handle.Add(RXService.Interval(1, false).Subscribe(tracker.OnUpdate));
        }

        protected override BuildingsWithBlightLevelTracker CreateTracker(HookState state, BuildingsWithBlightLevelHook model, HookedEffectModel effectModel, HookedEffectState effectState)
            => new BuildingsWithBlightLevelTracker(state, model, effectModel, effectState);

        protected override void InitValue(BuildingsWithBlightLevelTracker tracker)
            => tracker.OnUpdate();

        /// <summary>
        /// Uses the same test as the tracker's CalculateAmount, so previews and initial progress
        /// agree with what the tracker counts at init.
        /// </summary>
        protected override int GetInitValueFor(BuildingsWithBlightLevelHook model)
            => BuildingsService.BuildingsBlights.Count(bb => bb.GetActiveCysts() >= model.cysts);

        /// <summary>
        /// Remainder and quotient by model.amount: 5 matching buildings with amount 2 give progress
        /// 1 and a preview of 2 fires.
        /// </summary>
        protected override int GetInitProgressFor(BuildingsWithBlightLevelHook model) => GetInitValueFor(model) % model.amount;

        protected override int GetFiredAmountPreviewFor(BuildingsWithBlightLevelHook model) => GetInitValueFor(model) / model.amount;
    }
}
