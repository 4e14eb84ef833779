/*
 * Follows the hostility level and fires the hooked effect once for every model.amount levels
 * gained, reverting one effect for every model.amount levels lost. The monitor seeds the tracker
 * from HostilityService.Level. It subscribes to OnLevelUp and OnLevelDown, which move the count by
 * one step each. All changes go through the tracker's private Update, whose fire and revert loops
 * keep hookState.currentAmount between 0 and amount minus 1.
 */
using Rendania.Model.Effects;
using Rendania.Services;
using UniRx;
using UnityEngine.Assertions;
using static Rendania.Services.Serviceable;

namespace Rendania.Controller.Effects
{
    public class HostilityLevelChangedHooksMonitor : HookMonitor<HostilityLevelChangedHook, HostilityLevelChangedTracker>
    {
        protected override void AddHandle(HostilityLevelChangedTracker tracker)
        {
            // The event payloads are ignored. Each event counts as exactly one level down or up.
            tracker.handle.Add(
                HostilityService.OnLevelDown.Subscribe(_ => tracker.LevelDown())
            );
            tracker.handle.Add(
                HostilityService.OnLevelUp.Subscribe(_ => tracker.LevelUp())
            );
        }

        protected override HostilityLevelChangedTracker CreateTracker(HookState state, HostilityLevelChangedHook model, HookedEffectModel effectModel, HookedEffectState effectState)
        {
            return new HostilityLevelChangedTracker(state, model, effectModel, effectState);
        }

        protected override void InitValue(HostilityLevelChangedTracker tracker)
        {
            tracker.SetAmount(GetInitValueFor(tracker.model));
        }

        protected override int GetInitValueFor(HostilityLevelChangedHook model)
        {
            // Absolute level at seeding time. Later changes arrive as single steps.
            return HostilityService.Level.Value;
        }

        protected override int GetInitProgressFor(HostilityLevelChangedHook model)
        {
            // Level 5 with amount 2 gives progress 1 and a preview of 2 fires.
            return GetInitValueFor(model) % model.amount;
        }

        protected override int GetFiredAmountPreviewFor(HostilityLevelChangedHook model)
        {
            return GetInitValueFor(model) / model.amount;
        }
    }

    public class HostilityLevelChangedTracker : HookTracker<HostilityLevelChangedHook>
    {
        public HostilityLevelChangedTracker(
            HookState hookState,
            HostilityLevelChangedHook model,
            HookedEffectModel effectModel,
            HookedEffectState effectState)
            : base(hookState, model, effectModel, effectState)
        {
            // A non-positive amount would stall both loops in Update and break the previews.
            if (DebugModes.Assertions)
                Assert.IsTrue(model.amount > 0, "Hook inside effect " + effectModel.Name + " is not valid! Revise its settings!");
        }

        public void LevelDown()
        {
            Update(-1);
        }

        public void LevelUp()
        {
            Update(1);
        }

        public void SetAmount(int amount)
        {
            // Sets the level as an absolute value and passes the difference from totalAmount.
            Update(amount - hookState.totalAmount);
        }

        void Update(int change)
        {
            hookState.totalAmount += change;
            hookState.currentAmount += change;

            // Gains fire: currentAmount 1 plus 1 with amount 2 reaches 2, fires once and resets to
            // 0.
            while (hookState.currentAmount >= model.amount)
            {
                Fire();
                hookState.currentAmount -= model.amount;
            }

            // Losses revert: currentAmount 0 after a level down becomes -1, reverts once and ends
            // at 1.
            while (hookState.currentAmount < 0)
            {
                Revert();
                hookState.currentAmount += model.amount;
            }
        }
    }
}
