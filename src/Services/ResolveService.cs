/*
 * Tracks each race's resolve and turns it into leaving, favoring and reputation outcomes. Each
 * frame, Update drops favoring when it no longer applies. It then moves every race's current
 * resolve toward a target built from its villagers' average effect impacts, advances leaving
 * progress for races at or below the leaving threshold, and hands off to a
 * ResolveReputationCalculator. Nearly all persistent data lives in StateService.Actors
 * dictionaries keyed by race name, which SetUpInitialResolve creates only for a new game. Global
 * and race-level effect stacks are kept there and pushed onto villagers, while Effects counts the
 * villagers holding each effect through the EffectAdded and EffectRemoved callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Rendania.Characters.Villagers;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Model.State;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.Services
{
  public class ResolveService : GameService, IResolveService
  {
    /// <summary>
    /// This is subtracted from a race's accumulated gain before use. A gain of 3.0005 becomes
    /// 2.9995 and floors to 2 in GetMinResolveForReputation, so a whole point counts only once it
    /// is exceeded by more than 0.001.
    /// </summary>
    const float ReputationRoundingTreshold = 0.001f;


    private readonly List<string> removedEffectsCache = new();
    private readonly Subject<Unit> resolveChangedSubject = new();
    /// <summary>
    /// This service owns the calculator, and UpdateReputation drives its Update once per frame.
    /// </summary>
    private readonly ResolveReputationCalculator reputationCalculator = new();
    /// <summary>
    /// Dev-tool offsets that are read only by PreviewTargetResolveFor. They never change the stored
    /// target resolve.
    /// </summary>
    private readonly Dictionary<string, int> perRaceResolvePreviewChange = new();

    private int globalResolvePreviewChange = 0;

    public IObservable<Unit> OnResolveChanged => resolveChangedSubject;
    public Subject<string> OnRaceFavored { get; } = new();
    /// <summary>
    /// Maps each race to the number of villagers currently holding each effect model. It is not
    /// part of saved state and is recreated empty for every race on each load.
    /// </summary>
    public Dictionary<string, Dictionary<ResolveEffectModel, int>> Effects { get; } = new();

    private Dictionary<string, float> Resolve => StateService.Actors.currentRacesResolve;
    private Dictionary<string, float> TargetResolve => StateService.Actors.targetRacesResolve;
    private Dictionary<string, float> LeavingProgress => StateService.Actors.leavingProgress;
    private Dictionary<string, float> LastLeavingInProgress => StateService.Actors.lastLeavingInProgress;
    private Dictionary<string, Dictionary<string, ResolveEffectState>> RaceResolveEffects => StateService.Actors.raceResolveEffects;
    private Dictionary<string, ResolveEffectState> GlobalResolveEffects => StateService.Actors.globalResolveEffects;
    private ResolveConfig Config => Settings.resolveConfig;

    #region Setup

    /// <summary>
    /// Initial state must exist before effects or villagers touch it. SetUpUpdate is registered as
    /// a loading callback instead of being called here, so the per-frame loop is subscribed later
    /// than the other setup.
    /// </summary>
    protected override UniTask OnLoading()
    {
      SetUpInitialResolve();
      SetUpGlobalEffects();
      PrepareForNewVillagers();

      AddServicesLoadingCallback(SetUpUpdate);

      return base.OnLoading();
    }

    protected override IService[] GetDependencies()
    {
      return new IService[] {
        VillagersService, StateService,
      };
    }

    private void SetUpInitialResolve()
    {
      // Effects is reset on every load, including loaded games, because it is not stored in
      // StateService.
      foreach (RaceModel race in RacesService.Races)
        Effects[race.Name] = new Dictionary<ResolveEffectModel, int>();

      // A non-null resolve dictionary means saved state already exists, so the remaining
      // dictionaries are kept as loaded.
      if (StateService.Actors.currentRacesResolve != null)
        return;

      StateService.Actors.currentRacesResolve = RacesService.Races.ToDictionary(r => r.Name, r => r.initialResolve);
      StateService.Actors.targetRacesResolve = RacesService.Races.ToDictionary(r => r.Name, r => 0f);
      StateService.Actors.leavingProgress = RacesService.Races.ToDictionary(r => r.Name, r => 0f);
      StateService.Actors.lastLeavingInProgress = RacesService.Races.ToDictionary(r => r.Name, r => 0f);
      StateService.Actors.racesReputationGains = RacesService.Races.ToDictionary(r => r.Name, r => 0f);
      StateService.Actors.raceResolveEffects = RacesService.Races.ToDictionary(r => r.Name, r => new Dictionary<string, ResolveEffectState>());
      StateService.Actors.globalResolveEffects = new Dictionary<string, ResolveEffectState>();

      // Initial effects that are not local become race-level effects here. Local ones are added to
      // each villager in SetInitialResolveEffects.
      foreach (RaceModel race in RacesService.Races)
      {
        foreach (ResolveEffectModel resEffect in race.initialEffects)
        {
          if (!resEffect.IsLocal())
            AddRaceEffect(race.Name, resEffect);
        }
      }
    }

    private void SetUpGlobalEffects()
    {
      CalendarService.OnSeasonChanged
        .Subscribe(CheckForNewYear)
        .AddTo(destroyDisposables);
    }

    private void SetUpUpdate()
    {
      RXService.EveryUpdate()
        .Subscribe(_ => Update())
        .AddTo(destroyDisposables);
    }

    #endregion

    #region Update

    /// <summary>
    /// Favoring is dropped first, so its race effects are removed before resolve is recomputed.
    /// Resolve is updated before leaving and reputation so both read this frame's values.
    /// </summary>
    private void Update()
    {
      UpdateFavoring();
      UpdateResolve();
      UpdateLeaving();
      UpdateReputation();
    }

    /// <summary>
    /// All targets are computed before any current value changes.
    /// </summary>
    private void UpdateResolve()
    {
      foreach (RaceModel race in RacesService.Races)
        TargetResolve[race.Name] = CalculateTargetResolve(race);

      foreach (RaceModel race in RacesService.Races)
      {
        Resolve[race.Name] = CalculateResolveFor(race);
      }

      resolveChangedSubject.OnNext(Unit.Default);
    }

    /// <summary>
    /// ClampResolve only caps at maxResolve, so values can go below zero.
    /// </summary>
    private float CalculateResolveFor(RaceModel model) =>
      ClampResolve(model, Resolve[model.Name] + CalculateResolveChangeFor(model));

    /// <summary>
    /// The change uses the integer gap between target and rounded current resolve. A positive gap
    /// scales linearly. A negative gap is blended between a flat -1 and the full gap by
    /// resolveNegativeChangeDiffFactor, which Mathf.Lerp clamps to 0..1. With a gap of -6 and a
    /// factor of 0.5, the step is -3.5 times the effect-adjusted negative rate times the frame
    /// time. The step is not clamped to the target.
    /// </summary>
    private float CalculateResolveChangeFor(RaceModel model)
    {
      int change = GetRawChangeFor(model.Name);
      if (change == 0)
        return 0;

      if (change > 0)
        return change * model.resolvePositveChangePerSec * GameTimeService.DeltaTime;

      return Mathf.Lerp(-1, change, model.resolveNegativeChangeDiffFactor)
        * EffectsService.GetResolveNegativeChangePerSec(model.resolveNegativeChangePerSec)
        * GameTimeService.DeltaTime;
    }

    private void UpdateFavoring()
    {
      if (IsAnyFavored() && ShouldStopFavoring())
        StopFavoringRace();
    }

    /// <summary>
    /// Favoring stops when the favored race has no members or makes up the whole village.
    /// </summary>
    private bool ShouldStopFavoring() => HasNoMembers(FavoriteRace) || IsTheOnlyRace(FavoriteRace);

    private bool IsTheOnlyRace(string favoriteRace) => VillagersService.GetRaceAmount(favoriteRace) == VillagersService.VillagerCount;

    private void UpdateLeaving()
    {
      foreach (RaceModel race in RacesService.Races)
        UpdateLeavingFor(race.Name);
    }

    /// <summary>
    /// Races with no members keep their leaving progress untouched.
    /// </summary>
    private void UpdateLeavingFor(string race)
    {
      if (HasNoMembers(race))
        return;

      if (!IsRaceLeaving(race))
      {
        ResetLeavingProgress(race);
        return;
      }

      UpdateLeavingProgress(race);

      if (ShouldVillagerLeave(race))
        Leave(race);
    }

    public bool IsRaceLeaving(string race)
    {
      // GetRoundedResolveFor reads 0 for a race without members, but UpdateLeavingFor skips those
      // races before this check.
      return GetRoundedResolveFor(race) <= Config.minResolveToLeave;
    }

    public bool WillRaceLeave(string race)
    {
      return GetTargetResolveFor(race) <= Config.minResolveToLeave;
    }

    private void ResetLeavingProgress(string race)
    {
      // Progress is kept until leavingProgressCooldown has passed since the race was last leaving,
      // so a brief rise above the threshold does not wipe it.
      if (GameTime < LastLeavingInProgress[race] + Config.leavingProgressCooldown)
        return;

      LeavingProgress[race] = 0;
    }

    private void UpdateLeavingProgress(string race)
    {
      // This is the progress per second at ratio 1. With baseLeavingTime 60 and ratio 2, progress
      // grows by 2/60 per second, so one villager leaves after 30 s.
      float timeOfLeaving = 1 / Config.baseLeavingTime;

      LeavingProgress[race] =
        Mathf.Clamp01(LeavingProgress[race] + GameTimeService.DeltaTime * timeOfLeaving * GetLeavingRatio(race));

      // The stored time feeds the reset cooldown in ResetLeavingProgress.
      LastLeavingInProgress[race] = GameTime;
    }

    private float GetLeavingRatio(string race)
    {
      return Config.GetLeavingRatio(GetResolveFor(race)) * EffectsService.GetLeavingRate();
    }

    private bool ShouldVillagerLeave(string race)
    {
      if (HasNoMembers(race))
        return false;

      if (EffectsService.IsLeavingBlocked())
        return false;

      return LeavingProgress[race] >= 1;
    }

    public float GetLeavingProgress(string race) => LeavingProgress[race];

    public float GetLeavingTimeLeft(string race)
    {
      float progressLeft = 1f - LeavingProgress[race];

      // This inverts UpdateLeavingProgress. At progress 0.25, base 60 and ratio 2, it gives
      // 60*0.75/2 = 22.5 s.
      return Config.baseLeavingTime * progressLeft / GetLeavingRatio(race);
    }

    public void Leave(string race)
    {
      // Progress resets before the pick, so a completed cycle is consumed even when no villager
      // can be marked.
      LeavingProgress[race] = 0;

      Villager villager = GetVillagerToLeave(race);

      if (villager == null)
        return;

      villager.leavingBrain.MarkToLeave();
    }

    /// <summary>
    /// This picks the unmarked villager with the lowest GetResolveImpact. Ties go to the later
    /// villager, because only strictly greater impacts are skipped. The result is null when every
    /// member is already marked.
    /// </summary>
    private Villager GetVillagerToLeave(string race)
    {
      float lestImpact = Int32.MaxValue;
      Villager pick = null;

      foreach (Villager villager in VillagersService.Races[race])
      {
        if (villager.leavingBrain.IsMarkedToLeave())
          continue;

        float impact = villager.GetResolveImpact();
        if (impact > lestImpact)
          continue;

        lestImpact = impact;
        pick = villager;
      }

      if (DebugModes.Assertions)
        Assert.IsNotNull(pick);

      return pick;
    }

    #endregion

    #region Effects

    private void UpdateReputation()
    {
      reputationCalculator.Update();
    }

    private void CheckForNewYear(Season season)
    {
      // This acts only when the season changes to the first enum value and the year is above 1.
      if (season != 0 || CalendarService.Year <= 1)
        return;

      if (!Biome.seasons.newYearEffect)
        return;

      // Each loop pass adds one stack. A non-stacking effect gets only its first pass, because
      // AddGlobalEffect ignores the repeats.
      for (int i = 0; i < StateService.Effects.newYearEffectMultiplayer; i++)
        AddGlobalEffect(Biome.seasons.newYearEffect);
    }

    public void AddGlobalEffect(ResolveEffectModel effect)
    {
      // A non-stacking effect that is already present is ignored. Otherwise the stack is recorded
      // in state and applied to every current villager, and later villagers receive it in
      // SetInitialResolveEffects.
      if (!effect.stacks && GlobalResolveEffects.ContainsKey(effect.Name))
        return;

      AddEffect(effect, GlobalResolveEffects);

      foreach (Villager villager in VillagersService.Villagers.Values)
      {
        villager.AddEffect(effect);
      }
    }

    public void RemoveGlobalEffect(ResolveEffectModel effect)
    {
      if (!GlobalResolveEffects.ContainsKey(effect.Name))
        return;

      // One stack is dropped only for removedByStack stacking effects with more than one stack.
      // Otherwise the whole entry goes. In both cases RemoveEffect is called once on each
      // villager.
      if (effect.stacks && effect.removedByStack && GlobalResolveEffects[effect.Name].stacks > 1)
      {
        GlobalResolveEffects[effect.Name].stacks -= 1;

        RemoveGlobalFromVillagers(effect);
        return;
      }

      GlobalResolveEffects.Remove(effect.Name);

      RemoveGlobalFromVillagers(effect);
    }

    private static void RemoveGlobalFromVillagers(ResolveEffectModel effect)
    {
      foreach (Villager villager in VillagersService.Villagers.Values)
      {
        villager.RemoveEffect(effect);
      }
    }

    public int GetGlobalEffectStacks(ResolveEffectModel effect)
    {
      if (!GlobalResolveEffects.ContainsKey(effect.Name))
        return 0;

      return GlobalResolveEffects[effect.Name].stacks;
    }

    public int GetRaceEffectStacks(string race, ResolveEffectModel effect)
    {
      if (!RaceResolveEffects[race].ContainsKey(effect.Name))
        return 0;

      return RaceResolveEffects[race][effect.Name].stacks;
    }

    public void AddRaceEffect(string race, ResolveEffectModel effect)
    {
      // Same rules as AddGlobalEffect, limited to the race's dictionary and its villagers.
      if (!effect.stacks && RaceResolveEffects[race].ContainsKey(effect.Name))
        return;

      AddEffect(effect, RaceResolveEffects[race]);

      foreach (Villager villager in VillagersService.Races[race])
      {
        villager.AddEffect(effect);
      }
    }

    public void RemoveRaceEffect(string race, ResolveEffectModel effect)
    {
      if (!RaceResolveEffects[race].ContainsKey(effect.Name))
        return;

      if (effect.stacks && effect.removedByStack && RaceResolveEffects[race][effect.Name].stacks > 1)
      {
        RaceResolveEffects[race][effect.Name].stacks -= 1;

        RemoveRaceFromVillagers(race, effect);
        return;
      }

      RaceResolveEffects[race].Remove(effect.Name);

      RemoveRaceFromVillagers(race, effect);
    }

    private void RemoveRaceFromVillagers(string race, ResolveEffectModel effect)
    {
      foreach (Villager villager in VillagersService.Races[race])
      {
        villager.RemoveEffect(effect);
      }
    }

    /// <summary>
    /// Callers filter out non-stacking duplicates first, so the assertion guards direct misuse. An
    /// existing entry gains one stack, and a new one starts from CreateState.
    /// </summary>
    private void AddEffect(ResolveEffectModel effect, Dictionary<string, ResolveEffectState> container)
    {
      if (DebugModes.Assertions)
        Assert.IsFalse(!effect.stacks && container.ContainsKey(effect.Name));

      if (container.ContainsKey(effect.Name))
        container[effect.Name].stacks += 1;
      else
        container.Add(effect.Name, CreateState(effect));
    }


    public void ChangeGlobalResolve(float amount)
    {
      // The same amount is applied to each race's current resolve, not its target. UpdateResolve
      // then moves it back toward the target on later frames.
      foreach (RaceModel race in RacesService.Races)
        ChangeRaceResolve(race.Name, amount);
    }

    public void ChangeRaceResolve(string race, float amount)
    {
      // The race key must already exist in Resolve, and the result is capped by the race model's
      // maxResolve.
      Resolve[race] = ClampResolve(GetModel(race), Resolve[race] + amount);
    }

    public void SetRaceResolve(string race, float amount)
    {
      Resolve[race] = ClampResolve(GetModel(race), amount);
    }

    #endregion

    #region Accessors

    /// <summary>
    /// Averages over races that have members, while any villager exists.
    /// </summary>
    public float GetResolve() => VillagersService.Villagers.Count == 0
      ? 0
      : Resolve.Where(r => !HasNoMembers(r.Key)).Select(r => r.Value).DefaultIfEmpty(0).Average();

    /// <summary>
    /// A race with no members reads 0, whatever its stored value.
    /// </summary>
    public float GetResolveFor(string race) => HasNoMembers(race)
      ? 0
      : Resolve[race];

    public int GetRoundedResolveFor(string race) => GetResolveFor(race).RoundToIntMath();

    /// <summary>
    /// A target of 13 and a rounded current of 9 give +4. This is the integer gap that
    /// CalculateResolveChangeFor scales.
    /// </summary>
    public int GetRawChangeFor(string race) => GetTargetResolveFor(race) - GetRoundedResolveFor(race);

    public int GetTargetResolveFor(string race) => TargetResolve[race].RoundToIntMath();

    public int PreviewTargetResolveFor(string race) =>
      GetTargetResolveFor(race) + globalResolvePreviewChange + perRaceResolvePreviewChange.GetSafe(race);

    /// <summary>
    /// The target is the race's initial resolve plus, for each tracked effect, its average
    /// per-villager impact across the race.
    /// </summary>
    public float CalculateTargetResolve(RaceModel model) => model.initialResolve + GetAverageResolveImpact(model.Name);

    private float GetAverageResolveImpact(string race)
    {
      if (HasNoMembers(race))
        return 0;

      float result = 0;

      foreach (KeyValuePair<ResolveEffectModel, int> pair in Effects[race])
        result += GetAverageResolveImpact(race, pair.Key);

      return result;
    }

    /// <summary>
    /// When positive is false, effects whose resolve is exactly 0 fall on the negative side.
    /// </summary>
    public float GetRawResolveChangeFor(string race, bool positive)
    {
      if (HasNoMembers(race))
        return 0;

      float result = 0;

      foreach (KeyValuePair<ResolveEffectModel, int> pair in Effects[race])
      {
        if (pair.Key.resolve > 0 != positive)
          continue;

        result += GetAverageResolveImpact(race, pair.Key);
      }

      return result;
    }

    /// <summary>
    /// The total impact of one effect over all members is divided by the member count. Three
    /// villagers with impacts 2, 2 and 0 give 4/3.
    /// </summary>
    public float GetAverageResolveImpact(string race, ResolveEffectModel effect)
    {
      if (HasNoMembers(race))
        return 0;

      float result = 0;

      foreach (Villager villager in VillagersService.Races[race])
        result += villager.GetResolveImpact(effect);

      return result / VillagersService.Races[race].Count;
    }

    public int GetRoundedAverageResolveImpact(string race, ResolveEffectModel effect) =>
        Mathf.RoundToInt(GetAverageResolveImpact(race, effect));

    #endregion

    #region For Villagers

    private void PrepareForNewVillagers()
    {
      VillagersService.OnNewVillager
        .Subscribe(OnNewVillagerSpawned)
        .AddTo(destroyDisposables);
    }

    private void OnNewVillagerSpawned(Villager villager)
    {
      SetInitialResolveEffects(villager);
      InfluenceRaceResolve(villager);
    }

    /// <summary>
    /// Global and race stacks are replayed once per stack by looking up the effect model by name,
    /// followed by the race's local initial effects.
    /// </summary>
    private void SetInitialResolveEffects(Villager villager)
    {
      foreach (KeyValuePair<string, ResolveEffectState> pair in GlobalResolveEffects)
      {
        for (int i = 0; i < pair.Value.stacks; i++)
          villager.AddEffect(Settings.GetResolveEffect(pair.Key));
      }

      foreach (KeyValuePair<string, ResolveEffectState> pair in RaceResolveEffects[villager.Race])
      {
        for (int i = 0; i < pair.Value.stacks; i++)
          villager.AddEffect(Settings.GetResolveEffect(pair.Key));
      }

      foreach (ResolveEffectModel effect in villager.raceModel.initialEffects)
      {
        if (effect.IsLocal())
          villager.AddEffect(effect);
      }
    }

    /// <summary>
    /// The new villager is assumed to be already counted. Current 10, initial 5 and a race of 4
    /// give 10 + (5 - 10) * 0.25 = 8.75, and a race of 1 jumps straight to 5.
    /// </summary>
    private void InfluenceRaceResolve(Villager villager)
    {
      if (DebugModes.Assertions)
        Assert.IsFalse(VillagersService.VillagerCount == 0);

      Resolve[villager.Race] = Mathf.Lerp(
        Resolve[villager.Race],
        villager.raceModel.initialResolve,
        1f / VillagersService.GetRaceAmount(villager.Race)
      );
    }

    #endregion

    #region Favoring

    private string FavoriteRace { get => StateService.Actors.favoriteRace; set => StateService.Actors.favoriteRace = value; }
    private float LastFavoringStopTime { get => StateService.Actors.lastFavoringStopTime; set => StateService.Actors.lastFavoringStopTime = value; }

    public bool IsFavored(string race) => FavoriteRace == race;

    public bool IsAnyFavored() => FavoriteRace != null;

    /// <summary>
    /// The favored race gets favoringEffect and every other race gets favoringPenalty. The cooldown
    /// and single-favorite preconditions are checked only when assertions are enabled.
    /// </summary>
    public void FavorRace(string favorite)
    {
      if (DebugModes.Assertions)
      {
        Assert.IsFalse(IsFavoringOnCooldown(), $"Trying to set {favorite} as favorite race but can't start favoring!");
        Assert.IsNull(FavoriteRace, $"Trying to set {favorite} as favorite race but {FavoriteRace} is already makred as one!");
      }

      FavoriteRace = favorite;

      AddRaceEffect(favorite, Config.favoringEffect);

      foreach (RaceModel race in RacesService.Races)
      {
        if (race.Name != favorite)
          AddRaceEffect(race.Name, Config.favoringPenalty);
      }

      OnRaceFavored.OnNext(favorite);
    }

    /// <summary>
    /// This removes the same effects FavorRace added, then records the stop time that drives the
    /// favoring cooldown and emits null to signal that no race is favored.
    /// </summary>
    public void StopFavoringRace()
    {
      if (FavoriteRace == null)
        return;

      RemoveRaceEffect(FavoriteRace, Config.favoringEffect);

      foreach (RaceModel race in RacesService.Races)
      {
        if (race.Name != FavoriteRace)
          RemoveRaceEffect(race.Name, Config.favoringPenalty);
      }

      FavoriteRace = null;
      LastFavoringStopTime = GameTime;

      OnRaceFavored.OnNext(null);
    }

    public bool IsFavoringOnCooldown() => GetFavorCooldownLeft() > 0;

    /// <summary>
    /// A stop at 100 with a cooldown of 30 leaves 20 at time 110, and 0 from time 130 on.
    /// </summary>
    public float GetFavorCooldownLeft() => Mathf.Max(0, LastFavoringStopTime + Config.favoringCooldown - GameTime);

    #endregion

    #region Utils

    public int GetAmountOfFulfilled(NeedModel need)
    {
      int result = 0;

      // Counts of villagers holding the need's effect are summed across all races.
      foreach (string race in Effects.Keys)
        result += GetAmountOfImpacted(race, need.effect);

      return result;
    }

    public int GetAmountOfImpacted(string race, ResolveEffectModel effect)
    {
      if (!Effects[race].ContainsKey(effect))
        return 0;

      return Effects[race][effect];
    }

    public int GetAmountOfNotImpacted(string race, ResolveEffectModel effect)
      => VillagersService.GetRaceAmount(race) - GetAmountOfImpacted(race, effect);

    public int GetOthersImpact(string race, bool positive)
    {
      float result = 0;

      foreach (KeyValuePair<ResolveEffectModel, int> pair in Effects[race])
      {
        if (ShouldDisplayAsOther(pair.Key, pair.Value, positive))
          result += GetAverageResolveImpact(race, pair.Key);
      }

      return Mathf.RoundToInt(result);
    }

    /// <summary>
    /// An effect counts as "other" only if some villagers hold it, it is not a Need, and the sign
    /// of its resolve matches positive. Zero resolve counts as negative.
    /// </summary>
    public bool ShouldDisplayAsOther(ResolveEffectModel effect, int affected, bool positive)
    {
      if (affected == 0)
        return false; // do not count 0 as a value

      if (effect.type == ResolveEffectType.Need)
        return false;

      if (effect.resolve > 0 != positive)
        return false;

      return true;
    }

    private bool HasNoMembers(string race) => VillagersService.GetRaceAmount(race) == 0;
    private ResolveEffectState CreateState(ResolveEffectModel model) => new();

    private RaceModel GetModel(string race) => Settings.GetRace(race);

    public int GetMinResolveForReputation(string race)
      => GetMinResolveForReputation(GetModel(race));

    /// <summary>
    /// In the first tutorial, the threshold is the race's maxResolve. Otherwise it starts at
    /// threshold x and rises by the effect-adjusted step for each whole point of gained reputation,
    /// capped at threshold y. For example, x 10, gain 3, step 2 and y 15 give min(16, 15) = 15.
    /// </summary>
    public int GetMinResolveForReputation(RaceModel model)
    {
      if (TutorialService.IsFirstTutorial(Biome))
        return (int)model.maxResolve;

      int currentReputationAmount = GetReputationGainFor(model.Name).FloorToInt();

      return Mathf
        .Min(
          (model.resolveForReputationTreshold.x + currentReputationAmount * EffectsService.GetReputationTresholdIncreasePerReputation(model)).RoundTo(2),
          model.resolveForReputationTreshold.y
        ).RoundToIntMath();
    }

    public float GetReputationGainFor(string race)
      => Mathf.Max(
        0f,
        StateService.Actors.racesReputationGains[race] - ReputationRoundingTreshold
      );

    public float GetDisplayableReputationChange() => reputationCalculator.GetDisplayableReputationChange();

    public float GetDisplayableReputationChange(string race) => reputationCalculator.GetDisplayableReputationChange(race);

    /// <summary>
    /// Reputation from resolve needs the effect block to be off and the rounded resolve to reach
    /// the race's current threshold.
    /// </summary>
    public bool IsRaceReputationSource(string race) => !EffectsService.IsReputationFromResolveBlocked()
      && GetRoundedResolveFor(race) >= ResolveService.GetMinResolveForReputation(race);

    #endregion

    #region Callbacks

    public void EffectAdded(Villager villager, ResolveEffectModel effect)
    {
      var container = Effects[villager.Race];

      // Counts are created lazily at 0 before the increment.
      if (!container.ContainsKey(effect))
        container.Add(effect, 0);

      container[effect]++;
    }

    public void EffectRemoved(Villager villager, ResolveEffectModel effect)
    {
      var container = Effects[villager.Race];

      // An effect removed without a prior count is recorded as -1.
      if (!container.ContainsKey(effect))
        container.Add(effect, 0);

      Effects[villager.Race][effect]--;
    }

    #endregion

    /// <summary>
    /// Only an upper bound is applied, from the race model's maxResolve.
    /// </summary>
    private float ClampResolve(RaceModel race, float rawAmount) => Mathf.Min(rawAmount, race.maxResolve);

    #region Dev tools

    /// <summary>
    /// These offsets change only PreviewTargetResolveFor, not real resolve.
    /// </summary>
    public void ChangeGlobalEffectPreview(int change)
    {
      globalResolvePreviewChange += change;
    }

    public void ChangeRaceEffectPreview(string race, int change)
    {
      Log.Info($"[DBG] Change resolve preview for {race} by {change}");

      perRaceResolvePreviewChange.Change(race, change);
    }

    #endregion
  }
}
