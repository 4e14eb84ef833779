/*
 * Counts workshops whose rainpunk is unlocked and matches the hook's type and minimum engine
 * level, and turns that absolute count into fires and reverts. The public Update recounts, and
 * SetAmount takes the difference from the recorded total. The private Update then fires per full
 * model.amount and reverts while progress is negative.
 */
using Rendania.Buildings;
using Rendania.Model.Effects;
using Rendania.Services;
using UnityEngine.Assertions;
using System.Linq;

namespace Rendania.Controller.Effects
{
    public class EnginesAmountTracker : HookTracker<EnginesAmountHook>
    {
        public EnginesAmountTracker(
            HookState hookState,
            EnginesAmountHook model,
            HookedEffectModel effectModel,
            HookedEffectState effectState
        ) : base(hookState, model, effectModel, effectState)
        {
            // amount must be above zero, or the fire loop would never end; this is checked only
            // with DebugModes.Assertions.
            if (DebugModes.Assertions)
                Assert.IsTrue(model.amount > 0, $"Hook inside effect {effectModel.Name} is not valid! Revise its settings!");
        }

        public void Update()
            => SetAmount(GetCurrentAmount());

        public int GetCurrentAmount() => BuildingsService.Workshops.Values.Count(IsMatching);

        /// <summary>
        /// All three checks must pass; a workshop without a rainpunk fails IsMatchingType even when
        /// its state marks rainpunk as unlocked.
        /// </summary>
        private bool IsMatching(Workshop workshop) => IsRainpunkUnlocked(workshop) && IsMatchingType(workshop) && IsMatchingLevel(workshop);

        private bool IsRainpunkUnlocked(Workshop workshop) => workshop.state.rainpunkUnlocked;

        private bool IsMatchingType(Workshop workshop)
        {
            if (!workshop.HasRainpunk())
                return false;
            // A null rainpunkType on the hook matches any rainpunk.
            return model.rainpunkType == null || workshop.model.rainpunk == model.rainpunkType;
        }

        /// <summary>
        /// A minLevel of zero or less skips the level check. Otherwise the sum of all engine levels
        /// is compared: engines at levels 1 and 2 pass minLevel 3.
        /// </summary>
        private bool IsMatchingLevel(Workshop workshop)
            => model.minLevel <= 0 || workshop.SumEnginesCurrentLevels() >= model.minLevel;

        public void SetAmount(int amount) => Update(amount - hookState.totalAmount);

        private void Update(int amount)
        {
            hookState.totalAmount += amount;
            hookState.currentAmount += amount;

            while (hookState.currentAmount >= model.amount)
            {
                Fire();
                hookState.currentAmount -= model.amount;
            }

            // A lower count reverts fires: with amount 2 and current 0, losing one workshop makes
            // current -1, so one revert runs and current becomes 1.
            while (hookState.currentAmount < 0)
            {
                Revert();
                hookState.currentAmount += model.amount;
            }
        }
    }
}
