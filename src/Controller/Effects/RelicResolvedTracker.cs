/*
 * Adds one per matching resolved relic and fires once for each model.amount collected. The monitor
 * also calls Update to replay a starting count in one step.
 */
using Rendania.Model.Effects;
using UnityEngine.Assertions;

namespace Rendania.Controller.Effects
{
  public class RelicResolvedTracker : HookTracker<RelicResolvedHook>
  {
    public RelicResolvedTracker(
      HookState hookState,
      RelicResolvedHook model,
      HookedEffectModel effectModel,
      HookedEffectState effectState)
      : base(hookState, model, effectModel, effectState)
    {
      if (DebugModes.Assertions)
        Assert.IsTrue(model.amount > 0, "Hook inside effect " + effectModel.Name + " is not valid! Revise its settings!");
    }

    public void OnMatchingRelicResolved()
    {
      Update(1);
    }

    public void Update(int amount)
    {
      hookState.totalAmount += amount;
      hookState.currentAmount += amount;
      // Replaying 5 with amount 2 fires twice and leaves current at 1.
      while (hookState.currentAmount >= model.amount)
      {
        Fire();
        hookState.currentAmount -= model.amount;
      }
    }
  }
}
