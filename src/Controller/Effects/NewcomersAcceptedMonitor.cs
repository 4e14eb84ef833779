/*
 * Connects each NewcomersAcceptedTracker to NewcomersService.OnNewcomersPicked, so every pick
 * fires the tracker's effect once.
 */
using Rendania.Characters.Villagers;
using Rendania.Model.Effects;
using Rendania.Services;
using static Rendania.Services.Serviceable;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Controller.Effects
{
  public class NewcomersAcceptedMonitor : HookMonitor<NewcomersAcceptedHook, NewcomersAcceptedTracker>
  {
    protected override void AddHandle(NewcomersAcceptedTracker tracker)
    {
      tracker.handle.Add(NewcomersService.OnNewcomersPicked.Subscribe(tracker.OnNewcomersPicked));
    }

    protected override NewcomersAcceptedTracker CreateTracker(
      HookState state,
      NewcomersAcceptedHook model,
      HookedEffectModel effectModel,
      HookedEffectState effectState)
    {
      return new NewcomersAcceptedTracker(state, model, effectModel, effectState);
    }

    /// <summary>
    /// Left empty, so picks made before the tracker exists are not counted.
    /// </summary>
    protected override void InitValue(NewcomersAcceptedTracker tracker)
    {
    }
  }
}
