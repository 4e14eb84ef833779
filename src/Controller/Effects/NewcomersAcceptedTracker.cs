/*
 * Fires the hooked effect once per newcomers pick, with no counter or threshold kept in HookState.
 */
using Rendania.Model.Effects;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Controller.Effects
{
  public class NewcomersAcceptedTracker : HookTracker<NewcomersAcceptedHook>
  {
    public NewcomersAcceptedTracker(
      HookState hookState,
      NewcomersAcceptedHook model,
      HookedEffectModel effectModel,
      HookedEffectState effectState)
      : base(hookState, model, effectModel, effectState)
    {
    }

        public void OnNewcomersPicked()
        {
            Fire();
        }
    }
}
