/*
 * Turns reputation gains into firings through the float counters in HookState, with one firing per
 * model.amount gained.
 */
using Rendania.Model.Effects;
using Rendania.Services;
using static Rendania.Services.Serviceable;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Controller.Effects
{
  public class ReputationGainedTracker : HookTracker<ReputationGainedHook>
  {
    public ReputationGainedTracker(
      HookState hookState,
      ReputationGainedHook model,
      HookedEffectModel effectModel,
      HookedEffectState effectState)
      : base(hookState, model, effectModel, effectState)
    {
      if (DebugModes.Assertions)
        Assert.IsTrue(model.amount > 0.0, "Hook inside effect " + effectModel.Name + " is not valid! Revise its settings!");
    }

    public void OnReputationChanged(ReputationChange change)
    {
      // When anySource is off, changes from any source other than model.source are dropped.
      if (!model.anySource && model.source != change.source)
        return;
      Update(change.amount);
    }

    public void SetAmount(float amount)
    {
      // Brings the float total to the given amount by applying only the difference.
      Update(amount - hookState.totalFloatAmount);
    }

    private void Update(float change)
    {
      hookState.totalFloatAmount += change;
      hookState.currentFloatAmount += change;
      // With amount 0.5, a change of 1.2 fires twice and leaves about 0.2 in current.
      while (hookState.currentFloatAmount >= (double) model.amount)
      {
        Fire();
        hookState.currentFloatAmount -= model.amount;
      }
    }
  }
}
