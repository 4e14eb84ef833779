/*
 * Builds the conditions for a normal embark. It replaces the game-conditions state, then fills it
 * from the difficulty, the chosen field and biome, the caravan, the modifiers around the field,
 * economy rewards, picked embark bonuses and the shared base helpers. SetUpField must run before
 * SetUpTradeTowns, because trade town selection measures distances from worldField. In debug mode
 * the build controller can override the biome, map and seed.
 */
using Rendania.Model;
using System.Linq;
using Rendania.Controller;
using Rendania.Controller.Generator;
using Rendania.Model.State;
using Rendania.Services;
using Rendania.Services.Meta;
using UnityEngine;
using UnityEngine.Assertions;

namespace Rendania.WorldMap {
public class RegularGameConditionsCreator : BaseConditionsCreator {
    public void CreateConditions(BiomeModel biome,
        EmbarkCaravanState caravan,
        DifficultyModel difficulty,
        Vector3Int field,
        int embarkPointsUsed) {
        // The new state is assigned first because every later step writes through Conditions,
        // which reads this state.
        MetaStateService.State.gameConditions = new MetaConditionsState();
        SetUpDifficulty(difficulty);
        SetUpField(biome, field);
        SetUpRaces(caravan);
        SetUpModifiers(field);
        SetUpRewards(field, difficulty);
        SetUpEmbarkBonuses(caravan);
        SetUpPointsUsed(embarkPointsUsed);
        SetUpReputation(biome, difficulty);
        SetUpSeasons(biome);
        SetUpBlight(difficulty);
        SetUpTradeTowns();
    }

    void SetUpDifficulty(DifficultyModel difficulty) => Conditions.difficulty = difficulty.Name;

    /// <summary>
    /// Each embark list joins the bonus picks with the caravan's own entries and then its bonus
    /// entries, in that order, and keeps duplicates.
    /// </summary>
    void SetUpEmbarkBonuses(EmbarkCaravanState caravan) {
        Conditions.embarkBuildings = MetaStateService.EmbarkBonuses.buildingsPicked
            .Select(e => e.name)
            .ToList();
        Conditions.embarkEffects = MetaStateService.EmbarkBonuses.rewardsPicked
            .Select(e => e.name)
            .Concat(caravan.embarkEffects)
            .Concat(caravan.bonusEmbarkEffects)
            .ToList();
        Conditions.embarkGoods = MetaStateService.EmbarkBonuses.goodsPicked
            .Select(g => new Good(g.name, g.amount))
            .Concat(caravan.embarkGoods)
            .Concat(caravan.bonusEmbarkGoods)
            .ToList();
    }

    void SetUpPointsUsed(int embarkPointsUsed) => Conditions.embarkPointsUsed = embarkPointsUsed;

    void SetUpField(BiomeModel biome, Vector3Int field) {
        Conditions.worldField = field;
        Conditions.biome = GetNextBiom(biome);
        Conditions.map = GetNextMap(biome);
        Conditions.seed = GetNextSeed();
    }

    void SetUpRaces(EmbarkCaravanState caravan) {
        // ToList copies into new lists, so the conditions do not share list instances with the
        // caravan.
        Conditions.races = caravan.races.ToList();
        Conditions.initialVillagers = caravan.villagers.ToList();
    }

    void SetUpModifiers(Vector3Int field) {
        // Each modifier affecting the field goes into either early or late effects, depending on
        // its model's flag. Every modifier's effect is also added to effectsToRecord.
        var modifiers = GetModifiersInfluencing(field);
        Conditions.earlyEffects = modifiers
            .Where(m => Settings.GetModifier(m).isEarlyEffect)
            .Select(m => Settings.GetModifier(m).effect.Name)
            .ToList();
        Conditions.lateEffects = modifiers
            .Where(m => !Settings.GetModifier(m).isEarlyEffect)
            .Select(m => Settings.GetModifier(m).effect.Name)
            .ToList();
        Conditions.effectsToRecord = modifiers
            .Select(m => Settings.GetModifier(m).effect.Name)
            .ToList();
    }

    /// <summary>
    /// Virtual, so a derived creator can replace where the modifiers come from.
    /// </summary>
    protected virtual System.Collections.Generic.List<string> GetModifiersInfluencing(Vector3Int field)
        => WorldStateService.GetModifiersInfluencing(field);

    void SetUpRewards(Vector3Int field, DifficultyModel difficulty) =>
        Conditions.rewards = MetaEconomyService.GetCurrenciesFor(field, difficulty);

    string GetNextBiom(BiomeModel picked) {
        // The picked biome is used unless debug mode is on and a debug biome is assigned.
        if (!IsDebugMode || Controller.Build.debugBiom == null)
            return picked.Name;

        return Controller.Build.debugBiom.Name;
    }

    string GetNextMap(BiomeModel biom) {
        // Without a debug map, a map for the biome is drawn by MapRandomizer using the gameplay
        // state.
        if (!IsDebugMode || Controller.Build.debugMap == null) {
            MapRandomizer r = new MapRandomizer(MetaStateService.Gameplay);
            return r.GetRandomMap(biom);
        }

        return Controller.Build.debugMap.Name;
    }

    int GetNextSeed() {
        // A debug seed of zero means no override, so a random seed between 0 and int.MaxValue is
        // drawn.
        if (!IsDebugMode || Controller.Build.debugSeed == 0)
            return RNG.Int(0, int.MaxValue);

        return Controller.Build.debugSeed;
    }
}
}
