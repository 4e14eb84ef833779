/*
 * Polls the number of matching rainpunk workshops on each RXService.Interval tick. It also applies
 * that number once at init through the tracker's Update, which recounts and applies the result as
 * an absolute value.
 */
using Rendania.Buildings;
using Rendania.Model.Effects;
using Rendania.Services;
using UniRx;

namespace Rendania.Controller.Effects
{
    public class EnginesAmountHooksMonitor : HookMonitor<EnginesAmountHook, EnginesAmountTracker>
    {
        protected override void AddHandle(EnginesAmountTracker tracker)
        {
            tracker.handle.Add(RXService.Interval(1, true).Subscribe(tracker.Update));
        }

        protected override EnginesAmountTracker CreateTracker(HookState state, EnginesAmountHook model, HookedEffectModel effectModel, HookedEffectState effectState)
           => new EnginesAmountTracker(state, model, effectModel, effectState);

        protected override void InitValue(EnginesAmountTracker tracker)
            => tracker.Update();
    }
}
