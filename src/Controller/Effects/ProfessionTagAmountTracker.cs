/*
 * Turns the count of tagged workers into firings and reverts, so the net number of firings follows
 * the count divided by model.amount.
 */
using Rendania.Model;
using Rendania.Model.Effects;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Controller.Effects
{
  public class ProfessionTagAmountTracker : HookTracker<ProfessionTagAmountHook>
  {
    public ProfessionTagAmountTracker(
      HookState hookState,
      ProfessionTagAmountHook model,
      HookedEffectModel effectModel,
      HookedEffectState effectState)
      : base(hookState, model, effectModel, effectState)
    {
      if (DebugModes.Assertions)
        Assert.IsTrue(model.amount > 0, "Hook inside effect " + effectModel.Name + " is not valid! Revise its settings!");
    }

    public void WorkerUnassigned(ProfessionModel profession)
    {
      // Professions without the tag are ignored, because the tracker receives every assignment and
      // unassignment.
      if (!profession.HasTag(model.tag))
        return;
      Update(-1);
    }

    public void WorkerAssigned(ProfessionModel profession)
    {
      if (!profession.HasTag(model.tag))
        return;
      Update(1);
    }

    public void SetAmount(int amount)
    {
      Update(amount - hookState.totalAmount);
    }

    private void Update(int change)
    {
      hookState.totalAmount += change;
      hookState.currentAmount += change;
      while (hookState.currentAmount >= model.amount)
      {
        Fire();
        hookState.currentAmount -= model.amount;
      }
      // Undoes firings as workers leave: with amount 3 and current 0 after one firing, one
      // unassignment gives -1, so Revert runs and current becomes 2.
      while (hookState.currentAmount < 0)
      {
        Revert();
        hookState.currentAmount += model.amount;
      }
    }
  }
}
