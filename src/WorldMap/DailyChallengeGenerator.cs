/*
 * Builds the DailyChallengeData for the current day. GenerateDaily creates a new challenge and
 * fills it in a fixed order. The seed comes first because later random draws are seeded from it.
 * The biome precedes the modifiers, which are filtered by biome. The caravan precedes the races,
 * embark effects and race-restricted modifiers that read from it. Outside debug modes, the seed
 * depends only on the whole number of days between the current time and TimeService.Epoch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rendania.Model;
using Rendania.Model.Configs;
using Rendania.Model.Meta;
using Rendania.Model.State;
using Rendania.Services;
using Rendania.Services.Meta;

namespace Rendania.WorldMap {
  public class DailyChallengeGenerator : Serviceable {

    DailyChallengeData challange;
    EmbarkCaravanState caravan;

    ChallengeConfig Config => Settings.challengeConfig;

    public DailyChallengeData GenerateDaily() {
      challange = new();
      GenerateSeed();
      GenerateBiome();
      GenerateCaravan();
      GenerateRaces();
      GenerateModifiers();
      GenerateEmbarkEffects();
      GenerateBaseRewarards();
      return challange;
    }

    void GenerateSeed() {
      // The day seed seeds one Random, and its first Next() seeds a second Random. The second
      // Random's first Next() becomes the challenge seed, which is therefore between 0 and
      // int.MaxValue - 1.
      challange.seed = new System.Random(new System.Random(GetDaySeed()).Next()).Next();
    }

    int GetDaySeed() {
      if (DebugModes.Daily) return RNG.Int();
      // The int cast truncates toward zero: -10.6 days and -10.2 days both give -10, so the seed
      // changes only once per whole day.
      return (int)(TimeService.Epoch - GetTimeNow()).TotalDays;
    }

    DateTime GetTimeNow() {
      if (IsDebugMode && Build.debugDailyTime > 0) return TimeService.MsToDateTime(Build.debugDailyTime);
      return TimeService.UtcNow;
    }

    void GenerateBiome()
      => challange.biome = Settings.biomes
        .Where(b => b.canBePicked)
        .RandomElement(GetRNG())
        .Name;

    /// <summary>
    /// Builds a caravan generator from the challenge seed and keeps the first caravan it produces.
    /// The races, villagers, embark effects and goods steps read from it.
    /// </summary>
    void GenerateCaravan()
      => caravan = new CaravanGenerator(challange.seed, 1, new())
        .Generate()
        .First();

    void GenerateRaces() {
      challange.races = caravan.races.ToList();
      challange.initialVillagers = caravan.villagers.ToList();
    }

    void GenerateEmbarkEffects() {
      // Takes Config.embarkBonuses effects at random from the embark-effect rewards of all ironman
      // levels. These are ordered by the low end of their cost range and then followed by the
      // caravan's own and bonus embark effects.
      challange.embarkEffects = GetAllPossibleEmbarkEffects()
        .ShuffleToNew(GetRNG())
        .Take(Config.embarkBonuses)
        .OrderBy(s => s.costRange.x)
        .Select(s => s.effect.Name)
        .Concat(caravan.embarkEffects)
        .Concat(caravan.bonusEmbarkEffects)
        .ToList();

      challange.embarkGoods = caravan.embarkGoods
        .Concat(caravan.bonusEmbarkGoods)
        .ToList();
    }

    List<EmbarkEffectMetaRewardModel> GetAllPossibleEmbarkEffects()
      => IronmanService.MetaConfig.levels
        .SelectMany(l => l.rewards.OfType<EmbarkEffectMetaRewardModel>())
        .ToList();

    void GenerateBaseRewarards() {
      challange.baseRewards = Config.baseRewards
        .Select(r => r.ToCurrency())
        .ToList();
    }

    /// <summary>
    /// When debug modifiers exist, they replace the drawn set entirely.
    /// </summary>
    void GenerateModifiers() {
      if (HasDebugModifiers()) {
        GetDebugModifiers();
        return;
      }

      // Each pool is shuffled with a generator built from the challenge seed, so its order repeats
      // for the same seed.
      ChallangeModifierModel[] positiveModifiers = Settings.challangeModifiers
        .Where(m => IsMatchingModifier(m, true))
        .ToArray()
        .Shuffle(GetRNG());

      ChallangeModifierModel[] negativeModifiers = Settings.challangeModifiers
        .Where(m => IsMatchingModifier(m, false))
        .ToArray()
        .Shuffle(GetRNG());

      List<ChallangeModifierModel> modifiers = new();

      DrawModifiers(Config.positiveModifiers, true, positiveModifiers, modifiers);
      DrawModifiers(Config.negativeModifiers, false, negativeModifiers, modifiers);

      AddModifiers(modifiers);
    }

    bool HasDebugModifiers()
      => IsDebugMode && Build.debugDailyModifiers?.Length > 0;

    void GetDebugModifiers()
      => AddModifiers(Build.debugDailyModifiers.ToList());

    bool IsMatchingModifier(ChallangeModifierModel model, bool hasToBePositive) {
      return model.effect.IsPositive == hasToBePositive
        && !model.excludeOnBiomes.Contains(Settings.GetBiome(challange.biome));
    }

    /// <summary>
    /// Each of the amount rounds takes the first pool entry, in shuffled order, that passes
    /// CanAddTo. A round that finds none adds nothing. For example, with amount 2 and pool [A, B]
    /// where A excludes B, round 1 adds A and round 2 adds nothing.
    /// </summary>
    void DrawModifiers(int amount, bool positiveOnly, ChallangeModifierModel[] pool, List<ChallangeModifierModel> modifiers) {
      for (int i = 0; i < amount; i++) {
        foreach (var m in pool) {
          if (m.effect.IsPositive != positiveOnly) continue;
          if (!CanAddTo(m, modifiers)) continue;
          modifiers.Add(m);
          break;
        }
      }
    }

    void AddModifiers(List<ChallangeModifierModel> modifiers) {
      foreach (var m in modifiers) {
        if (m.isEarlyEffect) challange.earlyModifiers.Add(m.effect.Name);
        else challange.lateModifiers.Add(m.effect.Name);
      }
    }

    /// <summary>
    /// A modifier is rejected if it is already chosen, listed in a chosen modifier's toExclude,
    /// excluded on the challenge biome, or requires a race missing from the challenge races. A null
    /// requiredRace means no race requirement.
    /// </summary>
    bool CanAddTo(ChallangeModifierModel modifier, List<ChallangeModifierModel> modifiers)
      => !modifiers.Contains(modifier)
      && !modifiers.Any(m => m.toExclude.Contains(modifier))
      && !modifier.excludeOnBiomes.Contains(GetBiome())
      && (modifier.requiredRace == null || challange.races.Contains(modifier.requiredRace.Name));

    public System.Random GetRNG()
      => new System.Random(challange.seed);

    BiomeModel GetBiome()
      => Settings.GetBiome(challange.biome);

  }
}
