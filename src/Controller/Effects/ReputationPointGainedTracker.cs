/*
 * Fires once per model.amount whole reputation points, reading reputation on each update and
 * applying only its difference from the stored total.
 */
using Rendania.Model.Effects;
using static Rendania.Services.Serviceable;
using UnityEngine.Assertions;

namespace Rendania.Controller.Effects
{
  public class ReputationPointGainedTracker : HookTracker<ReputationPointGainedHook>
  {
    public ReputationPointGainedTracker(
      HookState hookState,
      ReputationPointGainedHook model,
      HookedEffectModel effectModel,
      HookedEffectState effectState)
      : base(hookState, model, effectModel, effectState)
    {
      if (DebugModes.Assertions)
        Assert.IsTrue(model.amount > 0, "Hook inside effect " + effectModel.Name + " is not valid! Revise its settings!");
    }

    public void OnUpdate()
    {
      // Truncates the float reputation, so a fractional gain counts only once a whole point is
      // crossed.
      SetAmount((int) ReputationService.Reputation.Value);
    }

    public void SetAmount(int amount)
    {
      Update(amount - hookState.totalAmount);
    }

    private void Update(int change)
    {
      hookState.totalAmount += change;
      hookState.currentAmount += change;
      // A drop in reputation lowers current without reverting, so the lost points must be regained
      // before the next firing.
      while (hookState.currentAmount >= model.amount)
      {
        Fire();
        hookState.currentAmount -= model.amount;
      }
    }

    public void SetCurrentAsBaseline()
    {
      // Only the total moves, and progress in current toward the next firing stays as stored.
      hookState.totalAmount = (int) ReputationService.Reputation.Value;
    }
  }
}
