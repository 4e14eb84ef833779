/*
 * Keeps the net number of firings equal to the penalty total divided by model.amount, rounded
 * down, by firing on rises and reverting on falls.
 */
using Rendania.Model.Effects;
using UnityEngine.Assertions;

namespace Rendania.Controller.Effects
{
  public class ReputationPenaltyGainedTracker : HookTracker<ReputationPenaltyGainedHook>
  {
    public ReputationPenaltyGainedTracker(
      HookState hookState,
      ReputationPenaltyGainedHook model,
      HookedEffectModel effectModel,
      HookedEffectState effectState)
      : base(hookState, model, effectModel, effectState)
    {
      if (DebugModes.Assertions)
        Assert.IsTrue(model.amount > 0.0, "Hook inside effect " + effectModel.Name + " is not valid! Revise its settings!");
    }

    public void SetAmount(float amount)
    {
      Update(amount - hookState.totalFloatAmount);
    }

    private void Update(float change)
    {
      hookState.totalFloatAmount += change;
      hookState.currentFloatAmount += change;
      while (hookState.currentFloatAmount >= (double) model.amount)
      {
        Fire();
        hookState.currentFloatAmount -= model.amount;
      }
      // From current 0.5 after two firings at amount 1, a drop in the total from 2.5 to 1.0 gives
      // -1.0, so Revert runs once and current returns to 0.
      while (hookState.currentFloatAmount < 0.0)
      {
        Revert();
        hookState.currentFloatAmount += model.amount;
      }
    }
  }
}
