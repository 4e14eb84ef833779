/*
 * Turns a DailyChallengeData and a difficulty into the game conditions kept in
 * MetaStateService.State.gameConditions. CreateConditions first assigns a new conditions object,
 * then runs the setup steps in a fixed order and finally marks the game as a daily challenge. The
 * map choice and the random start-field choices each use a fresh System.Random seeded with the
 * challenge seed, so they repeat for the same challenge. Only the game seed comes from RNG.Int.
 */
using System.Collections.Generic;
using System.Linq;
using Rendania.Controller.Generator;
using Rendania.Model;
using Rendania.Services;
using UnityEngine;

namespace Rendania.WorldMap {
  public class DailyChallengeConditionsCreator : BaseConditionsCreator {

    DailyChallengeData challange;
    DifficultyModel difficulty;

    public DailyChallengeConditionsCreator(DailyChallengeData challange, DifficultyModel difficulty) {
      this.challange = challange;
      this.difficulty = difficulty;
    }

    public void CreateConditions() {
      MetaStateService.State.gameConditions = new();
      SetUpDifficulty();
      SetUpField(FindBestFieldFor());
      SetUpRaces();
      SetUpModifiers();
      SetUpRewards();
      SetUpEmbarkBonuses();
      SetUpReputation(GetBiome(), difficulty);
      SetUpSeasons(GetBiome());
      SetUpTradeTowns();
      SetUpBlight(difficulty);
      SetAsChallange();
    }

    void SetUpDifficulty() {
      Conditions.difficulty = difficulty.Name;
    }

    void SetAsChallange() {
      Conditions.isDailyChallange = true;
    }

    void SetUpRaces() {
      Conditions.races = challange.races;
      Conditions.initialVillagers = challange.initialVillagers;
    }

    void SetUpField(Vector3Int field) {
      Conditions.worldField = field;
      Conditions.biome = challange.biome;
      Conditions.map = GetRandomMap();
      Conditions.seed = RNG.Int();
    }

    void SetUpModifiers() {
      Conditions.earlyEffects = challange.earlyModifiers;
      Conditions.lateEffects = challange.lateModifiers;
      // effectsToRecord lists the early modifiers followed by the late ones.
      Conditions.effectsToRecord = challange.earlyModifiers.Concat(challange.lateModifiers).ToList();
    }

    string GetRandomMap()
      => GetBiome().maps.RandomElement(GetRNG()).Name;

    BiomeModel GetBiome()
      => Settings.GetBiome(challange.biome);

    void SetUpRewards() {
      Conditions.rewards = DailyService.GetRewardsFor(difficulty, challange.baseRewards);
    }

    void SetUpEmbarkBonuses() {
      Conditions.embarkEffects = challange.embarkEffects;
      Conditions.embarkGoods = challange.embarkGoods;
    }

    /// <summary>
    /// Picks the start field in three stages. First choice is the valid field nearest the centre
    /// that has no taken neighbour. Failing that, a seeded random valid field is used. Failing
    /// that, any field at all is used, and a city registered at that position is removed from the
    /// world state.
    /// </summary>
    Vector3Int FindBestFieldFor() {
      IEnumerable<WorldFieldState> fieldsInBiome = WorldStateService.Fields.Values
        .Where(IsGoodSpotForChallange);

      // OrderBy is stable, so fields at equal distance keep the order of
      // WorldStateService.Fields.Values. Because IsTooClose excludes distance 1 or less, the
      // nearest candidate lies at distance 2 or more.
      IEnumerable<WorldFieldState> sortedFields = fieldsInBiome
        .OrderBy(f => f.field.CubicDistanceTo(Vector3Int.zero))
        .Where(f => !AnyNeighbourFieldTaken(f.field));

      if (sortedFields.Count() > 0) return sortedFields.First().field;

      if (fieldsInBiome.Count() > 0) return fieldsInBiome.RandomElement(GetRNG()).field;

      Vector3Int any = GetAnyField();
      if (IsCity(any)) WorldStateService.WorldState.cities.Remove(any);
      return any;
    }

    bool AnyNeighbourFieldTaken(Vector3Int cubicPos) {
      foreach (var dir in Constants.CubicDirections) {
        if (IsNeighbourTaken(cubicPos, dir)) return true;
      }
      return false;
    }

    Vector3Int GetAnyField()
      => WorldStateService.Fields.Values.RandomElement(GetRNG()).field;

    /// <summary>
    /// A field qualifies when it is not taken, belongs to the challenge biome, holds no world
    /// object and lies at cubic distance 2 or more from (0,0,0).
    /// </summary>
    bool IsGoodSpotForChallange(WorldFieldState field) {
      if (field.taken) return false;
      if (field.biome != challange.biome) return false;
      if (WorldStateService.HasAnyObject(field)) return false;
      if (IsTooClose(field)) return false;
      return true;
    }

    bool IsTooClose(WorldFieldState field)
      => field.field.CubicDistanceTo(Vector3Int.zero) <= 1;

    bool IsCity(Vector3Int field)
      => WorldStateService.WorldState.cities.ContainsKey(field);

    /// <summary>
    /// Each call builds a new generator from the same seed, so every draw starts the same sequence
    /// instead of continuing a shared one.
    /// </summary>
    System.Random GetRNG()
      => new System.Random(challange.seed);

    bool InBounds(Vector3Int field, Vector3Int direction)
      => WorldStateService.WorldState.fields.ContainsKey(field + direction);

    /// <summary>
    /// Positions missing from the fields dictionary count as not taken, so fields at the map edge
    /// are not rejected for lacking neighbours.
    /// </summary>
    bool IsNeighbourTaken(Vector3Int field, Vector3Int direction)
      => InBounds(field, direction) && WorldStateService.GetField(field + direction).taken;

  }
}
