/*
 * Counts burned cysts toward the hooked effect. Each burn adds one, SetAmount aligns the total
 * with an absolute value, and every full model.amount fires once.
 */
using Rendania.Model.Effects;
using UnityEngine.Assertions;

namespace Rendania.Controller.Effects
{
    public class CystRemovedTracker : HookTracker<CystRemovedHook>
    {
        public CystRemovedTracker(
            HookState hookState,
            CystRemovedHook model,
            HookedEffectModel effectModel,
            HookedEffectState effectState
        ) : base(hookState, model, effectModel, effectState)
        {
            if (DebugModes.Assertions)
                Assert.IsTrue(model.amount > 0, $"Hook inside effect {effectModel.Name} is not valid! Revise its settings!");
        }

        public void CystBurned() => Update(1);

        public void SetAmount(int amount) => Update(amount - hookState.totalAmount);

        private void Update(int amount)
        {
            hookState.totalAmount += amount;
            hookState.currentAmount += amount;

            // The count only grows from burn events, so there is no revert loop; a negative change
            // from SetAmount leaves currentAmount below zero until later burns make up the gap.
            while (hookState.currentAmount >= model.amount)
            {
                Fire();
                hookState.currentAmount -= model.amount;
            }
        }
    }
}
