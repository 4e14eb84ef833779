/*
 * Fires the hooked effect directly on every trader-arrival event, with no counting or threshold.
 * The tracker never touches hookState, and because InitValue is empty, arrivals that happened
 * before the tracker existed are not replayed.
 */
using Rendania.Model.Effects;
using Rendania.Model.State;
using Rendania.Model.State.Stats;
using Rendania.Services;
using UniRx;

namespace Rendania.Controller.Effects
{
  public class TraderArrivalMonitor : HookMonitor<TraderArrivalHook, TraderArrivalTracker>
  {
    protected override void AddHandle(TraderArrivalTracker tracker)
    {
      tracker.handle.Add(
        TradeService.OnTraderArrived
          .Subscribe(tracker.OnTraderArrived));
    }

    protected override TraderArrivalTracker CreateTracker(HookState state, TraderArrivalHook model, HookedEffectModel effectModel, HookedEffectState effectState)
    {
      return new TraderArrivalTracker(state, model, effectModel, effectState);
    }

    protected override void InitValue(TraderArrivalTracker tracker)
    {
    }
  }

  public class TraderArrivalTracker : HookTracker<TraderArrivalHook>
  {
    public TraderArrivalTracker(HookState hookState, TraderArrivalHook model, HookedEffectModel effectModel, HookedEffectState effectState) : base(hookState, model, effectModel,
      effectState)
    {
    }

    /// <summary>
    /// Each arrival leads to exactly one Fire call, and nothing here ever calls Revert.
    /// </summary>
    public void OnTraderArrived()
    {
      Fire();
    }
  }
}
