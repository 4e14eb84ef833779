/*
 * Keeps the running count of matching investigations in HookState, adding one on each start and
 * subtracting one on each stop. It fires each time current reaches model.amount.
 */
using Rendania.Model.Effects;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Controller.Effects
{
  public class RelicsInProgressTracker : HookTracker<RelicsInProgressHook>
  {
    public RelicsInProgressTracker(
      HookState hookState,
      RelicsInProgressHook model,
      HookedEffectModel effectModel,
      HookedEffectState effectState)
      : base(hookState, model, effectModel, effectState)
    {
      if (DebugModes.Assertions)
        Assert.IsTrue(model.amount > 0, "Hook inside effect " + effectModel.Name + " is not valid! Revise its settings!");
    }

    public void OnMatchingRelicInvestigationStarted()
    {
      Update(1);
    }

    public void OnMatchingRelicInvestigationStopped()
    {
      Update(-1);
    }

    public void Update(int amount)
    {
      hookState.totalAmount += amount;
      hookState.currentAmount += amount;
      // With amount 2, two starts fire once and reset current to 0.
      while (hookState.currentAmount >= model.amount)
      {
        Fire();
        hookState.currentAmount -= model.amount;
      }
    }
  }
}
