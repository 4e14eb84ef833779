/*
 * Counts depleted deposits and fires once per full model.amount. Each fire is tagged with the
 * deposit that triggered it when one is known.
 */
using Rendania.MapObjects;
using Rendania.Model.Effects;
using UnityEngine.Assertions;

namespace Rendania.Controller.Effects
{
    public class DepositDepletedTracker : HookTracker<DepositDepletedHook>
    {
        public DepositDepletedTracker(
            HookState hookState,
            DepositDepletedHook model,
            HookedEffectModel effectModel,
            HookedEffectState effectState
        ) : base(hookState, model, effectModel, effectState)
        {
            if (DebugModes.Assertions)
                Assert.IsTrue(model.amount > 0, $"Hook inside effect {effectModel.Name} is not valid! Revise its settings!");
        }

        public void Update(ResourceDeposit deposit) => Update(1, deposit);

        /// <summary>
        /// A catch-up of several steps fires each time with the same deposit; from init the deposit
        /// is null.
        /// </summary>
        public void SetAmount(int amount, ResourceDeposit deposit) => Update(amount - hookState.totalAmount, deposit);

        private void Update(int amount, ResourceDeposit deposit)
        {
            hookState.totalAmount += amount;
            hookState.currentAmount += amount;

            // There is no revert loop, so a negative change only lowers currentAmount.
            while (hookState.currentAmount >= model.amount)
            {
                Fire(deposit);
                hookState.currentAmount -= model.amount;
            }
        }

        /// <summary>
        /// A null deposit falls back to the effect's stored context through the base Fire.
        /// Otherwise the effect gets EffectContextType.Deposit with the deposit's state id.
        /// </summary>
        private void Fire(ResourceDeposit deposit)
        {
            if (deposit == null)
            {
                Fire();
                return;
            }
            Fire(EffectContextType.Deposit, deposit.State.id);
        }
    }
}
