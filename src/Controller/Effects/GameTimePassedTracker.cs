/*
 * Accumulates game time and fires once each time model.seconds of it has passed. Frame ticks add
 * GameTimeService.DeltaTime, while SetAmount aligns the total with an absolute time.
 */
using Rendania.Model.Effects;
using UnityEngine.Assertions;

namespace Rendania.Controller.Effects
{
    public class GameTimePassedTracker : HookTracker<GameTimePassedHook>
    {
        public GameTimePassedTracker(
            HookState hookState,
            GameTimePassedHook model,
            HookedEffectModel effectModel,
            HookedEffectState effectState
        ) : base(hookState, model, effectModel, effectState)
        {
            // seconds must be above zero, or the fire loop would never end; this is checked only
            // with DebugModes.Assertions.
            if (DebugModes.Assertions)
                Assert.IsTrue(model.seconds > 0, $"Hook inside effect {effectModel.Name} is not valid! Revise its settings!");
        }

        public void Update() => Update(GameTimeService.DeltaTime);

        public void SetAmount(float amount) => Update(amount - hookState.totalFloatAmount);

        private void Update(float change)
        {
            hookState.totalFloatAmount += change;
            hookState.currentFloatAmount += change;

            // A large step fires several times: with seconds 60 and progress 0, SetAmount(150)
            // fires twice and keeps 30. There is no revert loop, so a negative change only lowers
            // currentFloatAmount.
            while (hookState.currentFloatAmount >= model.seconds)
            {
                Fire();
                hookState.currentFloatAmount -= model.seconds;
            }
        }
    }
}
