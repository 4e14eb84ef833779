/*
 * Counts arrivals of the hooked season, or of any season, and fires once every yearsInterval
 * counts.
 */
using Rendania.Model;
using Rendania.Model.Effects;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Controller.Effects
{
  public class SeasonChangeTracker : HookTracker<SeasonChangeHook>
  {
    public SeasonChangeTracker(
      HookState hookState,
      SeasonChangeHook model,
      HookedEffectModel effectModel,
      HookedEffectState effectState)
      : base(hookState, model, effectModel, effectState)
    {
      if (DebugModes.Assertions)
          Assert.IsTrue(model.yearsInterval > 0, "Hook inside effect " + effectModel.Name + " is not valid! Revise it's settings!");
    }

    public void Update(Season season)
    {
      if (model.anySeason || model.season == season)
        Update(1);
      // With removeAfterSeasonEnds set, a new season whose GetPrev is the hooked season takes one
      // count back. At interval 1, the hooked season fires, then the next season's -1 drops
      // current to -1, so Revert runs and current returns to 0.
      if (model.anySeason || !model.removeAfterSeasonEnds || season.GetPrev() != model.season)
        return;
      Update(-1);
    }

    private void Update(int change)
    {
      hookState.totalAmount += change;
      hookState.currentAmount += change;
      while (hookState.currentAmount >= model.yearsInterval)
      {
        Fire();
        hookState.currentAmount -= model.yearsInterval;
      }
      while (hookState.currentAmount < 0)
      {
        Revert();
        hookState.currentAmount += model.yearsInterval;
      }
    }
  }
}
