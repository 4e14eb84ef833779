/*
 * Turns each race's current resolve into reputation once per call to Update. For each race, Update
 * reads the rounded resolve and the race's population. It adds a gain scaled by the frame time to
 * reputation and to the race's running total in shared state. It also stores an unscaled
 * per-second rate that the display getters sum or look up.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Model;
using UnityEngine;

namespace Rendania.Services
{
  public class ResolveReputationCalculator : Serviceable
  {
    /// <summary>
    /// Per-second rate for each race. Each Update writes it and the display getters read it, so a
    /// race appears here only after one Update has reached it.
    /// </summary>
    private Dictionary<string, float> displayableReputationChange = new();


    private Dictionary<string, float> Resolve => StateService.Actors.currentRacesResolve;
    private Dictionary<string, float> ReputationGains => StateService.Actors.racesReputationGains;


    public void Update()
    {
      if (ReputationService.IsGameFinished())
        return;

      if (EffectsService.IsReputationFromResolveBlocked())
        return;

      foreach (RaceModel race in RacesService.Races)
      {
        // This uses the rounded value of the shared resolve, not GetResolveFor, so races with no
        // members still pass their stored resolve.
        UpdateReputationFor(race, GetRoundedResolveFor(race), VillagersService.GetRaceAmount(race.Name));
      }
    }

    private void UpdateReputationFor(RaceModel race, float resolve, int population)
    {
      AddReputation(race.Name, CalculateReputationFor(race, resolve, population, Time.deltaTime));
      // This is the same formula with delta 1. The per-second rate is stored even when
      // AddReputation rejects the frame gain.
      SavePointsToDipslay(race.Name, CalculateReputationFor(race, resolve, population));
    }

    private void AddReputation(string race, float change)
    {
      if (!ReputationService.IsValidReputationGain(change))
        return;

      ReputationService.AddReputationPoints(change, ReputationChangeSource.Resolve);
      // The race must already have a key here, because += reads the entry before writing it.
      ReputationGains[race] += change;
    }

    private void SavePointsToDipslay(string race, float change)
    {
      displayableReputationChange[race] = change;
    }

    private float CalculateReputationFor(RaceModel race, float resolve, int population, float delta = 1f)
    {
      if (population < race.minPopulationToGainReputation)
        return 0f;

      if (resolve < ResolveService.GetMinResolveForReputation(race.Name))
        return 0f;

      // The per-second cap is also applied to the delta-scaled frame value.
      return Mathf.Min(race.maxReputationFromResolvePerSec, GetReputationPerResolve(race, resolve, population, delta));
    }

    /// <summary>
    /// The result grows linearly with resolve and population. Ratio 0.01, resolve 10, population 5,
    /// population ratio 0.2 and effect multiplier 1 give 0.01*10*1*1 = 0.1 per second, or 0.002 for
    /// a 0.02 s frame.
    /// </summary>
    private float GetReputationPerResolve(RaceModel race, float resolve, int population, float delta)
    {
      return race.resolveToReputationRatio
        * resolve
        * (population * race.populationToReputationRatio)
        * delta
        * EffectsService.GetResolveToReputationRatio(race.reputationPerSec);
    }

    public float GetDisplayableReputationChange()
    {
      if (ReputationService.IsGameFinished())
        return 0;

      return displayableReputationChange.Values.Sum();
    }

    public float GetDisplayableReputationChange(string race)
    {
      if (ReputationService.IsGameFinished())
        return 0;

      return displayableReputationChange[race];
    }

    private int GetRoundedResolveFor(RaceModel race) => Resolve[race.Name].RoundToIntMath();
  }
}
