/*
 * Wires hooks driven by the predicted corruption percentage. The tracker polls BlightService on
 * RXService.Interval(0.1f, ...) ticks. At init it is set to the current prediction as a float, so
 * fires and reverts match it at once. The preview floors GetInitValueFor divided by model.amount.
 */
using Rendania.Model.Effects;
using Rendania.Services;
using UniRx;
using UnityEngine;

namespace Rendania.Controller.Effects
{
    public class ExpectedCorruptionHooksMonitor : HookMonitor<ExpectedCorruptionHook, ExpectedCorruptionTracker>
    {
        protected override void AddHandle(ExpectedCorruptionTracker tracker)
        {
            tracker.handle.Add(RXService.Interval(0.1f, true).Subscribe(tracker.Update));
        }

        protected override ExpectedCorruptionTracker CreateTracker(HookState state, ExpectedCorruptionHook model, HookedEffectModel effectModel, HookedEffectState effectState)
           => new ExpectedCorruptionTracker(state, model, effectModel, effectState);

        protected override void InitValue(ExpectedCorruptionTracker tracker)
            => tracker.SetAmount(GetInitFloatValueFor(tracker.model));

        protected override float GetInitFloatValueFor(ExpectedCorruptionHook model)
            => BlightService.GetPredictedPercentageCorruption();

        protected override int GetFiredAmountPreviewFor(ExpectedCorruptionHook model)
            => Mathf.FloorToInt(GetInitValueFor(model) / model.amount);
    }
}
