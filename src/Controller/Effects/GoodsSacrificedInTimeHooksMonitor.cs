/*
 * Fires the hooked effect once for every model.seconds of accumulated sacrificing time. That time
 * is read as a float from StateService.Stats.multipliedSacrificingTime. The tracker polls the stat
 * on every RXService.EveryUpdate tick and converts it to a delta. It keeps its progress in the
 * float counters of hookState, not the int ones the other hooks use. The monitor overrides the
 * float forms of the init and progress queries, while the fired-amount preview stays an int.
 */
using Rendania.Model.Effects;
using Rendania.Services;
using UnityEngine;
using UnityEngine.Assertions;
using static Rendania.Services.Serviceable;

namespace Rendania.Controller.Effects
{
    public class GoodsSacrificedInTimeHooksMonitor : HookMonitor<GoodsSacrificedInTimeHook, GoodsSacrificedInTimeTracker>
    {
        protected override void AddHandle(GoodsSacrificedInTimeTracker tracker)
        {
            tracker.handle.Add(
                RXService.EveryUpdate()
                    .Subscribe(tracker.OnUpdate)
            );
        }

        protected override GoodsSacrificedInTimeTracker CreateTracker(HookState state, GoodsSacrificedInTimeHook model, HookedEffectModel effectModel, HookedEffectState effectState)
        {
            return new GoodsSacrificedInTimeTracker(state, model, effectModel, effectState);
        }

        protected override void InitValue(GoodsSacrificedInTimeTracker tracker)
        {
            // Seeds through the float path, matching what OnUpdate reads.
            tracker.SetAmount(GetInitFloatValueFor(tracker.model));
        }

        protected override float GetInitFloatValueFor(GoodsSacrificedInTimeHook model)
        {
            return StateService.Stats.multipliedSacrificingTime;
        }

        protected override float GetInitProgressFloatFor(GoodsSacrificedInTimeHook model)
        {
            // Float remainder: 25.5 seconds with seconds 10 gives 5.5.
            return GetInitFloatValueFor(model) % model.seconds;
        }

        protected override int GetFiredAmountPreviewFor(GoodsSacrificedInTimeHook model)
        {
            // Rounded down to whole fires: 25.5 / 10 = 2.55, which becomes 2.
            return Mathf.FloorToInt(GetInitFloatValueFor(model) / model.seconds);
        }
    }

    public class GoodsSacrificedInTimeTracker : HookTracker<GoodsSacrificedInTimeHook>
    {
        public GoodsSacrificedInTimeTracker(
            HookState hookState,
            GoodsSacrificedInTimeHook model,
            HookedEffectModel effectModel,
            HookedEffectState effectState)
            : base(hookState, model, effectModel, effectState)
        {
            // seconds must be positive, or the firing loop and the divisions above fail.
            if (DebugModes.Assertions)
                Assert.IsTrue(model.seconds > 0, "Hook inside effect " + effectModel.Name + " is not valid! Revise it's settings!");
        }

        public void OnUpdate()
        {
            // Polls the absolute accumulated time each tick. SetAmount turns it into the time
            // elapsed since the last read.
            SetAmount(StateService.Stats.multipliedSacrificingTime);
        }

        public void SetAmount(float amount)
        {
            // Delta against totalFloatAmount, so an unchanged stat adds 0.
            Update(amount - hookState.totalFloatAmount);
        }

        public void Update(float change)
        {
            hookState.totalFloatAmount += change;
            hookState.currentFloatAmount += change;

            // Fires once per full period and carries the fraction: currentFloatAmount 21.3 with
            // seconds 10 fires twice and leaves about 1.3.
            while (hookState.currentFloatAmount >= model.seconds)
            {
                Fire();
                hookState.currentFloatAmount -= model.seconds;
            }
        }
    }
}
