/*
 * Counts deposit charge uses toward the hooked effect and fires once per full model.amount.
 * SetAmount aligns the count with an absolute total.
 */
using Rendania.MapObjects;
using Rendania.Model.Effects;
using UnityEngine.Assertions;

namespace Rendania.Controller.Effects
{
    public class DepositChargeUsedTracker : HookTracker<DepositChargeUsedHook>
    {
        public DepositChargeUsedTracker(
            HookState hookState,
            DepositChargeUsedHook model,
            HookedEffectModel effectModel,
            HookedEffectState effectState
        ) : base(hookState, model, effectModel, effectState)
        {
            if (DebugModes.Assertions)
                Assert.IsTrue(model.amount > 0, $"Hook inside effect {effectModel.Name} is not valid! Revise its settings!");
        }

        /// <summary>
        /// Takes the deposit from the event payload but ignores which deposit it was, and adds one.
        /// </summary>
        public void Update(ResourceDeposit deposit) => Update(1);

        public void SetAmount(int amount) => Update(amount - hookState.totalAmount);

        private void Update(int amount)
        {
            hookState.totalAmount += amount;
            hookState.currentAmount += amount;

            // There is no revert loop: the count only rises, so a lower SetAmount leaves
            // currentAmount negative until later uses fill the gap.
            while (hookState.currentAmount >= model.amount)
            {
                Fire();
                hookState.currentAmount -= model.amount;
            }
        }
    }
}
