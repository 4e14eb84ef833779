/*
 * Tracks the live count of active cysts for a hook: a spawn adds one, a removal subtracts one, and
 * SetAmount jumps to an absolute count. Update fires once per full model.amount and reverts while
 * progress is negative.
 */
using Rendania.Model.Effects;
using UnityEngine.Assertions;

namespace Rendania.Controller.Effects
{
    public class CystsAmountTracker : HookTracker<CystsAmountHook>
    {
        public CystsAmountTracker(
            HookState hookState,
            CystsAmountHook model,
            HookedEffectModel effectModel,
            HookedEffectState effectState
        ) : base(hookState, model, effectModel, effectState)
        {
            // amount must be positive, or the fire loop in Update would not end; this is checked
            // only under DebugModes.Assertions.
            if (DebugModes.Assertions)
                Assert.IsTrue(model.amount > 0, $"Hook inside effect {effectModel.Name} is not valid! Revise its settings!");
        }

        /// <summary>
        /// A removal can undo an earlier fire: with amount 4 and current 0, current drops to -1, so
        /// one revert runs and current becomes 3.
        /// </summary>
        public void CystRemoved() => Update(-1);

        public void CystSpawned() => Update(1);

        public void SetAmount(int amount) => Update(amount - hookState.totalAmount);

        private void Update(int change)
        {
            hookState.totalAmount += change;
            hookState.currentAmount += change;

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
