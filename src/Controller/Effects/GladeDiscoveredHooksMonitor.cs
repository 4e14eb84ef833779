/*
 * Counts discovered glades for an effect hook and fires the hooked effect once for every
 * model.amount glades. The monitor seeds each tracker with a StatsService count and subscribes it
 * to GladesService.OnGladeRevealed. The tracker filters each revealed glade by danger level and
 * adds one for each match. Both paths go through the tracker's private Update, which keeps
 * hookState.totalAmount as the running count and hookState.currentAmount as the progress toward
 * the next fire.
 */
using Rendania.Buildings;
using Rendania.Model.Effects;
using Rendania.Services;
using UniRx;
using UnityEngine.Assertions;
using static Rendania.Services.Serviceable;

namespace Rendania.Controller.Effects
{
    public class GladeDiscoveredHooksMonitor : HookMonitor<GladeDiscoveredHook, GladeDiscoveredTracker>
    {
        protected override void AddHandle(GladeDiscoveredTracker tracker)
        {
            tracker.handle.Add(
                GladesService.OnGladeRevealed.Subscribe(tracker.Update)
            );
        }

        protected override GladeDiscoveredTracker CreateTracker(HookState state, GladeDiscoveredHook model, HookedEffectModel effectModel, HookedEffectState effectState)
        {
            return new GladeDiscoveredTracker(state, model, effectModel, effectState);
        }

        protected override void InitValue(GladeDiscoveredTracker tracker)
        {
            tracker.SetAmount(GetInitValueFor(tracker.model));
        }

        protected override int GetInitValueFor(GladeDiscoveredHook model)
        {
            // The branch follows model.onlyMinLevel, the same flag that ShouldIgnore uses for live
            // reveals.
            return model.onlyMinLevel
                ? StatsService.CountDiscoveredGladesOfLevel(model.minDangerLevel)
                : StatsService.CountDiscoveredGlades(model.minDangerLevel);
        }

        protected override int GetInitProgressFor(GladeDiscoveredHook model)
        {
            // Remainder toward the next fire: 7 glades with amount 3 gives 1.
            return GetInitValueFor(model) % model.amount;
        }

        protected override int GetFiredAmountPreviewFor(GladeDiscoveredHook model)
        {
            // Integer division gives the fires reached so far: 7 / 3 = 2.
            return GetInitValueFor(model) / model.amount;
        }
    }

    public class GladeDiscoveredTracker : HookTracker<GladeDiscoveredHook>
    {
        public GladeDiscoveredTracker(
            HookState hookState,
            GladeDiscoveredHook model,
            HookedEffectModel effectModel,
            HookedEffectState effectState)
            : base(hookState, model, effectModel, effectState)
        {
            // amount must be positive. With zero, the firing loop in Update would never exit and
            // the % and / previews would divide by zero.
            if (DebugModes.Assertions)
                Assert.IsTrue(model.amount > 0, "Hook inside effect " + effectModel.Name + " is not valid! Revise its settings!");
        }

        public void Update(Model.State.GladeState gladeState)
        {
            if (ShouldIgnore(gladeState.dangerLevel))
                return;

            Update(1);
        }

        bool ShouldIgnore(DangerLevel dangerLevel)
        {
            // With onlyMinLevel, only glades of exactly minDangerLevel count. Otherwise any level
            // at or above it counts.
            return model.onlyMinLevel
                ? dangerLevel != model.minDangerLevel
                : dangerLevel < model.minDangerLevel;
        }

        public void SetAmount(int amount)
        {
            // Turns an absolute total into a delta. With totalAmount 4, SetAmount(7) passes 3, so
            // calling it again with the same value adds nothing.
            Update(amount - hookState.totalAmount);
        }

        void Update(int amount)
        {
            hookState.totalAmount += amount;
            hookState.currentAmount += amount;

            // Fires once per full model.amount and carries the rest: currentAmount 8 with amount 3
            // fires twice and leaves 2.
            while (hookState.currentAmount >= model.amount)
            {
                Fire();
                hookState.currentAmount -= model.amount;
            }
        }
    }
}
