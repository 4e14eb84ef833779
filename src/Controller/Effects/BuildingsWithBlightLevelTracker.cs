/*
 * Counts buildings with at least model.cysts active cysts and turns that absolute count into fires
 * and reverts of the hooked effect. OnUpdate recounts, and SetAmount takes the difference from
 * hookState.totalAmount. Update then moves currentAmount through the fire and revert loops, so
 * firedAmount follows count divided by amount.
 */
using Rendania.Buildings;
using Rendania.Model.Effects;
using Rendania.Services;
using System.Linq;
using UnityEngine.Assertions;


namespace Rendania.Controller.Effects
{
    public class BuildingsWithBlightLevelTracker : HookTracker<BuildingsWithBlightLevelHook>
    {
        public BuildingsWithBlightLevelTracker(
            HookState hookState,
            BuildingsWithBlightLevelHook model,
            HookedEffectModel effectModel,
            HookedEffectState effectState
        ) : base(hookState, model, effectModel, effectState)
        {
            // This is a precondition for Update: amount must be above zero, or the fire loop would
            // not end. It is checked only when DebugModes.Assertions is on.
            if (DebugModes.Assertions)
                Assert.IsTrue(model.amount > 0, $"Hook inside effect {effectModel.Name} is not valid! Revise its settings!");
        }

        public void OnUpdate() => SetAmount(CalculateAmount());

        public void SetAmount(int amount) => Update(amount - hookState.totalAmount);

        private void Update(int change)
        {
            hookState.totalAmount += change;
            hookState.currentAmount += change;

            // Fires once per full step of model.amount, and the loop below undoes fires when the
            // count falls. Example with amount 2: a count of 5 gives 2 fires with 1 left over; a
            // drop to 3 makes current -1, so one revert leaves current at 1.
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

        public int CalculateAmount()
            => BuildingsService.BuildingsBlights.Count(HasEnoughCysts);


        /// <summary>
        /// The test is inclusive: a building with exactly model.cysts active cysts counts.
        /// </summary>
        private bool HasEnoughCysts(BuildingBlight bb)
            => bb.GetActiveCysts() >= model.cysts;
    }
}
