/*
 * Adds changes to the counters in the shared HookState and fires once for each full model.amount
 * that current reaches.
 */
using Rendania.Model.Effects;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Controller.Effects
{
  public class NeedSatisfiedByListTracker : HookTracker<NeedSatisfiedByListHook>
  {
    public NeedSatisfiedByListTracker(
      HookState hookState,
      NeedSatisfiedByListHook model,
      HookedEffectModel effectModel,
      HookedEffectState effectState)
      : base(hookState, model, effectModel, effectState)
    {
      if (DebugModes.Assertions)
        Assert.IsTrue(model.amount > 0, "Hook inside effect " + effectModel.Name + " is not valid! Revise it's settings!");
    }

    /// <summary>
    /// Turns an absolute total into a change against hookState.totalAmount, so calling it again
    /// with the same total adds nothing.
    /// </summary>
    public void SetAmount(int amount)
    {
      Update(amount - hookState.totalAmount);
    }

    public void Update(int change)
    {
      hookState.totalAmount += change;
      hookState.currentAmount += change;
      // Loops so that one large change can fire several times: with amount 3 and current 1, a
      // change of 7 gives 8, fires twice and leaves 2.
      while (hookState.currentAmount >= model.amount)
      {
        Fire();
        hookState.currentAmount -= model.amount;
      }
    }
  }
}
