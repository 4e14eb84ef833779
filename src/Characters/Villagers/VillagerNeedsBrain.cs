/*
 * Runs a villager's needs cycle. TryFulfill walks to the nearest active hearth, waits there for
 * the break time, then for each race need picks a provider, serves it, and updates resolve
 * effects, perks and per-category fulfilled counts. Progress is stored in VillagerState.needPhase,
 * so Restore can resume an interrupted cycle after loading. GoTo and Wait both watch the provider
 * building and stop through a shared cancellation source when it is removed; StopCurrentAction
 * cancels that source and replaces it.
 */
using Cysharp.Threading.Tasks;
using Rendania.Buildings;
using Rendania.MapObjects;
using Rendania.Model;
using Rendania.Services;
using System;
using System.Threading;
using UnityEngine;
using UnityEngine.Assertions;
using UniRx;

namespace Rendania.Characters.Villagers
{
  public class VillagerNeedsBrain : GameMB
  {
    /* FIELDS */

    CancellationTokenSource cancellationToken = new();
    /// <summary>
    /// Holds at most one subscription: each WatchForBuildingRemoval replaces it, and the finally
    /// blocks of GoTo and Wait dispose it.
    /// </summary>
    IDisposable buildingRemovedEvent;
    /// <summary>
    /// Its status is refreshed after each completed cycle.
    /// </summary>
    VillagerNeed food = new Hunger();

    /* PROPERTIES */

    Villager Villager { get; set; }
    Role Role => Villager.role;
    VillagerState State => Villager.state;
    RaceModel Race => Villager.raceModel;
    /// <summary>
    /// Kept in the saved VillagerState rather than in a field, so the phase survives save and load.
    /// </summary>
    NeedPhase Phase
    {
      get => State.needPhase;
      set => State.needPhase = value;
    }

    /* EVENTS */

    public void Restore(Villager villager)
    {
      Villager = villager;
      // Resuming is deferred until the game is ready; SetUp, by contrast, only binds the villager
      // and starts nothing.
      CallWhenGameReady(RestoreNeeds);
    }

    void RestoreNeeds()
    {
      TryRestoringConsumption();
    }

    public void SetUp(Villager villager)
    {
      Villager = villager;
    }

    void TryRestoringConsumption()
    {
      // A phase past None means a cycle was interrupted. If it was Consuming, GoTo skips the walk
      // and the villager only waits again.
      if (!IsAboutToFulfillNeed())
        return;

      if (DebugModes.Assertions)
      {
        Assert.IsTrue(FeelsAnyNeed());
        Assert.IsTrue(Phase > 0);
      }

      // Forget starts the cycle without awaiting it; a cancellation ends the cycle early.
      TryFulfill().Forget();
    }

    public bool IsAboutToFulfillNeed()
    {
      return Phase > NeedPhase.None;
    }

    public bool FeelsAnyNeed()
    {
      // E.g. needsInterval 120 at rate 1 means needs are felt more than 120 s after the last
      // fulfillment.
      return GameTime > State.lastNeedsFulfillment + GetNeedsInterval();
    }

    float GetNeedsInterval()
    {
      // The clamp holds the multiplier within .1–10 even when perks push the rate to 0 or below.
      return Race.needsInterval * Mathf.Clamp(State.perks.needsIntervalRate, .1f, 10f);
    }

    public async UniTaskVoid TryFulfill()
    {
      // The walk always goes to the nearest active hearth; the providers for each need are chosen
      // only after the wait.
      var provider = GetPlaceToFulfill();
      await GoTo(provider);
      await Wait(provider);
      // Needs perks from the previous cycle are cleared before TryFulfillNeeds grants new ones.
      ClearNeedsEffects();
      TryFulfillNeeds();
      food.UpdateStatus(Villager);
      // Reached only when neither await was cancelled, so an interrupted cycle leaves this time
      // unchanged and its phase already reset to None by the catch blocks.
      State.lastNeedsFulfillment = GameTime;
      Phase = NeedPhase.None;
    }

    void ClearNeedsEffects()
    {
      NeedsService.ClearNeedsPerksFor(Villager);
    }

    void TryFulfillNeeds()
    {
      foreach (var need in Race.needs)
        TryFulfillNeed(need, GetPlaceToFulfill(need));
    }

    void TryFulfillNeed(NeedModel need, INeedProvider provider)
    {
      // Old prohibition penalties are cleared first, so at most the penalty for the current
      // outcome remains.
      RemoveProhibitionEffects(need);

      // cannot find place bud need, remove effect
      if (provider == null)
      {
        // Must run before RemoveEffect, because it decrements only while the effect is still on
        // the villager.
        MarkAsNotFulfilled(need);
        RemoveEffect(need.effect);
        AddProhibitionEffects(need);
        return;
      }

      provider.Serve(Villager, need);
      // Must run before AddEffect, because it increments only when the effect was not already
      // active.
      MarkAsFulfilled(need);
      AddEffectsPerks(need);
      AddEffect(need.effect);
    }

    async UniTask GoTo(INeedProvider provider)
    {
      // Skips the walk when restored in the Consuming phase.
      if (Phase > NeedPhase.GoingToProvider)
        return;

      try
      {
        Phase = NeedPhase.GoingToProvider;
        // wait for static building to be marcked as busy
        await Tasks.DelayFrame(2, cancellationToken.Token);
        // The watch starts only after the two-frame delay.
        WatchForBuildingRemoval(provider.Building);
        await GetGoToTask(provider);
      }
      catch (OperationCanceledException)
      {
        // Clears the phase so the villager is not treated as mid-cycle; rethrowing stops
        // TryFulfill before Wait runs.
        Phase = NeedPhase.None;
        throw;
      }
      finally
      {
        // Disposes the watch on success, on cancellation and on any other exception.
        StopWatchingForBuildingRemoval();
      }
    }

    UniTask GetGoToTask(INeedProvider provider)
    {
      // Providers without an entrance are used from outside with the resting animation; the others
      // are walked into.
      if (!provider.RequireEntrance)
        return Role.GoTo(provider.Building, AnimHookType.Resting, cancellationToken);

      return Role.GoTo(provider.Building, cancellationToken);
    }

    void WatchForBuildingRemoval(Building building)
    {
      // Only true values trigger, and StopCurrentAction then cancels the token used by the running
      // GoTo or Wait task; AddTo also ends the subscription with this component.
      buildingRemovedEvent = building.IsRemoved.Where(v => v)
        .Subscribe(StopCurrentAction)
        .AddTo(this);
    }

    void StopWatchingForBuildingRemoval()
    {
      buildingRemovedEvent?.Dispose();
      buildingRemovedEvent = null;
    }

    async UniTask Wait(INeedProvider provider)
    {
      try
      {
        // Set before awaiting, so a save made during the wait records Consuming.
        Phase = NeedPhase.Consuming;
        WatchForBuildingRemoval(provider.Building);
        await GetWaitTask(provider);
      }
      catch (OperationCanceledException)
      {
        Phase = NeedPhase.None;
        throw;
      }
      finally
      {
        StopWatchingForBuildingRemoval();
      }
    }

    UniTask GetWaitTask(INeedProvider provider)
    {
      if (!provider.RequireEntrance)
        return Role.Wait(GetBreakTime(), cancellationToken);

      // The break time is spent inside the building, where an entrance is required.
      return Role.GoInside(provider.Building, GetBreakTime(), cancellationToken);
    }

    float GetBreakTime()
    {
      return EffectsService.GetVillagerBreakTime(Villager);
    }

    void AddEffectsPerks(NeedModel need)
    {
      NeedsService.GrantPerksFor(Villager, need);
    }

    void MarkAsFulfilled(NeedModel need)
    {
      // Counts transitions, not visits: the category counter rises only when the effect was
      // absent, e.g. two fulfillments in a row and then one failure give 0→1→1→0.
      if (!State.fulfilledNeeds.ContainsKey(need.category.Name))
        State.fulfilledNeeds.Add(need.category.Name, 0);

      if (!Villager.IsImpactedBy(need.effect))
        State.fulfilledNeeds[need.category.Name]++;
    }

    void MarkAsNotFulfilled(NeedModel need)
    {
      if (!State.fulfilledNeeds.ContainsKey(need.category.Name))
        State.fulfilledNeeds.Add(need.category.Name, 0);

      // Lowered only while the effect is still active, so repeated failures do not drive the count
      // below the number of gains.
      if (Villager.IsImpactedBy(need.effect))
        State.fulfilledNeeds[need.category.Name]--;
    }

    void AddEffect(ResolveEffectModel effect)
    {
      Villager.AddEffect(effect);
    }

    void RemoveEffect(ResolveEffectModel effect)
    {
      Villager.RemoveEffect(effect);
    }

    void AddProhibitionEffects(NeedModel need)
    {
      // At most one penalty is added: the unfair check comes first and takes precedence over the
      // equal one.
      if (!need.canBeProhibited)
        return;

      if (NeedsService.ShouldFeelUnfairlyProhibited(Villager.raceModel, need))
      {
        AddEffect(need.unfairProhibitionPenalty);
        return;
      }

      if (NeedsService.ShouldFeelEquallyProhibited(Villager.raceModel, need))
      {
        AddEffect(need.equalProhibitionPenalty);
        return;
      }
    }

    void RemoveProhibitionEffects(NeedModel need)
    {
      if (!need.canBeProhibited)
        return;

      if (Villager.IsImpactedBy(need.equalProhibitionPenalty))
        RemoveEffect(need.equalProhibitionPenalty);

      if (Villager.IsImpactedBy(need.unfairProhibitionPenalty))
        RemoveEffect(need.unfairProhibitionPenalty);
    }

    INeedProvider GetPlaceToFulfill(NeedModel need)
    {
      // Search order: a free institution, then (only if the race is permitted this need) the
      // villager's house, the nearest active hearth, any hearth, and any institution that can
      // serve; null means the need goes unfulfilled.
      foreach (var institution in BuildingsService.Institutions.Values)
        if (institution.IsFree(need))
          return institution;

      // Free institutions are checked before this permission test, so they can serve even a need
      // the race is not permitted.
      if (!NeedsService.IsPermited(Villager.raceModel, need))
        return null;

      if (Villager.HaveHouse() && Villager.GetHouse().CanServe(need))
        return Villager.GetHouse();

      var hearth = BuildingsFinderService.FindNearestActiveHearth(Position);
      if (hearth.CanServe(need))
        return hearth;

      // no nearby hearth can fulfill, find any
      foreach (var _hearth in BuildingsService.Hearths.Values)
        if (_hearth.CanServe(need))
          return _hearth;

      foreach (var institution in BuildingsService.Institutions.Values)
        if (institution.CanServe(need))
          return institution;

      return null;
    }

    /* API */

    public int CountFulfilledNeeds(NeedCategoryModel category)
    {
      // Categories never recorded count as 0.
      if (!State.fulfilledNeeds.ContainsKey(category.Name))
        return 0;

      return State.fulfilledNeeds[category.Name];
    }

    public override string ToString() => Villager.ToString();

    public void RefreshHousingNeeds()
    {
      foreach (var need in Race.needs)
      {
        // Only house-based needs whose effect is not currently active are retried.
        if (need.category.isHouseBased && !IsFulfilled(need))
          TryFulfillNeed(need, GetPlaceToFulfill(need));
      }
    }

    public void StopCurrentAction()
    {
      // A CancellationTokenSource cannot be reused after Cancel, so a fresh one is made for later
      // tasks; tasks already running keep the cancelled token.
      cancellationToken.Cancel();
      cancellationToken = new CancellationTokenSource();
    }

    public bool IsFulfilled(NeedModel need)
    {
      // A need counts as fulfilled while its resolve effect is present, keyed by the effect's
      // Name.
      return State.resolveEffects.ContainsKey(need.effect.Name);
    }

    public INeedProvider GetPlaceToFulfill()
    {
      // This overload picks where the break is taken, not the provider for each need.
      return BuildingsFinderService.FindNearestActiveHearth(Position);
    }

    void OnDisable()
    {
      // Disabling the component cancels any walk or wait in progress.
      StopCurrentAction();
    }

    /* NESTED */

    public enum NeedPhase
    {
      /// <summary>
      /// Order matters: the code compares phases with &gt;, so new phases must keep this sequence.
      /// </summary>
      None,
      GoingToProvider,
      Consuming,
    }
  }
}
