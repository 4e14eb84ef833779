/*
 * Keeps a 0 or 1 state for whether corruption is ongoing: a change to 1 fires the effect and a
 * change back to 0 reverts it.
 */
using System.Linq;
using Rendania.Model.Effects;
using Rendania.Services;
using static Rendania.Services.Serviceable;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Controller.Effects
{
  public class OngoingHearthCorruptionTracker : HookTracker<OngoingHearthCorruptionHook>
  {
    public OngoingHearthCorruptionTracker(
      HookState hookState,
      OngoingHearthCorruptionHook model,
      HookedEffectModel effectModel,
      HookedEffectState effectState)
      : base(hookState, model, effectModel, effectState)
    {
    }

    public void OnUpdate()
    {
      SetAmount(IsCorruptionOngoing() ? 1 : 0);
    }

    public void SetAmount(int amount)
    {
      // Two equal readings in a row give a change of 0, so repeated polling does not fire again.
      Update(amount - hookState.totalAmount);
    }

    private void Update(int change)
    {
      hookState.totalAmount += change;
      hookState.currentAmount += change;
      while (hookState.currentAmount >= 1)
      {
        Fire();
        hookState.currentAmount--;
      }
      while (hookState.currentAmount < 0)
      {
        Revert();
        hookState.currentAmount++;
      }
    }

    public bool IsCorruptionOngoing()
    {
      // Reads only the first hearth, and First throws if BuildingsService holds no hearths.
      float corruption = BuildingsService.Hearths.Values.First().state.corruption;
      int activeCysts = BlightService.GetGlobalActiveCysts();
      // Both conditions must hold: corruption above zero with no active cysts counts as not
      // ongoing.
      return corruption > 0.0 && activeCysts > 0;
    }
  }
}
