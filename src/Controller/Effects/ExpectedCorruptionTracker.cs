/*
 * Works like the integer count trackers, but on floats. The predicted corruption percentage is an
 * absolute value, and SetAmount turns it into a change against totalFloatAmount. Each full
 * model.amount fires once, and negative progress reverts.
 */
using Rendania.Model.Effects;
using Rendania.Services;
using UnityEngine.Assertions;

namespace Rendania.Controller.Effects
{
    public class ExpectedCorruptionTracker : HookTracker<ExpectedCorruptionHook>
    {
        public ExpectedCorruptionTracker(
            HookState hookState,
            ExpectedCorruptionHook model,
            HookedEffectModel effectModel,
            HookedEffectState effectState
        ) : base(hookState, model, effectModel, effectState)
        {
            // amount must be above zero, or the fire loop would never end; this is checked only
            // with DebugModes.Assertions.
            if (DebugModes.Assertions)
                Assert.IsTrue(model.amount > 0, $"Hook inside effect {effectModel.Name} is not valid! Revise its settings!");
        }

        public void Update() => SetAmount(GetCurrentAmount());

        public float GetCurrentAmount() => BlightService.GetPredictedPercentageCorruption();

        public void SetAmount(float amount) => Update(amount - hookState.totalFloatAmount);

        private void Update(float change)
        {
            hookState.totalFloatAmount += change;
            hookState.currentFloatAmount += change;

            // Example with amount 10: a prediction of 25 fires twice and leaves 5; a drop to 18
            // gives -2, so one revert restores 8. Fractions carry over in currentFloatAmount.
            while (hookState.currentFloatAmount >= model.amount)
            {
                Fire();
                hookState.currentFloatAmount -= model.amount;
            }

            while (hookState.currentFloatAmount < 0)
            {
                Revert();
                hookState.currentFloatAmount += model.amount;
            }
        }
    }
}
