/*
 * Turns the active trade route count into fires and reverts of the hooked effect. Each poll passes
 * the absolute count to SetAmount, which turns it into a change against the last recorded total.
 * That change then runs through the fire and revert loops.
 */
using Rendania.Model.Effects;
using UnityEngine.Assertions;

namespace Rendania.Controller.Effects
{
    public class ActiveTradeRoutesTracker : HookTracker<ActiveTradeRoutesHook>
    {
        public ActiveTradeRoutesTracker(
            HookState hookState,
            ActiveTradeRoutesHook model,
            HookedEffectModel effectModel,
            HookedEffectState effectState
        ) : base(hookState, model, effectModel, effectState)
        {
            // amount must be above zero, or the fire loop in Update would never end; this is
            // checked only when DebugModes.Assertions is on.
            if (DebugModes.Assertions)
                Assert.IsTrue(model.amount > 0, $"Hook inside effect {effectModel.Name} is not valid! Revise its settings!");
        }

        public void OnUpdate()
            => SetAmount(TradeRoutesService.CountActiveRoutes());

        public void SetAmount(int amount)
            => Update(amount - hookState.totalAmount);

        private void Update(int change)
        {
            hookState.totalAmount += change;
            hookState.currentAmount += change;

            // Example with amount 3: a total going from 0 to 7 fires twice and leaves current at
            // 1; a later drop to 5 makes current -1, so one revert brings it back to 2.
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
