/*
 * Tracks resolved glade events that pass the hook's filters and gives one count per match to a
 * RelicResolvedTracker, which fires per model.amount. Live resolutions come from
 * GameBlackboardService.OnRelicResolved and are filtered before the tracker sees them. The
 * starting value replays the stored relicsResolved stats under the same matching rules.
 */
using System.Linq;
using Rendania.Buildings;
using Rendania.Model;
using Rendania.Model.Effects;
using Rendania.Model.State;
using Rendania.Services;
using static Rendania.Services.Serviceable;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Controller.Effects
{
  public class RelicResolvedHooksMonitor : HookMonitor<RelicResolvedHook, RelicResolvedTracker>
  {
    protected override void AddHandle(RelicResolvedTracker tracker)
    {
      tracker.handle.Add(GameBlackboardService.OnRelicResolved.Where(relic => IsMatch(relic, tracker.model)).Subscribe(tracker.OnMatchingRelicResolved));
    }

    protected override RelicResolvedTracker CreateTracker(
      HookState state,
      RelicResolvedHook model,
      HookedEffectModel effectModel,
      HookedEffectState effectState)
    {
      return new RelicResolvedTracker(state, model, effectModel, effectState);
    }

    protected override void InitValue(RelicResolvedTracker tracker)
    {
      // A tracker whose state already has a total keeps it, because replaying the stats on top of
      // it would count those relics twice.
      if (tracker.hookState.totalAmount > 0)
        return;
      tracker.Update(GetInitValueFor(tracker.model));
    }

    protected override int GetInitValueFor(RelicResolvedHook model)
    {
      return StateService.Stats.relicsResolved.Count(r => IsMatch(r, model));
    }

    protected override int GetInitProgressFor(RelicResolvedHook model)
    {
      return GetInitValueFor(model) % model.amount;
    }

    protected override int GetFiredAmountPreviewFor(RelicResolvedHook model)
    {
      return GetInitValueFor(model) / model.amount;
    }

    private bool IsMatch(Relic relic, RelicResolvedHook model)
    {
      return IsMatchFor(relic.model, relic.state.decisionIndex, model);
    }

    /// <summary>
    /// A stored entry holds only a model reference, which is looked up in Settings before matching.
    /// </summary>
    private bool IsMatch(RelicResolvedState resoledState, RelicResolvedHook model)
    {
      return IsMatchFor(Settings.GetRelic(resoledState.model), resoledState.decisionIndex, model);
    }

    private bool IsMatchFor(RelicModel relic, int decisionIndex, RelicResolvedHook model)
    {
      if (!relic.isGladeEvent)
        return false;
      if (model.dangerousOnly && !relic.IsDangerous)
        return false;
      if (model.label != null && model.label != relic.label)
        return false;
      // A null decisionTag accepts any choice; otherwise the decision that was made must carry
      // exactly that tag.
      return !(model.decisionTag != null) || !(model.decisionTag != GetDecisionFor(decisionIndex, relic));
    }

    private DecisionTag GetDecisionFor(int decisionIndex, RelicModel relic)
    {
      // The decision is looked up with the current biome difficulty index and the given decision
      // index.
      return relic.GetDecisionFor(BiomeService.DifficultyIndex, decisionIndex).decisionTag;
    }
  }
}
