/*
 * Counts villagers for a hook, firing its effect once for every model.amount villagers gained and
 * reverting once for every model.amount lost. totalAmount keeps the running count, while
 * currentAmount keeps the progress toward the next firing.
 */
using Rendania.Model.Effects;
using UnityEngine.Assertions;

namespace Rendania.Controller.Effects
{
    public class VillagersAmountTracker : HookTracker<VillagersAmountHook>
    {
        public VillagersAmountTracker(HookState hookState,  VillagersAmountHook model,
                                      HookedEffectModel effectModel, HookedEffectState effectState) : base(hookState,
            model, effectModel, effectState)
        {
            // Checks that model.amount is positive, since the loops in Update step by it.
            if (DebugModes.Assertions)
            {
                Assert.IsTrue(model.amount > 0,
                    $"Hook inside effect {effectModel.Name} is not valid! Revise its settings!");
            }
        }

        public void VillagerRemoved()
        {
            // When removals are ignored, the count only rises, so firings are never reverted by
            // villagers leaving.
            if (model.ignoreRemovedVillagers) return;
            Update(-1);
        }

        public void NewVillager() => Update(1);
        /// <summary>
        /// Turns an absolute count into a change relative to totalAmount, so only the difference
        /// fires or reverts.
        /// </summary>
        public void SetAmount(int amount) => Update(amount - hookState.totalAmount);

        private void Update(int change)
        {
            hookState.totalAmount += change;
            hookState.currentAmount += change;
            // Example with amount 5: current 3, +4 gives 7, which fires once and leaves 2. Then -3
            // gives -1, which reverts once and leaves 4.
            while (hookState.currentAmount >= model.amount)
            {
                Fire();
                hookState.currentAmount -= model.amount;
            }
            while (hookState.currentAmount < 0)
            {
                Revert();
                hookState.currentAmount += model.amount;
            }
        }
    }
}
